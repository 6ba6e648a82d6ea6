/*
 * Builds the placed tier 1 core, which supplies Item System energy to the pipe network while
 * drawing mechanical power from a grid around it. Initialize sets up a pipe component as the
 * energy source and sizes the power draw and grid from Settings.ItemCoreTier1. It also hooks an
 * animation to operating changes and installs a CoreModule given the power connector limit. The
 * static constructor registers a twelve-block footprint whose pipe slot is named ItemPipeCon. On
 * destruction, the core is cleared through ItemSystemCore after base teardown.
 */
using System;
using System.Collections.Generic;

using Eco.Shared;
using Eco.Shared.Math;
using Eco.Shared.Services;
using Eco.Shared.Utils;
using Eco.Shared.View;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;
using Eco.Shared.Networking;
using Eco.Simulation.Types;

using Eco.Core.Controller;
using Eco.Core.Utils;
using Eco.Core.Utils.Logging;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.DynamicValues;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Housing;
using Eco.World.Blocks;
using Eco.World;
using Eco.Gameplay.Skills;

namespace ItemSystem
{
    [Serialized]
    [RequireComponent(typeof(PowerGridComponent))]
    [RequireComponent(typeof(PowerConsumptionComponent))]
    [RequireComponent(typeof(OnOffComponent))]
    [RequireComponent(typeof(AttachmentComponent))]
    [RequireComponent(typeof(PropertyAuthComponent))]
    [RequireComponent(typeof(StatusComponent))]
    [RequireComponent(typeof(MustBeOwnedComponent))]
    [RequireComponent(typeof(ItemPipeComponent))]
    [RequireComponent(typeof(ItemSystemComponent))]
    public class ItemCoreTier1Object : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item Core"); } }
        public virtual Type RepresentedItemType { get { return typeof(ItemCoreTier1Item); } }

        protected override void Initialize()
        {
            // The endpoints consume energy through ItemPipeUserComponent, but the core uses
            // ItemPipeComponent. It passes systemEnergyProvided as its amount, the same figure the
            // item tooltip lists as provided.
            this.GetComponent<ItemPipeComponent>().Setup(typeof(ItemSysItem), Settings.ItemCoreTier1.systemEnergyProvided, NamedOccupancyOffset("ItemPipeCon"));
            this.GetComponent<PowerConsumptionComponent>().Initialize(Settings.ItemCoreTier1.powerConsumption);
            this.GetComponent<PowerGridComponent>().Initialize(Settings.ItemCoreTier1.powerGridRadius, new MechanicalPower());
            // This handler is added on each Initialize call. It copies the operating flag into the
            // Running animation state.
            this.OnOperatingChange.Add(this.OnOperatingChangeAnimation);
            this.GetComponent<ItemSystemComponent>().Initialize(new CoreModule(this, Settings.ItemCoreTier1.powerConnectorsMax));
        }

        public override void Destroy()
        {
            base.Destroy();
            // RemoveCore runs only after base.Destroy has finished tearing down the object and its
            // components.
            ItemSystemCore.RemoveCore();
        }

        private void OnOperatingChangeAnimation()
        {
            this.SetAnimatedState("Running", this.operating);
        }

        static ItemCoreTier1Object()
        {
            // Twelve blocks forming a 2 by 2 by 3 box, with x from 0 to 1, y from 0 to 1 and z
            // from -1 to 1. The pipe slot is the upper block at (0, 1, 0).
            List<BlockOccupancy> occupancyList = new() {
                new BlockOccupancy(new Vector3i(0, 1, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177E-07f, 2.634179E-07f, 0.7071065f), "ItemPipeCon"), // 0
                new BlockOccupancy(new Vector3i(0, 1, -1)), // 1
                new BlockOccupancy(new Vector3i(0, 1, 1)), // 2
                new BlockOccupancy(new Vector3i(0, 0, -1)), // 3
                new BlockOccupancy(new Vector3i(0, 0, 0)), // 4
                new BlockOccupancy(new Vector3i(0, 0, 1)), // 5
                new BlockOccupancy(new Vector3i(1, 0, -1)), // 6
                new BlockOccupancy(new Vector3i(1, 0, 0)), // 7
                new BlockOccupancy(new Vector3i(1, 0, 1)), // 8
                new BlockOccupancy(new Vector3i(1, 1, -1)), // 9
                new BlockOccupancy(new Vector3i(1, 1, 0)), // 10
                new BlockOccupancy(new Vector3i(1, 1, 1)), // 11
            };
            WorldObject.AddOccupancy(typeof(ItemCoreTier1Object), occupancyList);
        }
    }
}
