/*
 * Places the tier 3 item core in the world as a two-block object whose upper block is the pipe
 * connection slot. Initialize sets the pipe component to provide system energy at that slot, sets
 * up electric consumption and a power grid, hooks a running animation to operating changes, and
 * hands a CoreModule to the ItemSystemComponent. Destroy runs the base teardown and then calls
 * ItemSystemCore.RemoveCore.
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
    public class ItemCoreTier3Object : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item Core"); } }

        static ItemCoreTier3Object()
        {
            // The static constructor registers occupancy once for this type: a plain origin block
            // plus an IPipeSlotBlock one block above it.
            var coreOccupancy = new List<BlockOccupancy>();
            // The name ItemPipeCon must match the string passed to NamedOccupancyOffset in
            // Initialize, which is how the pipe component finds this slot's offset.
            coreOccupancy.Add(new BlockOccupancy(new Vector3i(0, 1, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177e-07f, 2.634179e-07f, 0.7071065f), "ItemPipeCon"));
            coreOccupancy.Add(new BlockOccupancy(new Vector3i(0, 0, 0)));
            WorldObject.AddOccupancy(typeof(ItemCoreTier3Object), coreOccupancy);
        }

        public virtual System.Type RepresentedItemType { get { return typeof(ItemCoreTier3Item); } }

        /// <summary>
        /// The CoreModule receives powerConnectorsMax, the same figure the item tooltip shows as
        /// the number of supported power connectors.
        /// </summary>
        protected override void Initialize()
        {
            //my item pipe
            this.GetComponent<ItemPipeComponent>().Setup(typeof(ItemSysItem), Settings.ItemCoreTier3.systemEnergyProvided, NamedOccupancyOffset("ItemPipeCon"));

            //my power
            this.GetComponent<PowerConsumptionComponent>().Initialize(Settings.ItemCoreTier3.powerConsumption);
            // Both the grid radius and the consumption come from Settings.ItemCoreTier3.
            this.GetComponent<PowerGridComponent>().Initialize(Settings.ItemCoreTier3.powerGridRadius, new ElectricPower());

            //my operating notification
            OnOperatingChange.Add(OnOperatingChangeAnimation);

            //my item system
            this.GetComponent<ItemSystemComponent>().Initialize(new CoreModule(this, Settings.ItemCoreTier3.powerConnectorsMax));
        }

        public override void Destroy()
        {
            base.Destroy();

            // This runs after base.Destroy, so RemoveCore is called only once the object's own
            // teardown has finished.
            ItemSystemCore.RemoveCore();
        }

        private void OnOperatingChangeAnimation()
        {
            // Copies the operating flag onto the Running animation state each time
            // OnOperatingChange fires.
            this.SetAnimatedState("Running", this.operating);
            return;
        }
    }
}
