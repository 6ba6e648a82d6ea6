/*
 * Places a single-block exporter whose only occupied block is the pipe connection slot. Initialize
 * sets the pipe user component to draw exporter energy at that slot and then initializes the
 * filter, link and item system components. The item system component gets an ItemExportModule,
 * which ItemExporterComponent reads and writes through.
 */
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.View;
using Eco.World.Blocks;
using System.Collections.Generic;

namespace ItemSystem
{
    [Serialized]
    [RequireComponent(typeof(OnOffComponent))]
    [RequireComponent(typeof(AttachmentComponent))]
    [RequireComponent(typeof(PropertyAuthComponent))]
    [RequireComponent(typeof(LinkComponent))]
    [RequireComponent(typeof(MustBeOwnedComponent))]
    [RequireComponent(typeof(ItemPipeUserComponent))]
    [RequireComponent(typeof(ItemExporterComponent))]
    [RequireComponent(typeof(ItemSystemComponent))]
    [RequireComponent(typeof(ItemSysFilterComponent))]
    public class ItemExporterObject : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item System Exporter"); } }

        public virtual System.Type RepresentedItemType { get { return typeof(ItemExporterItem); } }

        static ItemExporterObject()
        {
            var exporterOccupancy = new List<BlockOccupancy>();
            // The slot sits at the origin, so the ItemPipeCon offset looked up in Initialize is
            // the object's own block.
            exporterOccupancy.Add(new BlockOccupancy(new Vector3i(0, 0, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177e-07f, 2.634179e-07f, 0.7071065f), "ItemPipeCon"));
            WorldObject.AddOccupancy(typeof(ItemExporterObject), exporterOccupancy);
        }

        /// <summary>
        /// Unlike the core and the power connector, this object uses ItemPipeUserComponent with the
        /// consumption setting, a latency of 0.8 and no onFound callback. The ItemExportModule must
        /// be set before QuantityPerItem is read, because that property casts curModule to this
        /// type.
        /// </summary>
        protected override void Initialize()
        {
            //my item pipe
            this.GetComponent<ItemPipeUserComponent>().Setup(typeof(ItemSysItem), Settings.exporterEnergyConsumption, NamedOccupancyOffset("ItemPipeCon"), latency: 0.8f, onFound: null);

            //my filter
            this.GetComponent<ItemSysFilterComponent>().Initialize(1);

            //my link
            this.GetComponent<LinkComponent>().Initialize(0);

            //my item network
            this.GetComponent<ItemSystemComponent>().Initialize(new ItemExportModule(this, 1));  
        }

        public override void Destroy()
        {
            // Only defers to the base teardown. Unlike the core, it makes no ItemSystemCore call.
            base.Destroy();
        }
    }
}
