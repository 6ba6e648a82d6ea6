// Stand-in for the game server's API (Eco.Gameplay.Objects and Eco.Gameplay.Components): world objects,
// their components and the tick, written from the mod's calls, not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eco.Core.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Components;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Wires;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Utils;
using Eco.Simulation.Time;
using Eco.World.Blocks;

namespace Eco.Gameplay.Objects
{
    /// <summary>
    /// Models world objects that get their components from RequireComponent attributes, take world
    /// cells from a per-type occupancy table, and are ticked by one shared manager. SpawnAndClaim
    /// builds an object in order: it sets the position and owners, calls BeginInitialize to create
    /// required components (following their own requirements too) and place the object's blocks,
    /// calls FinishInitialize to run the object's setup and then each component's, and finally adds
    /// the object to the manager. Each tick holds the manager's lock while it advances world time
    /// by half a second, runs every component's Tick and then its LateTick, and recomputes each
    /// object's enabled and operating flags from its components. The tick then rebuilds the wire
    /// networks if objects or blocks changed. Adding or removing an object also makes each link
    /// component recheck which storages are within its range.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponentAttribute(Type componentType) : Attribute { public Type ComponentType => componentType; }

    /// <summary>One cell of an object, relative to its position; a named cell is a slot that faces forward turned by its rotation.</summary>
    public class BlockOccupancy
    {
        public Vector3i Offset { get; }
        public Type BlockType { get; }
        public Quaternion Rotation { get; }
        public string Name { get; }
        public BlockOccupancy(Vector3i offset, Type blockType = null, Quaternion rotation = default, string name = null)
        {
            Offset = offset;
            BlockType = blockType ?? typeof(WorldObjectBlock);
            Rotation = rotation;
            Name = name;
        }
    }

    /// <summary>A cell taken by a world object.</summary>
    public class WorldObjectBlock : Block
    {
        public WorldObject WorldObject { get; }
        public WorldObjectBlock(WorldObject obj) { WorldObject = obj; }
        protected WorldObjectBlock() { }
    }

    public abstract class WorldObjectComponent : Component
    {
        public WorldObject Parent { get; internal set; }
        public virtual bool Enabled => true;
        public virtual string IconName => GetType().Name;
        public virtual WorldObjectComponentClientAvailability Availability => WorldObjectComponentClientAvailability.Always;
        // A component without work of its own has nothing to set up, tick or tear down.
        public virtual void Initialize() { }
        public virtual void Tick() { }
        public virtual void LateTick() { }
        public virtual void Destroy() { }
    }

    public abstract class WorldObject
    {
        static readonly Dictionary<Type, List<BlockOccupancy>> occupancies = new Dictionary<Type, List<BlockOccupancy>>();
        readonly List<WorldObjectComponent> components = new List<WorldObjectComponent>();
        protected bool operating;
        bool enabled;

        public Vector3i Position { get; internal set; }
        public IAlias Owners { get; internal set; }
        public IEnumerable<WorldObjectComponent> Components => components;
        public bool Enabled => enabled;
        public bool Operating => operating;
        public ThreadSafeAction OnEnableChange { get; } = new ThreadSafeAction();
        public ThreadSafeAction OnOperatingChange { get; } = new ThreadSafeAction();
        public Dictionary<string, bool> AnimatedStates { get; } = new Dictionary<string, bool>();
        public virtual LocString DisplayName => Localizer.DoStr(GetType().Name);

        public static void AddOccupancy(Type type, List<BlockOccupancy> occupancy) { lock (occupancies) occupancies[type] = occupancy; }
        IEnumerable<BlockOccupancy> Occupancy { get { lock (occupancies) return occupancies.TryGetValue(GetType(), out var cells) ? cells : new List<BlockOccupancy>(); } }

