using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Simulation.Time;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Pipes.Gases;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Shared.View;
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Shared.Items;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.DynamicValues;
using Gameplay.Skills;
using Gameplay.Systems.Tooltip;
using Eco.World.Blocks;
using Eco.Core.Items;
using Eco.Gameplay.Housing;
using Eco.Shared.Networking;
using ModUtils;

namespace ItemSystem
{
	/// <summary>
	/// Core of an item network. It collects the connected modules and their storages, keeps a total
	/// per item, and adds or removes items across storages in descending priority.
	/// </summary>
	[Serialized]
	public class CoreModule : ItemSystemModule
	{
		[Serialized]
		public int powerConnectorsSupported
		{
			get;
			private set;
		}
		object systemAccessLock;
		private CoreModule() : base()
		{
		}

		public CoreModule(WorldObject parent, int powerConnectors) : base(parent)
		{
			powerConnectorsSupported = powerConnectors;
		}

		public override void Initialize()
		{
			base.Initialize();
			connectedModules = new List<ItemSystemModule>();
			_connectedStorage = new Dictionary<StorageComponent, IStorageConnection>();
			_itemsInSystem = new Dictionary<Item, int>();
			systemAccessLock = new object();
			ItemPipeComponent pipe = parentWorldObject.GetComponent<ItemPipeComponent>();
			pipe.OutputPipe.OnConnectionChange += OnBlockUpdate;
			updating = false;

			ItemSystemCore.AddCore();
		}
		bool updating;
		List<ItemSystemModule> connectedModules;
		Dictionary<StorageComponent, IStorageConnection> _connectedStorage;
		Dictionary<Item, int> _itemsInSystem;

		public Dictionary<Item, int> getItemsInSystem()
		{
			Dictionary<Item, int> result;
			lock (systemAccessLock)
			{
				result = new Dictionary<Item, int>(_itemsInSystem);
			}

			return result;
		}

		public List<StorageComponent> getConnectedStorage(Type itemType = null)
		{
			List<StorageComponent> storages = new List<StorageComponent>();
			lock (systemAccessLock)
			{
				if (itemType == null)
				{
					// provide all components and don't bother to check 
					foreach (KeyValuePair<StorageComponent, IStorageConnection> keyValue in getSortedConnectedStorage())
					{
						storages.Add(keyValue.Key);
					}
				}
				else
				{
					// provide all matching components → do the filtering
					foreach (KeyValuePair<StorageComponent, IStorageConnection> keyValue in getSortedConnectedStorage())
					{
						if (keyValue.Value.itemFilterPassable(itemType))
						{
							storages.Add(keyValue.Key);
						}
					}
				}
			}

			return storages;
		}

		public List<StorageComponent> getConnectedStorage(Stackable stackable)
		{
			// item != null!
			List<StorageComponent> storages = new List<StorageComponent>();
			lock (systemAccessLock)
			{
				foreach (KeyValuePair<StorageComponent, IStorageConnection> keyValue in getSortedConnectedStorage())
				{
					if (keyValue.Value.itemFilterPassable(stackable))
					{
						storages.Add(keyValue.Key);
					}
				}
			}

			return storages;
		}


		private IOrderedEnumerable<KeyValuePair<StorageComponent, IStorageConnection>> getSortedConnectedStorage()
		{
			// Highest priority comes first. If two storages have equal priority, their order is
			// not defined by this sort.
			return _connectedStorage.OrderByDescending(curPair => curPair.Value.getPriority());
		}

		/// <param name="quantity">-1 if ignoring</param>
		/// <returns>number of successfully added items</returns>
		public int AddItems(Item item, int quantity)
		{
			return AddItems(new ItemStack(item, quantity), quantity);
		}
		public int AddItems(ItemStack items, int quantity = -1)
		{
			return AddItems(items, quantity, true);
		}

