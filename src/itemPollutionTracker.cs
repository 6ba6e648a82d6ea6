/*
 * Adds pollution from stored items to the result of the tailings pollution calculation for each
 * world area. When the drivesPollute setting is on, injectMethods patches
 * TailingsPollutionPuller.Apply with ApplyInj as a Harmony postfix. ApplyInj reads a cache that
 * maps each area to the storage components of the world objects located in it. The cache is
 * rebuilt from all world objects on first use, then again whenever more than a minute has passed
 * since the last rebuild. Each storage's polluting items are summed, reduced by depth below
 * ground, scaled by the climate pollution settings and divided by the area size.
 */
using Eco.Core.Items;
using Eco.Core.Utils.Logging;
using Eco.Core.IoC;
using Eco.Gameplay.Components;
using Eco.Gameplay.DynamicValues;
using Eco.Gameplay.Items;
using Eco.Shared.Math;
using HarmonyLib;
using ModUtils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Shared.Localization;
using Eco.Shared.Utils;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Economy;
using Eco.Core.Serialization;
using Eco.Core.Plugins;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Properties;
using Eco.Shared.Serialization;
using Eco.Shared.View;
using Eco.Shared.Types;
using Eco.Simulation.Types;
using Eco.Core.Systems;
using Eco.Gameplay.Utils;
using Eco.Shared.Networking;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Pipes.Gases;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Occupancy;
using Eco.Gameplay.Property;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Housing;
using Eco.Simulation.Time;
using Eco.World;
using Eco.World.Blocks;
using Eco.Gameplay.EM.TechTree;
using Eco.Gameplay.EM.Store;

//I made this into a static class because this class is too confusing otherwise

namespace ItemSystem
{
    public static class itemPollutionTracker
    {
        static Dictionary<WorldArea, List<StorageComponent>> cache = new Dictionary<WorldArea, List<StorageComponent>>();
        static Stopwatch refreshTimer;
        /// <summary>
        /// Must start true: the static refreshTimer stays null until the first rebuild, and this
        /// flag keeps getCacheAtArea from reading it before then.
        /// </summary>
        public static bool firstCache = true;

        public static void injectMethods(Harmony harmonyInstance)
        {
            // Finds the Apply overload that takes a single WorldArea, searching every visibility.
            MethodInfo orig = typeof(Eco.Simulation.WorldLayers.Pullers.TailingsPollutionPuller)
                .GetMethod("Apply", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static, null, new System.Type[] { typeof(WorldArea) }, null);
            MethodInfo inj = typeof(itemPollutionTracker).GetMethod("ApplyInj", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);

            if (Settings.drivesPollute)
            {
                // As a postfix, ApplyInj runs after Apply and can change its return value through
                // __result.
                harmonyInstance.Patch(orig, postfix: new HarmonyMethod(inj));
            }

        }




        public static List<StorageComponent> getCacheAtArea(WorldArea area)
        {
            
            // 1000 * 60 ms is one minute; the static stopwatch is restarted right after each
            // rebuild below.
            if (firstCache || refreshTimer.ElapsedMilliseconds > 1000 * 60)
            {
                refreshCache();
                refreshTimer = Stopwatch.StartNew();
                firstCache = false;
            }

            
            if (!cache.ContainsKey(area))
            {
                // Null means no storage was cached for that area, and ApplyInj then leaves the
                // result unchanged.
                return null;
            }
            return cache[area];


        }


        public static void refreshCache()
        {
            string initOut = "Refreshing cache took: ";
            // This local stopwatch shadows the static refreshTimer and only times the rebuild;
            // getCacheAtArea restarts the static one.
            Stopwatch refreshTimer = Stopwatch.StartNew();

            cache.Clear();

            foreach (Eco.Gameplay.Objects.WorldObject curWorldObj in ServiceHolder<IWorldObjectManager>.Obj.All)
            {
                if (curWorldObj.HasComponent<StorageComponent>())
                {
                    // Objects are grouped by the area that contains their horizontal position.
                    WorldArea curArea = ModUtils.worldUtils.getAreaFromPos(curWorldObj.Position.XZi);
                    if (!cache.ContainsKey(curArea))
                    {
                        cache.Add(curArea, new List<StorageComponent>());
                    }
                    // Each object adds the one component that GetComponent returns, even if it has
                    // several storage components.
                    cache[curArea].Add(curWorldObj.GetComponent<StorageComponent>());
                }
            }
            refreshTimer.Stop();
            debug.PrintDebugLine(initOut + refreshTimer.ElapsedMilliseconds.ToString() + "ms");
            // Passes the rebuild duration in milliseconds to the core.
            ItemSystemCore.updateLastPollutionTime(refreshTimer.ElapsedMilliseconds);
        }




        /// <summary>
        /// Harmony binds __result to the original return value and area to the patched method's
        /// argument of the same name.
        /// </summary>
        public static void ApplyInj(ref float __result, WorldArea area)
        {

            float itemTotal = 0;

            var cacheAtArea = getCacheAtArea(area);

            if (cacheAtArea == null)
            {
                return;
            }

            foreach (var curMachine in cacheAtArea)
            {
                float curTotal = 0;
                foreach (ItemStack curStack in curMachine.Inventory.NonEmptyStacks)
                {
                    // Only items that implement IPollutingItem, such as StorageDriveItem,
                    // contribute here.
                    if (curStack.Item is IPollutingItem curPollutingItem)
                    {
                        curTotal += curPollutingItem.getPollution();
                    }
                }

                if (curTotal > 0)
                {
                    WorldObject parentObj = curMachine.Parent;
                    Vector3i topGroundpos = Eco.World.World.GetTopGroundPos(parentObj.Position.XZi);
                    // Pollution halves for every 5 blocks the object sits below the top ground: 10
                    // blocks below gives 0.5^2 = 0.25. An object above ground gets a multiplier
                    // greater than 1.
                    float multiplier = Eco.Shared.Mathf.Pow(0.5f, (topGroundpos.y - parentObj.Position.Y) / 5f);
                    itemTotal += curTotal * multiplier;
                }
            }

            
            float result = Eco.Simulation.Settings.EcoDef.Obj.ClimateSettings.PollutionMultiplier 
                * Eco.Simulation.Settings.EcoDef.Obj.ClimateSettings.PollutionPerTailingPerTick * itemTotal;
            // Example: a scaled total of 40 over an area value of 400 adds 0.1.
            result /= area.Area;


            // Adds to, rather than replaces, the tailings pollution that Apply already computed.
            __result += result;
        }
        






    }
}
