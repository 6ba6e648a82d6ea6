/*
 * Defines the abstract base for item-system modules, each holding a parent world object and a
 * CoreModule reference. Initialize clears the core and subscribes OnBlockUpdate to the parent's
 * operating-change event, so parentWorldObject must be set before Initialize runs. When the
 * operating state changes, OnBlockUpdate searches the outputs connected to the parent's input pipe
 * and passes the update to the first core module it finds; if none is found, it clears systemCore.
 * Inventory, item and availability calls reach systemCore only while it is set and the parent is
 * operating.
 */
using Eco.Core.Controller;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Occupancy;
using Eco.Gameplay.Players;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using ModUtils;

namespace ItemSystem
{
    [Serialized]
    public abstract class ItemSystemModule
    {
        public CoreModule systemCore;

        public WorldObject parentWorldObject { get; set; }


        protected ItemSystemModule()
        {
            systemCore = null;
        }
        
        public ItemSystemModule(WorldObject parent)
        {
            systemCore = null;
            parentWorldObject = parent;
        }

        public virtual void Initialize()
        {
            systemCore = null;
            parentWorldObject.OnOperatingChange.Add(OnBlockUpdate);
        }
        protected virtual void OnBlockUpdate()
        {
            // Objects without an ItemPipeUserComponent have no input pipe to search, so systemCore
            // is left as it is.
            if (!parentWorldObject.HasComponent<ItemPipeUserComponent>())
            {
                return;
            }

            bool coreFound = false;
            foreach (IWireOutput block in parentWorldObject.GetComponent<ItemPipeUserComponent>().InputPipe.ConnectedOutputs)
            {
                
                // The module is read from the ItemSystemComponent on the object behind each
                // connected output.
                var module = ((ItemSystemComponent)block.parentObject.GetComponent(typeof(ItemSystemComponent))).curModule;
                if (module is CoreModule coreModule)
                {

                    coreFound = true;
                    coreModule.OnBlockUpdate();
                    // The search stops at the first core, so when several cores are connected only
                    // one is notified.
                    break;
                }

            }

            // With no core among the connections, the link is dropped and later forwarding calls
            // do nothing.
            if (!coreFound)
                systemCore = null;

        }
        protected virtual void OnInventoryUpdate(StorageComponent storage = null)
        {
            if (systemCore != null && parentWorldObject.Operating)
                systemCore.OnInventoryUpdate(storage);
        }
        protected virtual void OnItemsUpdate()
        {
            if (systemCore != null && parentWorldObject.Operating)
                systemCore.OnItemsUpdate();
        }
        public virtual int numberAvailableInSystems(Item item)
        {
            // A module with no core, or whose parent is not operating, reports zero of any item.
            if (systemCore == null || !parentWorldObject.Operating)
                return 0;
            
            return systemCore.numberAvailableInSystems(item);
        }

        public virtual bool CheckAuth(User user)
        {
            // The base module grants access to every user.
            return true;
        }

        public virtual void UpdateConnected(CoreModule callingModule = null)
        {
            // A null caller leaves the current core in place instead of clearing it.
            if (callingModule != null)
                systemCore = callingModule;
        }

        public virtual void Tick()
        {
        }
        
    }
}