		/// <summary>
		/// quantity -1, or any value above the stack size, means the whole stack. A unique item is
		/// always treated as a single item.
		/// </summary>
		private int AddItems(ItemStack items, int quantity, bool causeUpdate)
		{
			int neededQuantity;
			if (quantity == -1)
			{
				neededQuantity = items.Quantity;
			}
			else if (quantity <= items.Quantity)
			{
				neededQuantity = quantity;
			}
			else
			{
				neededQuantity = items.Quantity;
			}

			int quantityLeft = neededQuantity;

			if (items.Item.IsUnique)
			{
				// only add one unique item per time
				neededQuantity = 1;
				quantityLeft = 1;
			}

			// Only storages whose connector filter passes the item are used. They are filled in
			// priority order, so a lower-priority storage only gets what the higher ones cannot
			// take.
			lock (systemAccessLock)
			{
				// create inventory list

				List<Inventory> workingInventories = new List<Inventory>();
				foreach (KeyValuePair<StorageComponent, IStorageConnection> keyValue in getSortedConnectedStorage())
				{
					if (keyValue.Value.itemFilterPassable(items.Item))
					{
						workingInventories.Add(keyValue.Key.Inventory);
					}
				}

				InventoryChangeSet changeSet = new InventoryChangeSet(workingInventories);
				// try to add in order
				foreach (Inventory curInventory in workingInventories)
				{
					// The per-inventory limit from getActualMaxAccept is capped at what is still
					// to place. For example, with 10 items and room for 4 then 20, the first takes
					// 4 and the second takes 6.
					int addingThisStack = Math.Min(curInventory.getActualMaxAccept(items.Item, quantityLeft, true), quantityLeft);
					if (addingThisStack > 0)
					{
						if (items.Item.IsUnique)
						{
							// only add one unique item per time but accept higher quantity
							// unique items do not have a quantity → only ONE unique item!
							quantityLeft--;
							changeSet.AddItem(items.Item, curInventory);
						}
						else
						{
							quantityLeft -= addingThisStack;
							changeSet.AddItems(items.Item.Type, addingThisStack, curInventory);
						}
					}
				}

				// always try to apply to fail on error
				if (!changeSet.TryApply().Success)
				{
					// this is VERY BAD!
					Console.WriteLine("Consistency Error: requested value could not be added to Storage! (Report if this happens too frequently)");
					return 0;
				}

				// causeUpdate is false if called by another update to prevent infinite recursion. updating is the trigger from core update
				// needs lock on itemsInSystem to conform with other update methods!
				if (updating || !causeUpdate)
				{
					// quantityLeft contains the uncompleted quantity!
					if (_itemsInSystem.ContainsKey(items.Item))
					{
						_itemsInSystem[items.Item] += neededQuantity - quantityLeft;
					}
					else
					{
						_itemsInSystem[items.Item] = neededQuantity - quantityLeft;
					}

				}
				else
				{
					OnItemsUpdate();
				}
			}

			// return number of successfully added items
			return neededQuantity - quantityLeft;
		}


		public int RemoveItems(ItemStack items, out Item uniqueItem, int quantity = -1)
		{
			int quantityToUse;
			if (quantity == -1)
			{
				quantityToUse = items.Quantity;
			}
			else if (quantity <= items.Quantity)
			{
				quantityToUse = quantity;
			}
			else
			{
				quantityToUse = items.Quantity;
			}

			return RemoveItems(items, out uniqueItem, quantityToUse, true);
		}

