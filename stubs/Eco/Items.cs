// Stand-in for the game server's API (Eco.Gameplay.Items): items, stacks, inventories and change sets,
// written from the mod's calls, not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eco.Gameplay.Components;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Core.Utils;

namespace Eco.Gameplay.Items
{
    [AttributeUsage(AttributeTargets.Class)] public class MaxStackSizeAttribute(int maxStackSize) : Attribute { public int MaxStackSize => maxStackSize; }
    [AttributeUsage(AttributeTargets.Class)] public class WeightAttribute(int weight) : Attribute { public int Weight => weight; }
    [AttributeUsage(AttributeTargets.Class)] public class CurrencyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class LiquidAttribute : Attribute { }

    public interface IRepresentsItem
    {
        Type RepresentedItemType { get; }
    }

    public abstract class Stackable
    {
        public abstract bool Encompasses(Type type);
        /// <summary>True when the given item is of this one's kind.</summary>
        public bool Encompasses(Item item) => item.Encompasses(GetType());
    }

    /// <summary>One shared instance per item type; a type whose stacks hold one item is unique, each of its items its own instance.</summary>
    public abstract class Item : Stackable
    {
        static readonly Dictionary<Type, Item> shared = new Dictionary<Type, Item>();
        static Type[] itemTypes;
        static Type[] ItemTypes => itemTypes ??= WorldObjectManager.LoadedTypes.Where(t => t.IsSubclassOf(typeof(Item)) && !t.IsAbstract && !t.ContainsGenericParameters).OrderBy(t => t.FullName).ToArray();

        public static Item Get(Type type)
        {
            lock (shared)
            {
                if (!shared.TryGetValue(type, out var item)) shared[type] = item = (Item)Activator.CreateInstance(type, true);
                return item;
            }
        }

        public static Item GetItemByString(User user, string name)
        {
            var type = ItemTypes.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            return type == null ? null : Get(type);
        }

        public Type Type => GetType();
        public int TypeID => Array.IndexOf(ItemTypes, Type);
        public int MaxStackSize => Type.GetCustomAttribute<MaxStackSizeAttribute>()?.MaxStackSize ?? 100;
        public bool IsUnique => MaxStackSize == 1;
        public virtual bool IsCarried => false;
        public virtual int Weight { [MethodImpl(MethodImplOptions.NoInlining)] get => Type.GetCustomAttribute<WeightAttribute>()?.Weight ?? 0; }
        public virtual bool HasWeight { [MethodImpl(MethodImplOptions.NoInlining)] get => Weight > 0; }
        public virtual LocString DisplayName => Localizer.DoStr(Type.GetCustomAttribute<LocDisplayNameAttribute>()?.Name ?? Type.Name);
        public virtual LocString DisplayNamePlural => DisplayName;
        public virtual LocString DisplayDescription => DisplayName;
        public LocString UILink() => DisplayName;
        public override string ToString() => DisplayName.ToString();
        public override bool Encompasses(Type type) => type.IsInstanceOfType(this);
    }

    public abstract class BlockItem : Item
    {
        public abstract Type OriginType { get; }
        public virtual bool DisplayCrate => false;
    }

    public class BlockItem<T> : BlockItem
    {
        public override Type OriginType => typeof(T);
    }

    public class WorldObjectItem<T> : Item where T : WorldObject { }

    public abstract class ToolItem : Item
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InteractResult BasicToolOnWorldObjectCheck(InteractionContext context)
        {
            if (context.Target is WorldObject worldObject && worldObject.Components.OfType<StorageComponent>().Any(storage => !storage.Inventory.IsEmpty))
                return InteractResult.Failure(Localizer.DoStr("Object storage must be empty to pick up."));
            return InteractResult.NoOp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Item> GetItemsUserCanTake(WorldObject worldObject, Item carriedItem, bool takeAll) => StorageComponent.GetItemsUserCanTake(worldObject, null, carriedItem, null, takeAll);
    }

    public class ItemStack
    {
        public Item Item { get; private set; }
        public int Quantity { get; private set; }
        public Inventory Parent { get; internal set; }

