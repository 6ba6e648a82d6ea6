using System.Linq;
using HarmonyLib;
using Xunit;

namespace ItemSystem.Tests
{
    public class PluginTests : World
    {
        [Fact]
        public void StartAppliesEveryPatchAndTheStatusCountsCores()
        {
            Assert.Equal(15, Harmony.GetAllPatchedMethods().Count());
            int cores = ItemSystemCoreCount();
            Assert.Matches(@"^Item system cores: \d+ last pollution compute: (Never|took \d+ms)$", Plugin.GetStatus());

            var core = Spawn("ItemCoreTier1Object", 0, 1, 0);
            Assert.Equal(cores + 1, ItemSystemCoreCount());
            core.Destroy();
            Assert.Equal(cores, ItemSystemCoreCount());
        }

        static int ItemSystemCoreCount() => int.Parse(Plugin.GetStatus().Split(' ')[3]);
    }
}
