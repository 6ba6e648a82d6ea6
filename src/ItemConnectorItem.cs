/*
 * Defines the placeable item form of the connector. The item places an ItemConnectorObject and
 * shows a description and an energy tooltip.
 */
using Eco.Core.Items;
using Eco.Gameplay.Items;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Plants;
using Eco.Gameplay.Objects;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Shared.View;
using Eco.Shared.Math;
using Eco.World.Blocks;
using Eco.Simulation.Types;

namespace ItemSystem
{
    [Serialized]
    [LocDisplayName("Item System Connector")]
    [Ecopedia("Crafted Objects", "Storage", createAsSubPage: true)]
    public class ItemConnectorItem : WorldObjectItem<ItemConnectorObject>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("An endpoint to connect storage in range to your network."); } }
        /// <summary>
        /// The getter reads Settings.connectorEnergyConsumption each time the tooltip is shown.
        /// This matches the value ItemConnectorObject hands to its pipe user component.
        /// </summary>
        [Tooltip(7)] private LocString ItemSystemEnergyTooltip           { get { return Localizer.Do($"Consumes: {Text.Info(Settings.connectorEnergyConsumption)} of Item System Energy"); } }
    }
}
