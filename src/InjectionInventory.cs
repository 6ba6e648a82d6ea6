using System;
using System.Linq;
using System.Collections.Generic;
using HarmonyLib;
using System.Reflection;
using Eco.Core.Utils;
using Eco.Gameplay.Components;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Gameplay.Aliases;

namespace ItemSystem {
    /// <summary>
    /// Installs Harmony hooks so that inventory moves, pickups and item weights involving item
    /// system storage go through the system's modules rather than the plain inventory code. A
    /// prefix that returns false skips the game's own method, and the value written to __result is
    /// what the caller receives. A prefix that returns true lets the game's method run unchanged.
    /// </summary>
    public class InjectionInventory {
        /*
         * 
         * Sets up inventory injections for item system
         * 
         */ 
        public static void injectMethods(Harmony harmonyInstance)
        {
            //Insert Harmony hooks and inject custom methods here. Avoid Namespace clashes by using prepended methods for items
            //Most specific expressions go first

            //Inventory injections
            MethodInfo inventoryDP = typeof(Inventory).GetMethod("MoveItemsDoublePass", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Player), typeof(ItemStack), typeof(ItemStack), typeof(Inventory)}, null);
            // Each lookup names the exact parameter types, so only the overload with that
            // signature is matched. Both the game method and the hook are found by name string, so
            // renaming either one leaves the lookup returning null.
            MethodInfo dpInj = typeof(InjectionInventory).GetMethod("MoveItemsDoublePassInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            MethodInfo inventoryMI = typeof(Inventory).GetMethod("MoveItems", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Player), typeof(ItemStack), typeof(Inventory), typeof(int)}, null);
            MethodInfo miInj = typeof(InjectionInventory).GetMethod("MoveItemsInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            MethodInfo inventoryMSI = typeof(Inventory).GetMethod("MoveSomeItems", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Player), typeof(ItemStack), typeof(ItemStack), typeof(int)}, null);
            MethodInfo msiInj = typeof(InjectionInventory).GetMethod("MoveSomeItemsInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            MethodInfo GetSortedLinkedComponentsFunc = typeof(LinkComponent).GetMethod("GetSortedLinkedComponents", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(IAlias)}, null);
            MethodInfo GetSortedLinkedComponentsInjection = typeof(InjectionInventory).GetMethod("GetSortedLinkedComponentsInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            //STORAGE COMPONENT INJECTIONS
            MethodInfo getItemsUserCanTake = typeof(StorageComponent).GetMethod("GetItemsUserCanTake", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(WorldObject), typeof(User), typeof(Item), typeof(Item), typeof(bool)}, null);
            MethodInfo getItemsUserCanTakeInjection = typeof(InjectionInventory).GetMethod("GetItemsUserCanTakeInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            //TOOL ITEM INJECTIONS
            MethodInfo getPreferedInventory = typeof(ToolItem).GetMethod("GetPreferedInventory", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(WorldObject)}, null);
            MethodInfo getPreferedInventoryInj = typeof(InjectionInventory).GetMethod("GetPreferedInventoryInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            //WORLD OBJECT INJECTIONS
            MethodInfo tryPickUp = typeof(WorldObject).GetMethod("TryPickUp", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Player), typeof(float)}, null);
            MethodInfo tryPickUpInj = typeof(InjectionInventory).GetMethod("TryPickUpInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            //INVENTORY CHANGE SET INJECTIONS

            MethodInfo icsModifyItemStackQuantity = typeof(InventoryChangeSet).GetMethod("ModifyItemStackQuantity", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Inventory), typeof(int), typeof(Item), typeof(ChangedStack), typeof(int)}, null);
            MethodInfo icsModifyItemStackQuantityInjection =
                typeof(InjectionInventory).GetMethod("ModifyItemStackQuantityInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);


            //inventory.MoveItems() invokes static Inventory.Moveitems() injected here
            MethodInfo inventoryMI2 = typeof(Inventory).GetMethod("MoveItems", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Player), typeof(Inventory), typeof(Inventory), typeof(Item)}, null);
            MethodInfo miInj2 = typeof(InjectionInventory).GetMethod("MoveItemsInj2", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            //Weight Properties
            MethodInfo weightPropertyInfo = typeof(Item).GetProperty("Weight", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetMethod;
            MethodInfo injWeight = typeof(InjectionInventory).GetMethod("WeightInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);
            MethodInfo hasWeightPropertyInfo = typeof(Item).GetProperty("HasWeight", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetMethod;
            MethodInfo injHasWeight = typeof(InjectionInventory).GetMethod("HasWeightInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            MethodInfo canPickUp = typeof(StorageComponent).GetMethod("CanPickup", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Player), typeof(InventoryChangeSet)}, null);
            MethodInfo canPickUpInj = typeof(InjectionInventory).GetMethod("CanPickupInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            MethodInfo basicToolOnWorldObjectCheck = typeof(ToolItem).GetMethod("BasicToolOnWorldObjectCheck", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(InteractionContext)}, null);
            MethodInfo basicToolOnWorldObjectCheckInj = typeof(InjectionInventory).GetMethod("BasicToolOnWorldObjectCheckInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            MethodInfo getItemsUserCanTakeWO = typeof(ToolItem).GetMethod("GetItemsUserCanTake", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(WorldObject), typeof(Item), typeof(bool)}, null);
            MethodInfo getItemsUserCanTakeInjWO = typeof(InjectionInventory).GetMethod("GetItemsUserCanTakeInj2", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            MethodInfo getNoSuitablePickupTargetFailureMessage = typeof(ToolItem).GetMethod("GetNoSuitablePickupTargetFailureMessage", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(Inventory)}, null);
            MethodInfo getNoSuitablePickupTargetFailureMessageInj = typeof(InjectionInventory).GetMethod("GetNoSuitablePickupTargetFailureMessageInj", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

            //Patch Namespace conflict methods with getType() check
            harmonyInstance.Patch(inventoryDP, new HarmonyMethod(dpInj), null, null);
            // These prefixes come first in a move, so the system checks (access, filters, drive
            // dumping) run before the game's own move code can touch the stacks.
            harmonyInstance.Patch(inventoryMI, new HarmonyMethod(miInj), null, null);
            harmonyInstance.Patch(inventoryMSI, new HarmonyMethod(msiInj), null, null);
            harmonyInstance.Patch(inventoryMI2, new HarmonyMethod(miInj2), null, null);

            // This is a postfix, not a prefix. The game builds its linked storage list first, and
            // the hook then rewrites that finished list.
            harmonyInstance.Patch(GetSortedLinkedComponentsFunc, null, new HarmonyMethod(GetSortedLinkedComponentsInjection), null);

            //STORAGE COMPONENT PATCHES
            harmonyInstance.Patch(getItemsUserCanTake, new HarmonyMethod(getItemsUserCanTakeInjection), null, null);

            //Weight/others
            harmonyInstance.Patch(weightPropertyInfo, new HarmonyMethod(injWeight), null, null);
            harmonyInstance.Patch(hasWeightPropertyInfo, new HarmonyMethod(injHasWeight), null, null);

            //Direct Storage patches

            harmonyInstance.Patch(canPickUp, new HarmonyMethod(canPickUpInj), null, null);
            // This is a postfix because it only relaxes a failure the game has already decided. It
            // needs the game's result and message to act on.
            harmonyInstance.Patch(basicToolOnWorldObjectCheck, null, new HarmonyMethod(basicToolOnWorldObjectCheckInj), null);
            harmonyInstance.Patch(getItemsUserCanTakeWO, new HarmonyMethod(getItemsUserCanTakeInjWO), null, null);
        }

        /// <summary>
        /// This forwards to the 'move some' hook with -1 (all). The alternative inventory target is
        /// not passed on.
        /// </summary>
        private static bool MoveItemsDoublePassInj(ref BSONObject __result, Player player, ItemStack sourceStack, ItemStack targetStack, Inventory alternativeInventoryTarget)
        {
            ModUtils.debug.PrintDebugLine("Move some call");
            return MoveSomeItemsInj(ref __result, player, sourceStack, targetStack, -1);
        }

        [RPC]
        private static bool MoveItemsInj(ref BSONObject __result, Player player, ItemStack sourceStack, Inventory target, int quantity = -1)
        {
            /*
             * Handles 'Move All' qualities from the source to a target inventory
             * 
             * if (input is IS storage or output is IS storage) {
             * -make sure this is allowed, append filters if needed
             * }
             * 
             */ 
            //If no actions are required, return true to run the original method
            ModUtils.debug.PrintDebugLine("MoveItemsInj source type: " + sourceStack.Parent.GetType() + " Target type: " + target.GetType());
            if (target is TrashInventory) {
                //if trying to dump, first check to see if there is a filter being emptied
                if (sourceStack.Parent is ItemSysInventory) {
                    ItemSystemModule parentModule = ((ItemSystemComponent)((ItemSysInventory)sourceStack.Parent).ParentWorldObject.GetComponent(typeof(ItemSystemComponent), null)).curModule;
                    // Access is checked before any filter is removed, so a player without rights
                    // cannot empty a filter by dropping it into trash.
                    if (!parentModule.CheckAuth(player.User)) {
                        Result authResult = new Result(new LocString("You do not have access!"), false);
                        player.User.MsgLocStr(authResult.Message);
                        return false;
                    }
                    // Filter slots hold no real items. Dumping one only removes the filter entry
                    // and then cancels the move.
                    if (removeIfFilter(sourceStack.Parent, parentModule, sourceStack.Item)) {
                        return false;
                    }
                }
                //if are dumping a drive into a trash then return, cannot dump drives through drag and drop
                if (sourceStack.Item is StorageDriveItem) {
                    // A drive whose storage still holds items cannot be trashed. Empty drives fall
                    // through to the normal handling.
                    if (!((StorageDriveItem)sourceStack.Item).getStorage().Inventory.IsEmpty) {
                        Result result = new Result(new LocString("Can't dump a full drive!"), false);
                        player.User.MsgLocStr(result.Message);
                        return false;
                    }
                }
            }
            // When neither side is an item system inventory, the game's own method handles the
            // move.
            if (!(sourceStack.Parent is ItemSysInventory) && !(target is ItemSysInventory)) {
                //If there are no potential conflicts, run the original code
                return true;
            }
            // Moves between two item systems are always refused, whether they are the same system
            // or different ones.
            if ((sourceStack.Parent is ItemSysInventory) && (target is ItemSysInventory)) {
                //This conflicts with other additions. Cancel the method and inform the user
                Result result = new Result(new LocString("Can't move items between Item Systems!"), false);
                player.User.MsgLocStr(result.Message);
                return false;
            } else if (target is ItemSysInventory) {
                //If target type is an inventory system
                ItemSystemComponent targetObjectCom = (ItemSystemComponent)((ItemSysInventory)target).ParentWorldObject.GetComponent(typeof(ItemSystemComponent));
                ItemSystemModule targetModule = targetObjectCom.curModule;
                if (!(targetModule is IAccessConnection)) {
                    ModUtils.debug.PrintDebugLine("Inventory access without accessConnection");
                }
                // Access is checked before filters are added or items are stored.
                if (!targetModule.CheckAuth(player.User)) {
                    Result result = new Result(new LocString("You do not have access!"), false);
                    player.User.MsgLocStr(result.Message);
                    return false;
                }
                //If this is a filter then append an item. Don't add actual items to the filter.
                if (addIfFilter(target, targetModule, sourceStack.Item)) {
                    return false;
                }
                //Input into the Item System core, not the inventory
                int resultValue = ((IAccessConnection)targetModule).AddItems(sourceStack, quantity);
                if (resultValue == 0) {
                    Result result = new Result(new LocString("Not enough space!"), false);
                    player.User.MsgLocStr(result.Message);
                }
                // Only the amount the system accepted leaves the source stack. If nothing fit, the
                // stack is left unchanged (0 taken).
                sourceStack.ModifyStack(player.User, -resultValue);
                BSONObject returnObj = BSONObject.New;
                returnObj["sourceType"] = sourceStack.Item != null ? sourceStack.Item.TypeID : -1;
                returnObj["sourceQuantity"] = sourceStack.Quantity;
                __result = returnObj;
                return false;
            } else if (sourceStack.Parent is ItemSysInventory) {
                //Pull from the Item System to the inventory
                ModUtils.debug.PrintDebugLine("Pull request");
                ItemSystemComponent sourceObjectCom = (ItemSystemComponent)((ItemSysInventory)sourceStack.Parent).ParentWorldObject.GetComponent(typeof(ItemSystemComponent));
                ItemSystemModule parentModule = sourceObjectCom.curModule;
                if (!(parentModule is IAccessConnection)) {
                    ModUtils.debug.PrintDebugLine("Inventory access without accessConnection");
                }
                if (!parentModule.CheckAuth(player.User)) {
                    Result result = new Result(new LocString("You do not have access!"), false);
                    player.User.MsgLocStr(result.Message);
                    return false;
                }
                // Taking from a filter slot removes the filter entry and cancels the move, so no
                // item is created.
                if (removeIfFilter(sourceStack.Parent, parentModule, sourceStack.Item)) {
                    //Stop the actual item being removed, but allow to pass through to below
                    return false;
                }
                //different default value to amoutn moved, so needs to be known first.
                if (quantity == -1) {
                    quantity = sourceStack.Quantity;
                }
                // This caps the request at one stack. For example, a system stack showing 250 with
                // a max stack size of 100 and quantity -1 requests 100.
                if (quantity > sourceStack.Item.MaxStackSize) {
                    quantity = sourceStack.Item.MaxStackSize;
                }

                //Get actual space available for the storage
                ModUtils.debug.PrintDebugLine("About to request " + quantity.ToString() + " items from system. Stack has: " + sourceStack.Quantity.ToString());
                // This checks space against the target's root inventory, so free space anywhere in
                // the player's inventory tree counts.
                int actualStorable = ModUtils.inventoryUtils.getActualMaxAccept(target.Root, sourceStack.Item, quantity, true);

                // Free space can be larger than the request. Clamping means the system never
                // removes more than was asked for.
                if (actualStorable > quantity) {
                    actualStorable = quantity;
                }
                //grab items based on the actual storable.
                Item uniqueItem = null;
                int itemsRemoved = ((IAccessConnection)parentModule).RemoveItems(sourceStack, out uniqueItem, actualStorable);
                // The move still goes ahead with the amount actually removed. The difference is
                // only logged.
                if (itemsRemoved != actualStorable) {
                    Eco.Shared.Utils.Log.WriteWarningLine(Localizer.DoStr("Consistency Error: requested value could not be removed from Inventory (MII)! (Report if this happens too frequently) MoveDelta: " + (actualStorable - itemsRemoved).ToString()));
                }
                // When RemoveItems hands back an item object, that object is added so the item
                // itself moves. Otherwise new items of the same type are created by count.
                if (uniqueItem == null) {
                    target.AddItems(sourceStack.Item.Type, itemsRemoved);
                } else {
                    target.AddItem(uniqueItem);
                }
                return false;
            }
            ModUtils.debug.PrintDebugLine("Items moved2");
            return true;
        }

        [RPC]
        private static bool MoveSomeItemsInj(ref BSONObject __result, Player player, ItemStack sourceStack, ItemStack targetStack, int quantity)
        {
            /*
             * Handles 'Move Some' qualities from the source to a target inventory (bind this for dragging items from sources to targets)
             * 
             * if (input or output is IS storage) {
             * -make sure this is allowed, append filters if needed
             * }
             * 
             */
            if (targetStack.Parent is TrashInventory) {
                //if trying to dump, first check to see if there is a filter being emptied
                if (sourceStack.Parent is ItemSysInventory) {
                    ItemSystemComponent  sourceObjCom = (ItemSystemComponent)((ItemSysInventory)sourceStack.Parent).ParentWorldObject.GetComponent(typeof(ItemSystemComponent));
                    ItemSystemModule sourceModule = sourceObjCom.curModule;
                    if (!sourceModule.CheckAuth(player.User)) {
                        Result authResult = new Result(new LocString("You do not have access!"), false);
                        player.User.MsgLocStr(authResult.Message);
                        // Even a refused move returns the current state of both stacks, so the
                        // client can redraw them unchanged.
                        __result = PackMoveResult(sourceStack, targetStack);
                        return false;
                    }
                    if (removeIfFilter(sourceStack.Parent, sourceModule, sourceStack.Item)) {
                        return false;
                    }
                }
                //if are dumping a drive into a trash then return, cannot dump drives through drag and drop
                if (sourceStack.Item is StorageDriveItem) {
                    if (!((StorageDriveItem)sourceStack.Item).getStorage().Inventory.IsEmpty) {
                        Result result = new Result(new LocString("Can't dump a full drive!"), false);
                        player.User.MsgLocStr(result.Message);
                        __result = PackMoveResult(sourceStack, targetStack);
                        return false;
                    }
                }
            }
            
            if (!(sourceStack.Parent is ItemSysInventory) && !(targetStack.Parent is ItemSysInventory)) {
                //If there are no potential conflicts, run the original code
                return true;
            }
            if ((sourceStack.Parent is ItemSysInventory) && (targetStack.Parent is ItemSysInventory)) {
                //This conflicts with other additions. Cancel the method and inform the user
                Result result = new Result(new LocString("Can't move items between Item Systems!"), false);
                player.User.MsgLocStr(result.Message);
                __result = PackMoveResult(sourceStack, targetStack);
                return false;
            } else if (sourceStack.Parent is ItemSysInventory) {
                //This is specifically a IS -> INV move

                ItemSystemComponent sourceObjectCom = (ItemSystemComponent)((ItemSysInventory)sourceStack.Parent).ParentWorldObject.GetComponent(typeof(ItemSystemComponent));
                ItemSystemModule sourceModule = sourceObjectCom.curModule;

                //Check permissions
                if (!(sourceModule is IAccessConnection)) {
                    ModUtils.debug.PrintDebugLine("Inventory access without accessConnection");
                }
                if (!sourceModule.CheckAuth(player.User)) {
                    Result result = new Result(new LocString("You do not have access!"), false);
                    player.User.MsgLocStr(result.Message);
                    __result = PackMoveResult(sourceStack, targetStack);
                    return false;
                }

                //Check if filter, if so then handle this and cancel further operations.
                if (removeIfFilter(sourceStack.Parent, sourceModule, sourceStack.Item)) {
                    return false;
                }
                //Check the target to make sure it can fit - currently allow stack size to vary based on local target
                if (!(targetStack.Empty())) {
                    Result result = new Result(new LocString("Not enough space!"), false);
                    player.User.MsgLocStr(result.Message);
                    __result = PackMoveResult(sourceStack, targetStack);
                    return false;
                }

                //different default value to amoutn moved, so needs to be known first.
                if (quantity == -1) {
                    quantity = sourceStack.Quantity;
                }
                if (quantity > sourceStack.Item.MaxStackSize) {
                    quantity = sourceStack.Item.MaxStackSize;
                }

                //Get actual space available for the storage and take into account of partial stacks
                int actualStorable = ModUtils.inventoryUtils.getActualMaxAccept(targetStack.Parent, sourceStack.Item, quantity, true);

                //fix for local stacks that aren't carried components (#183)
                if (targetStack.Parent.Root is UserInventory && sourceStack.Item.IsCarried && targetStack.Parent != ((UserInventory)targetStack.Parent.Root).Carried) {
                    __result = PackMoveResult(sourceStack, targetStack);
                    return false;
                }

                //Fix for cases where the target is currently holding stuff (e.g. cases where action bar is remote, but local in or storage area has cash stuffed in it :S)
                if (!targetStack.Empty()) {
                    actualStorable -= targetStack.Quantity;
                }
                ModUtils.debug.PrintDebugLine("Space in target: " + actualStorable.ToString());
                // This clamps to the request, as in the 'move all' path.
                if (actualStorable > quantity) {
                    actualStorable = quantity;
                }
                //grab items based on the actual storable.
                Item uniqueItem = null;
                int itemsRemoved = ((IAccessConnection)sourceModule).RemoveItems(sourceStack, out uniqueItem, actualStorable);
                if (itemsRemoved != actualStorable) {
                    Log.WriteWarningLine(Localizer.DoStr("Consistency Error: requested value could not be removed from Inventory (MSII)! (Report if this happens too frequently) MoveDelta: " + (actualStorable - itemsRemoved).ToString()));
                }
                if (uniqueItem == null) {
                    targetStack.Parent.AddItems(sourceStack.Item.Type, itemsRemoved);
                } else {
                    targetStack.Parent.AddItem(uniqueItem);
                }
                __result = PackMoveResult(sourceStack, targetStack);
                return false;
            } else if (targetStack.Parent is ItemSysInventory) {
                //INV -> IS
                ItemSystemComponent targetObjectCom = (ItemSystemComponent)((ItemSysInventory)targetStack.Parent).ParentWorldObject.GetComponent(typeof(ItemSystemComponent));
                ItemSystemModule targetModule = targetObjectCom.curModule;
                if (!(targetModule is IAccessConnection)) {
                    ModUtils.debug.PrintDebugLine("Inventory access without accessConnection");
                }
                if (!targetModule.CheckAuth(player.User)) {
                    Result result = new Result(new LocString("You do not have access!"), false);
                    player.User.MsgLocStr(result.Message);
                    __result = PackMoveResult(sourceStack, targetStack);
                    return false;
                }
                //if is filter, then add filter and stop execution
                if (addIfFilter(targetStack.Parent, targetModule, sourceStack.Item)) {
                    return false;
                }
                //Input into the Item System core, not the inventory
                int resultValue = ((IAccessConnection)targetModule).AddItems(sourceStack, quantity);
                if (resultValue == 0) {
                    Result result = new Result(new LocString("Not enough space!"), false);
                    player.User.MsgLocStr(result.Message);
                }
                sourceStack.ModifyStack(player.User, -resultValue);
                __result = PackMoveResult(sourceStack, targetStack);
                return false;
            }
            //Vanilla operation
            Result r = Inventory.MoveItems(sourceStack, targetStack, player.User);
            if (!r.Success) {
                return false;
            }
            __result = PackMoveResult(sourceStack, targetStack);
            return false;
        }

        private static void GetSortedLinkedComponentsInj(ref IEnumerable<StorageComponent> __result, LinkComponent __instance, IAlias @alias)
        {
            //Copy and modify vanilla behaviour: make sure only one of each item system's inventories is in __result
            List<StorageComponent> facadeResultList = new List<StorageComponent>();
            List<KeyValuePair<CoreModule, DummyStorageComponentComponent>> dummyComponentList = new List<KeyValuePair<CoreModule, DummyStorageComponentComponent>>();
            foreach (StorageComponent component in __result) {
                if (!component.Parent.HasComponent<ItemSystemComponent>()) {
                    //add component as usual
                    if (!facadeResultList.Contains(component)) {
                        facadeResultList.Add(component);
                    }
                } else {
                    //item system component handling
                    ItemSystemComponent systemComponent = component.Parent.GetComponent<ItemSystemComponent>();
                    ItemSystemModule systemModule = systemComponent.curModule;
                    if (systemModule is IAccessConnection) {
                        CoreModule systemCore = systemModule.systemCore;
                        // Only the first storage seen for each core gets a dummy. Every later
                        // storage of the same system is left out, so each system shows up once in
                        // the linked view. A module that is not an access connection, or has no
                        // core, adds nothing.
                        if (systemCore != null && !dummyComponentList.Any(item => item.Key == systemCore)) {
                            // The dummy stands in for the whole system and is built from the first
                            // component found.
                            DummyStorageComponentComponent systemDummy = new DummyStorageComponentComponent(component.Parent, component);
                            dummyComponentList.Add(new KeyValuePair<CoreModule, DummyStorageComponentComponent>(systemCore, systemDummy));
                            facadeResultList.Add(systemDummy);
                        }
                    }
                }
            }
            //repopulate dummy components with the inventories
            if (dummyComponentList.Count > 0) {
                // The first core is called once with the whole list. It fills every dummy, so the
                // list must be complete before this call.
                dummyComponentList.First().Key.populateDummies(facadeResultList, dummyComponentList);
            }
            //overwrite result with new ienumerable
            __result = facadeResultList.AsEnumerable();
        }

        /// <summary>
        /// This reports type and quantity for both stacks after a move. An empty stack reports type
        /// -1.
        /// </summary>
        private static BSONObject PackMoveResult(ItemStack sourceStack, ItemStack targetStack)
        {
            //Report the state of both stacks after the move
            BSONObject moveResult = BSONObject.New;
            moveResult["sourceType"] = sourceStack.Item != null ? sourceStack.Item.TypeID : -1;
            moveResult["sourceQuantity"] = sourceStack.Quantity;
            moveResult["targetType"] = targetStack.Item != null ? targetStack.Item.TypeID : -1;
            moveResult["targetQuantity"] = targetStack.Quantity;
            return moveResult;
        }

        public static bool addIfFilter(Inventory targetInventory, ItemSystemModule parentModule, Item item)
        {
            //actually handles filter addition
            if (((ItemSysInventory)targetInventory).inventoryType == ItemSysInventory.ItemInventoryType.Filter) {
                if (parentModule is ICustomFilter) {
                    ((ICustomFilter)parentModule).addFilteredItem(item.Type);
                }
                // The move is cancelled for any filter slot, even when the module is not an
                // ICustomFilter and nothing gets recorded.
                return true;
            }
            return false;
        }

        public static bool removeIfFilter(Inventory sourceInventory, ItemSystemModule parentModule, Item item)
        {
            //actually handles filter removal
            if (((ItemSysInventory)sourceInventory).inventoryType == ItemSysInventory.ItemInventoryType.Filter) {
                if (parentModule is ICustomFilter) {
                    ((ICustomFilter)parentModule).removeFilteredItem(item.Type);
                }
                return true;
            }
            return false;
        }

        //STORAGE COMPONENT INJECTIONS

        private static bool GetItemsUserCanTakeInj(ref List<Item> __result, WorldObject worldObject, User user, Item carriedItem, Item selectedItem, bool tryTakeAll = false)
        {
            //Stops storage components blocking pickup if not empty
            if (worldObject.HasComponent(typeof(ItemSysStorageAccessComponent)) || worldObject.HasComponent(typeof(ItemSysFilterComponent))) {
                __result = null;
                return false;
            }
            return true;
        }

        private static bool GetPreferedInventoryInj(ref Inventory __result, WorldObject worldObject)
        {
            //Kind of works, but the set return types don't allow for storage -> inventory moves. JSON objects are constant length.
            //Result if prefered inv is used - place in storage. If does not exist, place in inventory instead
            ModUtils.debug.PrintDebugLine("GetPreferedInventoryInj called");
            // A null result means there is no preferred inventory on system objects.
            if (worldObject.HasComponent<ItemSysStorageAccessComponent>() || worldObject.HasComponent<ItemSysFilterComponent>()) {
                __result = null;
                return false;
            } 
            return true;
        }

        private static bool TryPickUpInj(ref Result __result, ref WorldObject __instance, Player player, float caloriesNeeded)
        {
            //Nothing here currently works.
            ModUtils.debug.PrintDebugLine("Call to try pickup inj");
            return true;
        }

        //INVENTORY CHANGE SET INJECTIONS
        private static bool ModifyItemStackQuantityInj(ref int __result, Inventory inventory, int remaining, Item item, ChangedStack changedStack, int maxAccepted)
        {
            //Route stack changes on item system inventories through the system core
            if (inventory is ItemSysInventory) {
                ModUtils.debug.PrintDebugLine("Modifying Inventory, item name: " + item.GetType().Name + " Num: " + remaining.ToString());
                ItemSystemModule parentModule = ((ItemSysInventory)inventory).ParentWorldObject.GetComponent<ItemSystemComponent>().curModule;
                if (!(parentModule is IAccessConnection)) {
                    ModUtils.debug.PrintDebugLine("Inventory access without accessConnection");
                }
                if (remaining > 0) {
                    // AddItems returns how many items the system took, and __result is how many of
                    // remaining were not placed. For example, remaining = 10 and 7 accepted gives
                    // __result = 3.
                    __result = remaining - ((IAccessConnection)parentModule).AddItems(new ItemStack(item, remaining, null), -1);
                } else {
                    Item uniqueItem = null;
                    // A negative remaining asks for removal, and the same rule applies with the
                    // sign flipped. For example, remaining = -10 and 6 removed gives __result =
                    // -4, the part still outstanding.
                    __result = remaining + ((IAccessConnection)parentModule).RemoveItems(new ItemStack(item, -remaining, null), out uniqueItem, -1);
                }
                return false;
            }
            return true;
        }

        //UNIVERSAL INVENTORY INJECTIONS
        //final move items method after the dp, mi and msi variants.
        //For 'move all' basic source -> target, automatically determine quantity moved
        private static bool MoveItemsInj2(Player player, Inventory source, Inventory target, Item itemType)
        {
            /* 
             * Handles 'Move All' qualities from the source to a target inventory, filtered to just one type
             */
            //If no actions are required, return true to run the original method
            if (target is TrashInventory) {
                //if trying to dump, first check to see if there is a filter being emptied
                if (source is ItemSysInventory && ((ItemSysInventory)source).inventoryType == ItemSysInventory.ItemInventoryType.Filter) {
                    return false;
                }
                //if are dumping a drive into a trash then return, cannot dump drives through disposing
                if (itemType == null) {
                    // When no type is given, the whole dump is refused if any stack holds a drive,
                    // even an empty one. Other items are not dumped either.
                    bool groupCheck = source.Stacks.Any(stack => stack.Item is StorageDriveItem);
                    if (groupCheck) {
                        Result result = new Result(new LocString("Can't dump drives in bulk!"), false);
                        player.User.MsgLocStr(result.Message);
                        return false;
                    }
                } else {
                    // A dump of one drive type is refused without checking whether the drives are
                    // empty.
                    if (itemType is StorageDriveItem) {
                        Result result = new Result(new LocString("Can't dump drives in bulk!"), false);
                        player.User.MsgLocStr(result.Message);
                        return false;
                    }
                }
            }
            if (!(source is ItemSysInventory) && !(target is ItemSysInventory)) {
                //If there are no potential conflicts, run the original code
                return true;
            }
            if ((source is ItemSysInventory) && (target is ItemSysInventory)) {
                //This conflicts with other additions. Cancel the method and inform the user
                Result result = new Result(new LocString("Can't move items between Item Systems!"), false);
                player.User.MsgLocStr(result.Message);
                return false;
            } else if (source is ItemSysInventory) {
                //This is specifically a IS -> INV move

                if (((ItemSysInventory)source).inventoryType == ItemSysInventory.ItemInventoryType.Filter) {
                    //prevent the unintended dragging of filters outside of ItemSystems - this also stops filters being breached and having their output substituted
                    return false;
                }

                ModUtils.debug.PrintDebugLine("Move all type from item system!");
                //Check blank case - not a filter, but just an item system
                ItemSystemComponent sourceObjectCom = (ItemSystemComponent)((ItemSysInventory)source).ParentWorldObject.GetComponent(typeof(ItemSystemComponent));
                ItemSystemModule sourceModule = sourceObjectCom.curModule;
                //Auth Check
                if (!(sourceModule is IAccessConnection)) {
                    ModUtils.debug.PrintDebugLine("Inventory access without accessConnection");
                }
                if (!sourceModule.CheckAuth(player.User)) {
                    Result result = new Result(new LocString("You do not have access!"), false);
                    player.User.MsgLocStr(result.Message);
                    return false;
                }
                // A 'move all' out of a system needs a type. Without one, nothing moves.
                if (itemType == null) {
                    return false;
                }

                // The count is taken from the whole system, not just the slots shown.
                int actualMoveable = sourceModule.numberAvailableInSystems(itemType);
                //cap for unique items
                if (itemType.IsUnique) {
                    // Unique items move one at a time, whatever the system holds.
                    actualMoveable = 1;
                }
                //Need to get the target inventory and see how many items it could take
                int actualStorable = ModUtils.inventoryUtils.getActualMaxAccept(target, itemType, actualMoveable, true);
                Item uniqueItem = null;
                int targetQuantity = ((IAccessConnection)sourceModule).RemoveItems(itemType, out uniqueItem, actualStorable);
                if (targetQuantity != actualStorable) {
                    Log.WriteWarningLine(Localizer.DoStr("Consistency Error: requested value could not be removed from Inventory (MII2)! (Report if this happens too frequently) MoveDelta: " + (actualStorable - targetQuantity).ToString()));
                }
                //add item to the inventory
                if (uniqueItem == null) {
                    target.AddItems(itemType.Type, targetQuantity);
                } else {
                    target.AddItem(uniqueItem);
                }
                return false;
            } else if (target is ItemSysInventory) {
                //INV -> IS
                if (((ItemSysInventory)target).inventoryType == ItemSysInventory.ItemInventoryType.Filter) {
                    //prevent the unintended dragging of filters outside of ItemSystems
                    return false;
                }

                ModUtils.debug.PrintDebugLine("Move all type to item system!");
                ItemSystemComponent targetObjectCom = (ItemSystemComponent)((ItemSysInventory)target).ParentWorldObject.GetComponent(typeof(ItemSystemComponent));
                ItemSystemModule targetModule = targetObjectCom.curModule;
                if (!(targetModule is IAccessConnection)) {
                    ModUtils.debug.PrintDebugLine("Inventory access without accessConnection");
                }
                if (!targetModule.CheckAuth(player.User)) {
                    Result result = new Result(new LocString("You do not have access!"), false);
                    player.User.MsgLocStr(result.Message);
                    return false;
                }
                if (itemType == null) {
                    ModUtils.debug.PrintDebugLine("Move all in inventory to item system!");
                    //Handle no specific type params -> move all cases
                    List<Item> containedItems = new List<Item>();
                    foreach (ItemStack s in source.Stacks) {
                        // Each distinct item is handled once, and empty stacks (null items) are
                        // skipped.
                        if (!containedItems.Contains(s.Item) && s.Item != null) {
                            containedItems.Add(s.Item);
                        }
                    }
                    foreach (Item itemR in containedItems) {
                        // The total across all of the source's stacks is offered in a single call.
                        int quantity = source.TotalNumberOfItems(itemR.Type);
                        int resultValue = ((IAccessConnection)targetModule).AddItems(itemR, quantity);
                        // Only the count the system accepted is removed from the source. The rest
                        // stays where it was.
                        source.RemoveItems(itemR.Type, resultValue);
                    }
                } else {
                    int quantity = source.TotalNumberOfItems(itemType.Type);
                    int resultValue = ((IAccessConnection)targetModule).AddItems(itemType, quantity);
                    source.RemoveItems(itemType.Type, resultValue);
                }

                return false;
            }
            return true;
        }

        //WEIGHT PROPERTY INJECTIONS

        private static bool WeightInj(ref int __result, Item __instance)
        {
            //Results from weight vary. Calling the getweight methods on the item bypass
            ModUtils.debug.PrintDebugLine("Weight call");
            // Items with dynamic weight report the value from getWeight instead of the game's
            // fixed weight.
            if (__instance is IDynamicWeight) {
                __result = ((IDynamicWeight)__instance).getWeight();
                return false;
            }
            return true;
        }

        private static bool HasWeightInj(ref bool __result, Item __instance)
        {
            //Results also vary. Grant weight and remove here
            if (__instance is IDynamicWeight) {
                // Dynamic weight items always count as weighted, even when getWeight returns 0.
                __result = true;
                return false;
            }
            return true;
        }

        //STORAGE COMPONENT PREVENTION INJECTIONS
        public static bool CanPickupInj(StorageComponent __instance, ref Result __result, Player player, InventoryChangeSet playerInvChanges)
        {
            if (__instance is ItemSysStorageAccessComponent || __instance is ItemSysFilterComponent) {
                // The pickup is reported as succeeded even when the storage looks non-empty,
                // because the items belong to the system, not to this object.
                __result = Result.Succeeded; //Gives an error message otherwise
                return false;
            } //else pass through
            return true;
        }

        public static void BasicToolOnWorldObjectCheckInj(ref InteractResult __result, InteractionContext context)
        {
            //Override inability to pick up storage with items inside from drag and drop
            WorldObject worldObject = context.Target as WorldObject;
            if (worldObject != null) {
                if (__result.IsFailure) {
                    if(worldObject.HasComponent<ItemSysStorageAccessComponent>() || worldObject.HasComponent<ItemSysFilterComponent>()) {
                        // This only matches the game's exact localized text. If that wording
                        // changes, this override stops applying and the normal pickup failure
                        // stays in place.
                        if (__result.Message == Localizer.DoStr("Object storage must be empty to pick up.")) {
                            // NoOp takes the place of the failure, so the tool check no longer
                            // blocks picking up an access or filter object that still lists items.
                            __result = InteractResult.NoOp;
                        }
                    }
                }
            }
        }

        public static bool GetItemsUserCanTakeInj2(ref List<Item> __result, WorldObject worldObject, Item carriedItem, bool takeAll = false)
        {
            //Passed on to above call
            if (worldObject.HasComponent<ItemSysStorageAccessComponent>() || worldObject.HasComponent<ItemSysFilterComponent>()) {
                // The same rule as the storage-component version: system objects list no items to
                // take.
                __result = null;
                return false;
            } //else pass through
            return true;
        }
    }
}
