/*
 * Defines the placeable item for the tier 1 core. Its tooltips show the energy it supplies, the
 * mechanical power it draws and how many power connectors it supports, all taken from
 * Settings.ItemCoreTier1.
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
using Eco.Gameplay.Components;

namespace ItemSystem
{
    [Serialized]
    [LocDisplayName("Item System Core Tier 1")]
    [Ecopedia("Crafted Objects", "Specialty", createAsSubPage: true)]
    public class ItemCoreTier1Item : WorldObjectItem<ItemCoreTier1Object>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("The core of your storage network."); } }
        /// <summary>
        /// Each tooltip getter re-reads Settings whenever the tooltip is built.
        /// </summary>
        [Tooltip(7)] private LocString ItemSystemEnergyTooltip           { get { return Localizer.Do($"Provides: {Text.Info(Settings.ItemCoreTier1.systemEnergyProvided)} of Item System Energy"); } }
        /// <summary>
        /// A new MechanicalPower instance is created only to read its Name. This is the same power
        /// type that ItemCoreTier1Object gives its power grid component.
        /// </summary>
        [Tooltip(7)] private LocString PowerConsumptionTooltip           { get { return Localizer.Do($"Consumes: {Text.Info(Settings.ItemCoreTier1.powerConsumption)}w of {new MechanicalPower().Name} power"); } }
        [Tooltip(7)] private LocString PowerExpansionTooltip             { get { return Localizer.Do($"Supports: {Text.Info(Settings.ItemCoreTier1.powerConnectorsMax)} Power Connector"); } }
    }
}
