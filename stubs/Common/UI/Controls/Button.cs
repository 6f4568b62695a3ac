// Plain stand-in of the host workbench: its button.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's button; behaves like its WinForms base.</summary>
    public class Button : System.Windows.Forms.Button
    {
    }
}
