/*
 * Registers two recipe families that each craft one Item System Conduit. The first needs
 * ItemSysSkill level 1 and runs at the anvil for 3 copper pipes and 6 iron bars. The second needs
 * level 3 and runs at the assembly line for 2 copper pipes and 4 iron bars. Both use fixed values
 * rather than Settings: 1 experience, a base of 100 labor calories and a base craft time of 1.
 */
using Eco.Mods.TechTree;
using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Shared.Localization;
using Eco.Gameplay.Components;
using System.Collections.Generic;

namespace ItemSystem
{
    [RequiresSkill(typeof(ItemSysSkill), 1)]
    public class ItemPipeRecipe : RecipeFamily
    {
        public ItemPipeRecipe()
        {
            // The recipe name and display name are the same as in ItemPipeRecipe2, so both
            // families produce a recipe under one conduit name.
            this.Recipes = new List<Recipe>
                       {
                            new Recipe(
                                "Item System Conduit",
                                Localizer.DoStr("Item System Conduit"),
                                new IngredientElement[]
                                {
                                    new IngredientElement(typeof(CopperPipeItem), 3, typeof(ItemSysSkill)),
                                    new IngredientElement(typeof(IronBarItem), 6, typeof(ItemSysSkill))
                                },
                                new CraftingElement[]
                                {
                                    new CraftingElement<ItemPipeItem>(1)
                                })
                        };

            this.ExperienceOnCraft = 1;
            this.LaborInCalories = CreateLaborInCaloriesValue(100, typeof(ItemSysSkill));
            // The craft time value is keyed to this family's own type, which keeps it separate
            // from ItemPipeRecipe2's.
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemPipeRecipe), 1, typeof(ItemSysSkill));
            this.Initialize(Localizer.DoStr("Item System Conduit"), typeof(ItemPipeRecipe));

            // Adds this family to the anvil's recipe list.
            CraftingComponent.AddRecipe(typeof(AnvilObject), this);
        }
    }
    [RequiresSkill(typeof(ItemSysSkill), 3)]
    public class ItemPipeRecipe2 : RecipeFamily
    {
        public ItemPipeRecipe2()
        {
            this.Recipes = new List<Recipe>
                       {
                            new Recipe(
                                "Item System Conduit",
                                Localizer.DoStr("Item System Conduit"),
                                new IngredientElement[]
                                {
                                    new IngredientElement(typeof(CopperPipeItem), 2, typeof(ItemSysSkill)),
                                    new IngredientElement(typeof(IronBarItem), 4, typeof(ItemSysSkill))
                                },
                                new CraftingElement[]
                                {
                                    new CraftingElement<ItemPipeItem>(1)
                                })
                        };

            this.ExperienceOnCraft = 1;
            this.LaborInCalories = CreateLaborInCaloriesValue(100, typeof(ItemSysSkill));
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemPipeRecipe2), 1, typeof(ItemSysSkill));
            this.Initialize(Localizer.DoStr("Item System Conduit"), typeof(ItemPipeRecipe2));

            // Registered at the assembly line. Per conduit, this recipe saves one copper pipe and
            // two iron bars compared with the anvil recipe.
            CraftingComponent.AddRecipe(typeof(AssemblyLineObject), this);
        }
    }
}
