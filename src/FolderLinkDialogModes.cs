namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// What the folder link dialog is opened for: a new link, editing a user link, or showing a link.
    /// </summary>
    public enum FolderLinkDialogModes
    {
        Add,
        Edit,
        Show
    }
}
