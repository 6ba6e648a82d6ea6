// Stand-in for the game server's API (players, skills, recipes, interactions, chat, conduits), written
// from the mod's calls, not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.DynamicValues;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Skills;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Services;

namespace Eco.Gameplay.Aliases
{
    /// <summary>Who owns or may use something.</summary>
    public interface IAlias { }
}

namespace Eco.Gameplay.Players
{
    /// <summary>A user keeps, and prints, the messages sent to it.</summary>
    public class User : IAlias
    {
        public string Name { get; }
        public Player Player { get; }
        public UserInventory Inventory { get; } = new UserInventory();
        public Skillset Skillset { get; } = new Skillset();
        public List<LocString> Messages { get; } = new List<LocString>();

        public User(string name)
        {
            Name = name;
            Player = new Player(this);
        }

        /// <summary>
        /// In this stub the message is only stored in Messages and written to the console, whereas
        /// the server sends it to the user's client.
        /// </summary>
        public void MsgLocStr(LocString message, MessageCategory category = MessageCategory.Chat)
        {
            lock (Messages) Messages.Add(message);
            Console.WriteLine($"[{category} to {Name}] {message}");
        }
    }

    public class Player
    {
        public User User { get; }
        public Player(User user) { User = user; }
    }

    public class DiscoveryManager
    {
        // Reached only from the mod's unused start-up fix.
        public void Initialize() { }
    }
}

namespace Eco.Gameplay.Skills
{
    using Eco.Gameplay.Players;

    [AttributeUsage(AttributeTargets.Class)]
    public class RequiresSkillAttribute(Type skillType, int level) : Attribute
    {
        public Type SkillType => skillType;
        public int Level => level;
    }

    public record MultiplicativeStrategy(float[] Factors);
    public record AdditiveStrategy(float[] Factors);

    public abstract class Skill
    {
        public int Level { get; set; }
        public abstract LocString DisplayDescription { get; }
        public abstract MultiplicativeStrategy MultiStrategy { get; }
        public abstract AdditiveStrategy AddStrategy { get; }
        public abstract int RequiredPoint { get; }
        public abstract int PrevRequiredPoint { get; }
        public abstract int MaxLevel { get; }
        public abstract int Tier { get; }
        public abstract void OnLevelUp(User user);
    }

    /// <summary>Experience a user gained, per skill.</summary>
    public class Skillset
    {
        readonly Dictionary<Type, float> experience = new Dictionary<Type, float>();
        public void AddExperience(Type skillType, float amount, LocString reason) => experience[skillType] = Experience(skillType) + amount;
        public float Experience(Type skillType) => experience.TryGetValue(skillType, out float gained) ? gained : 0;
    }

    public class SkillBook<TSkill, TScroll> : Item where TSkill : Skill { }
    public class SkillScroll<TSkill, TBook> : Item where TSkill : Skill { }
}

namespace Eco.Gameplay.DynamicValues
{
    public interface IDynamicValue
    {
        float GetBaseValue { get; }
    }

    public class ConstantValue(float value) : IDynamicValue
    {
        public float GetBaseValue => value;
    }
}

namespace Eco.Gameplay.Items
{
    public class IngredientElement(Type itemType, float quantity, Type skillType = null)
    {
        public Type ItemType => itemType;
        public float Quantity => quantity;
        public Type SkillType => skillType;
    }

    public abstract class CraftingElement
    {
        public abstract Type ItemType { get; }
        public int Quantity { get; protected set; }
    }

    public class CraftingElement<T> : CraftingElement where T : Item
    {
        public CraftingElement(int quantity = 1) { Quantity = quantity; }
        public override Type ItemType => typeof(T);
    }

    public class Recipe(string name, LocString displayName, IngredientElement[] ingredients, CraftingElement[] products)
    {
        public string Name => name;
        public LocString DisplayName => displayName;
        public IngredientElement[] Ingredients => ingredients;
        public CraftingElement[] Products => products;
    }

    /// <summary>Labour and crafting time are scaled by the crafter's skill in the server; the stand-in keeps the base figures.</summary>
    public abstract class RecipeFamily
    {
        public List<Recipe> Recipes { get; set; }
        public float ExperienceOnCraft { get; set; }
        public IDynamicValue LaborInCalories { get; set; }
        public IDynamicValue CraftMinutes { get; set; }
        public LocString DisplayName { get; private set; }

