/*
 * Plugin entry point for the item system. Its static constructor installs an assembly-resolve hook
 * for ModUtils, registers the DLLs embedded as resources, resets the static counters and warns
 * when the process is 32-bit. Initialize then applies the Harmony patch sets one after another.
 * The static AddCore, RemoveCore and updateLastPollutionTime update two counters, the core count
 * and the last pollution time, which GetStatus reports. A chat command runs the self-tests.
 */
using System;
using System.Linq;
using Eco.Core.Systems;
using Eco.Gameplay.Objects; 
using Eco.Core.Plugins;
using Eco.Core.Plugins.Interfaces;
using Eco.WorldLayers;
using Eco.Gameplay.Eggs;
using Eco.Gameplay.Items;
using Eco.Core.Items;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Property;
using Eco.Gameplay.Players;
using Eco.Core.Utils;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Rooms;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Orientability;
using Eco.Gameplay.Components;
using Eco.Shared.Serialization;
using Eco.Shared;
using Eco.Shared.Utils;
using Eco.Gameplay.DynamicValues;
using Eco.Shared.Localization;
using Eco.Gameplay.Blocks;
using HarmonyLib;
using Eco.Gameplay.Systems.Chat;
using Eco.Shared.Networking;
using Eco.Mods.TechTree;
using Eco.World;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Items.Recipes;
using Eco.Shared.Math;
using ModUtils;
using Eco.Gameplay.Housing;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Pipes.Gases;
using Eco.Shared.View;
using static Eco.Gameplay.Components.AuthorizationComponent;
using static Eco.Gameplay.Pipes.PipeNetwork;
using Eco.Gameplay.Property;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Shared.IoC;
using Eco.Simulation;
using Eco.Simulation.Time;
using Eco.WorldLayers;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Shared.Services;
using Eco.Gameplay.UI;
using Eco.Core.Settings;
using Eco.Gameplay.Plugins;
using Vector3 = System.Numerics.Vector3;
using System.Linq.Expressions;
using System.Reflection;
using Eco.Gameplay.Pipes.Filters;
using Eco.Core.Network;
using Eco.Gameplay.Systems.Messaging.Notifications;
using Eco.Core.Utils.Threading;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Gameplay.Pipes.Shared;

namespace ItemSystem
{
	[LocDisplayName("ItemSystemPlugin")]
	[Priority(10)]
	public class ItemSystemCore : IModKitPlugin, IInitializablePlugin, IChatCommandHandler
	{
		/// <summary>
		/// Number of live cores: AddCore increments it, RemoveCore decrements it, and GetStatus
		/// shows it.
		/// </summary>
		private static int coreCount;
		/// <summary>
		/// Duration of the last pollution computation in milliseconds; -1 means none has run yet.
		/// </summary>
		private static double lastPollutionTime;
		private static HarmonyLib.Harmony _harmonyInstance;
		/// <summary>
		/// Created on first use with one fixed Harmony id and reused for every injection set.
		/// </summary>
		private static HarmonyLib.Harmony harmonyInstance {
			get {
				if(_harmonyInstance == null){_harmonyInstance = new HarmonyLib.Harmony("prinetro.ItemSystem.Core");}
				return _harmonyInstance;
			}
		}
		static ItemSystemCore() {
			// Installed before setupModUtils, the first step that uses ModUtils, so a ModUtils
			// load the runtime cannot resolve by itself is answered from this assembly's embedded
			// resources.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				// Assembly names look like "Name, Version=..." or just "Name"; only the simple name
				// before any comma is compared.
				string assemblyToResolve = args.Name.Split(',')[0];
				// A copy already loaded in the AppDomain is returned so ModUtils is not loaded
				// twice; only otherwise is the embedded DLL read into memory and loaded from
				// bytes. Any other assembly name gets null, which leaves it to other handlers or
				// to the normal failure.
				if (assemblyToResolve == "ModUtils") {
					Assembly alreadyLoaded = Array.Find(AppDomain.CurrentDomain.GetAssemblies(), curElement => curElement.GetName().Name == assemblyToResolve);
					if (alreadyLoaded != null) {return alreadyLoaded;}
					using var modutilsStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ItemSystem.embedded.ModUtils.dll");
					byte[] buffer = new Byte[modutilsStream.Length]; modutilsStream.Read(buffer, 0, buffer.Length);
					return Assembly.Load(buffer);
				} else {return null;}
			};

			setupModUtils();
			coreCount = 0;
			lastPollutionTime = -1;
			checkBitness();
			ApplyHarmonyFix();
		}

