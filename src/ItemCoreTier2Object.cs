/*
 * Builds the placed tier 2 core, which supplies Item System energy to the pipe network while
 * drawing electric power from a grid around it. Every amount is read from Settings.ItemCoreTier2.
 * Initialize sets up the pipe component, the power draw and grid, the Running animation hook and a
 * CoreModule given powerConnectorsMax. A static constructor registers a four-block footprint with
 * the pipe slot named ItemPipeCon. On destruction, the core is cleared through ItemSystemCore once
 * base teardown is done.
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
    public class ItemCoreTier2Object : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item Core"); } }
        public virtual Type RepresentedItemType { get { return typeof(ItemCoreTier2Item); } }

        protected override void Initialize()
        {
            // The core uses ItemPipeComponent rather than the endpoints' ItemPipeUserComponent. It
            // passes systemEnergyProvided, the figure the item tooltip lists as provided.
            this.GetComponent<ItemPipeComponent>().Setup(typeof(ItemSysItem), Settings.ItemCoreTier2.systemEnergyProvided, NamedOccupancyOffset("ItemPipeCon"));
            this.GetComponent<PowerConsumptionComponent>().Initialize(Settings.ItemCoreTier2.powerConsumption);
            this.GetComponent<PowerGridComponent>().Initialize(Settings.ItemCoreTier2.powerGridRadius, new ElectricPower());
            this.OnOperatingChange.Add(this.OnOperatingChangeAnimation);
            // powerConnectorsMax is passed to the module. It is the same figure the item tooltip
            // shows as the number of supported Power Connectors.
            this.GetComponent<ItemSystemComponent>().Initialize(new CoreModule(this, Settings.ItemCoreTier2.powerConnectorsMax));
        }

        public override void Destroy()
        {
            base.Destroy();
            // Clearing the core happens only after base.Destroy completes.
            ItemSystemCore.RemoveCore();
        }

        private void OnOperatingChangeAnimation()
        {
            // The operating flag is written straight into the Running state whenever
            // OnOperatingChange fires.
            this.SetAnimatedState("Running", this.operating);
        }

        static ItemCoreTier2Object()
        {
            // Four blocks forming a 1 by 2 by 2 slab, with x at 0, y from 0 to 1 and z from 0 to
            // 1. The pipe slot sits at (0, 1, 0).
            List<BlockOccupancy> occupancyList = new() {
                new BlockOccupancy(new Vector3i(0, 1, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177E-07f, 2.634179E-07f, 0.7071065f), "ItemPipeCon"), // 0
                new BlockOccupancy(new Vector3i(0, 0, 0)), // 1
                new BlockOccupancy(new Vector3i(0, 1, 1)), // 2
                new BlockOccupancy(new Vector3i(0, 0, 1)), // 3
            };
            WorldObject.AddOccupancy(typeof(ItemCoreTier2Object), occupancyList);
        }
    }
}
