// Plain stand-in of the host workbench: error and question messages as message boxes.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>Shows a message box and returns the button pressed.</summary>
    public class UIErrorService : IUIErrorService
    {
        public DialogResult DisplayErrorMessage(IWin32Window owner, MessageBoxButtons buttons, UIErrorServiceLevel level, string caption, string message)
        {
            MessageBoxIcon icon;
            switch (level)
            {
                case UIErrorServiceLevel.Question:
                    icon = MessageBoxIcon.Question;
                    break;
                case UIErrorServiceLevel.Warning:
                    icon = MessageBoxIcon.Warning;
                    break;
                case UIErrorServiceLevel.Error:
                    icon = MessageBoxIcon.Error;
                    break;
                default:
                    icon = MessageBoxIcon.Information;
                    break;
            }
            return MessageBox.Show(owner, message, caption, buttons, icon);
        }
    }
}
