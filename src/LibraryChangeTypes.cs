namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// The kind of change reported by the library events.
    /// </summary>
    public enum LibraryChangeTypes
    {
        InsertItem,
        RemoveItem,
        Update,
        AddSubCategory,
        Insert,
        RemoveSubCategory,
        Refreshed
    }
}
