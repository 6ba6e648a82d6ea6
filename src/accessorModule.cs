using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Core.Utils;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Wires;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Types;
using Eco.Simulation.Time;
using Eco.World;
using Eco.World.Blocks;

//This module attaches to any mod that will be connected to the rest of the mod. 

namespace ItemSystem
{
    [Serialized]
    class accessorModule : ItemSystemModule, IAccessConnection
    {
        /// <summary>
        /// This parameterless constructor is used for deserialization.
        /// </summary>
        accessorModule() { }

        //calls the base constructor (abstract class).
        public accessorModule(WorldObject parent) : base(parent) { }

        protected override void OnBlockUpdate()
        {
            base.OnBlockUpdate();
            // The connected view is rebuilt after every block update.
            this.UpdateConnected();
        }
        //i have no clue what the quantity argument does.
        //but I've left it in just in case
        public int AddItems(ItemStack items, int quantity = -1)
        {
            // Without a core, or while the parent is not operating, nothing moves and 0 is
            // returned. The quantity argument is passed to the core unchanged.
            if (systemCore != null && parentWorldObject.Operating)
            {
                return systemCore.AddItems(items, quantity);
            }
            return 0;
        }
        //i have no clue what the quantity argument does.
        //but I've left it in just in case
        public int AddItems(Item item, int quantity)
        {
            if (systemCore != null && parentWorldObject.Operating)
            {
                return systemCore.AddItems(item, quantity);
            }
            return 0;
        }

        public List<StorageComponent> GetSortedConnectedStorage(Type itemType = null)
        {
            if (systemCore != null && parentWorldObject.Operating)
            {
                return systemCore.getConnectedStorage(itemType);
            }
            // A fresh empty list is returned rather than null, so callers can always iterate the
            // result.
            return new List<StorageComponent>();
        }

        public List<StorageComponent> GetSortedConnectedStorage(Stackable stackable)
        {
            if (systemCore != null && parentWorldObject.Operating)
            {
                return systemCore.getConnectedStorage(stackable);
            }
            return new List<StorageComponent>();
        }

        public int RemoveItems(ItemStack items, out Item uniqueItem, int quantity = -1)
        {
            if (systemCore != null && parentWorldObject.Operating)
            {
                return systemCore.RemoveItems(items, out uniqueItem, quantity);
            }
            // The out parameter must be set on every path, so it is null when nothing was removed.
            uniqueItem = null;
            return 0;
        }

        public int RemoveItems(Item item, out Item uniqueItem, int quantity)
        {
            if (systemCore != null && parentWorldObject.Operating)
            {
                return systemCore.RemoveItems(item, out uniqueItem, quantity);
            }
            uniqueItem = null;
            return 0;
        }

        public override void UpdateConnected (CoreModule callingModule = null)
        {
            base.UpdateConnected(callingModule);

            //should only trigger for non cores so only connected devices will be affected by the following logic.

            ItemSysStorageAccessComponent curStorage = parentWorldObject.GetComponent<ItemSysStorageAccessComponent>();
            // This runs before the early return, so it happens whether or not a core is connected.
            curStorage.SetInventory(0);

            //step 1. check if no storage system 
            //or the world object is deleted
            if (systemCore == null || !parentWorldObject.Operating)
            {

                // The change is signalled with a null user so the view also updates when no core
                // is connected.
                curStorage.Inventory.OnChanged.Invoke(null);



                return;
            }

            

            //stepwise removing and storing all of the items
            foreach (var curPair in systemCore.getItemsInSystem().OrderBy(curPair => - curPair.Value))
            {
                //storage pointer               
                curStorage.AddInventory(1);

                // Every empty stack takes the current item. This relies on the stack added just
                // above being the only empty one.
                foreach (ItemStack curStack in curStorage.Inventory.Stacks)
                {

                    if (curStack.Empty())
                    {
                        ChangedStack curNewStack = new ChangedStack();
                        curNewStack.Item = curPair.Key;
                        curNewStack.Quantity = curPair.Value;
                        curStack.Modify(curNewStack);
                    }
                }

            }

            // After the loop one more stack is added and left empty.
            curStorage.AddInventory(1);

            // The change is signalled once, after every stack has been filled.
            parentWorldObject.GetComponent<ItemSysStorageAccessComponent>().Inventory.OnChanged.Invoke(null);

        }

    }
}
