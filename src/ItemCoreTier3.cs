/*
 * Declares the placeable item for the tier 3 item core and the recipe family that crafts it. The
 * item's tooltips read energy, power and connector figures from Settings.ItemCoreTier3 each time
 * they are shown. The recipe builds its ingredient list from Settings.ItemCoreTier3Craft, takes
 * experience and craft time from the same place, and registers itself on the robotic assembly line
 * behind ItemSysSkill level 6.
 */
using Eco.Core.Items;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Mods.TechTree;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Settlements;
using Eco.Simulation.Types;
using Eco.World;
using Eco.World.Blocks;
using ItemSystem;
using System.Collections.Generic;

namespace ItemSystem
{
    [Serialized][LocDisplayName("Item System Core Tier 3"), Ecopedia("Crafted Objects", "Specialty", createAsSubPage: true, InPageTooltip.IconDescription)]
    public class ItemCoreTier3Item : WorldObjectItem<ItemCoreTier3Object>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("The core of your storage network."); } }

        /// <summary>
        /// Formats the configured system energy with Info(). The placed core passes the same
        /// Settings value to its pipe component as the energy it provides.
        /// </summary>
        [Tooltip(7)] private LocString ItemSystemEnergyTooltip
        {
            get
            {
                return Localizer.Do($"Provides: {Settings.ItemCoreTier3.systemEnergyProvided.Info()} of Item System Energy");
            }
        }

        [Tooltip(7)] private LocString PowerConsumptionTooltip
        {
            get
            {
                // A new ElectricPower instance is created here only to read its display name for
                // the unit text.
                return Localizer.Do($"Consumes: {Settings.ItemCoreTier3.powerConsumption.Info()}w of {new ElectricPower().Name} power");
            }
        }

        [Tooltip(7)] private LocString PowerExpansionTooltip
        {
            get
            {
                return Localizer.Do($"Supports: {Settings.ItemCoreTier3.powerConnectorsMax.Info()} Power Connector");
            }
        }
    }

    [RequiresSkill(typeof(ItemSysSkill), 6)]
    public class ItemCoreTier3Recipe : RecipeFamily
    {
        public ItemCoreTier3Recipe()
        {
            List<IngredientElement> craftingRecipe = new List<IngredientElement>();

            // Adds one ingredient per Settings entry, each tied to ItemSysSkill. An empty
            // craftRecipe yields an empty ingredient array.
            foreach (craftItem recipeItem in Settings.ItemCoreTier3Craft.craftRecipe)
            {
                craftingRecipe.Add(new IngredientElement(recipeItem.ItemType, recipeItem.amount, typeof(ItemSysSkill)));
            }

            var recipe = new Recipe(
                "Item System Core Tier 3",
                Localizer.DoStr("Item System Core Tier 3"),
                craftingRecipe.ToArray(),
                new CraftingElement[]
                {
                    new CraftingElement<ItemCoreTier3Item>(1),
                });

            // This is a single recipe that yields one core. Experience and craft time come from
            // Settings, while labor is fixed at a base of 1000 calories.
            this.Recipes = new List<Recipe> { recipe };
            this.ExperienceOnCraft = Settings.ItemCoreTier3Craft.experienceOnCraft;
            this.LaborInCalories = CreateLaborInCaloriesValue(1000, typeof(ItemSysSkill));
            this.CraftMinutes = CreateCraftTimeValue(typeof(ItemCoreTier3Recipe), Settings.ItemCoreTier3Craft.craftTime, typeof(ItemSysSkill));
            this.Initialize(Localizer.DoStr("Item System Core Tier 3"), typeof(ItemCoreTier3Recipe));

            // Adds this family to the robotic assembly line's recipe list.
            CraftingComponent.AddRecipe(typeof(RoboticAssemblyLineObject), this);
        }
    }
}
