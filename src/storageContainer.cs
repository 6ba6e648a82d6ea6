/*
 * Storage component whose inventory holds storage drives and that reports, slot by slot, whether
 * each slot is filled. Storage is an AuthorizationInventory carrying StorageDriveRestriction, so
 * it accepts only StorageDriveItem. After each inventory change, onStorageChanged raises
 * OnDriveChanged with every slot index and whether that slot holds an item.
 */
using System;
using System.Linq;
using Eco.Core.Serialization;
using Eco.Core.Utils;
using Eco.Gameplay.Components;
using Eco.Gameplay.Housing;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Shared.Items;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;

namespace ItemSystem
{
	[Eco.Shared.Serialization.Serialized]
	[Eco.Gameplay.Components.DefaultToUnlinked]
	[Priority(-100)]
	class ItemStorageContainerComponent : StorageComponent
	{
	/// <summary>
	/// Serialized backing store, which Inventory returns.
	/// </summary>
	[Eco.Shared.Serialization.Serialized]
		public Inventory Storage { get; private set; }
		public override Inventory Inventory { get { return Storage; } }

		/// <summary>
		/// Raised once per slot with the slot index, and true when that slot holds an item.
		/// </summary>
		public Eco.Core.Utils.ThreadSafeAction<int, bool> OnDriveChanged {get; private set;}

		public ItemStorageContainerComponent() : base()
		{
			OnDriveChanged =  new Eco.Core.Utils.ThreadSafeAction<int, bool>();
		}

		public ItemStorageContainerComponent(int numStacks) : base()
		{ 
			OnDriveChanged =  new Eco.Core.Utils.ThreadSafeAction<int, bool>();
			Initialize(numStacks);
		}

		public override void Initialize()
		{
			// Handle inferred initialization for deserialized instance
			if (Storage is AuthorizationInventory == false) {
				// A loaded inventory of another type is replaced by a restricted-access one with
				// the same number of stacks; the old stacks are moved in, and the drive-only
				// restriction is added.
				var auth = new AuthorizationInventory(Storage.Stacks.Count(), VoxelExtensions.DefaultStorageFlags, AccessType.RestrictedAccess);
				auth.ReplaceStacks(Storage.Stacks);
				Storage = auth;
				Storage.AddInvRestriction(new StorageDriveRestriction());
			}
			Storage.SetOwner(Parent);

			Storage.OnChanged.Add(onStorageChanged);
			// Called once right away so listeners learn the current state of every slot.
			onStorageChanged(null);
			base.Initialize();
		}

		/// <summary>
		/// Creates the inventory only if none exists, then adds the restriction and the change
		/// listener.
		/// </summary>
		public void Initialize(int numStacks)
		{ // Will be called if this component is manually put into a worldobject
			if (Storage == null) {
				Storage = new AuthorizationInventory(numStacks, VoxelExtensions.DefaultStorageFlags, AccessType.RestrictedAccess);
			}
			Storage.AddInvRestriction(new StorageDriveRestriction());
			Storage.OnChanged.Add(onStorageChanged);
			onStorageChanged(null);
		}

		/// <summary>
		/// Example: three slots with a drive in the middle one only raise (0, false), (1, true),
		/// (2, false). The user argument is not used, so null is accepted.
		/// </summary>
		private void onStorageChanged(User user) {
			int curIndex = 0;
			foreach (ItemStack curStack in Storage.Stacks) {
				if(curStack is null || curStack.Empty() == true) {
					OnDriveChanged.Invoke(curIndex, false);
				} else {
					OnDriveChanged.Invoke(curIndex, true);
				}
				curIndex++;
			}
		}
	}

	public class StorageDriveRestriction : InventoryRestriction
	{
		public override LocString Message => Localizer.DoStr("Inventory only accepts storage drives");
		/// <summary>
		/// Storage drives get -1; every other item gets 0, so no other item is accepted.
		/// </summary>
		public override int MaxAccepted(Item item, int currentQuantity)
		{
			if (item is StorageDriveItem) { return -1; }
			return 0;
		}
	}
}