        public Ray NamedOccupancyOffset(string name)
        {
            var cell = Occupancy.First(occupancy => occupancy.Name == name);
            return new Ray(Position + cell.Offset, cell.Rotation.Rotate(new Vector3i(0, 0, 1)));
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public WorldObjectComponent GetComponent(Type type, string name = null) => components.FirstOrDefault(type.IsInstanceOfType);
        public bool HasComponent<T>() => components.OfType<T>().Any();
        public bool HasComponent(Type type) => GetComponent(type) != null;
        public void SetAnimatedState(string name, bool state) => AnimatedStates[name] = state;

        // An object without parts of its own has nothing to set up.
        protected virtual void Initialize() { }

        /// <summary>Creates the required components, of the class, its bases and those components, and takes the object's cells.</summary>
        public void BeginInitialize()
        {
            var required = new Queue<Type>(GetType().GetCustomAttributes<RequireComponentAttribute>(true).Select(require => require.ComponentType));
            while (required.Count > 0)
            {
                var type = required.Dequeue();
                if (components.Any(component => component.GetType() == type)) continue;
                var component = (WorldObjectComponent)Activator.CreateInstance(type, true);
                component.Parent = this;
                components.Add(component);
                foreach (var require in type.GetCustomAttributes<RequireComponentAttribute>(true)) required.Enqueue(require.ComponentType);
            }
            foreach (var cell in Occupancy) Eco.World.World.SetBlock((Block)Activator.CreateInstance(cell.BlockType, this), Position + cell.Offset);
        }

        public void FinishInitialize()
        {
            Initialize();
            foreach (var component in components) component.Initialize();
        }

        public virtual void Destroy()
        {
            lock (WorldObjectManager.Instance.Sync)
            {
                WorldObjectManager.Instance.Remove(this);
                foreach (var component in components) component.Destroy();
                Eco.World.World.RemoveCellsOf(this);
            }
        }

        /// <summary>Enabled while every component is; operating follows it.</summary>
        internal void UpdateState()
        {
            bool nowEnabled = components.All(component => component.Enabled);
            if (nowEnabled != enabled) { enabled = nowEnabled; OnEnableChange.Invoke(); }
            if (enabled != operating) { operating = enabled; OnOperatingChange.Invoke(); }
        }
    }

    public interface IWorldObjectManager
    {
        IEnumerable<WorldObject> All { get; }
        float TickDeltaTime { get; }
        double TickStartTime { get; }
        void Tick();
    }

    /// <summary>Holds every object and runs the world's tick; changes to objects and blocks take the lock the tick holds.</summary>
    public class WorldObjectManager : IWorldObjectManager
    {
        public static WorldObjectManager Instance { get; } = new WorldObjectManager();
        internal readonly object Sync = new object();
        readonly List<WorldObject> objects = new List<WorldObject>();
        bool networksChanged;

        public IEnumerable<WorldObject> All { get { lock (Sync) return objects.ToList(); } }
        public float TickDeltaTime => 0.5f;
        public double TickStartTime { get; private set; }

        internal static IEnumerable<Type> LoadedTypes => AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsDynamic).SelectMany(assembly =>
        {
            try { return assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(type => type != null); }
        });

        public Type GetTypeFromName(string name) => LoadedTypes.FirstOrDefault(type => type.Name == name && typeof(WorldObject).IsAssignableFrom(type) && !type.IsAbstract);

        public void Tick()
        {
            lock (Sync)
            {
                WorldTime.Seconds = TickStartTime += TickDeltaTime;
                var ticking = objects.ToList();
                foreach (var component in ticking.SelectMany(obj => obj.Components).ToList()) component.Tick();
                foreach (var component in ticking.SelectMany(obj => obj.Components).ToList()) component.LateTick();
                foreach (var obj in ticking) obj.UpdateState();
                if (networksChanged)
                {
                    networksChanged = false;
                    WireConnection.UpdateNetworks();
                }
            }
        }

        internal void Add(WorldObject obj) { lock (Sync) { objects.Add(obj); ObjectsChanged(); } }
        internal void Remove(WorldObject obj) { lock (Sync) { if (objects.Remove(obj)) ObjectsChanged(); } }
        internal void BlocksChanged() { lock (Sync) networksChanged = true; }

        void ObjectsChanged()
        {
            networksChanged = true;
            foreach (var link in objects.SelectMany(obj => obj.Components.OfType<LinkComponent>()).ToList()) link.Refresh();
        }
    }
}

namespace Eco.Gameplay
{
    using Eco.Gameplay.Objects;

