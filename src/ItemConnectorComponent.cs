/*
 * Exposes a connector's priority and whitelist flag as numeric fields in the object's Settings
 * panel. Both fields read and write straight through the module held by the sibling
 * ItemSystemComponent, cast to IStorageConnection or connectorModule.
 */
using Eco.Core.Controller;
using Eco.Gameplay.Components;
using Eco.Gameplay.Objects;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;

namespace ItemSystem
{
    [Serialized]
    [AutogenClass]
    [LocDisplayName("Settings")]
    [NoIcon]
    public class ItemConnectorComponent : WorldObjectComponent
    {
        [AutoRPC]
        [Autogen]
        [SyncToView]
        [NegativeAllowed]
        public float Priority { 
            get {
                return ((IStorageConnection)base.Parent.GetComponent<ItemSystemComponent>().curModule).getPriority();
            }
            // The setter truncates the value to int when storing it, so 2.9 becomes 2 and -1.5
            // becomes -1. The getter then returns the truncated number.
            set {
                ((IStorageConnection)base.Parent.GetComponent<ItemSystemComponent>().curModule).setPriority((int)value);
            }
        }
        
        [AutoRPC]
        [Autogen]
        [SyncToView]
        [NegativeAllowed]
        public float FilterIsWhitelist { 
            get { 
                if(((connectorModule)base.Parent.GetComponent<ItemSystemComponent>().curModule).isWhitelist) return 1;
                else return 0;
            }
            // Any non-zero value, such as -1 or 0.5, turns the whitelist on. The getter reports
            // only 1 or 0.
            set {
                ((connectorModule)base.Parent.GetComponent<ItemSystemComponent>().curModule).isWhitelist = value != 0;
            }
        }
    }
}
