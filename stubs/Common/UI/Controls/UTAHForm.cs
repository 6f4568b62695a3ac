// Plain stand-in of the host workbench: its form base class.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's form base class; behaves like its WinForms base.</summary>
    public class UTAHForm : System.Windows.Forms.Form
    {
        private const int WM_CLOSE = 0x10;

        /// <summary>Closes a disabled form as Windows does; Mono would ignore the WM_CLOSE of Close().</summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_CLOSE && !Enabled)
            {
                Enabled = true;
            }
            base.WndProc(ref m);
        }
    }
}
