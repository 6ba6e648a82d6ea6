/*
 * Places the power connector, a two-block object with its pipe slot one block above the origin,
 * laid out like the tier 3 core. Initialize sets the pipe component to provide connector energy at
 * that slot, hooks the running animation, gives the ItemSystemComponent a powerProviderModule, and
 * then sets up electric consumption and a power grid from the connector's Settings. Destroy only
 * runs the base teardown.
 */
using Eco.Core.Items;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Housing;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Notifications;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Mods.TechTree;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Shared.View;
using Eco.Simulation.Types;
using Eco.World.Blocks;
using Eco.World;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Housing.PropertyValues;
using Eco.Gameplay.Pipes.LiquidComponents;
using System.Collections.Generic;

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
    public class ItemPowerProviderObject : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item Power Connector"); } }

        static ItemPowerProviderObject()
        {
            var providerOccupancy = new List<BlockOccupancy>();
            // ItemPipeCon names the slot that Initialize looks up with NamedOccupancyOffset, so
            // the two strings must stay equal.
            providerOccupancy.Add(new BlockOccupancy(new Vector3i(0, 1, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177e-07f, 2.634179e-07f, 0.7071065f), "ItemPipeCon"));
            providerOccupancy.Add(new BlockOccupancy(new Vector3i(0, 0, 0)));
            WorldObject.AddOccupancy(typeof(ItemPowerProviderObject), providerOccupancy);
        }

        public virtual System.Type RepresentedItemType { get { return typeof(ItemPowerProviderItem); } }

        /// <summary>
        /// Here the item system module is initialized before the power components, which is the
        /// reverse of the core's order.
        /// </summary>
        protected override void Initialize()
        {
            //my item pipe
            this.GetComponent<ItemPipeComponent>().Setup(typeof(ItemSysItem), Settings.powerProviderProduction, NamedOccupancyOffset("ItemPipeCon"));

            //my operating notification
            OnOperatingChange.Add(OnOperatingChangeAnimation);

            //my item system
            this.GetComponent<ItemSystemComponent>().Initialize(new powerProviderModule(this));

            //my power
            this.GetComponent<PowerConsumptionComponent>().Initialize(Settings.powerProviderConsumption);
            // The grid radius comes from powerProviderGridRadius, a separate setting from the
            // core's radius.
            this.GetComponent<PowerGridComponent>().Initialize(Settings.powerProviderGridRadius, new ElectricPower());
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void OnOperatingChangeAnimation()
        {
            // Uses the same animation hook as the core: the Running state follows the operating
            // flag.
            this.SetAnimatedState("Running", this.operating);
            return;
        }
    }
}
