/*
 * Holds an ItemSystemModule for a world object, links that module to the object and forwards each
 * component Tick to it.
 */
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Shared.Localization;
using Eco.Gameplay.Modules;
using Eco.Shared.Utils;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Objects;
using Eco.Shared.Serialization;
using ModUtils;
using System.Runtime.CompilerServices;

namespace ItemSystem
{
    [Serialized]
    class ItemSystemComponent : WorldObjectComponent
    {
        [Serialized] public ItemSystemModule curModule;

        public void Initialize(ItemSystemModule module)
        {
            // A null module is logged and ignored, which leaves any existing module untouched.
            if (module == null)
            {
                debug.PrintDebugLine("Module is null");
                return;
            }

            // A module that is already assigned is kept. Later calls still re-link it to this
            // Parent and run its Initialize again.
            if (curModule == null)
            {
                curModule = module;
            }
            
            curModule.parentWorldObject = this.Parent;
            curModule.Initialize();
        }

        public override void Tick()
        {
            if (curModule != null)
                curModule.Tick();
        }

        public override void Destroy()
        {
            
        }
    }
}
