/*
 * Spawns small layouts of pipes, cores, connectors, chests and power sources in the world, waits
 * for the world to react, then checks the outcome and reports each pass or failure to the log and
 * to the calling user. runTests drives everything: it clears space, then for each test clears a
 * smaller box and calls it through runTest, which turns a thrown exception into a failed Result.
 * Each test returns a Result whose Success flag picks the report. Several tests rely on five
 * second sleeps so spawned objects can connect and update their state before it is read.
 */
namespace ItemSystem
{
    using System;
    using System.Collections.Generic;
    using Eco.Core.Utils;
    using Eco.Gameplay;
    using Eco.Gameplay.Players;
    using Eco.Gameplay.Items;
    using Eco.Gameplay.Components;
    using Eco.Shared.Localization;
    using Eco.Shared.Utils;
    using Eco.Shared.Math;
    using Eco.Shared.Services;
    using Eco.World;
    using ModUtils;

    public class unitTests
    {

        /// <summary>
        /// Runs every registered test in list order against the given user and reports an overall
        /// verdict at the end; one failure does not stop later tests.
        /// </summary>
        public static void runTests(User user)
        {
	  // Each test takes the user, which is needed to spawn and claim objects, and returns a
	  // Result; adding a test means adding it to this list.
	  List<Func<User,Result>> funcs = new List<Func<User,Result>>();
	  funcs.Add(twoCoreTest);
	  funcs.Add(powerProviderTest1);
	  funcs.Add(itemAccessTest1);
	  funcs.Add(itemTransferTest1);
          Log.WriteLine(Localizer.DoStr("Setting up test area..."));
          // One large clear up front covers x and z from 0 to 50 and y from 1 to 100, a wider and
          // taller box than the per-test clear below.
          worldUtils.ClearArea(new Vector3i(0, 1, 0), new Vector3i(50, 100, 50));
          Log.WriteLine(Localizer.DoStr("Done! starting tests."));
	  var allPass = true;
	  foreach(var func in funcs){
	    // Each test builds inside roughly this 20 block box, so clearing it before every test
	    // keeps one layout's objects from joining the next test's network.
	    worldUtils.ClearArea(new Vector3i(0, 1, 0), new Vector3i(20, 20, 20));
            var r = runTest(user, func);
            if (r.Success){
	      // The test's method name appears in the message, so renaming a test changes what users
	      // see.
	      var msg = Localizer.DoStr("Passed Test for " + func.Method.Name + "!");
              Log.WriteLine(msg);
              user.MsgLocStr(msg, MessageCategory.Chat);
	    }else{
              var msg = Localizer.DoStr("Failed Test for " + func.Method.Name + "! " + r.Message);
              Log.WriteErrorLine(msg);
              user.MsgLocStr(msg, MessageCategory.Error);
	      // Stays false once any test fails, which selects the error summary below.
	      allPass = false;
	    }
	  }
	  if (allPass){
            var msg = Localizer.DoStr("Unit tests completed without issues");
            Log.WriteLine(msg);
            user.MsgLocStr(msg, MessageCategory.Chat);
	  }else{
            var msg = Localizer.DoStr("Unit tests completed with Errors");
            Log.WriteErrorLine(msg);
            user.MsgLocStr(msg, MessageCategory.Error);
	  }
	}

	/// <summary>
	/// Catching here makes a test that throws count as a failure carrying the exception message,
	/// instead of ending runTests early.
	/// </summary>
	static Result runTest(User user, Func<User,Result> testFunc){
          try{
            return testFunc(user);
	  }catch(Exception ex){
            return new Result(Localizer.DoStr("Exception occured: " + ex.Message), false);
	  }
	}

