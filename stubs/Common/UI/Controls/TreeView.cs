// Plain stand-in of the host workbench: its tree view.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's tree view; behaves like its WinForms base.</summary>
    public class TreeView : System.Windows.Forms.TreeView
    {
    }
}
