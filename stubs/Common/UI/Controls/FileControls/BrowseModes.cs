// Plain stand-in of the host workbench: the browse modes of its file chooser.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls.FileControls
{
    /// <summary>What the file chooser lets the user do.</summary>
    public enum BrowseModes
    {
        AllowFileName
    }
}