        /// <summary>
        /// Lays one pipe line from x 1 to 10 at height 3 with a core under each end, then expects
        /// neither core to be operating after the wait, so two cores on one network must both stop.
        /// </summary>
        static Result twoCoreTest(User user)
        {
	  foreach(var v in Vector3i.XYZIterInclusive(new Vector3i(1,3,1), new Vector3i(10, 3, 1))){
            World.SetBlock(typeof(ItemPipeBlock), v);
	  }
	  var co1 = WorldObjectDebugUtil.SpawnAndClaim("ItemCoreTier1Object", user, new Vector3i(1, 1, 1));
	  var co2 = WorldObjectDebugUtil.SpawnAndClaim("ItemCoreTier1Object", user, new Vector3i(10, 1, 1));
	  WorldObjectDebugUtil.SpawnAndClaim("WindmillObject", user, new Vector3i(5, 10, 1));
          WorldObjectDebugUtil.SpawnAndClaim("WindmillObject", user, new Vector3i(15, 10, 1));
	  
          // Blocks the calling thread for five seconds so the spawned objects can link and update
          // Operating before it is read.
          System.Threading.Thread.Sleep(5000);
	  if(co1.Operating || co2.Operating){
            return Result.Fail(Localizer.DoStr("System with multiple cores still opperating"));
	  }
          return Result.Succeed(Localizer.DoStr(""));
        }

        /// <summary>
        /// Puts a core and a power provider on opposite ends of a pipe line and expects the
        /// provider to work, then cuts the line and expects it to stop.
        /// </summary>
        static Result powerProviderTest1(User user)
        {
	  foreach(var v in Vector3i.XYZIterInclusive(new Vector3i(1,3,1), new Vector3i(10, 3, 1))){
            World.SetBlock(typeof(ItemPipeBlock), v);
	  }

	  WorldObjectDebugUtil.SpawnAndClaim("ItemCoreTier1Object", user, new Vector3i(1, 1, 1));
	  var pr1 = WorldObjectDebugUtil.SpawnAndClaim("ItemPowerProviderObject", user, new Vector3i(10, 1, 1));
          WorldObjectDebugUtil.SpawnAndClaim("WindmillObject", user, new Vector3i(5, 10, 1));
          WorldObjectDebugUtil.SpawnAndClaim("WindTurbineObject", user, new Vector3i(5, 1, 5));
	  
          System.Threading.Thread.Sleep(5000);
	  // With the core, pipes and power sources in place, the provider must be running after the
	  // wait.
	  if(!pr1.Operating){
            return Result.Fail(Localizer.DoStr("Valid provider not functional"));
	  }
	  // Removing the pipe at x 2 splits the line between the core at x 1 and the provider at x 10,
	  // so the provider is no longer on the core's network.
	  World.DeleteBlock(new Vector3i(2,3,1));
          System.Threading.Thread.Sleep(5000);
	  if(pr1.Operating){
            return Result.Fail(Localizer.DoStr("Invalid provider functional"));
	  }
          return Result.Succeed(Localizer.DoStr(""));
        }