    public static class WorldObjectDebugUtil
    {
        /// <summary>Creates the object type of that name from any loaded assembly, owned by the user.</summary>
        public static WorldObject SpawnAndClaim(string name, User user, Vector3i position)
        {
            var manager = WorldObjectManager.Instance;
            var type = manager.GetTypeFromName(name) ?? throw new ArgumentException("No world object named " + name);
            lock (manager.Sync)
            {
                var obj = (WorldObject)Activator.CreateInstance(type, true);
                obj.Position = position;
                obj.Owners = user;
                obj.BeginInitialize();
                obj.FinishInitialize();
                manager.Add(obj);
                return obj;
            }
        }
    }
}

namespace Eco.Gameplay.Components
{
    using Eco.Gameplay.Objects;

    public abstract class Component { }

    public enum WorldObjectComponentClientAvailability { Always, UI }

    [AttributeUsage(AttributeTargets.Class)] public class DefaultToUnlinkedAttribute : Attribute { }

    /// <summary>Every user may use every object in the stand-in.</summary>
    public class AttachmentComponent : WorldObjectComponent { }
    public class MustBeOwnedComponent : WorldObjectComponent { }
    public class ChunkSubscriberComponent : WorldObjectComponent
    {
        // Reached only from the mod's unused start-up fix.
        public static void StaticInitialize() { }
    }

    public class OnOffComponent : WorldObjectComponent
    {
        public bool On { get; set; } = true;
        public override bool Enabled => On;
    }

    public class StatusElement
    {
        public string Message { get; private set; }
        public void SetStatusMessage(bool positive, string positiveMessage, string negativeMessage) => Message = positive ? positiveMessage : negativeMessage;
    }

    public class StatusComponent : WorldObjectComponent
    {
        readonly List<StatusElement> elements = new List<StatusElement>();
        public IEnumerable<StatusElement> Elements => elements;
        public StatusElement CreateStatusElement()
        {
            var element = new StatusElement();
            elements.Add(element);
            return element;
        }
    }

    public abstract class PowerType { public abstract LocString Name { get; } }
    public class MechanicalPower : PowerType { public override LocString Name => Localizer.DoStr("Mechanical"); }
    public class ElectricPower : PowerType { public override LocString Name => Localizer.DoStr("Electric"); }

    /// <summary>Power grids are the server's simulation; in the stand-in power is always sufficient.</summary>
    public class PowerGridComponent : WorldObjectComponent
    {
        public int Radius { get; private set; }
        public PowerType PowerType { get; private set; }
        public void Initialize(int radius, PowerType powerType) { Radius = radius; PowerType = powerType; }
    }

    public class PowerConsumptionComponent : WorldObjectComponent
    {
        public float Watts { get; private set; }
        public void Initialize(float watts) { Watts = watts; }
    }

    public abstract class StorageComponent : WorldObjectComponent
    {
        public abstract Inventory Inventory { get; }

        public virtual InteractResult OnActRight(InteractionContext context) => InteractResult.NoOp;
        public virtual InteractResult OnActLeft(InteractionContext context) => InteractResult.NoOp;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result CanPickup(Player player, InventoryChangeSet playerInvChanges) => Inventory.IsEmpty ? Result.Succeeded : Result.Fail(Localizer.DoStr("Object storage must be empty to pick up."));

        /// <summary>The items in the object's storages.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Item> GetItemsUserCanTake(WorldObject worldObject, User user, Item carriedItem, Item selectedItem, bool tryTakeAll) =>
            worldObject.Components.OfType<StorageComponent>().SelectMany(storage => storage.Inventory.NonEmptyStacks).Select(stack => stack.Item).ToList();
    }

    public class PublicStorageComponent : StorageComponent
    {
        Inventory inventory;
        public override Inventory Inventory => inventory;
        public void Initialize(int numStacks) { inventory = new LimitedInventory(numStacks); inventory.SetOwner(Parent); }
    }

