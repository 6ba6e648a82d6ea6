/*
 * Defines the crafting recipe for the Item System Exporter, which is made at the anvil and needs
 * ItemSysSkill. Its ingredients, experience and craft time all come from Settings.exporterCraft,
 * while labour is fixed at 300 calories. The constructor fills these in, calls Initialize, and
 * then adds the family to the anvil's recipes.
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
    public class ItemExporterRecipe : RecipeFamily
    {
        /// <summary>
        /// Ingredients come from Settings.exporterCraft, so editing the config changes the recipe
        /// without touching code. An empty craftRecipe list yields a recipe with no ingredients.
        /// </summary>
        public ItemExporterRecipe()
        {
            var ingredients = new List<IngredientElement>();
            // Each configured entry becomes one ingredient with that entry's item type and amount,
            // tied to ItemSysSkill.
            foreach (var item in Settings.exporterCraft.craftRecipe)
		        ingredients.Add(new IngredientElement(item.ItemType, item.amount, typeof(ItemSysSkill)));
            
            var thisItemName = "Item System Exporter";
            var thisDisplayName = Localizer.DoStr(thisItemName);
            var thisRecipe = new Recipe(
                name: thisItemName,
                displayName: thisDisplayName,
                ingredients: ingredients.ToArray(),
                products: new CraftingElement[] 
			    {
				    new CraftingElement<ItemExporterItem>(),
			    });

            // The family holds a single recipe, and that recipe's only product is one exporter.
            this.Recipes = new List<Recipe> { thisRecipe };
            this.ExperienceOnCraft = Settings.exporterCraft.experienceOnCraft;
            this.LaborInCalories = CreateLaborInCaloriesValue(300f, typeof(ItemSysSkill));
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemExporterRecipe), Settings.exporterCraft.craftTime, typeof(ItemSysSkill));
            this.Initialize(Localizer.DoStr(thisItemName), typeof(ItemExporterRecipe));
			// The family is added to the anvil only after Initialize has given it its name.
			CraftingComponent.AddRecipe(typeof(AnvilObject), this);
        }
    }
}
