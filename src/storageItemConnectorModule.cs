/*
 * Exposes the storage drives placed in the parent's ItemStorageContainerComponent to the item
 * system, with its own item filter and a priority. The filter is a set of item types used as a
 * whitelist or a blacklist. itemFilterPassable either tests a type directly or, unless
 * mustExactMatch is set, checks whether the item encompasses any filtered type. A change to the
 * filter, its mode or the match flag rebuilds the display stacks in ItemSysFilterComponent and
 * signals an inventory update, and so does a priority change. CompareTo orders connectors by
 * ascending priority.
 */
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Shared.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ItemSystem
{
	[Eco.Shared.Serialization.Serialized]
	class storageItemConnectorModule : ItemSystemModule, IStorageConnection, IComparable, ICustomFilter
	{
		/// <summary>
		/// Fetched in Initialize, which throws when the parent lacks this component.
		/// </summary>
		private ItemStorageContainerComponent storageComponent;
		[Eco.Shared.Serialization.Serialized]
		private int priority;

		[Eco.Shared.Serialization.Serialized]
		private bool _isWhitelist;
		/// <summary>
		/// Setting a different value rebuilds the filter display; setting the same value does
		/// nothing.
		/// </summary>
		public bool isWhitelist { 
			get { return _isWhitelist;} 
			set { 
				if( _isWhitelist != value) { 
					_isWhitelist = value;
					updateFilterInventory();
				}
			} 
		}

		[Eco.Shared.Serialization.Serialized]
		private bool _mustExactMatch;
		/// <summary>
		/// Like isWhitelist, a change rebuilds the filter display; it decides which
		/// itemFilterPassable check applies to a Stackable.
		/// </summary>
		public bool mustExactMatch {
			get { return _mustExactMatch;} 
			set { 
				if( _mustExactMatch != value) { 
					_mustExactMatch = value;
					updateFilterInventory();
				}
			} 
		}


	[Eco.Shared.Serialization.Serialized, Eco.Shared.Serialization.ThreadSafe]
		private HashSet<Type> filter = new HashSet<Type>();
		/// <summary>
		/// Guards filter in the edit methods, the rebuild and the encompass scan; the lock is
		/// reentrant, so Initialize can hold it while calling updateFilterInventory.
		/// </summary>
		private object filterLock = new object();

		public storageItemConnectorModule() : base() { } // For serialization
		public storageItemConnectorModule(WorldObject parent) : base(parent)
		{
			parentWorldObject.OnEnableChange.Add(() => OnBlockUpdate());
		}
		public override void Initialize()
		{
			base.Initialize();
			storageComponent = parentWorldObject.GetComponent<ItemStorageContainerComponent>();
			if (storageComponent == null) { throw new Exception("Worldobject does not contain ItemStorageContainerComponent"); }
			storageComponent.Inventory.OnChanged.Add((user => OnInventoryUpdate()));
			parentWorldObject.OnEnableChange.Add(() => OnBlockUpdate());
			lock (filterLock) { updateFilterInventory(); }
		}

		/// <summary>
		/// Example with filter {A}: a whitelist passes A and refuses B, and a blacklist does the
		/// reverse.
		/// </summary>
		public bool itemFilterPassable(Type item)
		{
			if (isWhitelist)
			{
				return filter.Contains(item);
			}
			else
			{
				return (filter.Contains(item) == false);
			}
		}
		/// <summary>
		/// Without exact matching, the item passes a whitelist if it encompasses any filtered type,
		/// and a blacklist only if it encompasses none; the scan stops at the first hit.
		/// </summary>
		public bool itemFilterPassable(Stackable item)
		{
			if (mustExactMatch)
			{
				// Exact matching treats the Stackable as an Item and defers to the type overload.
				return itemFilterPassable((item as Item).Type);
			}
			bool filterContains = false;
			lock (filterLock)
			{
				foreach (var curType in filter)
				{
					if (item.Encompasses(curType) == true)
					{
						filterContains = true;
						break;
					}
				}
			}
			if (isWhitelist) { return filterContains; }
			return (filterContains == false);
		}
		public void addFilteredItem(Type itemType)
		{
			lock (filterLock)
			{
				filter.Add(itemType);
			}
			updateFilterInventory();
		}
		public void removeFilteredItem(Type itemType)
		{
			lock (filterLock)
			{
				filter.Remove(itemType);
			}
			updateFilterInventory();
		}

		/// <summary>
		/// Rebuilds ItemSysFilterComponent as one single-item stack per filtered type, in set
		/// order, followed by one empty stack, then raises OnInventoryUpdate.
		/// </summary>
		private void updateFilterInventory() {
			lock (filterLock)
			{
				ItemSysFilterComponent filterComponent = parentWorldObject.GetComponent<ItemSysFilterComponent>();
				filterComponent.SetInventory(0);
				foreach (var curItem in filter) {
					filterComponent.AddInventory(1);
					foreach (var curStack in filterComponent.Inventory.Stacks) {
						if (curStack.Empty()) {
							ItemStack itemStack = new ItemStack(curItem, 1);
							ChangedStack cStack = new ChangedStack() { Item = itemStack.Item, Quantity = 1 };
							curStack.Modify(cStack);
						}
					}
				}
				filterComponent.AddInventory(1);
			}
			OnInventoryUpdate();
		}

		public int getPriority()
		{
			return priority;
		}
		/// <summary>
		/// Any int is stored as given; the inventory update lets listeners see the new priority.
		/// </summary>
		public void setPriority(int value)
		{
			priority = value;
			OnInventoryUpdate();
		}
		/// <summary>
		/// A disabled parent yields an empty list; otherwise each stack holding a StorageDriveItem
		/// contributes that drive's storage, in slot order.
		/// </summary>
		public List<StorageComponent> GetStorage()
		{
			List<StorageComponent> results = new List<StorageComponent>();
			if (parentWorldObject.Enabled == false) {return results;}
			foreach (var curStack in storageComponent.Inventory.Stacks) {
				if (curStack is not null && curStack.Item is StorageDriveItem) {
					results.Add(((StorageDriveItem)curStack.Item).getStorage());
				}
			}
			return results;
		}
		public override void UpdateConnected(CoreModule callingModule = null)
		{
			base.UpdateConnected(callingModule);
		}

		/// <summary>
		/// Objects that are not connectors compare as equal; otherwise a lower priority sorts
		/// first, so priorities 5 and 1 sort as 1, 5.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is not storageItemConnectorModule) { return 0; }
			return priority.CompareTo(((storageItemConnectorModule)obj).getPriority());
		}

	}
}
