/*
 * Wraps a containerInventory with a fixed number of slots inside a serialized storage component
 * and exposes it through the overridden Inventory property.
 */
using Eco.Gameplay.Items;
using Eco.Shared.Serialization;
using Eco.Gameplay.Components;
using Eco.Gameplay.Objects;

//Yeah, it holds the inventory

namespace ItemSystem
{
    [Serialized]
    class ItemStorageComponent : StorageComponent
    {
        [Serialized]
        private containerInventory _inventory;
        /// <summary>
        /// Leaves _inventory null, so Inventory returns null unless the serialized field is
        /// restored.
        /// </summary>
        ItemStorageComponent() { }
        public override Inventory Inventory
        {
            get { return _inventory; }
        }
        public ItemStorageComponent(int stacks)
		{
            _inventory = new containerInventory(stacks);
		}
    }
}
