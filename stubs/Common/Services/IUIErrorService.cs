// Plain stand-in of the host workbench: the service that shows messages to the user.
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>Shows a message box and returns the button pressed.</summary>
    public interface IUIErrorService
    {
        DialogResult DisplayErrorMessage(IWin32Window owner, MessageBoxButtons buttons, UIErrorServiceLevel level, string caption, string text);
    }

    /// <summary>The severity of a message.</summary>
    public enum UIErrorServiceLevel
    {
        Info,
        Question,
        Warning,
        Error
    }
}
