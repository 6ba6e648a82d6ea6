/*
 * Builds a small network in the test's own area and drives it the way a player would, through the
 * accessor's inventory view. The layout is a conduit along x at height 3, a core at its start, an
 * accessor beside it, and connectors on the conduit, each with a storage three blocks off in z.
 * The tests check how the view lists items, and how storing spreads items by priority, room,
 * blacklist and whitelist. They also check moves that take, move all, move a type, or are refused,
 * and how filter slots hold a type without holding items.
 */
using System;
using System.Linq;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Mods.TechTree;
using Xunit;

namespace ItemSystem.Tests
{
    /// <summary>Connectors join storage to the network; the player works it through an accessor.</summary>
    public class StorageTests : World
    {
        /// <summary>
        /// Set by Network, which every test calls before it uses View or Shown.
        /// </summary>
        WorldObject accessor;

        /// <summary>A core and an accessor at one end of a conduit that connectors join further on.</summary>
        void Network()
        {
            // The conduit runs from x 0 to 24, so connectors placed at 8, 10 and 14 are on it. A
            // stockpile spawned at x 30 is off it.
            Conduit(0, 3, 0, 24, 3, 0);
            Spawn("ItemCoreTier1Object", 0, 1, 0);
            accessor = Spawn("ItemAccessorObject", 2, 2, 0);
        }

        /// <summary>A connector on the conduit with a storage of its own in link range.</summary>
        (WorldObject connector, Inventory storage) Connected(int x, string storage = "StorageChestObject")
        {
            var connector = Spawn("ItemConnectorObject", x, 2, 0);
            // The storage sits at z 3 and the connector at z 0, both at the same x.
            return (connector, StorageOf(Spawn(storage, x, 1, 3)));
        }

        Inventory View => accessor.GetComponent<ItemSysStorageAccessComponent>().Inventory;
        /// <summary>
        /// An empty slot shows up as a null type with quantity 0, so the expected arrays can
        /// include the trailing free slot.
        /// </summary>
        static (Type, int)[] Slots(Inventory inventory) => inventory.Stacks.Select(stack => (stack.Item?.Type, stack.Quantity)).ToArray();
        ItemStack Shown<T>() => View.Stacks.First(stack => stack.Item is T);

        [Fact]
        public void AccessorListsEachItemOnceLargestFirstAndFollowsTheStorage()
        {
            Network();
            var (_, chest) = Connected(8);
            Spawn("ItemConnectorObject", 10, 2, 0);
            Tick();
            chest.AddItems(typeof(IronBarItem), 30);
            chest.AddItems(typeof(BoardItem), 150);
            // The chest's 30 bars and 150 boards each show up in one slot, sorted from largest to
            // smallest, with one empty slot after them. The connector at 10 has no storage and
            // adds nothing.
            Assert.Equal(new[] { (typeof(BoardItem), 150), (typeof(IronBarItem), 30), ((Type)null, 0) }, Slots(View));

            chest.RemoveItems(typeof(BoardItem), 130);
            // No Tick comes between the removal and this check, so the view has already followed
            // the chest. With 20 boards left, the 30 iron bars now come first.
            Assert.Equal(new[] { (typeof(IronBarItem), 30), (typeof(BoardItem), 20), ((Type)null, 0) }, Slots(View));
        }

