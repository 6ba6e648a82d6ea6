/*
 * Covers three things: how the settings file is loaded, the content the mod registers, and the
 * tooltips it shows. ModUtilsOld writes a template of the defaults and prefers an owner's file
 * when one exists. Each settings object reads its section of whichever JSON is in use. Recipe
 * families are created by reflection so that they register at their crafting tables. The tests
 * then check offers, ingredient amounts, the skill's point costs and level-up experience, and the
 * tooltip text built from the settings figures.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Mods.TechTree;
using Newtonsoft.Json.Linq;
using utils;
using Xunit;

namespace ItemSystem.Tests
{
    /// <summary>The settings file and what the mod adds to the game's content.</summary>
    public class SettingsAndContentTests : World
    {
        [Fact]
        public void FirstLoadWritesTheTemplateOfTheDefaultsInUse()
        {
            // The working folder starts with an empty Configs, so after the plugin starts there is
            // a template but no owner's file, and the settings in use must be the template's
            // defaults.
            var template = JObject.Parse(File.ReadAllText("Configs/ItemSystem.mod.template"));
            Assert.False(File.Exists("Configs/ItemSystem.mod"));
            Assert.Equal(500, (int)template["ItemCoreTier1"]["systemEnergyProvided"]);
            Assert.Equal(500, Settings.ItemCoreTier1.systemEnergyProvided);
            Assert.Equal((int)template["StorageDrive"]["stacks"], Settings.itemDriveSlots);
        }

        [Fact]
        public void OwnersFileReplacesTheDefaultsAndANameRegistersOnce()
        {
            // Single quotes are accepted by Json.NET's parser. The section holds the core and
            // craft keys that coreSettings and craftSettings read.
            var defaults = JObject.Parse("{'ItemCoreTier1': {'powerConsumption': 200, 'powerGridRadius': 5, 'systemEnergyProvided': 500, 'powerConnectorsMax': 1, 'craftRecipe': [{'Item': 'IronBarItem', 'amount': 10}], 'craftTime': 30, 'experienceOnCraft': 25}}");
            Assert.True(ModUtilsOld.addConfigFile("DefaultsOnly", defaults));
            Assert.True(File.Exists("Configs/DefaultsOnly.mod.template"));
            // With no owner's file present, the registered defaults object itself is returned, not
            // a copy read back from the template.
            Assert.Same(defaults, ModUtilsOld.getConfigFile("DefaultsOnly"));

            // The owner's file differs from the defaults in two places: 500 becomes 750 and
            // IronBarItem becomes BoardItem. So any value that reads 750 or BoardItem must have
            // come from this file and not from the defaults.
            File.WriteAllText("Configs/OwnersOwn.mod", defaults.ToString().Replace("500", "750").Replace("IronBarItem", "BoardItem"));
            Assert.True(ModUtilsOld.addConfigFile("OwnersOwn", defaults));
            var owners = (JObject)ModUtilsOld.getConfigFile("OwnersOwn")["ItemCoreTier1"];
            Assert.Equal(750, new coreSettings(owners).systemEnergyProvided);
            Assert.Equal(typeof(BoardItem), new craftSettings(owners).craftRecipe.Single().ItemType);

            // A name that is already registered is refused, even though the defaults passed in are
            // the same.
            Assert.False(ModUtilsOld.addConfigFile("OwnersOwn", defaults));
        }

        [Fact]
        public void RecipeFamiliesRegisterAtTheirTablesWithTheSettingsIngredients()
        {
            // Creating each RecipeFamily subclass in the mod's assembly is what registers its
            // recipes at their tables. The later lookups through CraftingComponent.RecipesOf
            // depend on this step.
            foreach (var family in typeof(ItemSystemCore).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(RecipeFamily))))
                Activator.CreateInstance(family);

            // Offers sorts product types by name, so the expected anvil list is sorted the same
            // way before the two are compared.
            Assert.Equal(new[] { typeof(ItemPipeItem), typeof(ItemCoreTier1Item), typeof(ItemAccessorItem), typeof(ItemConnectorItem), typeof(ItemExporterItem) }.OrderBy(type => type.Name), Offers(typeof(AnvilObject)));
            Assert.Equal(new[] { typeof(ItemCoreTier2Item), typeof(ItemPipeItem) }, Offers(typeof(AssemblyLineObject)));
            Assert.Equal(new[] { typeof(ItemCoreTier3Item) }, Offers(typeof(RoboticAssemblyLineObject)));
            Assert.Equal(new[] { typeof(ItemPowerProviderItem) }, Offers(typeof(ElectricMachinistTableObject)));
            Assert.Equal(new[] { typeof(ItemStorageDriveContainerItem), typeof(ItemStorageDriveItem) }, Offers(typeof(ElectronicsAssemblyObject)));
            Assert.Equal(new[] { typeof(ItemSysSkillBook) }, Offers(typeof(ResearchTableObject)));

            // The pipe has a recipe at two tables with different amounts: 3 copper pipe and 6 iron
            // bars at the anvil, 2 and 4 at the assembly line. Ingredients uses Single, so each
            // table must have exactly one recipe that makes the product.
            Assert.Equal(new[] { (typeof(CopperPipeItem), 3f), (typeof(IronBarItem), 6f) }, Ingredients(typeof(AnvilObject), typeof(ItemPipeItem)));
            Assert.Equal(new[] { (typeof(CopperPipeItem), 2f), (typeof(IronBarItem), 4f) }, Ingredients(typeof(AssemblyLineObject), typeof(ItemPipeItem)));
            Assert.Equal(new[] { (typeof(IronBarItem), 10f), (typeof(ItemPipeItem), 5f), (typeof(BoardItem), 40f) }, Ingredients(typeof(AnvilObject), typeof(ItemCoreTier1Item)));
            Assert.Equal(new[] { (typeof(IronBarItem), 5f), (typeof(ItemPipeItem), 5f), (typeof(IronGearItem), 5f) }, Ingredients(typeof(AnvilObject), typeof(ItemExporterItem)));
            var skill = typeof(ItemCoreTier1Recipe).GetCustomAttribute<RequiresSkillAttribute>();
            Assert.Equal((typeof(ItemSysSkill), 1), (skill.SkillType, skill.Level));
        }

        static Type[] Offers(Type table) => CraftingComponent.RecipesOf(table).SelectMany(family => family.Recipes).SelectMany(recipe => recipe.Products).Select(product => product.ItemType).OrderBy(type => type.Name).ToArray();

        static (Type, float)[] Ingredients(Type table, Type product) => CraftingComponent.RecipesOf(table).SelectMany(family => family.Recipes)
            .Single(recipe => recipe.Products.Any(made => made.ItemType == product)).Ingredients.Select(ingredient => (ingredient.ItemType, ingredient.Quantity)).ToArray();

        [Fact]
        public void SkillCostsAPointALevelToSevenAndLevellingUpFeedsSelfImprovement()
        {
            var skill = new ItemSysSkill();
            Assert.Equal(7, skill.MaxLevel);
            // Each of levels 0 through 6 costs one point, and at the maximum level 7 the cost
            // drops to zero.
            Assert.All(Enumerable.Range(0, 7), level => { skill.Level = level; Assert.Equal(1, skill.RequiredPoint); });
            skill.Level = 7;
            Assert.Equal(0, skill.RequiredPoint);

            skill.OnLevelUp(User);
            skill.OnLevelUp(User);
            // The user has no self-improvement experience before this test, and two level-ups
            // bring the total to 40.
            Assert.Equal(40, User.Skillset.Experience(typeof(SelfImprovementSkill)));
        }

        [Fact]
        public void TooltipsShowTheSettingsFigures()
        {
            Assert.Equal(new[] { "Provides: 500 of Item System Energy", "Consumes: 200w of Mechanical power", "Supports: 1 Power Connector" }, Tooltips(typeof(ItemCoreTier1Item)));
            Assert.Equal(new[] { "Consumes: 100 of Item System Energy" }, Tooltips(typeof(ItemAccessorItem)));
            Assert.Equal(new[] { "Provides: 500 of Item System Energy", "Consumes: 200w of Electric power" }, Tooltips(typeof(ItemPowerProviderItem)));
        }

        /// <summary>
        /// Every instance property that carries a TooltipAttribute is read from the item's
        /// registered instance, and its value is turned into text.
        /// </summary>
        static string[] Tooltips(Type itemType) => itemType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Where(property => property.GetCustomAttribute<TooltipAttribute>() != null).Select(property => property.GetValue(Item.Get(itemType)).ToString()).ToArray();
    }
}
