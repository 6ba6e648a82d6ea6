// Stand-in for the game server's API (Eco.World and Eco.Simulation): blocks by position, the clock and the
// tailings step, written from the mod's calls, not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eco.Gameplay.Objects;
using Eco.Shared.Math;
using Eco.World.Blocks;

namespace Eco.World.Blocks
{
    public abstract class Block
    {
        public static bool Is<T>(Type blockType) where T : Attribute => blockType.GetCustomAttribute<T>() != null;
        public static T Get<T>(Type blockType) where T : Attribute => blockType.GetCustomAttribute<T>();
    }

    [AttributeUsage(AttributeTargets.Class)] public class SolidAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class TransientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ConstructedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DoesntEncaseAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class BlockTierAttribute(int tier) : Attribute { }

    /// <summary>A block that pollutes the ground by Amount.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PolluteGround(float amount) : Attribute { public float Amount => amount; }
}

namespace Eco.World
{
    /// <summary>The world's blocks by position; terrain is not simulated, the ground is the top block of a column (y 0 without one).</summary>
    public static class World
    {
        static readonly Dictionary<Vector3i, Block> blocks = new Dictionary<Vector3i, Block>();

        public static void SetBlock(Type blockType, Vector3i position) => SetBlock((Block)Activator.CreateInstance(blockType, true), position);

        public static void DeleteBlock(Vector3i position)
        {
            lock (WorldObjectManager.Instance.Sync) if (blocks.Remove(position)) WorldObjectManager.Instance.BlocksChanged();
        }

        public static Vector3i GetTopGroundPos(Vector2i position)
        {
            var column = Blocks.Where(block => block.Key.XZi == position && block.Value is not WorldObjectBlock).Select(block => block.Key.y);
            return new Vector3i(position.X, column.DefaultIfEmpty(0).Max(), position.Y);
        }

        internal static void SetBlock(Block block, Vector3i position)
        {
            lock (WorldObjectManager.Instance.Sync)
            {
                blocks[position] = block;
                WorldObjectManager.Instance.BlocksChanged();
            }
        }

        internal static Block GetBlock(Vector3i position) { lock (WorldObjectManager.Instance.Sync) return blocks.TryGetValue(position, out var block) ? block : null; }
        internal static List<KeyValuePair<Vector3i, Block>> Blocks { get { lock (WorldObjectManager.Instance.Sync) return blocks.ToList(); } }

        internal static void RemoveCellsOf(WorldObject obj)
        {
            foreach (var cell in Blocks.Where(block => block.Value is WorldObjectBlock cell && cell.WorldObject == obj)) DeleteBlock(cell.Key);
        }
    }
}

namespace Eco.Simulation.Time
{
    public static class WorldTime
    {
        /// <summary>
        /// Nothing here advances it, unlike the game clock, which moves on as the simulation runs.
        /// </summary>
        public static double Seconds { get; internal set; }
    }
}

namespace Eco.Simulation.Settings
{
    public class EcoDef
    {
        public static EcoDef Obj { get; } = new EcoDef();
        public ClimateSettings ClimateSettings { get; } = new ClimateSettings();
    }

    public class ClimateSettings
    {
        public float PollutionMultiplier { get; } = 2f;
        public float PollutionPerTailingPerTick { get; } = 0.05f;
    }
}

namespace Eco.Simulation.WorldLayers.Pullers
{
    using Eco.Simulation.Settings;

    public class TailingsPollutionPuller
    {
        /// <summary>The area's tailings step: the polluting blocks standing in it, scaled by the climate and spread over its size.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Apply(WorldArea area)
        {
            float amount = Eco.World.World.Blocks.Where(block => area.Contains(block.Key.XZi) && Block.Is<PolluteGround>(block.Value.GetType())).Sum(block => Block.Get<PolluteGround>(block.Value.GetType()).Amount);
            var climate = EcoDef.Obj.ClimateSettings;
            return climate.PollutionMultiplier * climate.PollutionPerTailingPerTick * amount / area.Area;
        }
    }
}
