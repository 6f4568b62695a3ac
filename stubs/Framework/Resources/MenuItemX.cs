// Plain stand-in of the host workbench: a menu item / toolbar button over WinForms ToolStrip items.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Workbench;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>
    /// A menu item (ToolStripMenuItem) and/or toolbar button (ToolStripButton). Choosing it sends its
    /// CommandID, with the item as sender, into the command routing of its context.
    /// </summary>
    public class MenuItemX : BarItemLink, IMenuItemResource
    {
        private string name;
        private string commandID;
        private string id;
        private string caption;
        private string style;
        private string toolTipText;
        private int imageIndex = -1;
        private bool enabled = true;
        private bool visible = true;
        private bool isChecked;
        private bool isDefault;
        private BarButtonStyle buttonStyle;
        private BarItemPaintStyle paintStyle;
        private WinCCBarManager manager;
        private ToolStripMenuItem menuItem;
        private ToolStripButton button;
        private readonly ArrayList subItems = new ArrayList();

        /// <summary>Where commands go: the context of ConnectMenuItem or of the menu holding the item.</summary>
        internal IServiceProvider Context;

        /// <summary>The control the item's menu was shown on (for the routing to the right view).</summary>
        internal Control Origin;

        public MenuItemX()
        {
        }

        public void ConnectMenuItem(IContext context)
        {
            Context = context;
        }

        public override string ItemInternalName
        {
            get { return name; }
        }

        public string CommandID
        {
            get { return commandID; }
            set { commandID = value; }
        }

        public string ID
        {
            get { return id; }
            set
            {
                id = value;
                Apply();
            }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set
            {
                imageIndex = value;
                Apply();
            }
        }

        public object Tag { get; set; }

        public BarButtonStyle ButtonStyle
        {
            set
            {
                buttonStyle = value;
                Apply();
            }
        }

        public string Caption
        {
            set
            {
                caption = value;
                Apply();
            }
        }

        public bool Checked
        {
            set
            {
                isChecked = value;
                Apply();
            }
        }

        public bool Enabled
        {
            set
            {
                enabled = value;
                Apply();
            }
        }

        public WinCCBarManager Manager
        {
            set
            {
                manager = value;
                Apply();
            }
        }

        public string Name
        {
            set
            {
                name = value;
                Apply();
            }
        }

        public BarItemPaintStyle PaintStyle
        {
            set
            {
                paintStyle = value;
                Apply();
            }
        }

        /// <summary>"PushButton" or "Toggle".</summary>
        public string Style
        {
            set
            {
                style = value;
                Apply();
            }
        }

        public string ToolTipText
        {
            set
            {
                toolTipText = value;
                Apply();
            }
        }

        public bool Visible
        {
            set
            {
                visible = value;
                Apply();
            }
        }

        /// <summary>The item as a menu entry (with the entries of a submenu).</summary>
        public ToolStripMenuItem MenuItem
        {
            get
            {
                if (menuItem == null)
                {
                    menuItem = new ToolStripMenuItem();
                    menuItem.Click += OnClick;
                    foreach (MenuItemX subItem in subItems)
                    {
                        menuItem.DropDownItems.Add(subItem.MenuItem);
                    }
                    if (subItems.Count > 0)
                    {
                        menuItem.DropDownOpening += OnSubMenuOpening;
                    }
                    Apply();
                }
                return menuItem;
            }
        }

        /// <summary>The item as a toolbar button.</summary>
        public ToolStripButton Button
        {
            get
            {
                if (button == null)
                {
                    button = new ToolStripButton();
                    button.AutoToolTip = false;
                    button.Click += OnClick;
                    button.MouseEnter += OnButtonMouseEnter;
                    Apply();
                }
                return button;
            }
        }

        /// <summary>Entries of a submenu (resource definitions only).</summary>
        internal ArrayList SubItems
        {
            get { return subItems; }
        }

        /// <summary>Marks the default entry of a context menu (shown bold).</summary>
        internal bool IsDefault
        {
            set
            {
                isDefault = value;
                Apply();
            }
        }

        /// <summary>Sets where the commands of this item and its submenu entries go.</summary>
        internal void SetRouting(Control origin, IServiceProvider context)
        {
            Origin = origin;
            if (Context == null)
            {
                Context = context;
            }
            foreach (MenuItemX subItem in subItems)
            {
                subItem.SetRouting(origin, context);
            }
        }

        /// <summary>Sends "&lt;CommandID&gt;.UpdateCommandUI" with the item as sender.</summary>
        internal void UpdateCommandUI()
        {
            if (!string.IsNullOrEmpty(commandID))
            {
                Dispatch(new CommandArgs(commandID + ".UpdateCommandUI", null));
            }
        }

        /// <summary>
        /// Sends a command to the ICommandTarget service of the item's context, then through the
        /// host's command router, starting at the view that holds the origin control.
        /// </summary>
        internal bool Dispatch(CommandArgs commandArgs)
        {
            if (Context == null)
            {
                return false;
            }
            ICommandTarget target = Context.GetService(typeof(ICommandTarget)) as ICommandTarget;
            if (target != null && target.OnCommand(this, commandArgs))
            {
                return true;
            }
            ICommandRouter router = Context.GetService(typeof(ICommandRouter)) as ICommandRouter;
            HostCommandRouter hostRouter = router as HostCommandRouter;
            Control origin = Origin;
            if (origin == null && button != null)
            {
                origin = button.Owner;
            }
            if (hostRouter != null && origin != null)
            {
                return hostRouter.DispatchCommandFrom(origin, this, commandArgs);
            }
            return router != null && router.DispatchCommand(this, commandArgs);
        }

        private void OnClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(commandID) && subItems.Count == 0)
            {
                Dispatch(new CommandArgs(commandID, null));
            }
        }

        private void OnSubMenuOpening(object sender, EventArgs e)
        {
            foreach (MenuItemX subItem in subItems)
            {
                subItem.UpdateCommandUI();
            }
        }

        private void OnButtonMouseEnter(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(commandID))
            {
                Dispatch(new CommandArgs(commandID + ".UpdateToolTip", null));
            }
        }

        /// <summary>Copies the state into the WinForms items that exist.</summary>
        private void Apply()
        {
            bool toggle = buttonStyle == BarButtonStyle.Check || style == "Toggle";
            if (menuItem != null)
            {
                menuItem.Name = id;
                menuItem.Text = caption ?? name;
                menuItem.Enabled = enabled;
                menuItem.Available = visible;
                menuItem.Checked = isChecked;
                menuItem.ToolTipText = toolTipText;
                menuItem.Image = (manager != null && manager.ImageList != null && imageIndex >= 0
                    && imageIndex < manager.ImageList.Images.Count) ? manager.ImageList.Images[imageIndex] : null;
                if (isDefault != menuItem.Font.Bold)
                {
                    menuItem.Font = new Font(menuItem.Font, isDefault ? FontStyle.Bold : FontStyle.Regular);
                }
            }
            if (button != null)
            {
                button.Name = id;
                button.Text = caption ?? name;
                button.ImageIndex = imageIndex;
                button.DisplayStyle = (paintStyle == BarItemPaintStyle.Standard && imageIndex >= 0)
                    ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText;
                button.Enabled = enabled;
                button.Available = visible;
                button.Checked = toggle && isChecked;
                button.ToolTipText = toolTipText;
            }
        }
    }
}
