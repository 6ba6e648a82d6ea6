/*
 * Builds the power provider recipe family from Settings.powerProviderCraft, with one ingredient
 * per configured entry and experience and craft time also taken from Settings. The family is
 * registered at the electric machinist table and requires ItemSysSkill level 3.
 */
using Eco.Mods.TechTree;
using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Shared.Localization;
using Eco.Gameplay.Components;
using System.Collections.Generic;
using System.Linq;

namespace ItemSystem
{
    [RequiresSkill(typeof(ItemSysSkill), 3)]
    public class ItemPowerProviderRecipe : RecipeFamily
    {
        public ItemPowerProviderRecipe()
        {
            List<IngredientElement> craftingRecipe = new List<IngredientElement>();

            // An empty craftRecipe list produces an empty ingredient array.
            foreach (craftItem recipeItem in Settings.powerProviderCraft.craftRecipe)
            {
                craftingRecipe.Add(new IngredientElement(recipeItem.ItemType, recipeItem.amount, typeof(ItemSysSkill)));
            }

            var recipe = new Recipe(
                "Item System Power Provider",
                Localizer.DoStr("Item System Power Provider"),
                craftingRecipe.ToArray(),
                new CraftingElement[]
                {
                    new CraftingElement<ItemPowerProviderItem>(1),
                });

            this.Recipes = new List<Recipe> { recipe };
            this.ExperienceOnCraft = Settings.powerProviderCraft.experienceOnCraft;
            // Labor is fixed at a base of 1000 calories rather than read from Settings.
            this.LaborInCalories = CreateLaborInCaloriesValue(1000, typeof(ItemSysSkill));
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemPowerProviderRecipe), Settings.powerProviderCraft.craftTime, typeof(ItemSysSkill));
            this.Initialize(Localizer.DoStr("Item System Power Provider"), typeof(ItemPowerProviderRecipe));

            CraftingComponent.AddRecipe(typeof(ElectricMachinistTableObject), this);
        }
    }
}