    /// <summary>Links the storages of other objects within range blocks on each axis; 0 means the default of 4.</summary>
    public class LinkComponent : WorldObjectComponent
    {
        int range;
        readonly Dictionary<StorageComponent, bool> links = new Dictionary<StorageComponent, bool>();
        public ThreadSafeAction<StorageComponent> OnLinked { get; } = new ThreadSafeAction<StorageComponent>();
        public ThreadSafeAction<StorageComponent> OnDelinked { get; } = new ThreadSafeAction<StorageComponent>();
        public ThreadSafeAction OnInventoryContentsChanged { get; } = new ThreadSafeAction();

        public void Initialize(int range)
        {
            this.range = range == 0 ? 4 : range;
            Refresh();
        }

        /// <summary>Links the storages that came in range, unless their kind starts unlinked, and drops those gone.</summary>
        internal void Refresh()
        {
            if (range == 0) return;
            var inRange = WorldObjectManager.Instance.All.Where(obj => obj != Parent && Distance(obj, axis: true) <= range).SelectMany(obj => obj.Components.OfType<StorageComponent>()).ToList();
            var linked = new List<StorageComponent>();
            var delinked = new List<StorageComponent>();
            lock (links)
            {
                foreach (var gone in links.Keys.Except(inRange).ToList())
                {
                    if (links[gone]) delinked.Add(gone);
                    links.Remove(gone);
                }
                foreach (var storage in inRange.Where(storage => !links.ContainsKey(storage)))
                {
                    links[storage] = storage.GetType().GetCustomAttribute<DefaultToUnlinkedAttribute>() == null;
                    if (links[storage]) linked.Add(storage);
                    storage.Inventory?.OnChanged.Add(user => { if (IsLinked(storage)) OnInventoryContentsChanged.Invoke(); });
                }
            }
            foreach (var storage in delinked) OnDelinked.Invoke(storage);
            foreach (var storage in linked) OnLinked.Invoke(storage);
        }

        public override void Destroy() { lock (links) links.Clear(); }

        public void SetObjectEnabled(User user, StorageComponent storage, bool enabled)
        {
            lock (links)
            {
                if (!links.TryGetValue(storage, out bool on) || on == enabled) return;
                links[storage] = enabled;
            }
            if (enabled) OnLinked.Invoke(storage); else OnDelinked.Invoke(storage);
        }

        /// <summary>The linked storages, nearest first.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<StorageComponent> GetSortedLinkedComponents(IAlias alias)
        {
            lock (links) return links.Where(link => link.Value).Select(link => link.Key).OrderBy(storage => Distance(storage.Parent, axis: false)).ToList();
        }

        public InventoryCollection GetSortedLinkedInventories(IAlias alias) => new InventoryCollection(GetSortedLinkedComponents(alias).Select(storage => storage.Inventory));

        bool IsLinked(StorageComponent storage) { lock (links) return links.TryGetValue(storage, out bool on) && on; }

        /// <summary>The largest distance on one axis, or the squared distance.</summary>
        int Distance(WorldObject obj, bool axis)
        {
            int x = Math.Abs(obj.Position.x - Parent.Position.x), y = Math.Abs(obj.Position.y - Parent.Position.y), z = Math.Abs(obj.Position.z - Parent.Position.z);
            return axis ? Math.Max(x, Math.Max(y, z)) : x * x + y * y + z * z;
        }
    }

    public class CraftingComponent : WorldObjectComponent
    {
        static readonly Dictionary<Type, List<RecipeFamily>> recipesByTable = new Dictionary<Type, List<RecipeFamily>>();

        public static void AddRecipe(Type tableType, RecipeFamily family)
        {
            lock (recipesByTable)
            {
                if (!recipesByTable.TryGetValue(tableType, out var families)) recipesByTable[tableType] = families = new List<RecipeFamily>();
                families.Add(family);
            }
        }

        /// <summary>The recipe families the table offers.</summary>
        public static IEnumerable<RecipeFamily> RecipesOf(Type tableType) { lock (recipesByTable) return recipesByTable.TryGetValue(tableType, out var families) ? families.ToList() : new List<RecipeFamily>(); }
    }
}

namespace Eco.Gameplay.Components.Auth
{
    using Eco.Gameplay.Objects;

    /// <summary>Every user may use every object in the stand-in.</summary>
    public class PropertyAuthComponent : WorldObjectComponent { }
}
