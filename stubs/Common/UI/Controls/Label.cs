// Plain stand-in of the host workbench: its label.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's label; behaves like its WinForms base.</summary>
    public class Label : System.Windows.Forms.Label
    {
    }
}
