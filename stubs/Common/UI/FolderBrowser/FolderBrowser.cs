// Plain stand-in of the host workbench: its modal folder chooser, over the WinForms folder dialog.
using System;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.FolderBrowser
{
    /// <summary>
    /// A modal folder chooser. <see cref="Initialized"/> is raised just before the dialog shows, so a
    /// handler can preselect a folder with <see cref="SetSelection"/>.
    /// </summary>
    public class FolderBrowser : IDisposable
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public event EventHandler Initialized;

        /// <summary>The chosen folder.</summary>
        public string FolderPath
        {
            get { return dialog.SelectedPath; }
        }

        public void SetSelection(string path)
        {
            dialog.SelectedPath = path;
        }

        /// <summary>Shows the dialog over the window with the given handle; true on OK.</summary>
        public bool ShowDialog(IntPtr owner)
        {
            if (Initialized != null)
            {
                Initialized(this, EventArgs.Empty);
            }
            return dialog.ShowDialog(Control.FromHandle(owner)) == DialogResult.OK;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }
}
