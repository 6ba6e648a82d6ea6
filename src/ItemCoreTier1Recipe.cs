/*
 * Builds the anvil recipe for the tier 1 core. Ingredients, experience and craft time come from
 * Settings.ItemCoreTier1Craft, labor is fixed, and the recipe needs ItemSysSkill at level 1.
 */
using System.Linq;
using System.Collections.Generic;

using Eco.Shared.Utils;
using Eco.Shared.Services;
using Eco.Shared.Localization;

using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Blueprints;
using Eco.Gameplay.Components;
using Eco.Gameplay.Systems.TextLinks;
using Eco.World;
using Eco.World.Blocks;
using Eco.Simulation.Types;

using Eco.Mods.TechTree;

namespace ItemSystem
{
    [RequiresSkill(typeof(ItemSysSkill), 1)]
    public class ItemCoreTier1Recipe : RecipeFamily
    {
        public ItemCoreTier1Recipe()
        {
            var ingredients = new List<IngredientElement>();
            // Each configured entry becomes one ingredient tied to ItemSysSkill. An empty
            // craftRecipe list gives a recipe with no ingredients.
            foreach (var item in Settings.ItemCoreTier1Craft.craftRecipe)
		        ingredients.Add(new IngredientElement(item.ItemType, item.amount, typeof(ItemSysSkill)));
            
            var thisItemName = "Item System Core Tier 1";
            var thisDisplayName = Localizer.DoStr(thisItemName);
            var thisRecipe = new Recipe(
                name: thisItemName,
                displayName: thisDisplayName,
                ingredients: ingredients.ToArray(),
                products: new CraftingElement[] 
			    {
				    new CraftingElement<ItemCoreTier1Item>(),
			    });

            this.Recipes = new List<Recipe> { thisRecipe };
            this.ExperienceOnCraft = Settings.ItemCoreTier1Craft.experienceOnCraft;
            // Labor is fixed at 1000 calories rather than read from Settings, unlike craft time
            // and experience.
            this.LaborInCalories = CreateLaborInCaloriesValue(1000f, typeof(ItemSysSkill));
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemCoreTier1Recipe), Settings.ItemCoreTier1Craft.craftTime, typeof(ItemSysSkill));
            // Recipes, experience, labor and craft time are all set before Initialize is called.
            // The family is added to the anvil only afterwards.
            this.Initialize(Localizer.DoStr(thisItemName), typeof(ItemCoreTier1Recipe));
			CraftingComponent.AddRecipe(typeof(AnvilObject), this);
        }
    }
}
