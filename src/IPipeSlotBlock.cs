/*
 * Defines the solid, transient block that world objects place in their occupancy as a named pipe
 * connection slot. It can be built bound to an owning WorldObject or with no arguments.
 */
using Eco.Core.Items;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Skills;
using Eco.Mods.TechTree;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.World.Blocks;
using ItemSystem;

namespace ItemSystem
{
    [Serialized]
    [Solid]
    [Transient]
    public class IPipeSlotBlock : WorldObjectBlock
    {
        public IPipeSlotBlock(WorldObject obj)
            : base(obj)
        {
        }

        protected IPipeSlotBlock()
        {
        }
    }
}
