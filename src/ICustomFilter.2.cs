namespace ItemSystem
{
    using System;

    /// <summary>
    /// Lets a filter's item type list be edited one type at a time.
    /// </summary>
    internal interface ICustomFilter
    {
        void addFilteredItem(Type itemType);
        void removeFilteredItem(Type itemType);
    }
}
