// The host's part: what the game server does with the mod, and no more. It loads the plugin, creates the
// recipe families, ticks the world in the background and runs one chat command for an admin user.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Eco.Core.IoC;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;

Directory.CreateDirectory("Configs");
var mod = typeof(ItemSystem.ItemSystemCore).Assembly;
var plugins = mod.GetTypes().Where(type => typeof(IInitializablePlugin).IsAssignableFrom(type) && !type.IsAbstract).Select(Activator.CreateInstance).ToList();
foreach (IInitializablePlugin plugin in plugins) plugin.Initialize(new TimedTask());
foreach (var family in mod.GetTypes().Where(type => type.IsSubclassOf(typeof(RecipeFamily)) && !type.IsAbstract)) Activator.CreateInstance(family);

var ticker = new Thread(() => { while (true) { ServiceHolder<IWorldObjectManager>.Obj.Tick(); Thread.Sleep(100); } }) { IsBackground = true };
ticker.Start();

var commandName = args.FirstOrDefault() ?? "ItemSystemTests";
var command = mod.GetTypes().SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
    .First(method => method.GetCustomAttribute<ChatCommandAttribute>() != null && string.Equals(method.Name, commandName, StringComparison.OrdinalIgnoreCase));
var admin = new User("admin");
command.Invoke(null, new object[] { admin });

Console.WriteLine($"{admin.Name} was told:");
foreach (var message in admin.Messages) Console.WriteLine("  " + message);
foreach (IModKitPlugin plugin in plugins.OfType<IModKitPlugin>()) Console.WriteLine(plugin.GetStatus());
