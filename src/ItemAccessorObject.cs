/*
 * Builds the placed accessor, a one-block world object that draws Item System energy through a
 * pipe slot and joins the network through an accessorModule held in its ItemSystemComponent. The
 * static constructor registers the occupancy and its named pipe slot before any instance exists.
 * Initialize later finds that slot by the name "ItemPipeCon", so the two must use the same string.
 * Unlike the connector, it carries a storage access component and has no filter or settings
 * component.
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
using Eco.Gameplay.Pipes.Gases;
using Eco.Core.Controller;

namespace ItemSystem
{
    [Serialized]
    [RequireComponent(typeof(OnOffComponent))]
    [RequireComponent(typeof(AttachmentComponent))]
    [RequireComponent(typeof(PropertyAuthComponent))]
    [RequireComponent(typeof(LinkComponent))]
    [RequireComponent(typeof(MustBeOwnedComponent))]
    [RequireComponent(typeof(ItemPipeUserComponent))]
    [RequireComponent(typeof(ItemSysStorageAccessComponent))]
    [RequireComponent(typeof(ItemSystemComponent))]
    public class ItemAccessorObject : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item System Accessor"); } }
        public virtual Type RepresentedItemType { get { return typeof(ItemAccessorItem); } }

        protected override void Initialize()
        {
            // Pipe setup looks up the offset of the occupancy entry named ItemPipeCon. The energy
            // draw is read from Settings once, here at initialization.
            this.GetComponent<ItemPipeUserComponent>().Setup(typeof(ItemSysItem), Settings.accessorEnergyConsumption, NamedOccupancyOffset("ItemPipeCon"));
            this.GetComponent<ItemSysStorageAccessComponent>().Initialize(0);
            this.GetComponent<LinkComponent>().Initialize(0);
            // The module is wired last, after the pipe, storage access and link components are set
            // up.
            this.GetComponent<ItemSystemComponent>().Initialize(new accessorModule(this));
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        static ItemAccessorObject()
        {
            // A single block at the object's origin, tagged as the pipe slot. Its name is the key
            // that NamedOccupancyOffset looks up.
            List<BlockOccupancy> occupancyList = new() {
                new BlockOccupancy(new Vector3i(0, 0, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177E-07f, 2.634179E-07f, 0.7071065f), "ItemPipeCon"), // 0
            };
            WorldObject.AddOccupancy(typeof(ItemAccessorObject), occupancyList);
        }
    }
}
