/*
 * Supplies a storage component whose inventory is a new one-slot ItemSysInventory owned by the
 * given world object. It can also keep a reference to another storage component, which it only
 * stores and never reads.
 */
using Eco.Shared.Serialization;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Minimap;
using Eco.Shared.Localization;

//Dummy storage component, exists to prevent errors with builder

namespace ItemSystem
{
    [Serialized]
    public class DummyStorageComponentComponent : StorageComponent
    {
        public StorageComponent realComponent { get; private set; }

        private Inventory _inventory;

        public override Inventory Inventory { get { return _inventory; } }

        public DummyStorageComponentComponent(WorldObject parent, StorageComponent realComponent = null)
        {
            this.realComponent = realComponent;
            // The inventory is built in the constructor, so Inventory is never null after
            // construction.
            this._inventory = new ItemSysInventory(1, parent);
        }
    }
}
