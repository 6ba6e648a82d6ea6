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
    [NoIcon]
    [LocDisplayName("Settings")]
    public class ItemExporterComponent : WorldObjectComponent
    {
        /// <summary>
        /// On write, the float is cast to int, which truncates toward zero, so 2.9 stores 2. Both
        /// accessors need curModule to already be the ItemExportModule set in
        /// ItemExporterObject.Initialize.
        /// </summary>
        [SyncToView, Autogen, AutoRPC] public float QuantityPerItem
        {
            get { return (Parent.GetComponent<ItemSystemComponent>().curModule as ItemExportModule).numberToStock; }
            set { (Parent.GetComponent<ItemSystemComponent>().curModule as ItemExportModule).numberToStock = (int)value; }
        }
    }
}