        /// <summary>
        /// Checks that the accessor's view of items equals the real contents of the chests its
        /// connectors are linked to.
        /// </summary>
        static Result itemAccessTest1(User user)
        {
	  foreach(var v in Vector3i.XYZIterInclusive(new Vector3i(1,3,1), new Vector3i(10, 3, 1))){
            World.SetBlock(typeof(ItemPipeBlock), v);
	  }

	  WorldObjectDebugUtil.SpawnAndClaim("ItemCoreTier1Object", user, new Vector3i(1, 1, 1));

	  var ia1 = WorldObjectDebugUtil.SpawnAndClaim("ItemAccessorObject", user, new Vector3i(3, 2, 1));
          var ic1 = WorldObjectDebugUtil.SpawnAndClaim("ItemConnectorObject", user, new Vector3i(10, 2, 1));
          var ic2 = WorldObjectDebugUtil.SpawnAndClaim("ItemConnectorObject", user, new Vector3i(9, 2, 1));
          var ic3 = WorldObjectDebugUtil.SpawnAndClaim("ItemConnectorObject", user, new Vector3i(8, 2, 1));
	  
          WorldObjectDebugUtil.SpawnAndClaim("WindmillObject", user, new Vector3i(5, 10, 1));
	  
          var sc1 = WorldObjectDebugUtil.SpawnAndClaim("StorageChestObject", user, new Vector3i(7, 1, 3));
          var sc2 = WorldObjectDebugUtil.SpawnAndClaim("StorageChestObject", user, new Vector3i(9, 1, 3));
          var sc3 = WorldObjectDebugUtil.SpawnAndClaim("StorageChestObject", user, new Vector3i(3, 1, 3));
	  
          // Chest three is disabled on all three connectors, so none of its contents may appear in
          // the accessor.
          ic1.GetComponent<LinkComponent>().SetObjectEnabled(user, sc3.GetComponent<StorageComponent>(), false);
          ic2.GetComponent<LinkComponent>().SetObjectEnabled(user, sc3.GetComponent<StorageComponent>(), false);
          ic3.GetComponent<LinkComponent>().SetObjectEnabled(user, sc3.GetComponent<StorageComponent>(), false);

          // Chest one is linked through connectors one and two, chest two through connectors two
          // and three, so each chest is reached by two connectors and connector two reaches both.
          ic1.GetComponent<LinkComponent>().SetObjectEnabled(user, sc1.GetComponent<StorageComponent>(), true);
          ic1.GetComponent<LinkComponent>().SetObjectEnabled(user, sc2.GetComponent<StorageComponent>(), false);
          ic2.GetComponent<LinkComponent>().SetObjectEnabled(user, sc1.GetComponent<StorageComponent>(), true);
          ic2.GetComponent<LinkComponent>().SetObjectEnabled(user, sc2.GetComponent<StorageComponent>(), true);
          ic3.GetComponent<LinkComponent>().SetObjectEnabled(user, sc1.GetComponent<StorageComponent>(), false);
          ic3.GetComponent<LinkComponent>().SetObjectEnabled(user, sc2.GetComponent<StorageComponent>(), true);

	  // Looking an item up by name and taking its type gives the Type that Inventory.AddItems
	  // takes.
	  sc1.GetComponent<StorageComponent>().Inventory.AddItems(Item.GetItemByString(user, "StorageChestItem").GetType(), 10, user);
          sc1.GetComponent<StorageComponent>().Inventory.AddItems(Item.GetItemByString(user, "StockpileItem").GetType(), 10, user);
          sc2.GetComponent<StorageComponent>().Inventory.AddItems(Item.GetItemByString(user, "StockpileItem").GetType(), 10, user);
	  sc2.GetComponent<StorageComponent>().Inventory.AddItems(Item.GetItemByString(user, "TinyStockpileItem").GetType(), 10, user);

          System.Threading.Thread.Sleep(5000);
          // Sums quantities per item type over both chests; with the amounts added above this
          // gives StorageChestItem 10, StockpileItem 20 and TinyStockpileItem 10.
          var itemSet1 = new Dictionary<Type,int>();
          foreach (ItemStack item in sc1.GetComponent<StorageComponent>().Inventory.NonEmptyStacks.ConcatNullSafe(sc2.GetComponent<StorageComponent>().Inventory.NonEmptyStacks)){
            if (!item.Empty()){
              if (itemSet1.ContainsKey(item.Item.GetType())){
                itemSet1[item.Item.GetType()] += item.Quantity;
              }else{
                itemSet1[item.Item.GetType()] = item.Quantity;
              }
            }
	  }

	  var itemSet2 = new Dictionary<Type,int>();
	  // Totals the accessor's stacks the same way; passing needs the same three totals, so a chest
	  // reached through two connectors must be counted once, not once per connector.
	  foreach(ItemStack item in ia1.GetComponent<ItemSysStorageAccessComponent>().Inventory.AllInventories.AllStacks()){
            if (!item.Empty()){
              if (itemSet2.ContainsKey(item.Item.GetType())){
                itemSet2[item.Item.GetType()] += item.Quantity;
              }else{
                itemSet2[item.Item.GetType()] = item.Quantity;
              }
            }
	  }
	  if(!isDictionaryEquivalent<Type, int>(itemSet1, itemSet2)){
            return Result.Fail(Localizer.DoStr("Accessible and real item discrepancy"));
	  }
          return Result.Succeed(Localizer.DoStr(""));
        }


