// Plain stand-in of the host workbench: the bar manager that holds the toolbars of one control.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>
    /// Holds the toolbars (ToolBarX) shown in its Form and the image list their buttons use. The
    /// stand-in offers no customizing of bars.
    /// </summary>
    public class WinCCBarManager : IDisposable
    {
        private readonly BarsCollection bars = new BarsCollection();
        private readonly ArrayList dockControls = new ArrayList();
        private ImageList images;

        public WinCCBarManager()
        {
        }

        public BarsCollection Bars
        {
            get { return bars; }
        }

        public ArrayList DockControls
        {
            get { return dockControls; }
        }

        /// <summary>The control the toolbars are placed in.</summary>
        public Control Form { get; set; }

        public bool AllowCustomization
        {
            set { }
        }

        public bool AllowShowToolbarsPopup
        {
            set { }
        }

        public bool DockingEnabled
        {
            set { }
        }

        public int MaxItemId
        {
            set { }
        }

        /// <summary>The button images of all toolbars.</summary>
        public ImageList Images
        {
            set
            {
                images = value;
                for (int i = 0; i < bars.Count; i++)
                {
                    ((ToolStrip)bars[i].BarControl).ImageList = value;
                }
            }
        }

        internal ImageList ImageList
        {
            get { return images; }
        }

        public void BeginInit()
        {
            if (Form != null)
            {
                Form.SuspendLayout();
            }
        }

        public void EndInit()
        {
            if (Form != null)
            {
                Form.ResumeLayout(false);
            }
        }

        public void HideCustomization()
        {
        }

        /// <summary>Sets the context menu shown on a control (null removes it).</summary>
        public void SetPopupContextMenu(Control control, object menu)
        {
            control.ContextMenuStrip = menu as ContextMenuStrip;
        }

        public void Dispose()
        {
            while (bars.Count > 0)
            {
                ToolBarX bar = bars[0];
                bars.RemoveAt(0);
                bar.Dispose();
            }
        }
    }
}
