/*
 * Eco's inventory change sets are redirected by Harmony patches, installed by injectMethods, so
 * that item storage systems act as one combined inventory. The shared expandInventory walk
 * flattens an inventory into leaf inventories: collections are opened through their non-public
 * SubInventories, and an ItemSysInventory is replaced by the storage inventories its access module
 * reports. The prefixes swap the inventory arguments of ApplyItemDelta and the InventoryChangeSet
 * constructor for an InventoryCollection of those leaves. The constructor postfix puts the
 * original object back into the change set's private field. RemoveAsMuchAsPossible is replaced
 * outright by a recursive walk that takes items stack by stack and records them as pending stack
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Eco.Gameplay.Items;
using System.Reflection;
using static ModUtils.debug;
using Eco.Gameplay.Components;
using Eco.Shared.Utils;
using Eco.Gameplay.Players;
using Eco.Shared.Items;

namespace ItemSystem
{
    static class InjectionInventoryChangeSet
    {
        /// <summary>
        /// Lazily cached reflection handle for InventoryCollection's non-public SubInventories,
        /// looked up on first access and reused after that; if the lookup finds nothing the field
        /// stays null and the lookup repeats on each access.
        /// </summary>
        static PropertyInfo _subInventoryGetter;
        static PropertyInfo subInventoryGetter
        {
            get {
                if (_subInventoryGetter == null) {
                    _subInventoryGetter = typeof(InventoryCollection).GetProperty("SubInventories", BindingFlags.NonPublic | BindingFlags.Instance);
                }
                
                return _subInventoryGetter;
            }
        }
        /// <summary>
        /// Same lazy cache for Inventory's non-public Components, used to notify inventory
        /// components after a removal.
        /// </summary>
        static PropertyInfo _componentsGetter;
        static PropertyInfo componentsGetter
        {
            get {
                if (_componentsGetter == null) {
                    _componentsGetter = typeof(Inventory).GetProperty("Components", BindingFlags.NonPublic | BindingFlags.Instance);
                }
                
                return _componentsGetter;
            }
        }




        /// <summary>
        /// Installs the patches on the given Harmony instance; the originals are found by exact
        /// parameter lists, so a changed signature yields a null MethodInfo here.
        /// </summary>
        public static void injectMethods(Harmony harmonyInstance)
        {
            MethodInfo ApplyItemDeltaM = typeof(InventoryChangeSet).GetMethod("ApplyItemDelta", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[]{typeof(Type),typeof(int),typeof(Inventory)}, null);
            MethodInfo ApplyItemDeltaI = typeof(InjectionInventoryChangeSet).GetMethod("ApplyItemDeltaInj", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            MethodBase constructorM = typeof(InventoryChangeSet).GetConstructor(new Type[] {typeof(Inventory), typeof(User)});
            MethodInfo constructorPreI = typeof(InjectionInventoryChangeSet).GetMethod("InventoryChangeSetPreInj", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            MethodInfo constructorPostI = typeof(InjectionInventoryChangeSet).GetMethod("InventoryChangeSetPostInj", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            MethodInfo RemoveAsMuchAsPossibleM = typeof(InventoryChangeSet).GetMethod("RemoveAsMuchAsPossible", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[]{typeof(Stackable), typeof(int)}, null);
            MethodInfo RemoveAsMuchAsPossibleI = typeof(InjectionInventoryChangeSet).GetMethod("RemoveAsMuchAsPossibleInj", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            var moveItemsInternalMembers = typeof(InventoryChangeSet).GetMember("MoveItemsInternal", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            // MoveItemsInternal is looked up by name alone, so more than one overload or none at
            // all is rejected with an exception.
            if (moveItemsInternalMembers.Length != 1)
                throw new Exception("Methods found for \"MoveItemsInternal\" are not 1");
            // The single generic definition is closed with int as its type argument.
            var MoveItemsInternalM = ((MethodInfo)moveItemsInternalMembers[0]).MakeGenericMethod(new Type[] {typeof(int)});
            MethodInfo MoveItemsInternalI = typeof(InjectionInventoryChangeSet).GetMethod("MoveItemsInternalInj", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            harmonyInstance.Patch(ApplyItemDeltaM, prefix: new HarmonyMethod(ApplyItemDeltaI));
            harmonyInstance.Patch(constructorM, prefix: new HarmonyMethod(constructorPreI), postfix: new HarmonyMethod(constructorPostI));
            // The second positional argument of Patch is the prefix, so this runs before the
            // original, and the prefix's false return skips the original body.
            harmonyInstance.Patch(RemoveAsMuchAsPossibleM, new HarmonyMethod(RemoveAsMuchAsPossibleI));
        }


        /// <summary>
        /// Prefix that can replace the target inventory by ref before ApplyItemDelta runs; the
        /// expansion is filtered by itemType so an access module can offer only storage that suits
        /// that item.
        /// </summary>
        static bool ApplyItemDeltaInj(Type itemType, int delta, ref Inventory inventory) 
        {
            PrintDebugLine("Apply item delta called on "+inventory+ " Details: ");
            PrintDebugLine("Moving type: " + itemType.Name + " of delta: " + delta);
            var inventories = new List<Inventory>();
            expandInventory(inventory, ref inventories, itemType);
            // A lone plain inventory is left untouched, but a collection, an ItemSysInventory, or
            // any expansion to zero or several leaves becomes a new collection; an
            // ItemSysInventory without an access module expands to nothing and so gives an empty
            // collection.
            if (inventories.Count != 1 || inventory is InventoryCollection || inventory is ItemSysInventory) 
            {
                inventory = new InventoryCollection(inventories);
            }
            // Returning true lets the original ApplyItemDelta run, now against the substituted
            // inventory.
            return true;
        }
        /// <summary>
        /// Constructor prefix: the original inventory is saved in __state for the postfix, and the
        /// constructor body then runs with a collection of its expansion.
        /// </summary>
        public static void InventoryChangeSetPreInj(out Inventory __state, ref Inventory inventory, User user = null)
        {
            __state = null;
            var inventories = new List<Inventory>();
            expandInventory(inventory, ref inventories);
            // The original is appended after its expanded leaves, so it is searched last; for a
            // plain inventory the list then holds it twice, once from the default case and once
            // here.
            inventories.Add(inventory);
            __state = inventory;
            inventory = new InventoryCollection(inventories);
        }

        /// <summary>
        /// Recursively collects leaf inventories into res in visiting order; collections are opened
        /// and their members walked in turn, while storage units returned by an access module are
        /// added as they are, without being expanded further.
        /// </summary>
        static void expandInventory(Inventory inventory, ref List<Inventory> res, Type itemType = null)
        {
            switch(inventory)
            {
                case InventoryCollection collectionInv: 
                    foreach (var subInv in (IEnumerable<Inventory>)subInventoryGetter.GetValue(collectionInv)) {
                        expandInventory(subInv, ref res, itemType);
                    }
                    return;
                case ItemSysInventory accessInv: 
                    var module = accessInv.ParentWorldObject.GetComponent<ItemSystemComponent>().curModule;
                    // Only modules implementing IAccessConnection expose storage; any other module
                    // contributes nothing.
                    if (! (module is IAccessConnection accessMod)) 
                        return;
                    foreach (var unit in accessMod.GetSortedConnectedStorage(itemType))
                    {
                        res.Add(unit.Inventory);
                    }
                    return;
                default:
                    res.Add(inventory);
                    return;
            }
        }

        /// <summary>
        /// Harmony fills ___inventory from the change set's private inventory field, so writing
        /// __state back leaves the change set pointing at the caller's original inventory rather
        /// than the temporary collection.
        /// </summary>
        public static void InventoryChangeSetPostInj(Inventory __state, ref Inventory ___inventory, Inventory inventory, User user = null)
        {
            if (__state != null)
            {
                ___inventory = __state;
            }
        }

        

        /// <summary>
        /// Full replacement for RemoveAsMuchAsPossible, which reads the change set's private
        /// inventory, user and pending changedStacks through Harmony's triple-underscore field
        /// injection.
        /// </summary>
        private static bool RemoveAsMuchAsPossibleInj(ref List<ValueTuple<Item, int>> __result, Inventory ___inventory, User ___user, Dictionary<ItemStack, ChangedStack> ___changedStacks, Stackable stackable, int requested)
        {
            var result = new List<ValueTuple<Item, int>>();

            removeStacksForItem(___inventory, requested, stackable, ___user, ___changedStacks, result);

            __result = result;
            
            return false;//original function of call is not executed, original code is in this function. No need to execute the original code after.
        }




        /// <summary>
        /// Removes up to numLeft matching items and returns how many are still needed, which is
        /// zero or less once satisfied; results accumulate in result and pending quantities in
        /// changedStacks. For example, asking for 10 with stacks of 6 and 8 takes 6, leaving 4,
        /// then 4 from the second stack, which is recorded with 4 remaining.
        /// </summary>
        static int removeStacksForItem(Inventory inventory, int numLeft, Stackable stackable, User user, Dictionary<ItemStack, ChangedStack> changedStacks, List<ValueTuple<Item, int>> result)
        {
            switch (inventory)
            {
                case InventoryCollection collectionInv:
					var subInventories = (IEnumerable<Inventory>)subInventoryGetter.GetValue(collectionInv);
					foreach (var subInv in subInventories) {
                        // The running remainder is threaded through each sub-inventory, and the
                        // walk stops as soon as the request is covered.
                        numLeft = removeStacksForItem(subInv, numLeft, stackable, user, changedStacks, result);
                        if (numLeft <= 0)
                        {
                            return numLeft;
                        }
                    }
                    break;
                case ItemSysInventory accessInv:
                    var module = accessInv.ParentWorldObject.GetComponent<ItemSystemComponent>().curModule;
                    if (! (module is IAccessConnection)) {
                        PrintDebugLine("Inventory access without accessConnection");
                        break;
                    }

                    // Unlike expandInventory, the storage units here are recursed into, so nested
                    // collections inside them are also searched.
                    foreach (var unit in ((IAccessConnection)module).GetSortedConnectedStorage(stackable))
                    {
                        numLeft = removeStacksForItem(unit.Inventory, numLeft, stackable, user, changedStacks, result);
                        if (numLeft <= 0) {
                            return numLeft;
                        }
                    }
                    break;
                default: //supposing its a normal inventory (not normal inventory would be unhandled)
                    foreach (var stack in inventory.Stacks) {
                        Item stackItem;
                        int stackQuantity;
                        ChangedStack changedStack;
                        
                        // A stack already touched in this change set is read from its pending
                        // ChangedStack, so repeated removals see the reduced quantity and not the
                        // live stack.
                        if (! changedStacks.TryGetValue(stack, out changedStack)) {
                            stackItem = stack.Item;
                            stackQuantity = stack.Quantity;
                        }
                        else {
                            stackItem = changedStack.Item;
                            stackQuantity = changedStack.Quantity;
                        }
                        if (!(stackItem == null) && stackQuantity > 0 && stackable.Encompasses(stackItem))
                        {
                            var quantity = Math.Min(numLeft, stackQuantity);
                            // CanMoveItems may lower quantity through its ref argument, so only
                            // the amount it allows is taken, and a result of zero skips the stack.
                            if (InventoryUtils.CanMoveItems(stack.Parent, stackItem.Type, -quantity, user, ref quantity) && quantity > 0) {
                                if (changedStack == null)
                                    changedStacks[stack] = changedStack = new ChangedStack()
                                    {
                                        Item = stackItem
                                    };
                                // The new pending quantity is computed from the quantity read
                                // above, which already includes earlier pending changes.
                                changedStack.Quantity = stackQuantity - quantity;
                                var components = (IEnumerable<InventoryComponent>)componentsGetter.GetValue(stack.Parent); //supposing its an inventory (not that there is a subinventory issue since its an item)

                                
                                // Each inventory component of the stack's owning inventory is told
                                // about the negative change.
                                foreach (var component in components)
                                    component.ApplyChange(stack.Item, -quantity);
                                
                                numLeft -= quantity;

                                // Linear search for an existing entry with the same item, so
                                // removals of one item from several stacks merge into a single
                                // tuple with the summed count.
                                var index = 0;
                                for (; index < result.Count && result[index].Item1 != stackItem; ++index) ;
                                if (index < result.Count)
                                {
                                    result[index] = (stackItem, result[index].Item2 + quantity);
                                }
                                else
                                    result.Add((stackItem, quantity));
                            }
                        }
                    }
                    break;
                }

                return numLeft;
            }

		/// <summary>
		/// Prefix-style replacement of the source and destination inventories with collections of
		/// their expansions, both filtered by the moved item type; unlike ApplyItemDeltaInj it
		/// always wraps, even a single plain inventory.
		/// </summary>
		public static void MoveItemsInternalInj(Type itemType, int quantity, ref Inventory source, ref Inventory destination, ItemStack targetStack = null, Func<ItemStack, bool> sourceStackPredicate = null, Func<ItemStack, int> sourceStackOrder = null, bool allowPartialMovement = false)
		{PrintDebugLine("Call to MoveItemsInternalInj");
            var sourceList = new List<Inventory>();
            var desList = new List<Inventory>();
			expandInventory(source, ref sourceList, itemType);
            expandInventory(destination, ref desList, itemType);
            
            source = new InventoryCollection(sourceList);
			destination = new InventoryCollection(desList);
		}
    }
}
