/*
 * Defines the item system conduit: an abstract pipe block base, the concrete tier 2 conduit block,
 * and the stackable item that places it. The block reports ItemPipeItem as the item it represents,
 * and ItemPipeItem places ItemPipeBlock through BlockItem, so block and item point at each other.
 */
using Eco.Core.Items;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Housing;
using Eco.Gameplay.Housing.PropertyValues;
using Eco.Gameplay.Items;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Modules;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Mods.TechTree;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Types;
using Eco.World;
using Eco.World.Blocks;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Notifications;
using Eco.Shared;
using Eco.Simulation.Settlements;
using Eco.Gameplay.Components.Storage;
using ItemSystem;
using System;
using Eco.Shared.View;

namespace ItemSystem
{
    /// <summary>
    /// Abstract base for item conduit blocks. It carries the Constructed, Serialized and Solid
    /// markers on top of PipeBlock.
    /// </summary>
    [Constructed]
    [Serialized]
    [Solid]
    public abstract class IPipeBlock : PipeBlock
    {
        protected IPipeBlock()
        {
        }
    }

    /// <summary>
    /// Tier 2 and DoesntEncase apply to the placed conduit block.
    /// </summary>
    [Serialized]
    [Solid]
    [Constructed]
    [BlockTier(2)]
    [DoesntEncase]
    public class ItemPipeBlock : IPipeBlock, IRepresentsItem
    {
        public System.Type RepresentedItemType
        {
            get
            {
                return typeof(ItemPipeItem);
            }
        }
    }

    /// <summary>
    /// Stacks hold at most 10 items and each weighs 2000. The item is shown as a crate and marked
    /// with the Currency attribute.
    /// </summary>
    [Serialized]
    [LocDisplayName("Item System Conduit")]
    [MaxStackSize(10)]
    [Weight(2000)]
    [Ecopedia("Blocks", "Pipes", createAsSubPage: true, InPageTooltip.IconDescription)]
    [Currency]
    [Tier(2)]
    public class ItemPipeItem : BlockItem<ItemPipeBlock>
    {
        public override LocString DisplayDescription { get { return Localizer.DoStr("A conduit for connecting together item system devices."); } }
        public override bool DisplayCrate { get { return true; } }
    }
}
