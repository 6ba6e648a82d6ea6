/*
 * Static helpers for an Eco mod: they work out how many of an item an inventory can still take,
 * load per-mod JSON configs into a shared static cache, snap positions to 5x5 world areas and walk
 * inventory parent chains. The cache is filled by addConfigFile and read by getConfigFile, so a
 * config must be added before it can be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Shared.Math;

namespace utils
{
    public class ModUtils
    {
        

        public static void PrintDebugLine(string message)
        {
        }
        
        
        public static void PrintDebug(string message)
        {
        }


        public static int getActualMaxAccept(Inventory inventory, Item item, int MaxQuantity, bool playerCheck = true){ 
            // Player check checks if there is a specific slot to insert, if there is there never will be more
            if (playerCheck && inventory.Root is UserInventory uInventory) {
                if (item.IsCarried){
                    inventory = uInventory.Carried;
                }else{
                    inventory = uInventory.ToolbarBackpack;
                }
                
            }
            var maxAdd = 0;
            var inventoryRestriction = inventory.Restrictions;
            // The per-stack limit starts at the item's MaxStackSize, and only the first
            // StockpileStackRestriction may change it.
            var resultEndQuantity = item.MaxStackSize;
            
            // use the stack limit of the first StockpileStackRestriction found
            foreach (var invRes in inventoryRestriction) {
                if (invRes is StockpileStackRestriction restriction) {
                    resultEndQuantity = restriction.MaxAccepted(item, resultEndQuantity);
                    break;
                }
            }
            
            
            foreach (var stack in inventory.Stacks){
                if (stack != null){
                    if (stack.Empty()) {
                        // Each empty stack adds a full per-stack limit: with a limit of 100, two
                        // empty stacks and one stack holding 30 of this item give maxAdd = 100 +
                        // 100 + 70 = 270.
                        maxAdd += resultEndQuantity; 
                    }else if (stack.Item == item) {
                        //checks if stack is same to innsert
                        
                        
                        var maxAdded = 0;
                        // A stack already past the per-stack limit has no room, so this branch
                        // never adds a negative amount.
                        if (stack.Quantity > resultEndQuantity) {
                            maxAdded = 0;
                        } else {
                            maxAdded = resultEndQuantity - stack.Quantity;
                            
                        }
                        maxAdd += maxAdded;
                    }
                }
            }
            
            foreach (var restriction in inventory.Restrictions){
                // Each restriction is asked about the current total, and a negative answer leaves
                // maxAdd unchanged.
                var MaxNormalAccepted = restriction.MaxAccepted(item, maxAdd);
                if (MaxNormalAccepted >= 0){
                    //special cases like WeightRestriction
                    if (restriction is WeightRestriction) {
                        // The WeightRestriction answer has maxAdd subtracted and is floored at 0
                        // before the minimum is taken; an answer of 250 with maxAdd 270 yields 0.
                        MaxNormalAccepted -= maxAdd;
                        
                        if (MaxNormalAccepted < 0) {
                            MaxNormalAccepted = 0;
                        }
                    }else if (restriction is StockpileStackRestriction){
                        // The stack restriction was already applied per stack above, so it is not
                        // applied again to the total.
                        continue;
                    }
                    
                    
                    maxAdd = Math.Min(maxAdd, MaxNormalAccepted);
                }
                
            }
            
            if (maxAdd < 0){
                maxAdd = 0;
            }

            // The result is never negative and never exceeds MaxQuantity; 270 room with
            // MaxQuantity 50 returns 50.
            return Math.Min(maxAdd, MaxQuantity);
        }
        
        
        
        
        
        /// <summary>
        /// Maps a config name to its parsed .mod file, or to the template when no such file exists;
        /// entries are never removed.
        /// </summary>
        private static Dictionary<string, JToken> modConfigs = new Dictionary<string, JToken>();


        /// <summary>
        /// Returns false if the name is already cached. Otherwise it rewrites the template file
        /// under ./Configs relative to the working directory, then caches the existing .mod file's
        /// JSON or the template itself; read or parse errors propagate and nothing is cached.
        /// </summary>
        public static bool addConfigFile(string fileName, JToken template)
        {
            if (modConfigs.ContainsKey(fileName))
            {
                return false;
            }

            var templatePath = "./Configs/" + fileName + ".mod.template";
            var configPath = "./Configs/" + fileName + ".mod";
            
            File.WriteAllText(templatePath, template.ToString());
            if (!File.Exists(configPath))
            {
                modConfigs.Add(fileName, template);

                return true;
            }
            else
            {
                using var sr = File.OpenText(configPath);
                JsonTextReader reader = new JsonTextReader(sr);
                var jtoken = JToken.ReadFrom(reader);
                modConfigs.Add(fileName,  jtoken);

                return true;
            }
            

        }

        /// <summary>
        /// Returns null for names that addConfigFile has not cached.
        /// </summary>
        public static JToken getConfigFile(string fileName)
        {
            if (!modConfigs.ContainsKey(fileName))
            {
                return null;
            }

            return modConfigs[fileName];
        }



        [Serializable]
        public class ConfigLoadException : Exception
        {
            public ConfigLoadException() { }
            public ConfigLoadException(string message) : base(message) { }
            public ConfigLoadException(string message, Exception inner) : base(message, inner) { }
            protected ConfigLoadException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }
        
        public static WorldArea getAreaFromPos(Vector2i pos)
        {
            // Flooring before multiplying keeps negatives correct: pos (-3, 7) gives corner (-5,
            // 5) and an area ending at (0, 10).
            var x = (int) Math.Floor((double) pos.X / 5) * 5;
            var y = (int) Math.Floor((double) pos.Y / 5) * 5;
                    
            return new WorldArea(new Vector2i(x, y), new Vector2i(x + 5, y + 5));
        }
        
        /// <summary>
        /// Climbs the child's Parent chain recursively; true if inventory is the child itself or
        /// any ancestor, compared with ==.
        /// </summary>
        public static bool IsParentOf(Inventory inventory, Inventory inventoryChild)
        {
            //this is parent
            if (inventory == inventoryChild)
            {
                return true;
            }

            
            if (inventoryChild.Parent == null)
            {
                return false;
            }
            
            

            return IsParentOf(inventory, inventoryChild.Parent);
        }
    }
    
    
}
