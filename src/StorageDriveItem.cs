/*
 * Defines a single-stack item that carries its own storage component and reports the weight and
 * pollution of the items inside it. Weight is the configured empty weight plus the weight of each
 * non-empty stack. countStacks recomputes it whenever the inner inventory signals a change.
 * Initialization registers one change handler, and the first call to getStorage or getWeight
 * registers a second handler and recounts. Pollution is summed over stacks of block items whose
 * origin block pollutes ground: for each, that block's amount times the stack quantity.
 */
using Eco.Core.Items;
using Eco.Gameplay.Components;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Housing;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Types;
using Eco.World.Blocks;
using System.ComponentModel;

//Storage Drive class, holds storage items.

namespace ItemSystem
{
    [MaxStackSize(1)]
    [Serialized]
    [Category("Hidden")]
    public class StorageDriveItem : Item, IDynamicWeight, IPollutingItem
    {
        public int allStackCount { get; private set; }
        public int usedStackCount { get; private set; }
        /// <summary>
        /// Example: a drive with 4 slots, 1 of them filled, reports 3 empty.
        /// </summary>
        public int emptyStackCount { get { return allStackCount - usedStackCount; } }


        [Serialized] private ItemStorageComponent storage;
        private float inventoryWeight;

        [Serialized] private int dryWeight; // weight with no disks, set in intializeInternal()

        private bool isInitialized;



        /// <summary>
        /// No storage is created here, so Initialize must be called before getStorage, getWeight or
        /// getPollution, unless storage is restored from its serialized field.
        /// </summary>
        public StorageDriveItem()
        {
            isInitialized = false;

        }
        public StorageDriveItem(int numStacks, int emptyWeight)
        {
            intializeInternal(numStacks, emptyWeight);
        }

        public void Initialize(int numStacks, int emptyWeight)
        {
            intializeInternal(numStacks, emptyWeight);
        }

        //is purely based off of how many custom items the storage item can hold
        private void intializeInternal(int numStacks, int emptyWeight)
        {
            this.storage = new ItemStorageComponent(numStacks);
            // Recounting on each change keeps the stack counts and weight in step with the
            // inventory.
            this.storage.Inventory.OnChanged.AddUnique(user => { this.countStacks(); });
            this.dryWeight = emptyWeight;
            this.countStacks();
            // Clearing the flag makes the next getStorage or getWeight call run initializeFinal.
            this.isInitialized = false;

        }

        //same thing as above, add a counter after initialization to see when everything is finished initializing
        private void initializeFinal()
        {
            //if this hasnt been fully initialized yet, add a counter to see when it is.
            if (!this.isInitialized)
            {
                // This handler is registered with Add, alongside the one added by
                // intializeInternal.
                this.storage.Inventory.OnChanged.Add(user => { this.countStacks(); });
                this.countStacks();
                this.isInitialized = true;
            }
        }


        public StorageComponent getStorage()
        {
            initializeFinal();
            return this.storage;
        }

        public int getWeight()
        {
            initializeFinal();
            // The cast truncates toward zero, so a weight of 12.7 is returned as 12.
            return (int)this.inventoryWeight;
        }

        private void countStacks()
        {
            int numTotal = 0;
            int numFull = 0;
            float loadedWeight = 0f;
            foreach (ItemStack curStack in this.storage.Inventory.Stacks)
            {
                numTotal++;
                if (!curStack.Empty())
                {
                    numFull++;
                    // Empty stacks count toward the total only and add no weight.
                    loadedWeight += curStack.Weight;
                }
            }
            this.allStackCount = numTotal;
            this.usedStackCount = numFull;
            // Example: stacks weighing 300 and 200 with a dry weight of 1000 give 1500.
            this.inventoryWeight = loadedWeight + this.dryWeight;
        }

        public float getPollution()
        {
            float totalPollution = 0;
            foreach (ItemStack curStack in storage.Inventory.NonEmptyStacks){
                // Only block items whose origin block type has PolluteGround contribute. For
                // example, an amount of 0.5 with quantity 10 adds 5.
                if (curStack.Item is BlockItem && Block.Is<PolluteGround>(((BlockItem)curStack.Item).OriginType)) {
                    totalPollution += Block.Get<PolluteGround>(((BlockItem)curStack.Item).OriginType).Amount * curStack.Quantity;
                }
            }
            return totalPollution;
        }

    }
}
