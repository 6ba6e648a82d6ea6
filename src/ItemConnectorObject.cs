/*
 * Builds the placed connector, a one-block world object that draws Item System energy through a
 * pipe slot and joins the network through a connectorModule held in its ItemSystemComponent.
 * ItemConnectorComponent and ItemSysFilterComponent sit alongside it, and the settings component
 * reads and writes that module directly. The static constructor registers the pipe slot named
 * ItemPipeCon before any instance exists, and Initialize looks it up by that name.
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

namespace ItemSystem
{
    [Serialized]
    [RequireComponent(typeof(OnOffComponent))]
    [RequireComponent(typeof(AttachmentComponent))]
    [RequireComponent(typeof(PropertyAuthComponent))]
    [RequireComponent(typeof(LinkComponent))]
    [RequireComponent(typeof(MustBeOwnedComponent))]
    [RequireComponent(typeof(ItemPipeUserComponent))]
    [RequireComponent(typeof(ItemConnectorComponent))]
    [RequireComponent(typeof(ItemSystemComponent))]
    [RequireComponent(typeof(ItemSysFilterComponent))]
    public class ItemConnectorObject : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item System Connector"); } }
        public virtual Type RepresentedItemType { get { return typeof(ItemConnectorItem); } }

        protected override void Initialize()
        {
            // Energy use comes from Settings.connectorEnergyConsumption and is read once, here.
            // The pipe offset is found through the occupancy name registered in the static
            // constructor.
            this.GetComponent<ItemPipeUserComponent>().Setup(typeof(ItemSysItem), Settings.connectorEnergyConsumption, NamedOccupancyOffset("ItemPipeCon"));
            this.GetComponent<ItemSysFilterComponent>().Initialize(1);
            this.GetComponent<LinkComponent>().Initialize(0);
            // The connectorModule is installed last. ItemConnectorComponent's Priority and
            // FilterIsWhitelist cast curModule to this type, so putting any other module here
            // makes those fields throw InvalidCastException.
            this.GetComponent<ItemSystemComponent>().Initialize(new connectorModule(this));
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        static ItemConnectorObject()
        {
            // A single block at the origin that serves as the pipe slot, named to match the lookup
            // in Initialize.
            List<BlockOccupancy> occupancyList = new() {
                new BlockOccupancy(new Vector3i(0, 0, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177E-07f, 2.634179E-07f, 0.7071065f), "ItemPipeCon"), // 0
            };
            WorldObject.AddOccupancy(typeof(ItemConnectorObject), occupancyList);
        }
    }
}
