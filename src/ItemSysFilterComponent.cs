/*
 * Provides a storage component whose inventory is an ItemSysInventory of the Filter type, handed
 * to the base StorageComponent through the overridden Inventory property. Storage is created only
 * once, by Initialize. Until then, every resize method returns without doing anything, so
 * Initialize must run before AddInventory, RemoveInventory or SetInventory take effect.
 * SetInventory compares the current stack count with a target and adds or removes the difference.
 * Both click interactions return NoOp.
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
    public class ItemSysFilterComponent : StorageComponent
    {
        public ItemSysInventory Storage { get; private set; }

        [SyncToView]
        public override Inventory Inventory => this.Storage;


        public ItemSysFilterComponent() { }


        public ItemSysFilterComponent(int numSlots) { Initialize(numSlots); }
        public ItemSysFilterComponent(int numSlots, int maxWeight) { Initialize(numSlots, maxWeight); }

        public override void Initialize()
        {
            base.Initialize();
            // The parameterless path always requests zero slots. If a sized constructor already
            // created Storage, this call changes nothing.
            Initialize(0);
        }

        public void Initialize(int numSlots, int maxWeight)
        {
            this.Initialize(numSlots);
            // Runs after the slot-count overload so that Storage is non-null when the weight
            // restriction is attached to it.
            WeightRestriction.Add(this.Storage, maxWeight);
        }

        public void Initialize(int numSlots)
        {
            // This guard makes repeated initialization keep the first inventory and ignore any
            // later slot count.
            if (this.Storage == null)
                Storage = new ItemSysInventory(numSlots, this.Parent, ItemSysInventory.ItemInventoryType.Filter);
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

            // Example: with 5 stacks and a target of 3, two stacks are removed; with 5 and a
            // target of 8, three are added; equal counts change nothing.
            if (this.Storage.NumStacks > numSlots)
                RemoveInventory(this.Storage.NumStacks - numSlots);
            
            else if (this.Storage.NumStacks < numSlots) 
                this.Storage.AddInventory(numSlots - this.Storage.NumStacks);

        }

        public override InteractResult OnActRight(InteractionContext context)
        {
            // Right-click is consumed as a no-op, so the component starts no interaction of its
            // own.
            return InteractResult.NoOp;
        }

        public override InteractResult OnActLeft(InteractionContext context)
        {
            // Left-click only writes a debug line before returning NoOp.
            debug.PrintDebugLine("On act left called on filter component");
            return InteractResult.NoOp;
        }
    }
}