        /// <summary>
        /// Builds a U shaped pipe network with the core at one corner and connectors at the other
        /// corners, moves items into the accessor, and checks where they land under two priority
        /// settings.
        /// </summary>
        static Result itemTransferTest1(User user)
        {
	  // The three loops lay pipes at height 3 along z 2 and z 20 from x 2 to 20, and along x 2
	  // joining them, so the core and all three connectors sit under one connected network.
	  foreach(var v in Vector3i.XYZIterInclusive(new Vector3i(2,3,2), new Vector3i(20, 3, 2))){
            World.SetBlock(typeof(ItemPipeBlock), v);
	  }
	  foreach(var v in Vector3i.XYZIterInclusive(new Vector3i(2,3,20), new Vector3i(20, 3, 20))){
            World.SetBlock(typeof(ItemPipeBlock), v);
	  }
	  foreach(var v in Vector3i.XYZIterInclusive(new Vector3i(2,3,2), new Vector3i(2, 3, 20))){
            World.SetBlock(typeof(ItemPipeBlock), v);
	  }

	  var co1 = WorldObjectDebugUtil.SpawnAndClaim("ItemCoreTier1Object", user, new Vector3i(2, 1, 2));
	  WorldObjectDebugUtil.SpawnAndClaim("WindmillObject", user, new Vector3i(5, 10, 2));

	  var ia1 = WorldObjectDebugUtil.SpawnAndClaim("ItemAccessorObject", user, new Vector3i(2, 2, 4));
          var ic1 = WorldObjectDebugUtil.SpawnAndClaim("ItemConnectorObject", user, new Vector3i(20, 2, 2));
          var ic2 = WorldObjectDebugUtil.SpawnAndClaim("ItemConnectorObject", user, new Vector3i(2, 2, 20));
          var ic3 = WorldObjectDebugUtil.SpawnAndClaim("ItemConnectorObject", user, new Vector3i(20, 2, 20));
	  
          var sc1 = WorldObjectDebugUtil.SpawnAndClaim("StorageChestObject", user, new Vector3i(21, 1, 2));
          var sc2 = WorldObjectDebugUtil.SpawnAndClaim("StorageChestObject", user, new Vector3i(3, 1, 20));
          var sc3 = WorldObjectDebugUtil.SpawnAndClaim("StorageChestObject", user, new Vector3i(3, 1, 21));

          var sp1 = WorldObjectDebugUtil.SpawnAndClaim("TinyStockpileObject", user, new Vector3i(4, 1, 5));
          var sp2 = WorldObjectDebugUtil.SpawnAndClaim("TinyStockpileObject", user, new Vector3i(22, 1, 4));
          var sp3 = WorldObjectDebugUtil.SpawnAndClaim("TinyStockpileObject", user, new Vector3i(20, 1, 22));

	  // All three connectors get the same FilterIsWhitelist value, so only Priority differs
	  // between them in this round: connector two is highest at 2, connector one next at 1,
	  // connector three lowest at 0.
	  ic1.GetComponent<ItemConnectorComponent>().FilterIsWhitelist = 0;
	  ic1.GetComponent<ItemConnectorComponent>().Priority = 1;

	  ic2.GetComponent<ItemConnectorComponent>().FilterIsWhitelist = 0;
	  ic2.GetComponent<ItemConnectorComponent>().Priority = 2;

	  ic3.GetComponent<ItemConnectorComponent>().FilterIsWhitelist = 0;
	  ic3.GetComponent<ItemConnectorComponent>().Priority = 0;

          System.Threading.Thread.Sleep(5000);

	  // Origin is the tiny stockpile the items start in, node1 and node2 are the other two
	  // stockpiles, and dest is the accessor's storage the items are moved into.
	  StorageComponent origin = sp1.GetComponent<StorageComponent>();
	  StorageComponent node1 = sp2.GetComponent<StorageComponent>();
	  StorageComponent node2 = sp3.GetComponent<StorageComponent>();
	  StorageComponent dest = ia1.GetComponent<StorageComponent>();

	  ItemStack item1 = new ItemStack(Item.GetItemByString(user, "StorageChestItem").GetType(), 10);
	  ItemStack item2 = new ItemStack(Item.GetItemByString(user, "StockpileItem").GetType(), 9);
	  ItemStack item3 = new ItemStack(Item.GetItemByString(user, "OakLogItem").GetType(), 8);

	  origin.Inventory.AddItems(item1);
	  origin.Inventory.AddItems(item2);
	  origin.Inventory.AddItems(item3);

	  // Moves everything from origin into the accessor, after which the network has to place the
	  // stacks in connected storage.
	  origin.Inventory.MoveItems(user.Player, origin.Inventory, dest.Inventory);

	  // Any stack left behind in origin means the move did not take every item.
	  if (!origin.Inventory.IsEmpty){
            return Result.Fail(Localizer.DoStr("After move all 1, initial stockpile still contains items"));
	  }

	  List<ItemStack> storItem = new List<ItemStack>(){item1, item2};
          // Passes when either chest two or chest three holds both the chest and stockpile stacks;
          // the test fails only when neither does.
          if (!sc2.GetComponent<StorageComponent>().Inventory.Contains(storItem) && !sc3.GetComponent<StorageComponent>().Inventory.Contains(storItem))
	  {
            return Result.Fail(Localizer.DoStr("After move all 1, missing items in chest2/3"));
	  }

          // The oak logs are expected in the second tiny stockpile, node1, rather than in a chest.
          if (!node1.Inventory.Contains(item3.SingleItemAsEnumerable()))
	  {
            return Result.Fail(Localizer.DoStr("After move all 1, missing items in stockpile1"));
	  }

	  //reset
	  origin.Inventory.Clear();
	  // Origin and both chests are emptied and the same three stacks put back so the second move
	  // starts from a known state.
	  sc2.GetComponent<StorageComponent>().Inventory.Clear();
	  sc3.GetComponent<StorageComponent>().Inventory.Clear();
	  origin.Inventory.AddItems(item1);
	  origin.Inventory.AddItems(item2);
	  origin.Inventory.AddItems(item3);

	  // Second round: connectors one and two drop to -1 and connector three stays at 0, making
	  // connector three the highest.
	  ic1.GetComponent<ItemConnectorComponent>().FilterIsWhitelist = 0;
	  ic1.GetComponent<ItemConnectorComponent>().Priority = -1;

	  ic2.GetComponent<ItemConnectorComponent>().FilterIsWhitelist = 0;
	  ic2.GetComponent<ItemConnectorComponent>().Priority = -1;

	  ic3.GetComponent<ItemConnectorComponent>().FilterIsWhitelist = 0;
	  ic3.GetComponent<ItemConnectorComponent>().Priority = 0;

	  origin.Inventory.MoveItems(user.Player, origin.Inventory, dest.Inventory);

	  if (!origin.Inventory.IsEmpty){
            return Result.Fail(Localizer.DoStr("After move all 2, initial stockpile still contains items"));
	  }

	  List<ItemStack> storItem2 = new List<ItemStack>(){item1, item2, item3};
          // With connector three now highest, all three stacks are expected together in the third
          // tiny stockpile, node2.
          if (!node2.Inventory.Contains(storItem2))
	  {
            return Result.Fail(Localizer.DoStr("After move all 2, missing items in stockpile2"));
	  }

          return Result.Succeed(Localizer.DoStr(""));
        }

	/*mostly used for unit tests here, but yeah*/
        static bool isDictionaryEquivalent<K, V>(Dictionary<K, V> dict1, Dictionary<K, V> dict2) where V : IComparable<V>
        {
            //check if they are equivalent
            if (dict1.Count != dict2.Count)
            {
                // Differing counts mean at least one key is missing on one side, so no per-key
                // check is needed.
                return false;
            }
            else
            {
                // With equal counts, finding every key of dict1 in dict2 means both hold the same
                // key set; for example {A:10, B:20} against {A:10, C:20} has equal counts but
                // fails when B is not found.
                foreach (KeyValuePair<K, V> kvp in dict1)
                {
                    if (!dict2.ContainsKey(kvp.Key))
                    {
                        return false;
                    }
                    else
                    {
                        // Values are compared through CompareTo, so any V whose CompareTo returns
                        // 0 for equal values works, such as the int totals in itemAccessTest1.
                        if (dict1[kvp.Key].CompareTo(dict2[kvp.Key]) != 0)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }
}
