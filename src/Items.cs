/*
 * Defines the item types of the item system: a hidden liquid that carries system energy through
 * pipes, and a storage drive item with its crafting recipe. The drive's description lists the
 * non-empty stacks of its storage inventory and the used and total stack counts kept by its base
 * class. The recipe builds its ingredients, experience and craft time from Settings and registers
 * itself with the electronics assembly station.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Mods.TechTree;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;

namespace ItemSystem
{
    [Serialized]
    [LiquidAttribute]
    [LocDisplayName("Item System Energy")]
    [System.ComponentModel.Category("Hidden")]
    public class ItemSysItem : Item
    {
        public override LocString DisplayNamePlural => Localizer.DoStr("Item System Energy");

        public override LocString DisplayDescription => Localizer.DoStr("A weird goo that makes Item Systems Run.");

        /// <summary>
        /// Gives an empty string for zero or negative flow and a single flowing line otherwise.
        /// </summary>
        public LocString FlowTooltip(float flowrate)
        {
            LocStringBuilder stringBuilder = new LocStringBuilder();
            if (flowrate > 0f)
            {
                stringBuilder.AppendLocStr("Flowing " + Text.StyledNum(flowrate) + " of Item SystemEnergy");
            }

            return stringBuilder.ToLocString();
        }
    }

    [Eco.Shared.Serialization.Serialized]
    [Eco.Core.Items.Ecopedia("Items", "Storage Drives", createAsSubPage: true)]
    [Weight(10000)]
    [LocDisplayName("Item Storage Drive")]
    public class ItemStorageDriveItem : StorageDriveItem
    {
        [Eco.Shared.Serialization.Serialized]
        int makeUnique;
        public override LocString DisplayDescription
        {
            get {
                // Built anew on every read, listing each non-empty stack as item and quantity,
                // with Empty shown when none are.
                var res = "A drive that can hold items.\nContains:\n";
                bool empty = true;
                foreach (ItemStack stack in getStorage().Inventory.Stacks)
                {
                    if (!stack.Empty())
                    {
                        res += stack.Item + " (" + stack.Quantity + ")\n";
                        empty = false;
                    }
                }
                if (empty)
                res += "Empty\n";

                res += "\nUsing: " + usedStackCount + " of " + allStackCount + " stacks";
                return Localizer.DoStr(res);
            }
        }
        public ItemStorageDriveItem()
        {
            makeUnique = 1;
            makeUnique++;
            
            // Storage is sized from Settings.itemDriveSlots when each drive item is constructed.
            base.Initialize(Settings.itemDriveSlots, 1000);
        }        
    }

    /// <summary>
    /// Crafting requires level 4 of the item system skill.
    /// </summary>
    [RequiresSkill(typeof(ItemSysSkill), 4)]
    public class ItemStorageDriveRecipe : RecipeFamily
    {
        public ItemStorageDriveRecipe()
        {
            var recipe = new List<IngredientElement>();
            // Each configured ingredient becomes an element tied to the item system skill, in the
            // order given by the settings.
            foreach (var e in Settings.itemDriveCraft.craftRecipe)
            {
                recipe.Add(new IngredientElement(e.ItemType, e.amount, typeof(ItemSysSkill)));
            }

            this.Recipes = new List<Recipe>
            {
                new Recipe(
                    "Item Storage Drive", //Guid
                    Localizer.DoStr("Item Storage Drive"), //Name
                    recipe.ToArray(),
                    new CraftingElement[] { 
                        new CraftingElement<ItemStorageDriveItem>(1)
                    }
                )
            };
            this.ExperienceOnCraft = Settings.itemDriveCraft.experienceOnCraft;
            this.LaborInCalories = CreateLaborInCaloriesValue(1000, typeof(ItemSysSkill));
            // Craft time comes from settings and is tied to the same skill.
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemStorageDriveRecipe), Settings.itemDriveCraft.craftTime, typeof(ItemSysSkill));

            this.Initialize(Localizer.DoStr("Item Storage Drive"), typeof(ItemStorageDriveRecipe));
            // Makes the recipe available at the electronics assembly station.
            CraftingComponent.AddRecipe(typeof(ElectronicsAssemblyObject), this);
        }

    }
}
