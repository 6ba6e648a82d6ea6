/*
 * Builds the drive container recipe family from Settings.driveContainerCraft. It needs
 * ItemSysSkill level 4 and is crafted at the electronics assembly. Ingredients are copied entry by
 * entry with ItemSysSkill attached, experience and craft time come from Settings, and labor is a
 * fixed base of 1000 calories.
 */
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Mods.TechTree;
using Eco.Shared.Localization;
using System.Collections.Generic;

namespace ItemSystem
{
    [RequiresSkill(typeof(ItemSysSkill), 4)]
    public class ItemStorageDriveContainerRecipe : RecipeFamily
    {
        public ItemStorageDriveContainerRecipe()
        {
            List<IngredientElement> craftingRecipe = new List<IngredientElement>();

            // Each craftItem supplies an item type and an amount, and the ingredient array keeps
            // the entries in the order Settings lists them.
            foreach (craftItem recipeItem in Settings.driveContainerCraft.craftRecipe)
            {
                craftingRecipe.Add(new IngredientElement(recipeItem.ItemType, recipeItem.amount, typeof(ItemSysSkill)));
            }

            var recipe = new Recipe(
                "Item Storage Drive Container",
                Localizer.DoStr("Item Storage Drive Container"),
                craftingRecipe.ToArray(),
                new CraftingElement[]
                {
                    new CraftingElement<ItemStorageDriveContainerItem>(1),
                });

            this.Recipes = new List<Recipe> { recipe };
            this.ExperienceOnCraft = Settings.driveContainerCraft.experienceOnCraft;
            this.LaborInCalories = CreateLaborInCaloriesValue(1000, typeof(ItemSysSkill));
            // The time value is keyed to this recipe type, with the craftTime from Settings as its
            // base.
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemStorageDriveContainerRecipe), Settings.driveContainerCraft.craftTime, typeof(ItemSysSkill));
            this.Initialize(Localizer.DoStr("Item Storage Drive Container"), typeof(ItemStorageDriveContainerRecipe));

            CraftingComponent.AddRecipe(typeof(ElectronicsAssemblyObject), this);
        }
    }
}
