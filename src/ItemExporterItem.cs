/*
 * Declares the inventory item that places an ItemExporterObject, listed in the Ecopedia under
 * Crafted Objects, Storage. Its tooltip shows the item system energy the exporter consumes. That
 * value comes from Settings.exporterEnergyConsumption, the same one the placed exporter hands to
 * its pipe user component.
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
using Eco.Gameplay.Housing;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Settlements;
using Eco.Simulation.Types;
using Eco.World;
using Eco.World.Blocks;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Housing.PropertyValues;
using Eco.Gameplay.Pipes.LiquidComponents;
using System.Linq;

namespace ItemSystem
{
    [Serialized][LocDisplayName("Item System Exporter"), Ecopedia("Crafted Objects", "Storage", createAsSubPage: true, InPageTooltip.IconDescription)]
    public class ItemExporterItem : WorldObjectItem<ItemExporterObject>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("An endpoint that outomatically exports items from your system."); } }

        /// <summary>
        /// Reads Settings each time the tooltip is shown, so the text follows the configured value.
        /// </summary>
        [Tooltip(7)] private LocString ItemSystemEnergyTooltip
        {
            get
            {
                return Localizer.Do($"Consumes: {Settings.exporterEnergyConsumption.Info()} of Item System Energy");
            }
        }
    }
}
