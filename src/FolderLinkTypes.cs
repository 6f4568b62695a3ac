namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Where a folder link comes from; the names are written to and read from the link files.
    /// </summary>
    public enum FolderLinkTypes
    {
        System,
        AddOn,
        User
    }
}
