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
    /// The consuming end of an item conduit: it takes, each tick, up to its draw from the outputs on
    /// the same conduit.
    /// </summary>
    public class IWireInput : WireConnection
    {
        private float received;

        public IWireInput(WorldObject parentObject, Type connectableType, Ray trackerDirection, LocString locName)
            : base(parentObject, connectableType, trackerDirection, locName)
        {
        }

        public IEnumerable<IWireOutput> ConnectedOutputs { get { return Connected.OfType<IWireOutput>(); } }

        /// <summary>
        /// Amount drawn per second.
        /// </summary>
        public float Draw { get; set; }

        /// <summary>
        /// Takes what this tick's draw still lacks, at most what is offered, and returns it.
        /// </summary>
        public float Receive(PipePayload payload, float offered)
        {
            float taken = Math.Clamp(Draw * payload.Time - received, 0, offered);
            received += taken;
            return taken;
        }

        /// <summary>
        /// Returns what arrived since the last call.
        /// </summary>
        public float TakeReceived()
        {
            float result = received;
            received = 0;
            return result;
        }
    }
}
