// Stand-in for the game server's API (Eco.Core.*): written from the mod's calls, not the real server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Eco.Core.Utils
{
    /// <summary>A list of handlers, invoked in the order they were added.</summary>
    public class ThreadSafeAction
    {
        readonly List<Action> handlers = new List<Action>();
        public void Add(Action handler) { lock (handlers) handlers.Add(handler); }
        public void Invoke() { foreach (var handler in Snapshot()) handler(); }
        Action[] Snapshot() { lock (handlers) return handlers.ToArray(); }
    }

    public class ThreadSafeAction<T>
    {
        readonly List<Action<T>> handlers = new List<Action<T>>();
        public void Add(Action<T> handler) { lock (handlers) handlers.Add(handler); }
        public void AddUnique(Action<T> handler) { lock (handlers) if (!handlers.Contains(handler)) handlers.Add(handler); }
        public void Invoke(T arg) { Action<T>[] snapshot; lock (handlers) snapshot = handlers.ToArray(); foreach (var handler in snapshot) handler(arg); }
    }

    public class ThreadSafeAction<T1, T2>
    {
        readonly List<Action<T1, T2>> handlers = new List<Action<T1, T2>>();
        public void Add(Action<T1, T2> handler) { lock (handlers) handlers.Add(handler); }
        public void Invoke(T1 arg1, T2 arg2) { Action<T1, T2>[] snapshot; lock (handlers) snapshot = handlers.ToArray(); foreach (var handler in snapshot) handler(arg1, arg2); }
    }

    public class ThreadSafeDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue> { }

    /// <summary>The server's start-up job handed to each plugin.</summary>
    public class TimedTask
    {
        public float LoadPercentage { get; set; }
    }

    public static class AutoSingleton<T> where T : new()
    {
        public static T Obj { get; } = new T();
    }

    /// <summary>A list the server keeps in step with the client's view of its owner's property.</summary>
    public class ControllerList<T> : List<T>
    {
        public object Owner { get; }
        public string PropertyName { get; }
        public ControllerList(object owner, string propertyName) { Owner = owner; PropertyName = propertyName; }
    }

    [AttributeUsage(AttributeTargets.Class)] public class PriorityAttribute(int priority) : Attribute { }
}

namespace Eco.Core.IoC
{
    using Eco.Gameplay.Objects;

    /// <summary>The server's services by type; the stand-in serves its world object manager.</summary>
    public static class ServiceHolder<T> where T : class
    {
        /// <summary>
        /// In this stub, any service type that the world object manager does not implement reads
        /// null, whereas the server holds a registered instance for each of its services.
        /// </summary>
        public static T Obj { get; } = WorldObjectManager.Instance as T;
    }
}

namespace Eco.Core.Controller
{
    public interface IController
    {
        ref int ControllerID { get; }
    }

    [AttributeUsage(AttributeTargets.All)] public class SyncToViewAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class AutogenAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class AutogenClassAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class NegativeAllowedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class NoIconAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class UITypeNameAttribute(string name) : Attribute { }
}

namespace Eco.Core.Plugins.Interfaces
{
    using Eco.Core.Utils;

    public interface IModKitPlugin
    {
        string GetStatus();
    }

    public interface IInitializablePlugin
    {
        void Initialize(TimedTask timer);
    }
}

namespace Eco.Core.Items
{
    public enum InPageTooltip { IconDescription }

    [AttributeUsage(AttributeTargets.All)]
    public class EcopediaAttribute(string category, string subcategory, bool createAsSubPage = false, InPageTooltip display = InPageTooltip.IconDescription) : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class TagAttribute(string tag, int count = 1) : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class TierAttribute(int tier, bool specialty = false) : Attribute { }
}
