// Plain stand-in of the host workbench: its form base class.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's form base class; behaves like its WinForms base.</summary>
    public class UTAHForm : System.Windows.Forms.Form
    {
    }
}
