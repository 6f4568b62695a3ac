// Plain stand-in of the host workbench: its list view.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's list view; behaves like its WinForms base.</summary>
    public class ListView : System.Windows.Forms.ListView
    {
    }
}
