/*
 * Defines the placeable item form of the accessor. The item places an ItemAccessorObject and shows
 * a description and an energy tooltip in the game UI.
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
    [LocDisplayName("Item System Accessor")]
    [Ecopedia("Crafted Objects", "Storage", createAsSubPage: true)]
    public class ItemAccessorItem : WorldObjectItem<ItemAccessorObject>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("An endpoint to access items in your network."); } }
        /// <summary>
        /// The getter reads Settings.accessorEnergyConsumption each time the tooltip is built. The
        /// text therefore tracks the same setting that ItemAccessorObject passes to its pipe user
        /// component.
        /// </summary>
        [Tooltip(7)] private LocString ItemSystemEnergyTooltip           { get { return Localizer.Do($"Consumes: {Text.Info(Settings.accessorEnergyConsumption)} of Item System Energy"); } }
    }
}
