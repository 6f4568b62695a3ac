// Plain stand-in of the host workbench: the contract of its dialog frames.
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Dialog
{
    /// <summary>A modal dialog frame around a content control.</summary>
    public interface IDialog
    {
        void Add(Control control);
        void SetButtonText(DialogButtons button, string text);
        DialogResult Show();
        DialogButtons Buttons { set; }
        DialogStyle Style { set; }
        string Title { set; }
    }
}
