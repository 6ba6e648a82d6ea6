/*
 * Declares the inventory item that places an ItemStorageDriveContainerObject, filed in the
 * Ecopedia under Crafted Objects, Storage. Its single tooltip reports the item system energy the
 * container consumes, read from Settings.driveContainerEnergyConsumption each time it is shown.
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

namespace ItemSystem
{
    [Serialized]
    [LocDisplayName("Item Storage Drive Container"), Ecopedia("Crafted Objects", "Storage", createAsSubPage: true, InPageTooltip.IconDescription)]
    public class ItemStorageDriveContainerItem : WorldObjectItem<ItemStorageDriveContainerObject>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("An endpoint connect drive storage to your system."); } }

        /// <summary>
        /// Formatted with Info(), like the other item system energy tooltips.
        /// </summary>
        [Tooltip(7)] private LocString ItemSystemEnergyTooltip
        {
            get
            {
                return Localizer.Do($"Consumes: {Settings.driveContainerEnergyConsumption.Info()} of Item System Energy");
            }
        }
    }
}
