/*
 * Checks when item system objects run. A core runs devices joined to it by conduit blocks, and two
 * cores on one conduit stop each other. A power connector needs a core, and adding too many stops
 * the core, while the core's energy caps how many devices run. Each test lays a conduit, spawns
 * objects at offsets from Origin and ticks before reading Operating and the status text.
 */
using System.Linq;
using Xunit;

namespace ItemSystem.Tests
{
    /// <summary>Conduits join the pipe slots; a core powers the devices on its conduit.</summary>
    public class NetworkTests : World
    {
        [Fact]
        public void CoreRunsAnAccessorOnItsConduitUntilTheConduitIsCut()
        {
            Conduit(0, 3, 0, 6, 3, 0);
            var core = Spawn("ItemCoreTier1Object", 0, 1, 0);
            var accessor = Spawn("ItemAccessorObject", 6, 2, 0);
            Tick();
            Assert.True(core.Operating);
            Assert.True(accessor.Operating);
            Assert.Equal("Item System functional", Status(core));

            // Removing the conduit block at x 3 parts the accessor at x 6 from the core at x 0,
            // and the core keeps running on its own.
            Eco.World.World.DeleteBlock(Origin + new Eco.Shared.Math.Vector3i(3, 3, 0));
            Tick();
            Assert.True(core.Operating);
            Assert.False(accessor.Operating);
        }

        [Fact]
        public void TwoCoresOnOneConduitStopEachOther()
        {
            Conduit(0, 3, 0, 9, 3, 0);
            var first = Spawn("ItemCoreTier1Object", 0, 1, 0);
            var second = Spawn("ItemCoreTier1Object", 9, 1, 0);
            Tick();
            Assert.False(first.Operating);
            Assert.False(second.Operating);
            Assert.Equal("Multiple Cores in Item System", Status(first));
        }

        [Fact]
        public void PowerConnectorNeedsACoreThatSupportsIt()
        {
            Conduit(0, 3, 0, 9, 3, 0);
            var provider = Spawn("ItemPowerProviderObject", 9, 1, 0);
            Tick();
            Assert.False(provider.Operating);
            Assert.Equal("No Cores connected", Status(provider));

            var core = Spawn("ItemCoreTier1Object", 0, 1, 0);
            Tick();
            Assert.True(provider.Operating);

            // This core runs with one power connector, but a second one stops both the new
            // connector and the core.
            var second = Spawn("ItemPowerProviderObject", 7, 1, 0);
            Tick();
            Assert.False(second.Operating);
            Assert.False(core.Operating);
            Assert.Equal("More Power Connectors than supported connected", Status(core));
        }

        [Fact]
        public void DevicesRunOnlyOnTheEnergyTheirCoreAndPowerConnectorsProvide()
        {
            Conduit(0, 3, 0, 8, 3, 0);
            Spawn("ItemCoreTier1Object", 0, 1, 0);
            // There are six accessors at x 2 to 7; the core alone runs five of them, and a power
            // connector at x 8 brings in the sixth.
            var accessors = Enumerable.Range(2, 6).Select(x => Spawn("ItemAccessorObject", x, 2, 0)).ToList();
            Tick();
            Assert.Equal(5, accessors.Count(accessor => accessor.Operating));

            Spawn("ItemPowerProviderObject", 8, 1, 0);
            Tick();
            Assert.All(accessors, accessor => Assert.True(accessor.Operating));
        }
    }
}
