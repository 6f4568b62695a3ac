// Plain stand-in of the host workbench: a frame docked in the workbench window.
using System;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Workbench;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>
    /// A dockable tool window: a panel with a caption bar (title and close button) above the view
    /// that SetView hands over. The workbench docks the panel at the frame's side.
    /// </summary>
    public class DockFrame : IResource, IFrame, IDockableFrame
    {
        private readonly string id;
        private readonly WorkbenchForm workbench;
        private Panel panel;
        private Control view;
        private bool visible = true;

        public event UserVisibleChangedEventHandler UserVisibleChanged;

        /// <summary>Creates the frame and docks it in the workbench (if there is one) at the given side.</summary>
        public DockFrame(string id, string caption, DockStyle dock, Size size, WorkbenchForm workbench)
        {
            this.id = id;
            this.workbench = workbench;

            panel = new Panel();
            panel.Name = id;
            panel.Size = size;

            Panel captionBar = new Panel();
            captionBar.Dock = DockStyle.Top;
            captionBar.Height = 20;
            captionBar.BackColor = SystemColors.ActiveCaption;

            Label title = new Label();
            title.Text = caption;
            title.ForeColor = SystemColors.ActiveCaptionText;
            title.TextAlign = ContentAlignment.MiddleLeft;
            title.Dock = DockStyle.Fill;

            System.Windows.Forms.Button close = new System.Windows.Forms.Button();
            close.Text = "x";
            close.BackColor = SystemColors.Control;
            close.Font = new Font(close.Font.FontFamily, 7f);
            close.Dock = DockStyle.Right;
            close.Width = 20;
            close.Click += OnCloseClick;

            captionBar.Controls.Add(close);
            captionBar.Controls.Add(title);
            title.BringToFront();
            panel.Controls.Add(captionBar);

            if (workbench != null)
            {
                workbench.AddFrame(panel, dock);
            }
        }

        public string ID
        {
            get { return id; }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (panel != null)
                {
                    panel.Visible = value;
                }
            }
        }

        public void SetView(IView view)
        {
            if (this.view != null)
            {
                panel.Controls.Remove(this.view);
            }
            this.view = view as Control;
            if (this.view != null)
            {
                this.view.Dock = DockStyle.Fill;
                panel.Controls.Add(this.view);
                this.view.BringToFront();
            }
        }

        public void ActivateFrame()
        {
            Visible = true;
        }

        /// <summary>Removes the frame from the workbench and destroys it with its view.</summary>
        public void Release()
        {
            if (panel == null)
            {
                return;
            }
            view = null;
            if (workbench != null)
            {
                workbench.RemoveFrame(panel);
            }
            panel.Dispose();
            panel = null;
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            Visible = false;
            if (UserVisibleChanged != null)
            {
                UserVisibleChanged(this, new UserVisibleChangedEventArgs());
            }
        }
    }
}
