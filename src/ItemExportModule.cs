/*
 * Keeps linked inventories stocked with chosen item types by pulling them out of the item system
 * on a timer. The filter maps each item type to a target count, and every entry uses
 * numberToStock, which is written into new and existing entries alike. Tick runs at most once per
 * tickRate seconds and works on a copy of the filter. For each type below its target, it asks
 * systemCore how many exist, limits that to the shortfall and to what the linked inventories can
 * take, then removes that many from the system and adds them. Each filter edit also rebuilds one
 * display stack per type in ItemSysFilterComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Core.Systems;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Items;
using Eco.Shared.Serialization;
using Eco.Gameplay.Objects;
using Eco.Shared.Utils;
using Eco.Gameplay.Components;
using Eco.Gameplay.DynamicValues;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Components.Auth;
using Eco.Core.PropertyHandling;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Pipes.Gases;
using Eco.Gameplay.Players;
using Eco.Gameplay.Housing;
using Eco.Shared.Math;
using Eco.Core.Plugins;
using Eco.Core.Plugins.Interfaces;
using Eco.World;
using Eco.Core.Utils;
using Eco.World.Blocks;
using Eco.Core;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Shared.Localization;
using Eco.Gameplay.Economy;
using Eco.Simulation;
using Eco.Simulation.Time;
using Eco.Simulation.Groups;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Environment;
using Eco.Simulation.Types;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Plugins;
using Eco.World.Config;
using Eco.Gameplay.DynamicValues;
using ModUtils;

namespace ItemSystem
{
	[Eco.Shared.Serialization.Serialized]
	class ItemExportModule : ItemSystemModule, ICustomFilter
	{
		/// <summary>
		/// Not serialized; Initialize recomputes it from the world clock after loading.
		/// </summary>
		private double nextTickTime;
		[Eco.Shared.Serialization.Serialized]
		private double tickRate;
		[Eco.Shared.Serialization.Serialized]
		private int _numberToStock = 0;
		/// <summary>
		/// Target count applied to every filtered type; assigning the current value does nothing,
		/// and any other value overwrites all existing entries.
		/// </summary>
		public int numberToStock
		{
			get {return _numberToStock;}
			set { 
				if( numberToStock == value) { return;}
				_numberToStock = value;
				lock (filterLock) {
					// The keys are copied to a list first, so the loop does not enumerate the
					// dictionary it writes into.
					foreach(var curItem in new List<Type>(filter.Keys)) {
						filter[curItem] = _numberToStock;
					}
				}
			}
		}
	[Eco.Shared.Serialization.Serialized, Eco.Shared.Serialization.ThreadSafe]
		private Dictionary<Type, int> filter = new Dictionary<Type, int>();
		/// <summary>
		/// Guards filter for each read and write in this class; the lock is reentrant, so
		/// Initialize can call updateFilterInventory while already holding it.
		/// </summary>
		private object filterLock = new object();
		// For Serialization only
		private ItemExportModule() { }

		public ItemExportModule(WorldObject parent, double secondsPerTick) : base(parent)
		{
			var parentLink = parent.GetComponent<LinkComponent>();
			parentLink.OnInventoryContentsChanged.Add(OnItemsUpdate);
			parentLink.OnLinked.Add(OnInventoryUpdate);
			parentLink.OnDelinked.Add(OnInventoryUpdate);
			filter = new Dictionary<Type, int>();
			tickRate = secondsPerTick;
			// The first export can happen one full tickRate after the module is created.
			nextTickTime = WorldTime.Seconds + tickRate;
			_numberToStock = 1;
		}

		public override void Initialize()
		{
			base.Initialize();
			LinkComponent parentLink = parentWorldObject.GetComponent<LinkComponent>();
			parentLink.OnInventoryContentsChanged.Add(OnItemsUpdate);
			parentLink.OnLinked.Add(OnInventoryUpdate);
			parentLink.OnDelinked.Add(OnInventoryUpdate);
			nextTickTime = WorldTime.Seconds + tickRate;
			lock (filterLock) { updateFilterInventory(); }
		}

		public void addFilteredItem(Type itemType)
		{
			lock (filterLock)
			{
				// A type already present keeps its count; a new type starts at the current
				// numberToStock.
				if (filter.ContainsKey(itemType) == false) { filter.Add(itemType, numberToStock); }
			}
			updateFilterInventory();
		}
		public void removeFilteredItem(Type itemType)
		{
			lock (filterLock)
			{
				if (filter.ContainsKey(itemType)) { filter.Remove(itemType); }
			}
			updateFilterInventory();
		}

		/// <summary>
		/// Rebuilds ItemSysFilterComponent's inventory as one stack per filtered type, each holding
		/// a single item of that type, followed by one empty stack; with two types the component
		/// ends with three stacks, and the last one is empty.
		/// </summary>
		private void updateFilterInventory()
		{
			lock (filterLock)
			{
				ItemSysFilterComponent filterComponent = parentWorldObject.GetComponent<ItemSysFilterComponent>();
				filterComponent.SetInventory(0);
				foreach (var curFilter in filter) {
					Type curItem = curFilter.Key;
					// The stack just added is the only empty one at this point, so the inner loop
					// fills only that stack with one item of curItem.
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
		public override void Tick()
		{
			// The schedule advances before the core and operating checks, so a module without a
			// core or not operating still waits a full tickRate before it tries again.
			double newTime = Eco.Core.IoC.ServiceHolder<Eco.Gameplay.Objects.IWorldObjectManager>.Obj.TickStartTime;
			if (newTime < nextTickTime) { return; }
			nextTickTime = newTime + tickRate;
			if (systemCore == null || parentWorldObject.Operating == false) { return; }
			// Items are added to this collection of linked inventories, which is sorted using the
			// object's owners.
			InventoryCollection targetInv = parentWorldObject.GetComponent<LinkComponent>().GetSortedLinkedInventories(parentWorldObject.Owners);
			// The entries are copied under the lock, so filter edits during the export are safe.
			Dictionary<Type, int> curFilters;
			lock (filterLock) { curFilters = new Dictionary<Type, int>(filter); }
			foreach (var curFilter in curFilters) {
				Type targetType = curFilter.Key;
				Item targetItemType = Item.Get(targetType);
				int curAmount = targetInv.TotalNumberOfItems(targetType);
				// Example: target 5, 2 already linked, 10 in the system; searchAmount becomes
				// min(10, 5 - 2) = 3.
				if (curAmount < curFilter.Value) {
					int searchAmount = systemCore.numberAvailableInSystems(targetItemType);
					if (searchAmount > 0) {
						searchAmount = Math.Min(searchAmount, curFilter.Value-curAmount);
						// Unique items move one at a time, whatever the shortfall.
						if (targetItemType.IsUnique) { searchAmount = 1; }
						// Shrinks the request to what the linked inventories can accept, so the
						// system is only asked for an amount that can be placed.
						int maxAdd = targetInv.getActualMaxAccept(targetItemType, searchAmount, true);
						Item resultingItem;
						int removeAmount = systemCore.RemoveItems(targetItemType, out resultingItem, maxAdd);
						// When the removed count differs, a warning with the difference is logged,
						// and the loop still adds the removeAmount that was actually taken.
						if (removeAmount != maxAdd)
						{
							Log.WriteWarningLine(Localizer.DoStr("Consistency Error: requested value could not be removed from Inventory (IEMT)! (Report if this happens too frequently) MoveDelta: " + (maxAdd-removeAmount).ToString()));
						}

						// With no concrete item returned, removeAmount generic items of the type
						// are added; otherwise the returned item instance itself is added.
						if (resultingItem == null)
						{
							targetInv.AddItems(targetItemType.Type, removeAmount);
						}
						else
						{
							targetInv.AddItem(resultingItem);
						}
					}
				}
			}
		}
	}


}