        public void Initialize(LocString displayName, Type familyType) { DisplayName = displayName; }
        public static IDynamicValue CreateLaborInCaloriesValue(float calories, Type skillType = null) => new ConstantValue(calories);
        public static IDynamicValue CreateCraftTimeValue(Type familyType, float minutes, Type skillType) => new ConstantValue(minutes);
        public static IDynamicValue CreateCraftTimeValue(float minutes) => new ConstantValue(minutes);
    }
}

namespace Eco.Gameplay.Interactions
{
    public class InteractionContext
    {
        public object Target { get; set; }
    }

    public class InteractResult
    {
        public bool IsFailure { get; }
        public LocString Message { get; }
        InteractResult(bool isFailure, LocString message) { IsFailure = isFailure; Message = message; }
        public static InteractResult NoOp => new InteractResult(false, default);
        public static InteractResult Failure(LocString message) => new InteractResult(true, message);
    }
}

namespace Eco.Gameplay.Systems.Chat
{
    public interface IChatCommandHandler { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ChatCommandAttribute(string description) : Attribute { public string Description => description; }
}

namespace Eco.Gameplay.Systems.Tooltip
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TooltipAttribute(int priority) : Attribute { public int Priority => priority; }
}

namespace Eco.Gameplay.Pipes
{
    using Eco.World.Blocks;

    public abstract class PipeBlock : Block { }

    /// <summary>An amount of an item sent over time seconds.</summary>
    public record struct PipePayload(Type ItemType, float Quantity, float Time);
}

namespace Eco.Gameplay.Wires
{
    using Eco.World.Blocks;

    public interface IWireContainer
    {
        IEnumerable<WireConnection> Wires { get; }
    }

    /// <summary>
    /// One pipe end: its network is the blocks of its connectable type joined face to face, from the cell its ray points
    /// to; it is connected to the other live ends that start in the same network. Flow over the pipe is the mod's.
    /// </summary>
    public class WireConnection
    {
        static readonly List<WireConnection> live = new List<WireConnection>();
        static readonly Vector3i[] faces = { new(1, 0, 0), new(-1, 0, 0), new(0, 1, 0), new(0, -1, 0), new(0, 0, 1), new(0, 0, -1) };
        readonly Type connectableType;
        readonly Ray trackerDirection;
        List<WireConnection> connected = new List<WireConnection>();

        public WorldObject parentObject { get; }
        public LocString LocName { get; }
        public IEnumerable<WireConnection> Connected => connected;
        public event Action OnConnectionChange;

        public WireConnection(WorldObject parentObject, Type connectableType, Ray trackerDirection, LocString locName)
        {
            this.parentObject = parentObject;
            this.connectableType = connectableType;
            this.trackerDirection = trackerDirection;
            LocName = locName;
            lock (live) live.Add(this);
            WorldObjectManager.Instance.BlocksChanged();
        }

        public virtual void Destroy()
        {
            lock (live) live.Remove(this);
            WorldObjectManager.Instance.BlocksChanged();
        }

        /// <summary>Recomputes every end's connections and tells each end whose connections changed.</summary>
        internal static void UpdateNetworks()
        {
            List<WireConnection> wires;
            lock (live) wires = live.ToList();
            var networkOf = new Dictionary<Vector3i, int>();
            var networks = wires.ToDictionary(wire => wire, wire => wire.FindNetwork(networkOf));
            var changed = new List<WireConnection>();
            foreach (var wire in wires)
            {
                var now = networks[wire] < 0 ? new List<WireConnection>() : wires.Where(other => other != wire && networks[other] == networks[wire]).ToList();
                if (now.SequenceEqual(wire.connected)) continue;
                wire.connected = now;
                changed.Add(wire);
            }
            foreach (var wire in changed) wire.OnConnectionChange?.Invoke();
        }

        int FindNetwork(Dictionary<Vector3i, int> networkOf)
        {
            var start = trackerDirection.Origin + trackerDirection.Direction;
            if (networkOf.TryGetValue(start, out int id)) return id;
            if (!IsConduit(start)) return -1;
            id = networkOf.Count;
            networkOf[start] = id;
            var open = new Stack<Vector3i>(new[] { start });
            while (open.Count > 0)
            {
                var cell = open.Pop();
                foreach (var next in faces.Select(face => cell + face).Where(next => !networkOf.ContainsKey(next) && IsConduit(next)))
                {
                    networkOf[next] = id;
                    open.Push(next);
                }
            }
            return id;
        }

        bool IsConduit(Vector3i position) => connectableType.IsInstanceOfType(Eco.World.World.GetBlock(position));
    }
}
