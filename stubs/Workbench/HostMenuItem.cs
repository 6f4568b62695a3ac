// Plain stand-in of the host workbench: a main-menu entry as the sender of its commands.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>Wraps a main-menu ToolStripMenuItem; command handlers set its state through IMenuItemResource.</summary>
    public class HostMenuItem : IMenuItemResource
    {
        private readonly ToolStripMenuItem menuItem;
        private readonly string commandID;

        public HostMenuItem(ToolStripMenuItem menuItem, string commandID)
        {
            this.menuItem = menuItem;
            this.commandID = commandID;
        }

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
        }

        public string CommandID
        {
            get { return commandID; }
        }

        public bool Checked
        {
            get { return menuItem.Checked; }
            set { menuItem.Checked = value; }
        }

        public bool Enabled
        {
            get { return menuItem.Enabled; }
            set { menuItem.Enabled = value; }
        }

        public bool Visible
        {
            get { return menuItem.Available; }
            set { menuItem.Available = value; }
        }
    }
}
