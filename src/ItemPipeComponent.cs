/*
 * A world-object component that feeds a pipe output with an item system energy payload and checks
 * the system's layout every tick. Setup must run first, since it creates the status element and
 * the output pipe that the later members use. Each Tick inspects the objects reached through the
 * output's connections, counting cores and power-provider modules, and sets the Enabled flag and
 * status message from those counts. While the parent is operating and the layout is valid, one
 * tick's worth of payload is sent, and LateTick refreshes the pipe status afterwards.
 */
using System;
using System.Collections.Generic;
using Eco.Core.Controller;
using Eco.Core.IoC;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Wires;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.View;

namespace ItemSystem
{

	[Serialized]
	[AutogenClass]
	[LocDisplayName("Pipes")]
	[NoIcon]
	[RequireComponent(typeof(AttachmentComponent))]
	public class ItemPipeComponent : WorldObjectComponent, IController, IWireContainer //copied from liquid pump and game action and altered
	{
        float constantProductionRate;
        Type producesType;
        StatusElement status;
        int controllerID;
        /// <summary>
        /// Result of the last Tick's layout check, exposed through Enabled; it stays false until a
        /// Tick passes all checks.
        /// </summary>
        bool enabled;

        public override WorldObjectComponentClientAvailability Availability => WorldObjectComponentClientAvailability.UI;
        [SyncToView]
        public override string IconName => "PipeComponent";

        public override bool Enabled { get { return enabled; } }

        public LocString LiquidName { get; private set; }
        
        [SyncToView]
        [AutogenAttribute]
		[UITypeName("PipeOutput")]
		public IWireOutput OutputPipe { get; private set; }

        ref int IController.ControllerID => ref controllerID;

        public IEnumerable<WireConnection> Wires
        {
            get
            {
                yield return this.OutputPipe;
            }
        }

        /// <summary>
        /// Must be called before the component ticks; it fixes the produced type and rate, creates
        /// the pipe output in the given direction and starts tracking flow with a zero quantity
        /// payload.
        /// </summary>
        public void Setup(Type producesType, float productionRate, Ray outputDir) //supposedly mendatory to call like that
        {
            this.producesType = producesType;
            this.constantProductionRate = productionRate;
            this.status = base.Parent.GetComponent<StatusComponent>().CreateStatusElement();
            this.LiquidName = Item.Get(producesType).UILink();
            this.OutputPipe = new IWireOutput(parentObject: base.Parent, connectableType: typeof(IPipeBlock), trackerDirection: outputDir, locName: Localizer.Do(f: $"{LiquidName} Output"));
            this.OutputPipe.TrackFlow(new PipePayload(producesType, 0.0f, 1f));
            
            // When the parent stops operating, the output stops sending so no flow is left
            // running.
            base.Parent.OnOperatingChange.Add(() =>
            {
                if (!base.Parent.Operating)
                this.OutputPipe.StopSendingItems();
            });
        }
        public override void Destroy() {
            base.Destroy();
            // The null check covers a component destroyed before Setup created the output.
            OutputPipe?.Destroy();
        }

        

        /// <summary>
        /// Sends the given quantity over the given time and returns the amount the pipe reports as
        /// sent, converted to float.
        /// </summary>
        public float Produce(float quantity, float time){
            return (float)this.OutputPipe.SendItem(new PipePayload(producesType, quantity, time)); 
        }

		public override void Tick()
		{
            // A zero rate means no production was configured, so no checks run and Enabled keeps
            // its previous value.
            if (this.constantProductionRate  == 0){
                return;
            }
            int controllerCount = 0;
            int powerConnectors = 0;
            CoreModule controller = null;
            foreach (IWireOutput connection in OutputPipe.ConnectedOutputs)
			{if (connection.parentObject.GetComponent<ItemSystemComponent>().curModule is CoreModule mod){
                controllerCount++;
                if (connection.parentObject.Enabled)
                    controller = mod;
            }else if (connection.parentObject.GetComponent<ItemSystemComponent>().curModule is powerProviderModule) {
                powerConnectors++;
            }
            }
            
            var itemSys = this.Parent.GetComponent<ItemSystemComponent>().curModule;
            if (itemSys is CoreModule core)
            {
                // When this object is itself a core, any other connected core is already one too
                // many.
                if (controllerCount > 0 ){
                    status.SetStatusMessage(false, "", "Multiple Cores in Item System");
                    enabled = false;
                    return;
                }
                if (powerConnectors > core.powerConnectorsSupported){
                    status.SetStatusMessage(false, "", "More Power Connectors than supported connected");
                    enabled = false;
                    return;
                }
                // The payload is rate times tick length, sent over that tick length; a rate of 2
                // with 0.5 second ticks sends 1 unit per tick.
                if (Parent.Operating)
                    OutputPipe.SendItem(new PipePayload(producesType, constantProductionRate*ServiceHolder<IWorldObjectManager>.Obj.TickDeltaTime, ServiceHolder<IWorldObjectManager>.Obj.TickDeltaTime));
                status.SetStatusMessage(true, "Item System functional", "");
                enabled = true;
                return;
            }
            else
            {
                    
                // A non-core object accepts exactly one connected core, and that core must be
                // enabled to become the controller.
                if (controllerCount > 1 ){
                    status.SetStatusMessage(false, "", "Multiple Cores in Item System");
                    enabled = false;
                    return;
                }
                if (controller == null){
                    status.SetStatusMessage(false, "", "No Cores connected");
                    enabled = false;
                    return;
                }
                // One is added to the provider count before comparing with the controller's limit;
                // with a limit of 2, one connected provider passes (1 + 1 = 2) and two fail (3 >
                // 2).
                if (powerConnectors + 1  > controller.powerConnectorsSupported){
                    status.SetStatusMessage(false, "", "More Power Connectors than supported connected");
                    enabled = false;
                    return;
                }   
                if (Parent.Operating)
                    OutputPipe.SendItem(new PipePayload(producesType, constantProductionRate*ServiceHolder<IWorldObjectManager>.Obj.TickDeltaTime, ServiceHolder<IWorldObjectManager>.Obj.TickDeltaTime));
                status.SetStatusMessage(true, "Item System functional", "");
                enabled = true;
                return;
            }
		}

        public override void LateTick()
        {
            // Runs after Tick so the status reflects what was sent this tick.
            OutputPipe.UpdateStatus(ServiceHolder<IWorldObjectManager>.Obj.TickDeltaTime);
        }
    }
}
