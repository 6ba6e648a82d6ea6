/*
 * Calls importItems when its parent's link component reports changed inventory contents or a new
 * link, and again after UpdateConnected. importItems checks that a core is attached and that the
 * object is operating, and has no further steps. The updating flag stops a nested UpdateConnected
 * from calling importItems a second time.
 */
using Eco.Core.Systems;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Items;
using Eco.Shared.Serialization;
using Eco.Gameplay.Objects;
using Eco.Shared.Utils;
using Eco.Gameplay.Components;
using Eco.Gameplay.DynamicValues;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Components.Auth;
using Eco.Core.PropertyHandling;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Pipes.Gases;
using Eco.Gameplay.Players;
using Eco.Gameplay.Housing;
using Eco.Shared.Math;
using Eco.Core.Plugins;
using Eco.Core.Plugins.Interfaces;
using Eco.World;
using Eco.Core.Utils;
using Eco.World.Blocks;
using Eco.Core;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Shared.Localization;
using Eco.Gameplay.Economy;
using Eco.Simulation;
using Eco.Simulation.Time;
using Eco.Simulation.Groups;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Environment;
using Eco.Simulation.Types;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Plugins;
using Eco.World.Config;
using Eco.Gameplay.DynamicValues;
using ModUtils;

namespace ItemSystem
{
	[Eco.Shared.Serialization.Serialized]
	class ItemImportModule : ItemSystemModule
	{
		/// <summary>
		/// True only while UpdateConnected is running importItems; it is not serialized, so it is
		/// false after loading.
		/// </summary>
		private bool updating;

		private ItemImportModule() : base()
		{
			updating = false;
		}

		public ItemImportModule(WorldObject parent) : base(parent)
		{
			parent.GetComponent<LinkComponent>().OnInventoryContentsChanged.Add(importItems);
			parent.GetComponent<LinkComponent>().OnLinked.Add((s) => importItems());
			updating = false;
		}

		public override void UpdateConnected(CoreModule callingModule)
		{
			base.UpdateConnected(callingModule);
			if (updating == false)
			{ // Prevent endless update loop. IEMT requires this as it can affect more than its surroundings
				updating = true;
				importItems();
				updating = false;
			}
		}
		/// <summary>
		/// Returns early when there is no core or the parent is not operating; past those checks it
		/// does nothing.
		/// </summary>
		private void importItems()
		{
			if(systemCore == null) { return; }
			if(parentWorldObject.Operating == false) { return; }
		}
	}
}