		public int RemoveItems(Item item, out Item uniqueItem, int quantity)
		{
			return RemoveItems(new ItemStack(item, quantity), out uniqueItem, quantity, true);
		}
		/// <summary>
		/// For a unique item, the first stack holding that same instance is cleared and the search
		/// stops, so at most one item is removed. uniqueItem gets the stored instance.
		/// </summary>
		private int RemoveItems(ItemStack items, out Item uniqueItem, int quantity, bool causeUpdate)
		{
			uniqueItem = null;
			int quantityLeft = quantity;
			lock (systemAccessLock)
			{
				// create inventory list: pipes are always sorted top to bottom (vertical state)
				List<Inventory> workingInventories = new List<Inventory>();
				foreach (KeyValuePair<StorageComponent, IStorageConnection> keyValue in getSortedConnectedStorage())
				{
					if (keyValue.Value.itemFilterPassable(items.Item))
					{
						workingInventories.Add(keyValue.Key.Inventory);
					}
				}

				InventoryChangeSet changeSet = new InventoryChangeSet(workingInventories);
				foreach (Inventory curInventory in workingInventories)
				{
					if (items.Item.IsUnique)
					{
						// only remove one unique item per time but accept higher quantity
						// unique items do not have a quantity → only ONE unique item!
						ItemStack uniqueStack = null;
						foreach (ItemStack curStack in curInventory.Stacks)
						{
							if (curStack != null && curStack.Item != null && curStack.Item.IsUnique && curStack.Item == items.Item)
							{
								uniqueStack = curStack;
								break;
							}
						}

						// stop if item isn't in inventory
						if (uniqueStack == null)
						{
							continue;
						}

						// assign correct ref so that deletion succeed
						// this SHOULD be equal, however this additional assignment prevent future problems if they are not equal
						uniqueItem = uniqueStack.Item;

						quantityLeft--;

						changeSet.ClearStack(uniqueStack);
						break;
					}
					else
					{
						// Takes from each passing storage in priority order until the request is
						// met. For example, asking for 7 from storages holding 5 and 9 removes 5
						// and then 2.
						int remAmount = Math.Min(curInventory.TotalNumberOfItems(items.Item.Type), quantityLeft);
						if (remAmount > 0)
						{
							quantityLeft -= remAmount;
							changeSet.RemoveItems(items.Item.Type, remAmount, curInventory);
						}
					}
				}

				// always use .TryApply and never .InstantApply! Will return a change result that tells whether it was sucessful. 
				if (!changeSet.TryApply().Success)
				{
					// this is VERY BAD!
					Console.WriteLine("Consistency Error: requested value could not be removed from Storage! (Report if this happens too frequently)");
					return 0;
				}

				if (updating || !causeUpdate)
				{
					// quantityLeft contains the uncompleted quantity!
					if (_itemsInSystem.ContainsKey(items.Item))
					{
						_itemsInSystem[items.Item] -= (quantity - quantityLeft);
					}

				}
				else
				{
					OnItemsUpdate();
				}
			}

			// return number of successfully removed items
			return quantity - quantityLeft;
		}
		/// <summary>
		/// Fills each system's dummy inventory with the items it can reach. Storages shared between
		/// systems are counted only once across them, with earlier systems in uniqueItemSystems
		/// claiming first. Items already held in knownComponents are treated as claimed before any
		/// system.
		/// </summary>
		public void populateDummies(List<StorageComponent> knownComponents, List<KeyValuePair<CoreModule, DummyStorageComponentComponent>> uniqueItemSystems)
		{
			// count how many items have been filled in per storage
			Dictionary<StorageComponent, Dictionary<Item, int>> knownContent = new Dictionary<StorageComponent, Dictionary<Item, int>>();
			foreach (StorageComponent curComp in knownComponents)
			{
				// also save actual quantity
				Dictionary<Item, int> newEntry = new Dictionary<Item, int>();
				knownContent.Add(curComp, newEntry);
				foreach (ItemStack curStack in curComp.Inventory.GroupedStacks)
				{
					if (newEntry.ContainsKey(curStack.Item))
					{
						newEntry[curStack.Item] += curStack.Quantity;
					}
					else
					{
						newEntry[curStack.Item] = curStack.Quantity;
					}
				}
			}

			// now fill in the dummies - in order. The order is very important as it is used to 
			// prevent overclocking from being possible
			foreach (KeyValuePair<CoreModule, DummyStorageComponentComponent> curSystem in uniqueItemSystems)
			{
				Dictionary<Item, int> dummyContent = new Dictionary<Item, int>();
				// first get all items in right order!
				foreach (KeyValuePair<StorageComponent, IStorageConnection> curConnection in curSystem.Key.getSortedConnectedStorage())
				{
					// update possible missing value
					Dictionary<Item, int> dict = null;
					if (!knownContent.ContainsKey(curConnection.Key))
					{
						dict = new Dictionary<Item, int>();
						knownContent.Add(curConnection.Key, dict);
					}
					else
					{
						dict = knownContent[curConnection.Key];
					}

					foreach (ItemStack curStack in curConnection.Key.Inventory.GroupedStacks)
					{
						if (curConnection.Value.itemFilterPassable(curStack.Item))
						{
							// now does not need to sort unique items as sorted by priority
							int quantity = curStack.Quantity;
							if (dict.ContainsKey(curStack.Item))
							{
								// quantity left to assign, prevent negative number
								quantity -= dict[curStack.Item];
								if (quantity < 0)
								{
									// no double quantity!
									quantity = 0;
								}

								// update possisible remaining quantity
								dict[curStack.Item] += quantity;
							}
							else
							{
								// not used at all, use COMPLETE stack
								dict[curStack.Item] = quantity;
							}

							if (dummyContent.ContainsKey(curStack.Item))
							{
								dummyContent[curStack.Item] += quantity;
							}
							else
							{
								dummyContent[curStack.Item] = quantity;
							}
						}

					}
				}

				// now finally fill in dummy inventory
				ItemSysInventory dummyInv = (ItemSysInventory)curSystem.Value.Inventory;

				foreach (KeyValuePair<Item, int> curDummyItem in dummyContent)
				{
					// create empty stack
					dummyInv.AddInventory(1);
					foreach (ItemStack curStack in dummyInv.Stacks)
					{
						if (curStack.Empty())
						{
							// add as much as is supposedly contained for a manual overclocking value
							ChangedStack changes = new ChangedStack
							{
								Item = curDummyItem.Key,
								Quantity = curDummyItem.Value
							};
							// works but performance is likely very bad
							curStack.Modify(changes);
							// end loop to ensure only one stack is updated!
							break;
						}

					}
				}
			}
		}


