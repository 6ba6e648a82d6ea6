using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Core.Controller;
using Eco.Core.IoC;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Wires;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;

namespace ItemSystem
{

	[Serialized]
	[AutogenClass]
	[LocDisplayName("Pipes")]
	[NoIcon]
	[RequireComponent(typeof(AttachmentComponent))]
	public class ItemPipeUserComponent : WorldObjectComponent, IWireContainer //the consuming twin of ItemPipeComponent
	{
        float latency;
        float suppliedTime;
        bool enabled;

        public override bool Enabled { get { return enabled; } }

        [SyncToView]
        [AutogenAttribute]
		[UITypeName("PipeInput")]
		public IWireInput InputPipe { get; private set; }

        public IEnumerable<WireConnection> Wires
        {
            get
            {
                yield return this.InputPipe;
            }
        }

        /// <summary>
        /// Must be called before LateTick uses InputPipe. The input draws consumptionRate per second;
        /// the component turns on once that draw has been met for longer than latency seconds, and
        /// off at the first tick it is not. onFound runs each time the input finds an output.
        /// </summary>
        public void Setup(Type consumesType, float consumptionRate, Ray inputDir, float latency = 0f, Action onFound = null)
        {
            this.latency = latency;
            this.InputPipe = new IWireInput(parentObject: base.Parent, connectableType: typeof(IPipeBlock), trackerDirection: inputDir, locName: Localizer.Do(f: $"{Item.Get(consumesType).UILink()} Input"));
            this.InputPipe.Draw = consumptionRate;
            if (onFound != null)
            {
                this.InputPipe.OnConnectionChange += () =>
                {
                    if (this.InputPipe.ConnectedOutputs.Any())
                        onFound();
                };
            }
        }

        public override void Destroy() {
            base.Destroy();
            InputPipe?.Destroy();
        }

        public override void LateTick()
        {
            float tickTime = ServiceHolder<IWorldObjectManager>.Obj.TickDeltaTime;
            if (InputPipe.TakeReceived() >= InputPipe.Draw * tickTime)
                suppliedTime += tickTime;
            else
                suppliedTime = 0;
            enabled = suppliedTime > latency;
        }
    }
}
