// Plain stand-in of the host workbench: a context menu over a WinForms ContextMenuStrip.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>
    /// A context menu of MenuItemX entries. Each Show starts again from the defined entries, raises
    /// PopupContextMenu (handlers add entries), sends "&lt;CommandID&gt;.UpdateCommandUI" for every entry,
    /// then shows the menu; CloseUp follows when it closes.
    /// </summary>
    public class ContextMenuX : IContextMenuResource
    {
        private readonly ArrayList definition = new ArrayList();
        private readonly ArrayList items = new ArrayList();
        private readonly IServiceProvider context;
        private ContextMenuStrip strip;

        public event EventHandler CloseUp;
        public event EventHandler PopupContextMenu;

        /// <summary>Creates a menu whose commands go into the command routing of the context.</summary>
        internal ContextMenuX(IServiceProvider context, ICollection entries)
        {
            this.context = context;
            definition.AddRange(entries);
            items.AddRange(entries);
        }

        public ArrayList ItemLinks
        {
            get { return items; }
        }

        public IEnumerable ListOfItems
        {
            get { return items; }
        }

        public IMenuItemResource DefaultItem
        {
            set
            {
                foreach (MenuItemX item in definition)
                {
                    item.IsDefault = item == value;
                }
            }
        }

        public void AddItem(IMenuItemResource item)
        {
            items.Add(item);
        }

        public void AddItem(IMenuItemResource item, int index)
        {
            items.Insert(index, item);
        }

        public void RemoveItem(IMenuItemResource item)
        {
            definition.Remove(item);
            items.Remove(item);
        }

        public void RemoveLink(BarItemLink link)
        {
            items.Remove(link);
        }

        public void Show(Control control, Point screenPoint)
        {
            items.Clear();
            items.AddRange(definition);
            if (PopupContextMenu != null)
            {
                PopupContextMenu(this, EventArgs.Empty);
            }

            if (strip == null)
            {
                strip = new ContextMenuStrip();
                strip.Closed += OnClosed;
            }
            strip.Items.Clear();
            foreach (MenuItemX item in items)
            {
                item.SetRouting(control, context);
                strip.Items.Add(item.MenuItem);
            }
            foreach (MenuItemX item in items)
            {
                item.UpdateCommandUI();
            }
            strip.Show(control, control.PointToClient(screenPoint));
        }

        public void Release()
        {
            if (strip != null)
            {
                strip.Closed -= OnClosed;
                strip.Items.Clear();
                strip.Dispose();
                strip = null;
            }
            items.Clear();
            definition.Clear();
        }

        private void OnClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (CloseUp != null)
            {
                CloseUp(this, EventArgs.Empty);
            }
        }
    }
}