		/// <summary>
		/// Reads the cache under the lock and returns 0 for items the network does not hold.
		/// </summary>
		public override int numberAvailableInSystems(Item item)
		{
			lock (systemAccessLock)
			{
				if (_itemsInSystem.ContainsKey(item))
				{
					return _itemsInSystem[item];
				}
				else
				{
					return 0;
				}
			}
		}


		private void updateNetwork()
		{
			// clear all than can be changed
			connectedModules.Clear();
			// find all connected inputs to the IP connector and set the connectors core to me!
			foreach (IWireInput cur in parentWorldObject.GetComponent<ItemPipeComponent>().OutputPipe.ConnectedInputs)
			{
				// Every connected input is assumed to carry an ItemSystemComponent, and each found
				// module is bound to this core.
				ItemSystemComponent systemComponent = (ItemSystemComponent)cur.parentObject.GetComponent(typeof(ItemSystemComponent));
				ItemSystemModule curModule = systemComponent.curModule;
				curModule.systemCore = this;
				connectedModules.Add(curModule);
			}
		}

		private void updateStorage()
		{
			// Rebuilt from scratch. A storage linked by several connectors stays with the first
			// module in connectedModules.
			_connectedStorage.Clear();
			// for all modules
			foreach (ItemSystemModule curModule in connectedModules)
			{
				if (curModule is IStorageConnection storageModule)
				{
					// get Storages from this module
					foreach (StorageComponent curStorage in storageModule.GetStorage())
					{
						// add if not existing
						if (!_connectedStorage.ContainsKey(curStorage))
						{
							_connectedStorage.Add(curStorage, storageModule);
						}
					}
					// foreach
				}
				// if
			}
			// foreach
		}

		private void updateItems()
		{
			// Totals only the items that pass the filter of the connector owning each storage.
			_itemsInSystem.Clear();
			foreach (KeyValuePair<StorageComponent, IStorageConnection> keyValue in getSortedConnectedStorage())
			{
				// for all items
				foreach (ItemStack curStack in keyValue.Key.Inventory.GroupedStacks)
				{
					if (keyValue.Value.itemFilterPassable(curStack.Item))
					{
						if (_itemsInSystem.ContainsKey(curStack.Item))
						{
							_itemsInSystem[curStack.Item] += curStack.Quantity;
						}
						else
						{
							_itemsInSystem.Add(curStack.Item, curStack.Quantity);
						}
					}
				}
			}
		}