        public ItemStack(Item item, int quantity, Inventory parent = null) { Item = item; Quantity = quantity; Parent = parent; }
        public ItemStack(Type itemType, int quantity) : this(Item.Get(itemType), quantity) { }

        public bool Empty() => Item == null || Quantity <= 0;
        public float Weight => Empty() ? 0 : Item.Weight * Quantity;
        public void Modify(ChangedStack changes) { Item = changes.Quantity > 0 ? changes.Item : null; Quantity = Math.Max(0, changes.Quantity); }

        public Result ModifyStack(User user, int delta)
        {
            var changes = new InventoryChangeSet(Parent, user);
            changes.ModifyStack(this, delta);
            return changes.TryApply();
        }
    }

    /// <summary>The state a stack takes when its change set applies.</summary>
    public class ChangedStack
    {
        public Item Item { get; set; }
        public int Quantity { get; set; }
    }

    public abstract class InventoryRestriction
    {
        public abstract LocString Message { get; }
        /// <summary>How many of the item a stack now holding currentQuantity of it may hold; -1 sets no limit.</summary>
        public abstract int MaxAccepted(Item item, int currentQuantity);
    }

    public class StockpileStackRestriction(int maxStackSize) : InventoryRestriction
    {
        public override LocString Message => Localizer.DoStr($"Stacks hold at most {maxStackSize} items.");
        public override int MaxAccepted(Item item, int currentQuantity) => maxStackSize;
    }

    public class NotCarriedRestriction : InventoryRestriction
    {
        public override LocString Message => Localizer.DoStr("Carried items are not accepted.");
        public override int MaxAccepted(Item item, int currentQuantity) => item.IsCarried ? 0 : -1;
    }

    /// <summary>Answers a total: what the stack holds plus what the weight left in its inventory allows.</summary>
    public class WeightRestriction : InventoryRestriction
    {
        readonly Inventory inventory;
        readonly int maxWeight;
        WeightRestriction(Inventory inventory, int maxWeight) { this.inventory = inventory; this.maxWeight = maxWeight; }
        public static void Add(Inventory inventory, int maxWeight) => inventory.AddInvRestriction(new WeightRestriction(inventory, maxWeight));
        public override LocString Message => Localizer.DoStr("Too heavy.");
        public override int MaxAccepted(Item item, int currentQuantity) => item.HasWeight ? Math.Max(0, currentQuantity + (maxWeight - (int)inventory.Stacks.Sum(stack => stack.Weight)) / item.Weight) : -1;
    }

    /// <summary>An add-on an inventory keeps informed of what its stacks gain and lose.</summary>
    public abstract class InventoryComponent
    {
        public abstract void ApplyChange(Item item, int delta);
    }

    public abstract class Inventory
    {
        readonly List<InventoryRestriction> restrictions = new List<InventoryRestriction>();
        public ThreadSafeAction<User> OnChanged { get; } = new ThreadSafeAction<User>();
        public abstract IEnumerable<ItemStack> Stacks { get; }
        public Inventory Parent { get; internal set; }
        public Inventory Root => Parent == null ? this : Parent.Root;
        public WorldObject Owner { get; private set; }
        public IEnumerable<InventoryRestriction> Restrictions => restrictions;
        protected IEnumerable<InventoryComponent> Components => Enumerable.Empty<InventoryComponent>();
        public virtual IEnumerable<Inventory> AllInventories => new[] { this };
        public IEnumerable<ItemStack> NonEmptyStacks => Stacks.Where(stack => !stack.Empty());
        public IEnumerable<ItemStack> GroupedStacks => NonEmptyStacks.GroupBy(stack => stack.Item).Select(group => new ItemStack(group.Key, group.Sum(stack => stack.Quantity)));
        public bool IsEmpty => !NonEmptyStacks.Any();

        protected virtual void Initialize() { foreach (var stack in Stacks) stack.Parent = this; }
        /// <summary>Using an item (eating, placing) is the server's; nothing in the stand-in uses stacks.</summary>
        public virtual void UseStack(Player player, ItemStack stack) { }
        public void AddInvRestriction(InventoryRestriction restriction) => restrictions.Add(restriction);
        public void SetOwner(WorldObject owner) => Owner = owner;
        public int TotalNumberOfItems(Type itemType) => NonEmptyStacks.Where(stack => stack.Item.Type == itemType).Sum(stack => stack.Quantity);
        public bool Contains(IEnumerable<ItemStack> stacks) => stacks.All(stack => TotalNumberOfItems(stack.Item.Type) >= stack.Quantity);

