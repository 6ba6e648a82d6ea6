using System;
using System.Threading;
using System.IO;
using System.Linq;
using Eco.Core.IoC;
using Eco.Core.Utils;
using Eco.Gameplay;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Shared.Math;
using ItemSystem;
using Xunit;

// The world, the patches and the settings are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ItemSystem.Tests
{
    /// <summary>
    /// Starts the mod once, as the server does, in a folder of its own that holds Configs; each test
    /// builds in an area of the world no other test uses, away from the self-tests at the origin.
    /// </summary>
    public abstract class World
    {
        public static readonly ItemSystemCore Plugin;
        static int areas;
        protected readonly User User = new User("player");
        protected readonly Vector3i Origin = new Vector3i(1000 * Interlocked.Increment(ref areas), 0, 0);

        static World()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ItemSystem.Tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "Configs"));
            Directory.SetCurrentDirectory(folder);
            Plugin = new ItemSystemCore();
            Plugin.Initialize(new TimedTask());
        }

        protected WorldObject Spawn(string name, int x, int y, int z) => WorldObjectDebugUtil.SpawnAndClaim(name, User, Origin + new Vector3i(x, y, z));

        /// <summary>Conduit blocks from one corner to the other.</summary>
        protected void Conduit(int x1, int y1, int z1, int x2, int y2, int z2)
        {
            foreach (var pos in Vector3i.XYZIterInclusive(Origin + new Vector3i(x1, y1, z1), Origin + new Vector3i(x2, y2, z2)))
                Eco.World.World.SetBlock(typeof(ItemPipeBlock), pos);
        }

        protected static void Tick(int ticks = 6)
        {
            for (int i = 0; i < ticks; i++) ServiceHolder<IWorldObjectManager>.Obj.Tick();
        }

        protected static string Status(WorldObject obj) => obj.GetComponent<StatusComponent>().Elements.First().Message;
        protected static Inventory StorageOf(WorldObject obj) => obj.GetComponent<StorageComponent>().Inventory;
        protected Inventory Backpack => User.Inventory.ToolbarBackpack;

        /// <summary>The player drags a whole stack onto a slot.</summary>
        protected void Drag(ItemStack from, ItemStack to) => Inventory.MoveSomeItems(User.Player, from, to, -1);
    }
}
