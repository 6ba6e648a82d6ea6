using System;
using Eco.Core.Systems;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Property;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Pipes.Gases;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Components;
using Eco.Shared.Math;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Shared.Utils;
using Eco.Gameplay.Items;
using Eco.Gameplay.Economy;
using Eco.Simulation.Time;
using Eco.Gameplay.Housing;
using Eco.Gameplay.DynamicValues;
using Eco.Gameplay.Players;
using Eco.Gameplay.Minimap;
using Eco.Simulation;
using Eco.World.Blocks;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Systems.Messaging.Notifications;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Gameplay.Skills;
using Eco.Shared.Math;
using Eco.Core.Utils.Logging;
using Eco.Core.Controller;
using Eco.Gameplay.Items.Recipes;
using Eco.Core.Utils;
using Eco.Core.PropertyHandling;
using Eco.Shared.IoC;
using Eco.Simulation.WorldLayers.MapGeneration;
using Eco.Gameplay.Settlements;
using Eco.Gameplay.Settlements.Chat;
using Eco.Gameplay.Settlements.Laws;
using Eco.Simulation.Types;
using Eco.Gameplay.Economy.Transfer;
using Eco.Gameplay.Systems.Messaging.Chat;

namespace ItemSystem
{
	/// <summary>
	/// Implemented by modules whose accepted or stocked item types are edited one type at a time;
	/// both members take a runtime item Type rather than an item instance.
	/// Lets a filter's item type list be edited one type at a time.
	/// </summary>
	[Eco.Shared.Serialization.Serialized]
	internal interface ICustomFilter
	{
		/// <summary>
		/// Adding a type already present leaves the filter unchanged in both implementations shown.
		/// </summary>
		void addFilteredItem(Type itemType);
		void removeFilteredItem(Type itemType);
	}
}
