using Eco.Gameplay.Items;
using Eco.Shared.Serialization;

//Really just a class to hold the inventory, not doing anything else interesting here

namespace ItemSystem
{
    [Serialized]
    class containerInventory : LimitedInventory
    {
        /// <summary>
        /// The parameterless constructor serves deserialization. The other passes numStacks to
        /// LimitedInventory.
        /// </summary>
        containerInventory() { }
        public containerInventory(int numStacks) : base(numStacks) {}
    }
}
