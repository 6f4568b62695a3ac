// Plain stand-in of the host workbench: its checked list box.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's checked list box; behaves like its WinForms base.</summary>
    public class CheckedListBox : System.Windows.Forms.CheckedListBox
    {
    }
}
