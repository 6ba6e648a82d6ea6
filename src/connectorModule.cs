/*
 * Presents the storages linked to its world object to a core as one connection, with a priority
 * and an item-type filter that is either a whitelist or a blacklist. The constructor and
 * Initialize subscribe to the LinkComponent's content and link events. Each filter or flag change
 * rebuilds the ItemSysFilterComponent inventory so that it shows the filtered types, then calls
 * OnInventoryUpdate(null). GetStorage returns the linked storages only after systemCore is set,
 * and CompareTo orders connectors by priority.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Eco.Core;
using Eco.Core.Utils;
using Eco.Core.Utils.Threading;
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
	/// The priority, both filter flags and the filter set are serialized, so a reloaded connector
	/// keeps its settings.
	/// </summary>
	[Serialized]
	internal class connectorModule : ItemSystemModule, IStorageConnection, IComparable, ICustomFilter
	{
		[Serialized]
		private int priority;
		[Serialized]
		private bool _isWhitelist;
		/// <summary>
		/// The setter rebuilds the filter display only when the value really changes. Setting the
		/// same value does nothing.
		/// </summary>
		public bool isWhitelist
		{
			get
			{
				return _isWhitelist;
			}
			set
			{
				if (_isWhitelist != value)
				{
					_isWhitelist = value;
					updateFilterInventory();
				}
			}
		}
		[Serialized]
		private bool _mustExactMatch;
		public bool mustExactMatch
		{
			get
			{
				return _mustExactMatch;
			}
			set
			{
				if (_mustExactMatch != value)
				{
					_mustExactMatch = value;
					updateFilterInventory();
				}
			}
		}

		[Serialized]
		[ThreadSafe]
		private HashSet<Type> filter = new HashSet<Type>();
		/// <summary>
		/// The filter set is guarded by this lock, which is not serialized.
		/// </summary>
		object filterLock = new object();

		private connectorModule()
		{}
		public connectorModule(WorldObject parent) : base(parent)
		{
			LinkComponent link = parent.GetComponent<LinkComponent>();
			link.OnInventoryContentsChanged.Add(OnItemsUpdate);
			link.OnLinked.Add(OnInventoryUpdate);
			link.OnDelinked.Add(OnInventoryUpdate);

			filter = new HashSet<Type>();

			_isWhitelist = false;
			_mustExactMatch = false;
		}

		public override void Initialize()
		{
			base.Initialize();
			LinkComponent link = parentWorldObject.GetComponent<LinkComponent>();
			link.OnInventoryContentsChanged.Add(OnItemsUpdate);
			link.OnLinked.Add(OnInventoryUpdate);
			link.OnDelinked.Add(OnInventoryUpdate);

			lock (filterLock)
			{
				updateFilterInventory();
			}
		}


		/// <summary>
		/// Checks exact type membership. With a filter of {A}, a whitelist passes A and rejects B,
		/// and a blacklist does the reverse. With an empty filter, a whitelist passes nothing and a
		/// blacklist passes everything.
		/// </summary>
		public bool itemFilterPassable(Type item)
		{
			if (isWhitelist)
			{
				return filter.Contains(item);
			}
			else
			{
				return !filter.Contains(item);
			}
		}

		/// <summary>
		/// When mustExactMatch is false, an item counts as a hit if it Encompasses any filtered
		/// type. The loop stops at the first hit, and the whitelist or blacklist flag then decides
		/// the result.
		/// </summary>
		public bool itemFilterPassable(Stackable item)
		{
			if (mustExactMatch)
			{
				// item must be extact match
				return itemFilterPassable((item as Item)/*why such a cast is necessary is beyond me*/.Type);
			}

			bool itemIsMatch = false;
			lock (filterLock)
			{
				foreach (Type curType in filter)
				{
					// neather is whitelist nor blacklist
					if (item.Encompasses(curType))
					{
						// the filter hit
						itemIsMatch = true;
						break;
					}
				}
			}

			if (isWhitelist)
			{
				return itemIsMatch;
			}
			else
			{
				return !itemIsMatch;
			}
		}

		public void addFilteredItem(Type itemType)
		{
				lock (filterLock)
				{
					// all checks are performed by GUI and hashset needs them anyway
					filter.Add(itemType);
				}

				updateFilterInventory();
		}

		public void removeFilteredItem(Type itemType)
		{
			lock (filterLock)
			{
				// all checks are performed by GUI and hashset needs them anyway
				filter.Remove(itemType);
			}

			updateFilterInventory();
		}

		/// <summary>
		/// Each pass adds one slot and fills whichever stacks are still empty. Stacks filled
		/// earlier are no longer empty, so each type ends up in its own slot. For two filtered
		/// types this gives three slots, and the last one is left empty.
		/// </summary>
		private void updateFilterInventory()
		{
			lock (filterLock)
			{
				ItemSysFilterComponent filterComp = parentWorldObject.GetComponent<ItemSysFilterComponent>();
				filterComp.SetInventory(0);

				foreach (Type curType in filter)
				{
					filterComp.AddInventory(1);
					// add item to slot
					foreach (ItemStack curStack in filterComp.Inventory.Stacks)
					{
						if (curStack.Empty())
						{
							ItemStack newStack = new ItemStack(curType, 1);
							ChangedStack changes = new ChangedStack
							{
								Item = newStack.Item,
								Quantity = 1
							};
							curStack.Modify(changes);
						}
					}
				}
				// The trailing empty slot stays open after every filtered type has been placed.
				filterComp.AddInventory(1);
			}
			// force filter update
			OnInventoryUpdate(null);
		}


			

		

		public int getPriority()
		{
			return priority;
		}

		/// <summary>
		/// The core orders storages by priority, so a change calls OnInventoryUpdate(null) straight
		/// away.
		/// </summary>
		public void setPriority(int value)
		{
			priority = value;
			OnInventoryUpdate(null);
		}

		/// <summary>
		/// An empty list is returned before a core is assigned or while the object is not
		/// operating. Otherwise the linked storages for the object's owners are returned in the
		/// order given by GetSortedLinkedComponents.
		/// </summary>
		public List<StorageComponent> GetStorage()
		{
			List<StorageComponent> storages = new List<StorageComponent>();
			if (systemCore == null || !parentWorldObject.Operating)
			{
				// the core didn't yet set inventories or is nonoperating
				return storages;
			}

			// get all linked components
			LinkComponent link = parentWorldObject.GetComponent<LinkComponent>();

			foreach (StorageComponent curStorage in link.GetSortedLinkedComponents(parentWorldObject.Owners))
			{
				storages.Add(curStorage);
			}
			return storages;
		}

		/// <param name="callingModule">The calling module is related to which module the 
		/// calling module is! calling module is the new caller.</param>
		public override void UpdateConnected(CoreModule callingModule = null)
		{
			base.UpdateConnected(callingModule);
		}

		/// <summary>
		/// Any object that is not a connector compares as equal (0). Connectors compare in
		/// ascending order of priority.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is connectorModule))
			{
				// myself always has priority
				return 0;
			}
			else
			{
				return priority.CompareTo(((connectorModule)obj).getPriority());
			}
		}
	}
}
