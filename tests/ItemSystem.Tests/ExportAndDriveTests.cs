/*
 * Tests the exporter, which refills a chest linked to it from the network, and the storage drive,
 * an item with its own inventory that moves with it through containers, accessors and the trash.
 * Network() gives a core and one connector whose chest is the network's only storage. Items are
 * moved as a player would, with Drag and Inventory.MoveSomeItems, and Tick runs between changes so
 * the network settles before the counts are checked.
 */
using System.Linq;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Mods.TechTree;
using Xunit;

namespace ItemSystem.Tests
{
    /// <summary>The exporter stocks what is linked to it; drives hold items in drive containers.</summary>
    public class ExportAndDriveTests : World
    {
        /// <summary>A core on a conduit with a connector whose chest holds what the network has.</summary>
        Inventory Network()
        {
            // With one connector at x 8, the chest beside it is the network's only storage, so its
            // totals are the network's totals.
            Conduit(0, 3, 0, 20, 3, 0);
            Spawn("ItemCoreTier1Object", 0, 1, 0);
            Spawn("ItemConnectorObject", 8, 2, 0);
            return StorageOf(Spawn("StorageChestObject", 8, 1, 3));
        }

        [Fact]
        public void ExporterTopsItsLinkedStorageUpOnceASecondOnlyAsFarAsTheNetworkHas()
        {
            var network = Network();
            network.AddItems(typeof(IronBarItem), 50);
            var exporter = Spawn("ItemExporterObject", 14, 2, 0);
            var stocked = StorageOf(Spawn("StorageChestObject", 14, 1, -3));
            stocked.AddItems(typeof(IronBarItem), 4);
            Backpack.AddItems(typeof(IronBarItem), 1);
            // Dragging the bar into the last slot of the exporter's filter names iron bars as what
            // it exports, and the bar leaves the backpack.
            Drag(Backpack.Stacks.First(), exporter.GetComponent<ItemSysFilterComponent>().Inventory.Stacks.Last());
            exporter.GetComponent<ItemExporterComponent>().QuantityPerItem = 10;
            Tick();
            // The first Tick tops the chest up from 4 to 10, taking 6 of the 50 bars, so 44 stay
            // in the network.
            Assert.Equal(10, stocked.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(44, network.TotalNumberOfItems(typeof(IronBarItem)));

            bool[] toppedUp = new bool[2];
            // One bar is taken before each of two short ticks, and exactly one of the ticks must
            // refill the chest to 10, so the refill does not happen on every tick.
            for (int tick = 0; tick < 2; tick++)
            {
                stocked.RemoveItems(typeof(IronBarItem), 1);
                Tick(1);
                toppedUp[tick] = stocked.TotalNumberOfItems(typeof(IronBarItem)) == 10;
            }
            Assert.Single(toppedUp, true);

            exporter.GetComponent<ItemExporterComponent>().QuantityPerItem = 100;
            Tick();
            // Either order of the loop leaves 52 bars in all, 9 in the chest and 43 in the network
            // or 10 and 42, and a quota of 100 pulls every one of them in.
            Assert.Equal(52, stocked.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(0, network.TotalNumberOfItems(typeof(IronBarItem)));
        }

        [Fact]
        public void DriveWeighsItsDryWeightPlusItsContentsAndDescribesThem()
        {
            var drive = new ItemStorageDriveItem();
            var storage = drive.getStorage().Inventory;
            // A new drive holds 16 empty stacks and weighs 1000 on its own.
            Assert.Equal(16, storage.Stacks.Count());
            Assert.Equal(1000, drive.Weight);

            storage.AddItems(typeof(ItemPipeItem), 3);
            Assert.True(drive.HasWeight);
            // Each conduit weighs 2000, so 3 of them add 6000 and fill one of the 16 stacks.
            Assert.Equal(1000 + 3 * 2000, drive.Weight);
            Assert.Contains("Item System Conduit (3)", drive.DisplayDescription.ToString());
            Assert.EndsWith("Using: 1 of 16 stacks", drive.DisplayDescription.ToString());
        }

        [Fact]
        public void DriveInAContainerJoinsTheNetworkUnderTheContainersPriorityAndFilter()
        {
            var network = Network();
            var container = Spawn("ItemStorageDriveContainerObject", 14, 1, 0);
            var accessor = Spawn("ItemAccessorObject", 2, 2, 0);
            var view = accessor.GetComponent<ItemSysStorageAccessComponent>().Inventory;
            var drive = new ItemStorageDriveItem();
            Backpack.AddItems(typeof(IronBarItem), 30);
            Backpack.AddItem(drive);
            Tick();

            var slot = StorageOf(container).Stacks.First();
            Drag(Backpack.Stacks.First(), slot);
            // The container slot refuses the bars, and the drive dragged next is accepted.
            Assert.True(slot.Empty());
            Drag(Backpack.Stacks.ElementAt(1), slot);
            Assert.Same(drive, slot.Item);

            var settings = container.GetComponent<ItemStorageDriveContainerComponent>();
            // With priority 1, the 10 bars sent through the accessor go into the drive rather than
            // into the connector's chest.
            settings.Priority = 1;
            Inventory.MoveSomeItems(User.Player, Backpack.Stacks.First(), view.Stacks.Last(), 10);
            Assert.Equal(10, drive.getStorage().Inventory.TotalNumberOfItems(typeof(IronBarItem)));

            // Turning the whitelist on with nothing in the container's filter stops the drive
            // taking more bars, so the next 10 go to the chest.
            settings.FilterIsWhitelist = 1;
            Inventory.MoveSomeItems(User.Player, Backpack.Stacks.First(), view.Stacks.Last(), 10);
            Assert.Equal(10, drive.getStorage().Inventory.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(10, network.TotalNumberOfItems(typeof(IronBarItem)));
        }

        [Fact]
        public void DriveStoredThroughAnAccessorComesBackAsItself()
        {
            var network = Network();
            var view = Spawn("ItemAccessorObject", 2, 2, 0).GetComponent<ItemSysStorageAccessComponent>().Inventory;
            var drive = new ItemStorageDriveItem();
            drive.getStorage().Inventory.AddItems(typeof(IronBarItem), 5);
            Backpack.AddItem(drive);
            Tick();

            Drag(Backpack.Stacks.First(), view.Stacks.Last());
            // Stored through the accessor, the drive lands in the chest as the same object, not a
            // copy.
            Assert.Same(drive, network.NonEmptyStacks.Single().Item);
            // The view slot holding that drive is taken back; the drive returns with its 5 bars
            // and leaves the network empty.
            Drag(view.Stacks.First(stack => stack.Item == drive), Backpack.Stacks.Last());
            Assert.Same(drive, Backpack.NonEmptyStacks.Single().Item);
            Assert.True(network.IsEmpty);
            Assert.Equal(5, drive.getStorage().Inventory.TotalNumberOfItems(typeof(IronBarItem)));
        }

        [Fact]
        public void FullDrivesCannotBeTrashedNorDrivesDumpedInBulk()
        {
            var drive = new ItemStorageDriveItem();
            drive.getStorage().Inventory.AddItems(typeof(IronBarItem), 5);
            Backpack.AddItem(drive);
            Backpack.AddItems(typeof(BoardItem), 5);
            var trash = new TrashInventory();

            Drag(Backpack.Stacks.First(), trash.Stacks.First());
            // A drive with items in it is refused by the trash and stays in the first backpack
            // slot.
            Assert.Equal("Can't dump a full drive!", User.Messages.Last().ToString());
            Assert.Same(drive, Backpack.Stacks.First().Item);

            Inventory.MoveItems(User.Player, Backpack, trash, null);
            // A bulk move to the trash with a drive among the stacks is refused as a whole, so
            // even the boards stay.
            Assert.Equal("Can't dump drives in bulk!", User.Messages.Last().ToString());
            Assert.Equal(5, Backpack.TotalNumberOfItems(typeof(BoardItem)));

            drive.getStorage().Inventory.Clear();
            // Once emptied, the drive can be dragged into the trash.
            Drag(Backpack.Stacks.First(), trash.Stacks.First());
            Assert.True(Backpack.Stacks.First().Empty());
        }
    }
}
