/*
 * Builds the tier 2 core recipe, registered on the assembly line rather than the anvil.
 * Ingredients, experience and craft time come from Settings.ItemCoreTier2Craft, labor is fixed,
 * and the recipe needs ItemSysSkill at level 3.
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
    [RequiresSkill(typeof(ItemSysSkill), 3)]
    public class ItemCoreTier2Recipe : RecipeFamily
    {
        public ItemCoreTier2Recipe()
        {
            var ingredients = new List<IngredientElement>();
            // Each configured entry becomes one ingredient tied to ItemSysSkill. An empty
            // craftRecipe list gives a recipe with no ingredients.
            foreach (var item in Settings.ItemCoreTier2Craft.craftRecipe)
		        ingredients.Add(new IngredientElement(item.ItemType, item.amount, typeof(ItemSysSkill)));
            
            var thisItemName = "Item System Core Tier 2";
            var thisDisplayName = Localizer.DoStr(thisItemName);
            var thisRecipe = new Recipe(
                name: thisItemName,
                displayName: thisDisplayName,
                ingredients: ingredients.ToArray(),
                products: new CraftingElement[] 
			    {
				    new CraftingElement<ItemCoreTier2Item>(),
			    });

            this.Recipes = new List<Recipe> { thisRecipe };
            this.ExperienceOnCraft = Settings.ItemCoreTier2Craft.experienceOnCraft;
            // Labor is fixed at 1000 calories rather than read from Settings, unlike craft time
            // and experience.
            this.LaborInCalories = CreateLaborInCaloriesValue(1000f, typeof(ItemSysSkill));
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemCoreTier2Recipe), Settings.ItemCoreTier2Craft.craftTime, typeof(ItemSysSkill));
            // Recipes, experience, labor and craft time are all assigned before Initialize runs.
            // The family is added to AssemblyLineObject only afterwards.
            this.Initialize(Localizer.DoStr(thisItemName), typeof(ItemCoreTier2Recipe));
			CraftingComponent.AddRecipe(typeof(AssemblyLineObject), this);
        }
    }
}
