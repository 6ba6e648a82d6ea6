/*
 * Runs three item system scenarios in a test world. A crafting table linked to accessors takes
 * from and puts into every chest on the network at once. Accessors and connectors can be picked up
 * even while they list network items, but an ordinary chest holding items cannot. A drive of
 * tailings in a chest adds to the tailings pollution step. Objects are placed by offsets from
 * Origin, and each test calls Tick after changing the layout, before it reads links, storage or
 * operating state.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Eco.Core.IoC;
using Eco.Gameplay.Components;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Mods.TechTree;
using Eco.Shared.Math;
using Eco.Simulation.Settings;
using Eco.Simulation.WorldLayers.Pullers;
using Xunit;

namespace ItemSystem.Tests
{
    /// <summary>Crafting from the network, picking up system objects, drive pollution.</summary>
    public class CraftPickupPollutionTests : World
    {
        /// <summary>A core, an accessor and connectors with a chest each on one conduit.</summary>
        (WorldObject accessor, Inventory first, Inventory second) Network()
        {
            // The conduit runs along y 3 from x 0 to 20, with the core and devices below it at y 1
            // and 2. Each chest stands at z 3 beside its connector, so the two returned
            // inventories are all of the network's storage.
            Conduit(0, 3, 0, 20, 3, 0);
            Spawn("ItemCoreTier1Object", 0, 1, 0);
            var accessor = Spawn("ItemAccessorObject", 2, 2, 0);
            Spawn("ItemConnectorObject", 8, 2, 0);
            Spawn("ItemConnectorObject", 14, 2, 0);
            return (accessor, StorageOf(Spawn("StorageChestObject", 8, 1, 3)), StorageOf(Spawn("StorageChestObject", 14, 1, 3)));
        }

        [Fact]
        public void TableLinkedToAccessorsCraftsFromAndIntoTheWholeNetwork()
        {
            var (_, first, second) = Network();
            Spawn("ItemAccessorObject", 3, 2, 0);
            var table = Spawn("AnvilObject", 2, 1, -3);
            first.AddItems(typeof(IronBarItem), 30);
            second.AddItems(typeof(IronBarItem), 20);
            Tick();

            // The table reaches the network through the accessors and sees both chests as one
            // linked inventory, so the 30 + 20 bars show as a single total of 50.
            var linked = table.GetComponent<LinkComponent>().GetSortedLinkedInventories(User);
            Assert.Single(linked.AllInventories);
            Assert.Equal(50, linked.TotalNumberOfItems(typeof(IronBarItem)));

            var tooMuch = new InventoryChangeSet(linked, User);
            // Asking for 60 of the 50 bars must fail as a whole and leave both chests untouched,
            // which the sum check below confirms.
            tooMuch.RemoveItems(typeof(IronBarItem), 60);
            Assert.False(tooMuch.TryApply().Success);
            Assert.Equal(50, first.TotalNumberOfItems(typeof(IronBarItem)) + second.TotalNumberOfItems(typeof(IronBarItem)));

            var craft = new InventoryChangeSet(linked, User);
            // Taking 40 of 50 leaves 10 however the chests split them, and the 2 gears may land in
            // either chest, so each check adds the chests together.
            craft.RemoveItems(typeof(IronBarItem), 40);
            craft.AddItems(typeof(IronGearItem), 2);
            Assert.True(craft.TryApply().Success);
            Assert.Equal(10, first.TotalNumberOfItems(typeof(IronBarItem)) + second.TotalNumberOfItems(typeof(IronBarItem)));
            Assert.Equal(2, first.TotalNumberOfItems(typeof(IronGearItem)) + second.TotalNumberOfItems(typeof(IronGearItem)));

            // With one storage left on the network, products still go into it.
            ServiceHolder<IWorldObjectManager>.Obj.All.Single(obj => obj.Position == Origin + new Vector3i(14, 2, 0)).Destroy();
            // Tick after the connector at x 14 is gone, and fetch the links again rather than
            // reuse the old set; the earlier 2 gears plus these 3 make 5.
            Tick();
            var intoOne = new InventoryChangeSet(table.GetComponent<LinkComponent>().GetSortedLinkedInventories(User), User);
            intoOne.AddItems(typeof(IronGearItem), 3);
            Assert.True(intoOne.TryApply().Success);
            Assert.Equal(5, first.TotalNumberOfItems(typeof(IronGearItem)) + second.TotalNumberOfItems(typeof(IronGearItem)));
        }

        [Fact]
        public void SystemObjectsArePickedUpThoughTheyListItemsChestsKeepTheServersAnswers()
        {
            var (accessor, first, _) = Network();
            var connector = Spawn("ItemConnectorObject", 16, 2, 0);
            User.Inventory.AddItems(typeof(BoardItem), 1);
            // Putting a board into the last slot of the new connector's filter gives that
            // connector filter contents of its own before pickup is tried.
            Inventory.MoveSomeItems(User.Player, User.Inventory.Stacks.First(), connector.GetComponent<ItemSysFilterComponent>().Inventory.Stacks.Last(), -1);
            first.AddItems(typeof(IronBarItem), 10);
            Tick();
            // The accessor's storage lists the 10 bars from the first chest, so pickup is tried on
            // a device that shows items.
            Assert.False(StorageOf(accessor).IsEmpty);
            var pickup = new InventoryChangeSet(User.Inventory, User);

            foreach (var systemObject in new[] { accessor, connector })
            {
                Assert.True(systemObject.GetComponent<StorageComponent>().CanPickup(User.Player, pickup).Success);
                Assert.False(ToolItem.BasicToolOnWorldObjectCheck(new InteractionContext { Target = systemObject }).IsFailure);
                // Neither the storage check nor the tool check offers an item list for these
                // devices.
                Assert.Null(StorageComponent.GetItemsUserCanTake(systemObject, User, null, null, true));
                Assert.Null(ToolItem.GetItemsUserCanTake(systemObject, null, true));
            }

            var chest = Spawn("StorageChestObject", 30, 1, 0);
            StorageOf(chest).AddItems(typeof(IronBarItem), 10);
            // An ordinary chest holding 10 bars gets the usual answer: the storage check and the
            // tool check refuse with the same message, and the tool lists the bar item as what it
            // holds.
            Assert.Equal("Object storage must be empty to pick up.", chest.GetComponent<StorageComponent>().CanPickup(User.Player, pickup).Message.ToString());
            Assert.Equal("Object storage must be empty to pick up.", ToolItem.BasicToolOnWorldObjectCheck(new InteractionContext { Target = chest }).Message.ToString());
            Assert.Equal(new[] { Item.Get(typeof(IronBarItem)) }, ToolItem.GetItemsUserCanTake(chest, null, true));
        }

        [Fact]
        public void DriveOfTailingsInAChestPollutesItsAreaLessTheDeeperItLies()
        {
            var chest = Spawn("StorageChestObject", 2, 1, 2);
            // The pipe block at y 11 in the chest's column raises the top of that column above the
            // chest, so the chest lies below the ground.
            Eco.World.World.SetBlock(typeof(ItemPipeBlock), Origin + new Vector3i(2, 11, 2));
            var drive = new ItemStorageDriveItem();
            drive.getStorage().Inventory.AddItems(typeof(TailingsItem), 10);
            StorageOf(chest).AddItem(drive);
            var area = new WorldArea(new Vector2i(Origin.x, 0), new Vector2i(Origin.x + 5, 5));

            var climate = EcoDef.Obj.ClimateSettings;
            float belowTheGround = 0.25f;
            // With the stub's multiplier 2 and 0.05 per tick this is 2 × 0.05 × 0.2 × 10 × 0.25 /
            // 25 = 0.002, where 25 is the 5 by 5 area, compared to 6 decimal places.
            Assert.Equal(climate.PollutionMultiplier * climate.PollutionPerTailingPerTick * 0.2f * 10 * belowTheGround / 25, TailingsPollutionPuller.Apply(area), 6);
            // After Apply runs, the plugin's status ends with how long the last pollution compute
            // took, in whole milliseconds.
            Assert.Matches(new Regex(@"last pollution compute: took \d+ms$"), Plugin.GetStatus());
        }
    }
}
