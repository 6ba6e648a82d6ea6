/*
 * Declares the inventory item that places an ItemPowerProviderObject. Its two tooltips read
 * Settings each time they are shown: one gives the item system energy the connector provides, the
 * other the electric watts it draws. The power type's name is taken from a new ElectricPower
 * instance.
 */
using Eco.Core.Items;
using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Components;
using Eco.Mods.TechTree;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Utils;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Objects;
using Eco.Core.Utils;
using Eco.Shared.View;
using Eco.Shared.Serialization;

namespace ItemSystem
{
    [Serialized]
    [LocDisplayName("Item System Power Connector"), Ecopedia("Crafted Objects", "Specialty", createAsSubPage: true, InPageTooltip.IconDescription)]
    public class ItemPowerProviderItem : WorldObjectItem<ItemPowerProviderObject>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("A way to provide additional power to your storage network."); } }

        /// <summary>
        /// Shows Settings.powerProviderProduction, the value the placed object passes to its pipe
        /// component as the energy it provides.
        /// </summary>
        [TooltipAttribute(7)]
        private LocString ItemSystemEnergyTooltip
        {
            get
            {
                return Localizer.Do($"Provides: {Settings.powerProviderProduction.Info()} of Item System Energy");
            }
        }

        [TooltipAttribute(7)]
        private LocString PowerConsumptionTooltip
        {
            get
            {
                return Localizer.Do($"Consumes: {Settings.powerProviderConsumption.Info()}w of {new ElectricPower().Name} power");
            }
        }
    }
}
