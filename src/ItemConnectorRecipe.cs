/*
 * Builds the anvil recipe for the connector. Ingredients, experience and craft time come from
 * Settings.connectorCraft, labor is fixed, and the recipe needs ItemSysSkill at level 0.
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
    [RequiresSkill(typeof(ItemSysSkill), 0)]
    public class ItemConnectorRecipe : RecipeFamily
    {
        public ItemConnectorRecipe()
        {
            var ingredients = new List<IngredientElement>();
            // Each configured entry becomes one ingredient tied to ItemSysSkill. An empty
            // craftRecipe list gives a recipe with no ingredients.
            foreach (var item in Settings.connectorCraft.craftRecipe)
		        ingredients.Add(new IngredientElement(item.ItemType, item.amount, typeof(ItemSysSkill)));
            
            var thisItemName = "Item System Connector";
            var thisDisplayName = Localizer.DoStr(thisItemName);
            var thisRecipe = new Recipe(
                name: thisItemName,
                displayName: thisDisplayName,
                ingredients: ingredients.ToArray(),
                products: new CraftingElement[] 
			    {
				    new CraftingElement<ItemConnectorItem>(),
			    });

            this.Recipes = new List<Recipe> { thisRecipe };
            this.ExperienceOnCraft = Settings.connectorCraft.experienceOnCraft;
            // Labor is fixed at 300 calories rather than read from Settings, unlike craft time and
            // experience.
            this.LaborInCalories = CreateLaborInCaloriesValue(300f, typeof(ItemSysSkill));
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemConnectorRecipe), Settings.connectorCraft.craftTime, typeof(ItemSysSkill));
            // Recipes, experience, labor and craft time are all set before Initialize runs. The
            // family is registered with the anvil only afterwards.
            this.Initialize(Localizer.DoStr(thisItemName), typeof(ItemConnectorRecipe));
			CraftingComponent.AddRecipe(typeof(AnvilObject), this);
        }
    }
}