        [Fact]
        public void StoringFillsTheHighestPriorityStorageThenTheNextAndThePlayerKeepsTheRest()
        {
            Network();
            var (_, other) = Connected(8, "TinyStockpileObject");
            var (preferred, stockpile) = Connected(14, "TinyStockpileObject");
            preferred.GetComponent<ItemConnectorComponent>().Priority = 1;
            Backpack.AddItems(typeof(IronBarItem), 200);
            Tick();

            // A tiny stockpile holds 80 bars. The first backpack stack of 100 fills the priority 1
            // stockpile with 80, and the 20 left over go to the one at x 8.
            Inventory.MoveItems(User.Player, Backpack.Stacks.First(), View, -1);
            Assert.Equal(80, stockpile.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(20, other.TotalNumberOfItems(typeof(IronBarItem)));

            // The second stack of 100 can only put 60 into the stockpile at x 8, which brings it
            // to 80. The other 40 stay in the backpack, and the reply reports them as
            // sourceQuantity.
            var reply = Inventory.MoveItems(User.Player, Backpack.Stacks.ElementAt(1), View, -1);
            Assert.Equal(80, other.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(40, Backpack.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(40, (int)reply["sourceQuantity"]);
        }

        [Fact]
        public void TakingMovesAtMostOneStackLimitedByTheRoomThereOntoAnEmptySlotOnly()
        {
            Network();
            var (_, chest) = Connected(8);
            chest.AddItems(typeof(IronBarItem), 250);
            Backpack.AddItems(typeof(BoardItem), 5);
            Tick();

            // The backpack's first slot holds boards, so a take onto an occupied slot is refused
            // with a message and leaves the chest untouched.
            Drag(Shown<IronBarItem>(), Backpack.Stacks.First());
            Assert.Equal("Not enough space!", User.Messages.Last().ToString());
            Assert.Equal(250, chest.TotalNumberOfItems(typeof(IronBarItem)));

            // On an empty slot, one drag moves a single stack of 100 out of the 250. The chest
            // drops to 150, and the view shows 150 at once.
            Drag(Shown<IronBarItem>(), Backpack.Stacks.Last());
            Assert.Equal(100, Backpack.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(150, chest.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(150, Shown<IronBarItem>().Quantity);

            var stockpile = StorageOf(Spawn("TinyStockpileObject", 30, 1, 0));
            // The stockpile is off the network and holds only 80 bars, so only 80 of the 150 move
            // and 70 stay in the chest.
            Drag(Shown<IronBarItem>(), stockpile.Stacks.First());
            Assert.Equal(80, stockpile.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(70, chest.TotalNumberOfItems(typeof(IronBarItem)));
        }

        [Fact]
        public void MoveAllAndMoveAllOfATypeWorkBothWays()
        {
            Network();
            var (_, chest) = Connected(8);
            Backpack.AddItems(typeof(IronBarItem), 50);
            Backpack.AddItems(typeof(BoardItem), 30);
            Tick();

            // Passing an item moves only that type into the network. Passing null then moves
            // everything left. In the other direction, naming boards takes just the 30 boards back
            // into one slot and leaves the 50 bars in the chest.
            Inventory.MoveItems(User.Player, User.Inventory, View, Item.Get(typeof(IronBarItem)));
            Assert.Equal(50, chest.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(0, chest.TotalNumberOfItems(typeof(BoardItem)));

            Inventory.MoveItems(User.Player, User.Inventory, View, null);
            Assert.True(User.Inventory.IsEmpty);
            Assert.Equal(30, chest.TotalNumberOfItems(typeof(BoardItem)));

            Inventory.MoveItems(User.Player, View, User.Inventory, Item.Get(typeof(BoardItem)));
            Assert.Equal(new[] { (typeof(BoardItem), 30) }, Slots(User.Inventory).Where(slot => slot.Item2 > 0));
            Assert.Equal(50, chest.TotalNumberOfItems(typeof(IronBarItem)));
        }

        [Fact]
        public void MovesBetweenItemSystemsAndStoresWithoutRoomAreRefused()
        {
            Network();
            var (_, chest) = Connected(8);
            chest.AddItems(typeof(IronBarItem), 10);
            Backpack.AddItems(typeof(OakLogItem), 5);
            Tick();

            // Dropping a shown stack on the view's own empty slot counts as a move between item
            // systems, so it is refused with a message.
            Drag(Shown<IronBarItem>(), View.Stacks.Last());
            Assert.Equal("Can't move items between Item Systems!", User.Messages.Last().ToString());
            Assert.Equal(10, chest.TotalNumberOfItems(typeof(IronBarItem)));

            // The connected storage has no room for oak logs, so the drop is refused and the logs
            // stay in the backpack.
            Drag(Backpack.Stacks.First(), View.Stacks.Last());
            Assert.Equal("Not enough space!", User.Messages.Last().ToString());
            Assert.Equal(5, Backpack.TotalNumberOfItems(typeof(OakLogItem)));
            Assert.Equal(0, chest.TotalNumberOfItems(typeof(OakLogItem)));
        }

        [Fact]
        public void FilterSlotsTakeATypeByDraggingAndLoseItInTheTrash()
        {
            Network();
            var (connector, _) = Connected(8);
            var filter = connector.GetComponent<ItemSysFilterComponent>().Inventory;
            Backpack.AddItems(typeof(IronBarItem), 10);

            // Dropping a stack on a filter slot records the type with quantity 1 and adds a fresh
            // empty slot after it. The backpack keeps all 10 bars.
            Drag(Backpack.Stacks.First(), filter.Stacks.Last());
            Assert.Equal(new[] { (typeof(IronBarItem), 1), ((Type)null, 0) }, Slots(filter));
            Assert.Equal(10, Backpack.TotalNumberOfItems(typeof(IronBarItem)));

            var take = new InventoryChangeSet(filter, User);
            take.RemoveItems(typeof(IronBarItem), 1);
            // A filter entry can't be removed through an ordinary change set.
            Assert.False(take.TryApply().Success);

            // Only a drag to the trash clears the entry, which leaves the single empty slot.
            Drag(filter.Stacks.First(), new TrashInventory().Stacks.First());
            Assert.Equal(new[] { ((Type)null, 0) }, Slots(filter));
        }

        [Fact]
        public void BlacklistKeepsTypesOutWhitelistLetsOnlyThemInAndPriorityOrders()
        {
            Network();
            var (_, other) = Connected(8);
            var (first, preferred) = Connected(14);
            var settings = first.GetComponent<ItemConnectorComponent>();
            settings.Priority = 1;
            Backpack.AddItems(typeof(IronBarItem), 40);
            Backpack.AddItems(typeof(BoardItem), 40);
            // Iron bars were added first, so the first backpack stack is iron, and it becomes the
            // filter entry of the priority 1 connector.
            Drag(Backpack.Stacks.First(), first.GetComponent<ItemSysFilterComponent>().Inventory.Stacks.Last());
            Tick();

            Inventory.MoveSomeItems(User.Player, Backpack.Stacks.First(), View.Stacks.Last(), 20);
            Inventory.MoveSomeItems(User.Player, Backpack.Stacks.ElementAt(1), View.Stacks.Last(), 20);
            // The filter is a blacklist by default. Iron skips the preferred storage and goes to
            // the one at x 8, while boards go to the preferred storage because of its higher
            // priority.
            Assert.Equal((0, 20), (preferred.TotalNumberOfItems(typeof(IronBarItem)), other.TotalNumberOfItems(typeof(IronBarItem))));
            Assert.Equal((20, 0), (preferred.TotalNumberOfItems(typeof(BoardItem)), other.TotalNumberOfItems(typeof(BoardItem))));

            settings.FilterIsWhitelist = 1;
            // As a whitelist, the preferred storage takes only iron. So the remaining 20 bars go
            // there and the remaining 20 boards go to the other storage, which leaves 20 of each
            // type in both.
            Inventory.MoveItems(User.Player, User.Inventory, View, null);
            Assert.Equal((20, 20), (preferred.TotalNumberOfItems(typeof(IronBarItem)), other.TotalNumberOfItems(typeof(IronBarItem))));
            Assert.Equal((20, 20), (preferred.TotalNumberOfItems(typeof(BoardItem)), other.TotalNumberOfItems(typeof(BoardItem))));
        }
    }
}
