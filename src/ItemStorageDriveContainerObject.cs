/*
 * Defines a placeable drive container that joins the item system, and the settings component that
 * edits it. A static constructor sets the blocks the object occupies. Initialize connects the
 * pipe, storage, filter and item-system components. Drive changes and on/off changes drive the
 * object's animations. The settings component stores nothing itself: each property reads and
 * writes through the item system's current module.
 */
using System;
using System.Collections.Generic;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Components.VehicleModules;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Pipes.PipeComponents;
using Eco.Shared.Math;
using Eco.Gameplay.Players;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Gameplay.GameActions;
using Eco.Core.Controller;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Items.Recipes;
using Eco.Shared.Utils;
using Eco.Gameplay.Skills;

namespace ItemSystem
{
    /// <summary>
    /// Initialize fetches several of these required components with GetComponent, so removing one
    /// of these attributes breaks setup.
    /// </summary>
    [Serialized]
    [RequireComponent(typeof(OnOffComponent))]
    [RequireComponent(typeof(AttachmentComponent))]
    [RequireComponent(typeof(PropertyAuthComponent))]
    [RequireComponent(typeof(StatusComponent))]
    [RequireComponent(typeof(MustBeOwnedComponent))]
    [RequireComponent(typeof(ItemPipeUserComponent))]
    [RequireComponent(typeof(ItemSystemComponent))]
    [RequireComponent(typeof(ItemStorageContainerComponent))]
    [RequireComponent(typeof(ItemStorageDriveContainerComponent))]
    [RequireComponent(typeof(ItemSysFilterComponent))]
    public class ItemStorageDriveContainerObject : WorldObject, IRepresentsItem
    {
        public override LocString DisplayName { get { return Localizer.DoStr("Item Storage Drive Container"); } }
        public virtual Type RepresentedItemType { get { return typeof(ItemStorageDriveContainerItem); } }

        static ItemStorageDriveContainerObject()
        {
            // Besides its base block, the object claims the block directly above it as a pipe slot
            // named ItemPipeCon. Initialize looks up that name to find the pipe connection point.
            AddOccupancy(typeof(ItemStorageDriveContainerObject), new List<BlockOccupancy>(){
                new BlockOccupancy(new Vector3i(0, 1, 0), typeof(IPipeSlotBlock), new Quaternion(-0.7071071f, 2.634177e-07f, 2.634179e-07f, 0.7071065f), "ItemPipeCon"),
                new BlockOccupancy(new Vector3i(0, 0, 0)),
            });
        }

        protected override void Initialize()
        {
            this.GetComponent<ItemPipeUserComponent>().Setup(typeof(ItemSysItem), Settings.driveContainerEnergyConsumption, this.NamedOccupancyOffset("ItemPipeCon"), 0.8f);
            var itemStorageContainerComponent = this.GetComponent<ItemStorageContainerComponent>();
            itemStorageContainerComponent.Initialize(10);
            // The storage component reports each drive insertion or removal through this callback,
            // which keeps the rack animation in step with the drives.
            itemStorageContainerComponent.OnDriveChanged.Add(OnDriveChanged);
            this.GetComponent<ItemSysFilterComponent>().Initialize(1);
            OnOperatingChange.Add(OnOperatingChangeAnimation);
            // The connector module keeps a reference to this object and becomes the item system's
            // current module, which the settings component casts and uses.
            this.GetComponent<ItemSystemComponent>().Initialize(new storageItemConnectorModule(this));
        }

        public override void Destroy()
        {
            base.Destroy();
        }
        private void OnOperatingChangeAnimation()
        {
            this.SetAnimatedState("Running", operating);
        }

        private void OnDriveChanged(int driveNum, bool driveAdded)
        {
            // For example, driveNum 3 with driveAdded true turns the "Rack3Tier1" animation state
            // on.
            string driveString = $"Rack{ driveNum }Tier1";
            this.SetAnimatedState(driveString, driveAdded);
        }
    }

    [Serialized]
    [AutogenClass]
    [LocDisplayName("Settings")]
    public class ItemStorageDriveContainerComponent : WorldObjectComponent
    {

        [NegativeAllowed]
        [SyncToView]
        [Autogen]
        [AutoRPC]
        public float Priority
        {
            // Both accessors require the current module to implement IStorageConnection, or the
            // explicit cast throws. The setter truncates toward zero, so 2.7 is stored as 2 and
            // -1.5 as -1.
            get { return ((IStorageConnection)Parent.GetComponent<ItemSystemComponent>().curModule).getPriority(); }
            set { ((IStorageConnection)Parent.GetComponent<ItemSystemComponent>().curModule).setPriority((int)value); }
        }

        [NegativeAllowed]
        [SyncToView]
        [Autogen]
        [AutoRPC]
        public float FilterIsWhitelist
        {
            // This float stands in for a flag: the getter returns only 1 or 0, and the setter
            // treats any nonzero value, such as -1 or 0.5, as whitelist.
            get { return ((storageItemConnectorModule)Parent.GetComponent<ItemSystemComponent>().curModule).isWhitelist ? 1f : 0f; }
            set { ((storageItemConnectorModule)Parent.GetComponent<ItemSystemComponent>().curModule).isWhitelist = value != 0f; }
        }
    }
}