        public Result AddItems(Type itemType, int count, User user = null) => Change(user, changes => changes.AddItems(itemType, count));
        public Result AddItems(ItemStack stack) => AddItems(stack.Item.Type, stack.Quantity);
        public Result AddItem(Item item) => Change(null, changes => changes.AddItem(item, this));
        public Result RemoveItems(Type itemType, int count) => Change(null, changes => changes.RemoveItems(itemType, count));
        public Result Clear() => Change(null, changes => { foreach (var stack in Stacks) changes.ClearStack(stack); });

        Result Change(User user, Action<InventoryChangeSet> change)
        {
            var changes = new InventoryChangeSet(this, user);
            change(changes);
            return changes.TryApply();
        }

        // The player's moves, as the client asks for them.
        public void MoveItems(Player player, Inventory source, Inventory target) => MoveItems(player, source, target, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BSONObject MoveItemsDoublePass(Player player, ItemStack sourceStack, ItemStack targetStack, Inventory alternativeInventoryTarget)
        {
            MoveItems(sourceStack, targetStack, player.User);
            if (alternativeInventoryTarget != null) MoveItems(player, sourceStack, alternativeInventoryTarget, -1);
            return Report(sourceStack, targetStack);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BSONObject MoveItems(Player player, ItemStack sourceStack, Inventory target, int quantity)
        {
            var changes = new InventoryChangeSet(target, player.User);
            changes.MoveStack(sourceStack, target, quantity);
            changes.TryApply();
            return Report(sourceStack, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BSONObject MoveSomeItems(Player player, ItemStack sourceStack, ItemStack targetStack, int quantity)
        {
            MoveItems(sourceStack, targetStack, player.User, quantity);
            return Report(sourceStack, targetStack);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveItems(Player player, Inventory source, Inventory target, Item itemType)
        {
            foreach (var item in source.NonEmptyStacks.Select(stack => stack.Item).Distinct().Where(item => itemType == null || item.Type == itemType.Type).ToList())
            {
                var changes = new InventoryChangeSet(target, player.User);
                changes.MoveItemsInternal(item.Type, source.TotalNumberOfItems(item.Type), source, target, stack => stack.Quantity);
                changes.TryApply();
            }
        }

        public static Result MoveItems(ItemStack sourceStack, ItemStack targetStack, User user, int quantity = -1)
        {
            var changes = new InventoryChangeSet(targetStack.Parent, user);
            changes.MoveStack(sourceStack, targetStack, quantity);
            return changes.TryApply();
        }

        static BSONObject Report(ItemStack sourceStack, ItemStack targetStack)
        {
            var report = BSONObject.New;
            report["sourceType"] = sourceStack.Empty() ? -1 : sourceStack.Item.TypeID;
            report["sourceQuantity"] = sourceStack.Quantity;
            if (targetStack == null) return report;
            report["targetType"] = targetStack.Empty() ? -1 : targetStack.Item.TypeID;
            report["targetQuantity"] = targetStack.Quantity;
            return report;
        }
    }

    public static class InventoryExtensions
    {
        public static IEnumerable<ItemStack> AllStacks(this IEnumerable<Inventory> inventories) => inventories.SelectMany(inventory => inventory.Stacks);
    }

    public class LimitedInventory : Inventory
    {
        readonly List<ItemStack> stacks = new List<ItemStack>();
        public override IEnumerable<ItemStack> Stacks => stacks;
        protected LimitedInventory() { }
        public LimitedInventory(int numStacks) { for (int i = 0; i < numStacks; i++) stacks.Add(new ItemStack(null, 0, this)); }

        public void ReplaceStacks(IEnumerable<ItemStack> newStacks)
        {
            stacks.Clear();
            stacks.AddRange(newStacks.Select(stack => new ItemStack(stack.Item, stack.Quantity, this)));
        }
    }

    /// <summary>Every user may use every object in the stand-in, so access is not checked.</summary>
    public class AuthorizationInventory(int numStacks, int storageFlags, Eco.Shared.Items.AccessType accessType) : LimitedInventory(numStacks) { }

    public class InventoryCollection : Inventory
    {
        readonly List<Inventory> subInventories;
        public InventoryCollection(IEnumerable<Inventory> inventories) { subInventories = inventories.ToList(); }
        protected IEnumerable<Inventory> SubInventories => subInventories;
        public override IEnumerable<ItemStack> Stacks => subInventories.SelectMany(inventory => inventory.Stacks);
        public override IEnumerable<Inventory> AllInventories => subInventories.SelectMany(inventory => inventory.AllInventories);
    }

    public class UserInventory : InventoryCollection
    {
        public Inventory ToolbarBackpack { get; }
        public Inventory Carried { get; }
        public UserInventory() : this(new LimitedInventory(20), new LimitedInventory(1)) { }
        UserInventory(Inventory toolbarBackpack, Inventory carried) : base(new[] { toolbarBackpack, carried })
        {
            ToolbarBackpack = toolbarBackpack;
            Carried = carried;
            toolbarBackpack.Parent = carried.Parent = this;
        }
    }

    /// <summary>Takes anything and keeps nothing: every look finds one fresh, empty stack.</summary>
    public class TrashInventory : Inventory
    {
        public override IEnumerable<ItemStack> Stacks => new[] { new ItemStack(null, 0, this) };
    }

    public static class InventoryUtils
    {
        /// <summary>Lowers quantity to what the inventory can give (delta below 0) or take; true while some can move.</summary>
        public static bool CanMoveItems(Inventory inventory, Type itemType, int delta, User user, ref int quantity)
        {
            var item = Item.Get(itemType);
            int possible = delta < 0 ? inventory.TotalNumberOfItems(itemType) : inventory.Stacks.Sum(stack => stack.Empty() || stack.Item == item ? InventoryChangeSet.Room(stack, item, stack.Quantity) : 0);
            quantity = Math.Min(quantity, possible);
            return quantity > 0;
        }
    }

    /// <summary>Collects changes to stacks and applies all of them, or none.</summary>
    public class InventoryChangeSet
    {
        Inventory inventory;
        User user;
        Dictionary<ItemStack, ChangedStack> changedStacks = new Dictionary<ItemStack, ChangedStack>();
        LocString? failure;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public InventoryChangeSet(Inventory inventory, User user)
        {
            this.inventory = inventory;
            this.user = user;
        }

        public InventoryChangeSet(IEnumerable<Inventory> inventories, User user = null)
        {
            this.inventory = new InventoryCollection(inventories);
            this.user = user;
        }

        public void AddItems(Type itemType, int count, Inventory inventory = null) => ApplyItemDelta(itemType, count, inventory ?? this.inventory);
        public void AddItem(Item item, Inventory inventory) { if (Place(item, 1, inventory) < 1) Fail("Not enough space!"); }
        public void ClearStack(ItemStack stack) => Set(stack, null, 0);

        public void RemoveItems(Type itemType, int count, Inventory inventory = null)
        {
            if (inventory != null) ApplyItemDelta(itemType, -count, inventory);
            else if (RemoveAsMuchAsPossible(Item.Get(itemType), count).Sum(removed => removed.Item2) < count) Fail("Not enough items!");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyItemDelta(Type itemType, int delta, Inventory inventory)
        {
            if (delta < 0)
            {
                int left = -delta;
                foreach (var stack in inventory.Stacks.Where(stack => Current(stack).Item?.Type == itemType).ToList()) left -= Take(stack, left);
                if (left > 0) Fail("Not enough items!");
                return;
            }
            var item = Item.Get(itemType);
            // Each unique item is an instance of its own.
            int placed = item.IsUnique ? Enumerable.Range(0, delta).Sum(_ => Place((Item)Activator.CreateInstance(itemType, true), 1, inventory)) : Place(item, delta, inventory);
            if (placed < delta) Fail("Not enough space!");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<(Item, int)> RemoveAsMuchAsPossible(Stackable stackable, int requested)
        {
            var result = new List<(Item, int)>();
            foreach (var stack in inventory.Stacks.ToList())
            {
                var item = Current(stack).Item;
                if (item == null || !stackable.Encompasses(item)) continue;
                int taken = Take(stack, requested - result.Sum(removed => removed.Item2));
                if (taken > 0) result.Add((item, taken));
            }
            return result;
        }

        /// <summary>Moves quantity of a type from source to destination, taking from source stacks in the given order.</summary>
        public void MoveItemsInternal<T>(Type itemType, int quantity, Inventory source, Inventory destination, Func<ItemStack, T> sourceStackOrder)
        {
            foreach (var stack in source.Stacks.Where(stack => Current(stack).Item?.Type == itemType).OrderBy(sourceStackOrder).ToList())
            {
                var (item, count) = Current(stack);
                int moved = Place(item, Math.Min(count, quantity), destination);
                Set(stack, item, count - moved);
                quantity -= moved;
                if (moved < count) break;
            }
        }

        internal void MoveStack(ItemStack source, Inventory target, int quantity)
        {
            var (item, count) = Current(source);
            if (item != null) Set(source, item, count - Place(item, quantity == -1 ? count : Math.Min(quantity, count), target));
        }

        internal void MoveStack(ItemStack source, ItemStack target, int quantity)
        {
            var (item, count) = Current(source);
            if (item != null) Set(source, item, count - Fill(target, item, quantity == -1 ? count : Math.Min(quantity, count)));
        }

        internal void ModifyStack(ItemStack stack, int delta)
        {
            var (item, count) = Current(stack);
            if (count + delta < 0 || (delta > 0 && Room(stack, item, count) < delta)) Fail("Can't change the stack by " + delta);
            else Set(stack, item, count + delta);
        }

        public Result TryApply()
        {
            if (failure != null) return Result.Fail(failure.Value);
            var changed = new List<Inventory>();
            foreach (var change in changedStacks)
            {
                change.Key.Modify(change.Value);
                for (var parent = change.Key.Parent; parent != null; parent = parent.Parent)
                    if (!changed.Contains(parent)) changed.Add(parent);
            }
            changedStacks.Clear();
            foreach (var changedInventory in changed) changedInventory.OnChanged.Invoke(user);
            return Result.Succeeded;
        }

        /// <summary>How many more of the item the stack takes while holding count of it.</summary>
        internal static int Room(ItemStack stack, Item item, int count)
        {
            int capacity = item.MaxStackSize;
            foreach (var restriction in stack.Parent?.Restrictions ?? Enumerable.Empty<InventoryRestriction>())
            {
                int accepted = restriction.MaxAccepted(item, count);
                if (accepted >= 0) capacity = Math.Min(capacity, accepted);
            }
            return Math.Max(0, capacity - count);
        }

        (Item Item, int Quantity) Current(ItemStack stack) => changedStacks.TryGetValue(stack, out var change) ? (change.Item, change.Quantity) : (stack.Item, stack.Quantity);
        void Set(ItemStack stack, Item item, int quantity) => changedStacks[stack] = new ChangedStack { Item = quantity > 0 ? item : null, Quantity = quantity };
        void Fail(string message) => failure ??= Localizer.DoStr(message);

        int Take(ItemStack stack, int wanted)
        {
            var (item, count) = Current(stack);
            int taken = Math.Min(count, wanted);
            if (taken > 0) Set(stack, item, count - taken);
            return taken;
        }

        int Fill(ItemStack stack, Item item, int wanted)
        {
            var (current, count) = Current(stack);
            if (current != null && (current != item || item.IsUnique)) return 0;
            int put = Math.Min(wanted, Room(stack, item, count));
            if (put > 0) Set(stack, item, count + put);
            return put;
        }

        /// <summary>Fills stacks of the same item first, then empty ones; answers how many found room.</summary>
        int Place(Item item, int count, Inventory target)
        {
            int placed = 0;
            foreach (var stack in target.Stacks.OrderBy(stack => Current(stack).Item == null).ToList())
                if (placed < count) placed += Fill(stack, item, count - placed);
            return placed;
        }
    }
}
