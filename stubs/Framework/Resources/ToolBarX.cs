// Plain stand-in of the host workbench: a toolbar over a WinForms ToolStrip.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>
    /// A toolbar placed at the top of its manager's Form. Its buttons send their commands with the
    /// MenuItemX as sender; while it is shown, a short timer sends "&lt;CommandID&gt;.UpdateCommandUI" for each.
    /// </summary>
    public class ToolBarX
    {
        private readonly ToolStrip strip = new ToolStrip();
        private readonly ArrayList items = new ArrayList();
        private Timer updateTimer;

        public ToolBarX(WinCCBarManager manager)
        {
            strip.Dock = DockStyle.None;
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.AutoSize = false;
            strip.Location = new Point(1, 1);
            strip.Height = 23;
            strip.ImageList = manager.ImageList;
            manager.Bars.Add(this);
            if (manager.Form != null)
            {
                strip.Width = manager.Form.ClientSize.Width - 2;
                manager.Form.Controls.Add(strip);
                strip.BringToFront();
            }
        }

        public Control BarControl
        {
            get { return strip; }
        }

        public string BarName
        {
            set
            {
                strip.Name = value;
                strip.Text = value;
            }
        }

        /// <summary>Only docking at the top exists; the bar always sits at the top of the Form.</summary>
        public BarCanDockStyle CanDockStyle
        {
            set { }
        }

        public bool Visible
        {
            set { strip.Visible = value; }
        }

        public void AddItem(MenuItemX item)
        {
            items.Add(item);
            strip.Items.Add(item.Button);
        }

        /// <summary>Starts the update requests of the buttons; their commands go into the context's routing.</summary>
        public void ConnectToolBar(IContext context)
        {
            foreach (MenuItemX item in items)
            {
                if (item.Context == null)
                {
                    item.Context = context;
                }
            }
            if (updateTimer == null)
            {
                updateTimer = new Timer();
                updateTimer.Interval = 300;
                updateTimer.Tick += OnUpdateTimer;
                updateTimer.Start();
            }
        }

        /// <summary>The stand-in offers no customizing or renaming of bars.</summary>
        public void SetOption(BarOptionFlags option, bool value)
        {
        }

        public void Dispose()
        {
            if (updateTimer != null)
            {
                updateTimer.Stop();
                updateTimer.Dispose();
                updateTimer = null;
            }
            if (strip.Parent != null)
            {
                strip.Parent.Controls.Remove(strip);
            }
            strip.Dispose();
        }

        private void OnUpdateTimer(object sender, EventArgs e)
        {
            if (!strip.Visible)
            {
                return;
            }
            foreach (MenuItemX item in items)
            {
                item.Origin = strip;
                item.UpdateCommandUI();
            }
        }
    }
}
