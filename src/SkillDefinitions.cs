/*
 * Defines the Item System Engineering specialty skill, its book and scroll, and the recipe that
 * crafts the book at a research table. The skill has seven levels. The strategy arrays hold one
 * value for each level from 0 to 7, and the point cost array has one entry for each level still to
 * be gained.
 */
using System.Collections.Generic;

using Eco.Core.Items;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Shared.Math;
using Eco.Gameplay.Items;
using Eco.Shared.Serialization;
using ModUtils;
using Eco.Core.Utils;
using Eco.Gameplay.DynamicValues;
using Eco.World.Blocks;
using Eco.Shared.Localization;
using Eco.Gameplay.Skills;
using Eco.Mods.TechTree;
using Eco.Gameplay.Components;


namespace ItemSystem
{
	[Serialized]
	[LocDisplayName("Item System Engineering")]
	[Ecopedia("Professions", "Item System Engineering", true)]
	[RequiresSkill(typeof(EngineerSkill), 0)]
	[Tag("Engineer Specialty", 1)]
	[Tier(3, true)]
	public class ItemSysSkill : Skill
	{
		/// <summary>
		/// Indexed by skill level: 1 at level 0, 0.5 at level 1, then falling by 0.05 per level to
		/// 0.2 at level 7.
		/// </summary>
		public static MultiplicativeStrategy MultiplicativeStrategy = new MultiplicativeStrategy(new float[]
		{
			1f,
			0.5f,
			0.45f,
			0.4f,
			0.35f,
			0.3f,
			0.25f,
			0.2f
		});

		/// <summary>
		/// Counterpart of the multiplicative table: 0 at level 0, then 0.5 at level 1, rising by
		/// 0.05 per level to 0.8 at level 7.
		/// </summary>
		public static AdditiveStrategy AdditiveStrategy = new AdditiveStrategy(new float[]
		{
			0f,
			0.5f,
			0.55f,
			0.6f,
			0.65f,
			0.7f,
			0.75f,
			0.8f
		});

		/// <summary>
		/// Seven entries, one for each level from 0 to 6; every level costs one point.
		/// </summary>
		public static int[] SkillPointCost = new int[]{
			1,
			1,
			1,
			1,
			1,
			1,
			1
		};

		public override LocString DisplayDescription { get { return Localizer.DoStr("Item System Engineering for creating item management systems. Level by crafting related recipes."); } }
		public override MultiplicativeStrategy MultiStrategy {
			get {
				return MultiplicativeStrategy;
			}
		}
		public override AdditiveStrategy AddStrategy {
			 get {
				return AdditiveStrategy;
			}
		}
		/// <summary>
		/// Cost to reach the next level. At MaxLevel 7 the index would be past the array, so 0 is
		/// returned. Example: at level 3 it returns SkillPointCost[3] = 1.
		/// </summary>
		public override int RequiredPoint {
			get { 
				if (Level >= (SkillPointCost.Length)) {
					return 0;
				} else {
					return SkillPointCost[Level];
				}
			}
		}
		/// <summary>
		/// Cost of the level just gained; level 0 has none and returns 0, and level 1 returns
		/// SkillPointCost[0].
		/// </summary>
		public override int PrevRequiredPoint {
			get { 
				if (((Level - 1) < 0) || ((Level - 1) >= SkillPointCost.Length)) {
					return 0;
				} else {
					return SkillPointCost[Level-1];
				}
			}
		}
		public override int MaxLevel { get { return 7; } }
		public override int Tier { get { return 3; } }
		/// <summary>
		/// Every level-up also grants 20 experience in SelfImprovementSkill.
		/// </summary>
		public override void OnLevelUp(Eco.Gameplay.Players.User user) {
			user.Skillset.AddExperience(typeof(SelfImprovementSkill), 20, Localizer.DoStr("for leveling up another specialization."));
		}
	}
	[Serialized]
	[LocDisplayName("Item System Skill Book")]
	[Ecopedia("Items", "Skill Books", createAsSubPage: true)]
	public class ItemSysSkillBook : SkillBook<ItemSysSkill, ItemSysSkillScroll> { }
	[Serialized]
	[LocDisplayName("Item System Skill Scroll")]
	public class ItemSysSkillScroll : SkillScroll<ItemSysSkill, ItemSysSkillBook> { }
	[RequiresSkill(typeof(BasicEngineeringSkill), 0)]
	public class ItemSysSkillBookRecipe : RecipeFamily
	{
		public ItemSysSkillBookRecipe()
		{
			// A single recipe turns 10 storage chests, 10 stockpiles and 15 iron pipes into one
			// skill book, for 500 calories of labor and 30 minutes.
			this.Recipes = new List<Recipe>
			{
				new Recipe(
					"Item System Engineering",
					Localizer.DoStr("Item System Engineering"),
					new IngredientElement[]
					{
						new IngredientElement(typeof(StorageChestItem), 10),
						new IngredientElement(typeof(StockpileItem), 10),
						new IngredientElement(typeof(IronPipeItem), 15)
					},
					new CraftingElement[]
					{
                        new CraftingElement<ItemSysSkillBook>(1)
                    }
				)
			};
			this.LaborInCalories = CreateLaborInCaloriesValue(500);
			this.CraftMinutes = CreateCraftTimeValue(30);
			this.Initialize(Localizer.DoStr("Item System Skill Book"), typeof(ItemSysSkillBookRecipe));

			// Registers this family on the research table so the book can be crafted there.
			CraftingComponent.AddRecipe(typeof(ResearchTableObject), this);
		}
	}

}