		/// <summary>
		/// Registers every embedded .dll resource with the ModUtils resolver. Names containing
		/// "Reflection" are platform builds, and only one build is kept: Linux, FreeBSD and macOS
		/// take the "_64797" one (the last two with a warning), Windows takes "_x64", and an
		/// unrecognised platform registers all of them. Other DLLs are always registered.
		/// </summary>
		private static void setupModUtils() {
			var desiredAssembly = typeof(ItemSystemCore).Assembly;
			foreach (var curResource in desiredAssembly.GetManifestResourceNames()) {
				if (curResource.EndsWith(".dll")) {
					if (curResource.Contains("Reflection")) {
						bool loadAssembly = false;
						if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux)) {
							if (curResource.Contains("_64797")) { loadAssembly = true; }
						} else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.FreeBSD)) {
							if (curResource.Contains("_64797")) { Log.WriteWarningLine(Localizer.DoStr("Trying to load linux distributables under FreeBSD: Contact mod author and report if this works or causes exceptions")); loadAssembly = true; }
						} else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) {
							if (curResource.Contains("_x64")) { loadAssembly = true; }
						} else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)) {
							if (curResource.Contains("_64797")) { Log.WriteWarningLine(Localizer.DoStr("Trying to load linux distributables under OSX: Contact mod author and report if this works or causes exceptions")); loadAssembly = true; }
						} else { loadAssembly = true; }
						if (loadAssembly == false) { continue; }
					}
					ModUtils.assemblyResolve.RegisterEmbeddedAssembly(desiredAssembly, curResource);
				}
			}
		}
		/// <summary>
		/// Only logs an error on a 32-bit process; startup continues.
		/// </summary>
		private static void checkBitness() {
			if (Environment.Is64BitProcess == false)
			{
				Log.WriteErrorLine(Localizer.DoStr("Server is not running in 64 bit mode. Applied Ecogistics may not function correctly in this mode. Please run the 64 bit server if you are running into errors"));
			}
		}
		/// <summary>
		/// Applies no patches; it only prints a debug line.
		/// </summary>
		private static void ApplyHarmonyFix()
		{
			ModUtils.debug.PrintDebugLine("Experimental version, skipping harmony fixes!");
		}

		private static void doTestInjections()
		{
			try
			{
				InjectionTests.injectMethods(harmonyInstance);
				ModUtils.debug.PrintDebugLine("InjectionTests injections applied!");
			}
			catch (Exception e)
			{
				Log.WriteErrorLine(Localizer.DoStr("Exception occured applying injections (InjectionTests): " + e));
				throw;
			}
		}
		/// <summary>
		/// Applies the patch sets in a fixed order: inventory change sets, then inventory, then
		/// pollution tracking. A failure is logged with the set's name and rethrown to the caller,
		/// so the sets after it are not applied.
		/// </summary>
		public void Initialize(TimedTask timer)
		{
			try
			{
				InjectionInventoryChangeSet.injectMethods(harmonyInstance);
				ModUtils.debug.PrintDebugLine("InjectionInventoryChangeSet injections applied!");
			}
			catch (Exception e)
			{
				Log.WriteErrorLine(Localizer.DoStr("Exception occured applying injections (InjectionInventoryChangeSet): " + e));
				throw;
			}
			try
			{
				InjectionInventory.injectMethods(harmonyInstance);
				ModUtils.debug.PrintDebugLine("InjectionInventory injections applied!");
			}
			catch (Exception e)
			{
				Log.WriteErrorLine(Localizer.DoStr("Exception occured applying injections (InjectionInventory): " + e));
				throw;
			}
			try
			{
				itemPollutionTracker.injectMethods(harmonyInstance);
				ModUtils.debug.PrintDebugLine("itemPollutionTracker injections applied!");
			}
			catch (Exception e)
			{
				Log.WriteErrorLine(Localizer.DoStr("Exception occured applying injections (itemPollutionTracker): " + e));
				throw;
			}
		}
		/// <summary>
		/// Example: with two cores, pollution enabled and a last run of 12.5 ms, the result is
		/// "Item system cores: 2 last pollution compute: took 12.5ms". Before any run it ends in
		/// "Never", and with drive pollution off it ends in "Disabled".
		/// </summary>
		public string GetStatus()
		{
			string theResult = "Item system cores: " + coreCount;
			theResult += " last pollution compute: ";
			if (Settings.drivesPollute) {
				if (lastPollutionTime == -1) { theResult += "Never"; } else {theResult += "took " + lastPollutionTime + "ms";}
			} else {
				theResult += "Disabled";
			}
			return theResult;
		}
		public static void AddCore()
		{
			coreCount++;
		}
		public static void RemoveCore()
		{
			coreCount--;
		}
		public static void updateLastPollutionTime(double milliseconds)
		{
			lastPollutionTime = milliseconds;
		}
		/// <summary>
		/// Static chat command; the calling user is passed to the test runner.
		/// </summary>
		[ChatCommand("Runs the item system self-tests, which clear and build around the world origin")]
		public static void ItemSystemTests(User user)
		{
			unitTests.runTests(user);
		}
	}
}
