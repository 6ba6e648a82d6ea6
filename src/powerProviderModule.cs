/*
 * Item system module that subscribes to connection changes of its parent's output pipe. Its
 * OnBlockUpdate override is empty, so those changes lead to no work in this class, and
 * UpdateConnected only forwards to the base class.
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
	class powerProviderModule : ItemSystemModule
	{
		private powerProviderModule() : base()
		{ // For serialization only!
		}

		public powerProviderModule(WorldObject parent) : base(parent)
		{
			ItemPipeComponent pipeComponent = parent.GetComponent<ItemPipeComponent>();
			// Assumes the parent has an ItemPipeComponent with an output pipe; the serialization
			// constructor makes no such subscription.
			pipeComponent.OutputPipe.OnConnectionChange += OnBlockUpdate;
		}

		/// <summary>
		/// Replaces the base handler with an empty body.
		/// </summary>
		protected override void OnBlockUpdate()
		{
		}

		public override void UpdateConnected(CoreModule callingModule)
		{
			base.UpdateConnected(callingModule);
		}
	}
}
