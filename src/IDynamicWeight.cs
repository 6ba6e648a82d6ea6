namespace ItemSystem
{
    using System.Linq;

    //any items which have a dynamic weight (for instance, modular item have a weight which comes from aggregating the modules)
    //this should not allow an item to have a weight of 0, things just don't work correctly in those cases honestly
    internal interface IDynamicWeight
    {
        /// <summary>
        /// Returns the current weight, which must never be 0.
        /// </summary>
        int getWeight();
    }
}