		protected override void OnBlockUpdate()
		{
			bool valueTaken = false;
			try
			{
				// TryEnter makes a concurrent or re-entrant update skip instead of blocking. Each
				// update handler uses a different object as its monitor.
				System.Threading.Monitor.TryEnter(connectedModules, ref valueTaken);
				if (valueTaken)
				{
					lock (systemAccessLock)
					{
						// The updating flag makes add and remove patch the cache instead of
						// starting a nested update while the modules are notified.
						updating = true;
						updateNetwork();
						updateStorage();
						updateItems();
						UpdateConnected();
						updating = false;
					}
					System.Threading.Monitor.Exit(connectedModules);
				}
			}
			catch (Exception e)
			{
				// The monitor is released and the updating flag reset on failure so that later
				// updates are not skipped forever.
				if (valueTaken)
				{
					lock (systemAccessLock) { updating = false; }
					System.Threading.Monitor.Exit(connectedModules);
				}
				string reportString = "";
				reportString += "\n\tException occured while updating Item System Network(OnBlockUpdate). Please report this to the mod author!";
				reportString += "\n\tCalling thread: " + System.Threading.Thread.CurrentThread.Name + " (" + System.Threading.Thread.CurrentThread.ManagedThreadId + ")";
				reportString += "\n\tDetails: \n" + e;
				Log.WriteErrorLine(Localizer.DoStr(reportString));
			}

		}

		protected override void OnInventoryUpdate(StorageComponent storage)
		{
			bool valueTaken = false;
			try
			{
				System.Threading.Monitor.TryEnter(_connectedStorage, ref valueTaken);
				if (valueTaken)
				{
					debug.PrintDebugLine("On Inventory Update entered");
					lock (systemAccessLock)
					{
						updating = true;
						updateStorage();
						updateItems();
						UpdateConnected();
						updating = false;
					}
					System.Threading.Monitor.Exit(_connectedStorage);
				}
			}
			catch (Exception e)
			{
				if (valueTaken)
				{
					lock (systemAccessLock) { updating = false; }
					System.Threading.Monitor.Exit(_connectedStorage);
				}
				string reportString = "";
				reportString += "\n\tException occured while updating Item System Network(OnInventoryUpdate). Please report this to the mod author!";
				reportString += "\n\tCalling thread: " + System.Threading.Thread.CurrentThread.Name + " (" + System.Threading.Thread.CurrentThread.ManagedThreadId + ")";
				reportString += "\n\tDetails: \n" + e;
				Log.WriteErrorLine(Localizer.DoStr(reportString));
			}
		}

		protected override void OnItemsUpdate()
		{
			bool valueTaken = false;
			try
			{
				System.Threading.Monitor.TryEnter(_itemsInSystem, ref valueTaken);
				if (valueTaken)
				{
					debug.PrintDebugLine("On Items Update entered");
					lock (systemAccessLock)
					{
						updating = true;
						updateItems();
						UpdateConnected();
						updating = false;
					}
					System.Threading.Monitor.Exit(_itemsInSystem);
				}
			}
			catch (Exception e)
			{
				if (valueTaken)
				{
					lock (systemAccessLock) { updating = false; }
					System.Threading.Monitor.Exit(_itemsInSystem);
				}
				string reportString = "";
				reportString += "\n\tException occured while updating Item System Network(OnItemsUpdate). Please report this to the mod author!";
				reportString += "\n\tCalling thread: " + System.Threading.Thread.CurrentThread.Name + " (" + System.Threading.Thread.CurrentThread.ManagedThreadId + ")";
				reportString += "\n\tDetails: \n" + e;
				Log.WriteErrorLine(Localizer.DoStr(reportString));
			}
		}



		/// <param name="callingModule">The calling module is related to which module the 
		/// calling module is! calling module is the new caller.</param>
		public override void UpdateConnected(CoreModule callingModule = null)
		{
			foreach (ItemSystemModule module in connectedModules)
			{
				module.UpdateConnected(this);
			}
		}
	}
}
