/*
 * Provides a storage component backed by an ItemSysInventory of the Default type, exposed to
 * StorageComponent through the overridden Inventory property. Initialize builds Storage once,
 * optionally with a weight limit. The add, remove and set methods resize it and do nothing while
 * Storage is null, so they only work after initialization. SetInventory reaches a target stack
 * count by adding or removing the gap. Clicks on the component produce no interaction.
 */
using Eco.Core.Controller;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Simulation.Types;
using Eco.Shared.Utils;
using System.Linq;
using Eco.Shared.Localization;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Objects;
using Eco.Shared.Serialization;
using Eco.Gameplay.Occupancy;
using Eco.Shared;
using ModUtils;


namespace ItemSystem
{
    [Serialized]
    public class ItemSysStorageAccessComponent : StorageComponent
    {
        public ItemSysInventory Storage { get; private set; }

        [SyncToView]
        public override Inventory Inventory => this.Storage;


        public ItemSysStorageAccessComponent() { }

        public ItemSysStorageAccessComponent(int numSlots) { Initialize(numSlots); }
        public ItemSysStorageAccessComponent(int numSlots, int maxWeight) { Initialize(numSlots, maxWeight); }

        public override void Initialize()
        {
            base.Initialize();
            // Zero is passed as the slot count; an inventory created earlier by a sized
            // constructor is left in place.
            Initialize(0);
        }

        public void Initialize(int numSlots, int maxWeight)
        {
            this.Initialize(numSlots);
            // The weight limit is applied after the slot-count call so that it has a non-null
            // inventory to attach to.
            WeightRestriction.Add(this.Storage, maxWeight);
        }

        public void Initialize(int numSlots)
        {
            // Only the first call creates the inventory; later calls keep it and ignore their slot
            // count.
            if (this.Storage == null)
                Storage = new ItemSysInventory(numSlots, this.Parent, ItemSysInventory.ItemInventoryType.Default);
        }

        /// <summary>Add a stack to the bottom of the storage list.</summary>
        public void AddInventory(int numSlots)
        {
            if (this.Storage == null)
                return;
            this.Storage.AddInventory(numSlots);
        }

        /// <summary>Remove a stack from the bottom of the storage list.</summary>
        public void RemoveInventory(int numSlots)
        {
            if (this.Storage == null)
                return;
            this.Storage.RemoveInventory(numSlots);
        }

        public void SetInventory(int numSlots)
        {
            if (this.Storage == null)
                return;

            // Example: 2 stacks with a target of 6 adds four; 6 with a target of 2 removes four
            // through RemoveInventory.
            if (this.Storage.NumStacks > numSlots)
                RemoveInventory(this.Storage.NumStacks - numSlots);
            
            else if (this.Storage.NumStacks < numSlots) 
                this.Storage.AddInventory(numSlots - this.Storage.NumStacks);

        }

        public override InteractResult OnActRight(InteractionContext context)
        {
            // Right-click returns NoOp and changes nothing.
            return InteractResult.NoOp;
        }

        public override InteractResult OnActLeft(InteractionContext context)
        {
            // Left-click logs a debug message and otherwise does nothing.
            debug.PrintDebugLine("On act left called on accessor storage component");
            return InteractResult.NoOp;
        }
    }
}
