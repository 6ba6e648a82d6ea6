/*
 * Holds a resizable list of item stacks that starts with a given number of empty slots and can
 * later grow or shrink at its end. Stacks live in a ControllerList bound to the Stacks property
 * name, and each new slot is an empty ItemStack owned by this inventory. The public constructor
 * chains to the protected one, which creates the list. It then adds the slots and calls
 * Initialize. RemoveInventory also reruns Initialize, but AddInventory does not.
 */
using System.Collections.Generic;
using Eco.Core.Utils;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Wires;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Types;
using Eco.Simulation.Time;
using Eco.World;
using Eco.World.Blocks;

using Component = Eco.Gameplay.Components.Component;

namespace ItemSystem
{
    public class ItemSysInventory : Inventory
    {
        protected ControllerList<ItemStack> stacks;
        public override IEnumerable<ItemStack> Stacks => stacks;

        public enum ItemInventoryType
        {
            Default,
            Filter
        }

        private ItemInventoryType _inventoryType;
        public ItemInventoryType inventoryType { get { return _inventoryType; } }



        /// <summary>
        /// Counts every slot, empty or filled.
        /// </summary>
        public int NumStacks { get { return stacks.Count;} }

        public WorldObject ParentWorldObject { get; private set; }

        protected ItemSysInventory(ItemInventoryType inventoryType = ItemInventoryType.Default)
        {


            this._inventoryType = inventoryType;
            // The list must exist before the public constructor or AddInventory adds slots to it.
            stacks = new ControllerList<ItemStack>(this, nameof(Stacks));


        }

        public void AddInventory(int numStacks)
        {
            for (int x = 0; x < numStacks; x++)
            {

                stacks.Add(new ItemStack(null, 0, this));

            }

        }

        public void RemoveInventory(int numStacks)
        {

            // Asking to remove more slots than exist makes RemoveAt receive index -1 once the list
            // is empty.
            for (int x = 0; x < numStacks; x++)
            {
                // Stacks are taken from the bottom of the list, where AddInventory puts them.
                stacks.RemoveAt(stacks.Count - 1);

            }
            Initialize();

        }

        public ItemSysInventory(int numStacks, WorldObject parentObj, ItemInventoryType inventoryType = ItemInventoryType.Default) : this(inventoryType)
        {

            this._inventoryType = inventoryType;

            this.ParentWorldObject = parentObj;

            for (int x = 0; x < numStacks; x++)
            {

                stacks.Add(new ItemStack(null, 0, this));

            }
            Initialize();
        }

        public void SetParent(WorldObject worldObj)
        {
			ParentWorldObject = worldObj;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The body is empty, so using a stack from this inventory does nothing here.
        /// </summary>
        public override void UseStack(Player player, ItemStack stack)
        {
        }

    }
}
