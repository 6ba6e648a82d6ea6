/*
 * Checks that starting the shared plugin leaves 15 methods patched, and that its status line keeps
 * a core count equal to the cores actually in the world, both before and after one core is spawned
 * and then destroyed.
 */
using System.Linq;
using Eco.Core.IoC;
using Eco.Gameplay.Objects;
using HarmonyLib;
using Xunit;

namespace ItemSystem.Tests
{
    public class PluginTests : World
    {
        [Fact]
        public void StartAppliesEveryPatchAndTheStatusCountsTheCoresPlaced()
        {
            Assert.Equal(15, Harmony.GetAllPatchedMethods().Count());
            Assert.Matches(@"^Item system cores: \d+ last pollution compute: (Never|took \d+ms)$", Plugin.GetStatus());
            Assert.Equal(CoresInTheWorld(), CoresInTheStatus());

            var core = Spawn("ItemCoreTier1Object", 0, 1, 0);
            Assert.Equal(CoresInTheWorld(), CoresInTheStatus());
            core.Destroy();
            Assert.Equal(CoresInTheWorld(), CoresInTheStatus());
        }

        /// <summary>
        /// The count is read as the fourth space-separated word: "Item system cores: 3 last
        /// pollution compute: Never" splits into Item, system, cores:, 3, …, so index 3 holds 3.
        /// </summary>
        static int CoresInTheStatus() => int.Parse(Plugin.GetStatus().Split(' ')[3]);
        static int CoresInTheWorld() => ServiceHolder<IWorldObjectManager>.Obj.All.Count(obj => obj.GetType().Name.StartsWith("ItemCoreTier"));
    }
}
