namespace ItemSystem
{
    using Eco.Gameplay.Components;
    using Eco.Gameplay.Items;
    using System;
    using System.Collections.Generic;

    //abstract interface of all connections which can move items between storages
    internal interface IStorageConnection : IComparable
    {
        /// <summary>
        /// Connections are ordered by this value when choosing storage.
        /// </summary>
        int getPriority();
        void setPriority(int value);

        List<StorageComponent> GetStorage();
        /// <summary>
        /// True when the filter lets this item type through the connection.
        /// </summary>
        bool itemFilterPassable(Type item);
        bool itemFilterPassable(Stackable item);
    }

    //abstract interface of all connections which can transfer items
    internal interface IAccessConnection
    {
        /// <summary>
        /// A quantity of -1 stands for the whole stack; the return value is the number of items
        /// moved.
        /// </summary>
        int AddItems(ItemStack items, int quantity = -1);
        int AddItems(Item item, int quantity);
        int RemoveItems(ItemStack items, out Item uniqueItem, int quantity = -1);
        int RemoveItems(Item item, out Item uniqueItem, int quantity);
        /// <summary>
        /// Storages reachable from this connection in priority order, optionally limited to those
        /// whose filter passes the given type.
        /// </summary>
        List<StorageComponent> GetSortedConnectedStorage(Type itemType = null);
        List<StorageComponent> GetSortedConnectedStorage(Stackable stackable);
    }
}
