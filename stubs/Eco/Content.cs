// Stand-in for the game's content that the mod names (Eco.Mods.TechTree): items, objects, tables and skills,
// written from the mod's uses, not the real game.
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Skills;
using Eco.World.Blocks;

namespace Eco.Mods.TechTree
{
    /// <summary>
    /// These items carry no Weight or MaxStackSize attribute, so here they weigh nothing and stack
    /// to the stub's default of 100, whereas in the game each item class sets its own weight and
    /// stack size.
    /// </summary>
    public class IronBarItem : Item { }
    public class CopperBarItem : Item { }
    public class GoldBarItem : Item { }
    public class SteelBarItem : Item { }
    public class BoardItem : Item { }
    public class IronGearItem : Item { }
    public class SteelGearboxItem : Item { }
    public class SteelPlateItem : Item { }
    public class ScrewsItem : Item { }
    public class BasicCircuitItem : Item { }
    public class AdvancedCircuitItem : Item { }
    public class ElectricMotorItem : Item { }
    public class CopperPipeItem : Item { }
    public class IronPipeItem : Item { }
    public class StorageChestItem : Item { }
    public class StockpileItem : Item { }
    public class TinyStockpileItem : Item { }

    /// <summary>Logs are carried in the hands; chests refuse them.</summary>
    public class OakLogItem : Item { public override bool IsCarried => true; }

    [PolluteGround(0.2f)] public class TailingsBlock : Block { }
    public class TailingsItem : BlockItem<TailingsBlock> { }

    [RequireComponent(typeof(PublicStorageComponent))]
    public class StorageChestObject : WorldObject
    {
        protected override void Initialize()
        {
            GetComponent<PublicStorageComponent>().Initialize(16);
            GetComponent<PublicStorageComponent>().Inventory.AddInvRestriction(new NotCarriedRestriction());
        }
    }

    [RequireComponent(typeof(PublicStorageComponent))]
    public class TinyStockpileObject : WorldObject
    {
        protected override void Initialize()
        {
            GetComponent<PublicStorageComponent>().Initialize(4);
            GetComponent<PublicStorageComponent>().Inventory.AddInvRestriction(new StockpileStackRestriction(20));
        }
    }

    public class WindmillObject : WorldObject { }
    public class WindTurbineObject : WorldObject { }

    /// <summary>A crafting table draws on the storages linked to it.</summary>
    [RequireComponent(typeof(LinkComponent))]
    public abstract class CraftingTableObject : WorldObject
    {
        protected override void Initialize() => GetComponent<LinkComponent>().Initialize(0);
    }

    public class AnvilObject : CraftingTableObject { }
    public class AssemblyLineObject : CraftingTableObject { }
    public class RoboticAssemblyLineObject : CraftingTableObject { }
    public class ElectricMachinistTableObject : CraftingTableObject { }
    public class ElectronicsAssemblyObject : CraftingTableObject { }
    public class ResearchTableObject : CraftingTableObject { }

    // Only named by the mod, never levelled: they stay abstract.
    public abstract class EngineerSkill : Skill { }
    public abstract class BasicEngineeringSkill : Skill { }
    public abstract class SelfImprovementSkill : Skill { }
}
