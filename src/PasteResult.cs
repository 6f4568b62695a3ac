namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// What a paste or drop into the library pane did.
    /// </summary>
    public enum PasteResult
    {
        Nothing,
        Library,
        Category,
        NotAllowed,
        Item,
        ToolboxItem
    }
}
