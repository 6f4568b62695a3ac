// Plain stand-in of the host workbench: a simple modal dialog frame.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Dialog
{
    /// <summary>
    /// A modal form showing the added control above a row of OK/Cancel buttons; can be shown again
    /// after it was closed.
    /// </summary>
    public class SimpleDialog : IDialog, IDisposable
    {
        private readonly Form form = new Form();
        private readonly System.Windows.Forms.Panel content = new System.Windows.Forms.Panel();
        private readonly FlowLayoutPanel buttonRow = new FlowLayoutPanel();
        private readonly System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
        private readonly System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();

        public SimpleDialog()
        {
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;

            buttonRow.FlowDirection = FlowDirection.RightToLeft;
            buttonRow.Dock = DockStyle.Bottom;
            buttonRow.Height = okButton.Height + 16;
            buttonRow.Padding = new Padding(4);
            buttonRow.Controls.Add(cancelButton);
            buttonRow.Controls.Add(okButton);

            content.Dock = DockStyle.Fill;

            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.Controls.Add(content);
            form.Controls.Add(buttonRow);
            form.AcceptButton = okButton;
            form.CancelButton = cancelButton;
        }

        /// <summary>Shows the control filling the dialog above the buttons; the dialog takes its size.</summary>
        public void Add(Control control)
        {
            Size size = control.Size;
            control.Dock = DockStyle.Fill;
            content.Controls.Add(control);
            form.ClientSize = new Size(size.Width, size.Height + buttonRow.Height);
        }

        public void SetButtonText(DialogButtons button, string text)
        {
            if ((button & DialogButtons.OK) != 0)
            {
                okButton.Text = text;
            }
            if ((button & DialogButtons.Cancel) != 0)
            {
                cancelButton.Text = text;
            }
        }

        public DialogResult Show()
        {
            return form.ShowDialog();
        }

        public DialogButtons Buttons
        {
            set
            {
                okButton.Visible = (value & DialogButtons.OK) != 0;
                cancelButton.Visible = (value & DialogButtons.Cancel) != 0;
            }
        }

        /// <summary>Only the default look exists.</summary>
        public DialogStyle Style { get; set; }

        public string Title
        {
            set { form.Text = value; }
        }

        public void Dispose()
        {
            form.Dispose();
        }
    }
}
