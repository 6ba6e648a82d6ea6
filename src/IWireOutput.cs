using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Wires;
using Eco.Shared.Localization;
using Eco.Shared.Math;

namespace ItemSystem
{
    /// <summary>
    /// The producing end of an item conduit. What it sends is shared out among the consuming ends on
    /// the same conduit, in the order they are connected, each taking what its draw still lacks.
    /// </summary>
    public class IWireOutput : WireConnection
    {
        private PipePayload trackedFlow;

        public IWireOutput(WorldObject parentObject, Type connectableType, Ray trackerDirection, LocString locName)
            : base(parentObject, connectableType, trackerDirection, locName)
        {
        }

        public IEnumerable<IWireOutput> ConnectedOutputs { get { return Connected.OfType<IWireOutput>(); } }
        public IEnumerable<IWireInput> ConnectedInputs { get { return Connected.OfType<IWireInput>(); } }

        /// <summary>
        /// What was sent in the last tick, per second.
        /// </summary>
        public float FlowRate { get; private set; }

        public void TrackFlow(PipePayload payload)
        {
            trackedFlow = payload;
        }

        /// <summary>
        /// Returns how much the connected inputs took of the payload.
        /// </summary>
        public double SendItem(PipePayload payload)
        {
            float left = payload.Quantity;
            foreach (IWireInput input in ConnectedInputs)
            {
                left -= input.Receive(payload, left);
            }
            trackedFlow.Quantity += payload.Quantity - left;
            return payload.Quantity - left;
        }

        public void StopSendingItems()
        {
            trackedFlow.Quantity = 0;
            FlowRate = 0;
        }

        public void UpdateStatus(float tickTime)
        {
            FlowRate = trackedFlow.Quantity / tickTime;
            trackedFlow.Quantity = 0;
        }
    }
}
