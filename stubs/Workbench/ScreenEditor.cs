// Plain stand-in of the host workbench: a screen editor view that takes toolbox items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>
    /// A surface that inserts an object of the selected toolbox item on a click, or of the dropped data, and draws
    /// each object as a labelled box. Its service provider offers IToolboxUserDynamic and IToolboxDataItemCreator.
    /// </summary>
    public class ScreenEditor : UserControl, IView, IServiceProvider, IToolboxUserDynamic, IToolboxDataItemCreator
    {
        private static readonly Size BoxSize = new Size(120, 40);

        private readonly IServiceProvider context;
        private readonly List<KeyValuePair<Rectangle, string>> objects = new List<KeyValuePair<Rectangle, string>>();
        private ToolboxItem pendingItem;

        public ScreenEditor(IServiceProvider context)
        {
            this.context = context;
            BackColor = Color.White;
            AllowDrop = true;
            SetStyle(ControlStyles.Selectable, true);
        }

        /// <summary>The labels of the inserted objects, in insertion order.</summary>
        public IList<string> Objects
        {
            get { return objects.ConvertAll(o => o.Value); }
        }

        private IToolboxService ToolboxService
        {
            get { return context.GetService(typeof(IToolboxService)) as IToolboxService; }
        }

        /// <summary>Inserts an object of the toolbox's selected item at the point; false if no item is selected.</summary>
        public bool InsertSelectedItem(Point location)
        {
            IToolboxService toolboxService = ToolboxService;
            ToolboxItem item = toolboxService == null ? null : toolboxService.GetSelectedToolboxItem();
            return InsertItem(toolboxService, item, location);
        }

        private bool InsertItem(IToolboxService toolboxService, ToolboxItem item, Point location)
        {
            if (item == null)
            {
                return false;
            }
            AddObject(item.DisplayName, location);
            toolboxService.SelectedToolboxItemUsed();
            return true;
        }

        private void AddObject(string label, Point location)
        {
            objects.Add(new KeyValuePair<Rectangle, string>(new Rectangle(location, BoxSize), label));
            Invalidate();
        }

        #region Mouse, drop and paint

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The item is taken before the editor gets the focus, because selecting the view may refresh the toolbox.
            IToolboxService toolboxService = ToolboxService;
            pendingItem = (e.Button == MouseButtons.Left && toolboxService != null) ? toolboxService.GetSelectedToolboxItem() : null;
            Focus();
            base.OnMouseDown(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left)
            {
                InsertItem(ToolboxService, pendingItem, e.Location);
                pendingItem = null;
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effect = e.Data != null && e.Data.GetFormats().Length > 0 ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            IToolboxService toolboxService = ToolboxService;
            ToolboxItem item = null;
            if (toolboxService != null && toolboxService.IsToolboxItem(e.Data))
            {
                item = toolboxService.DeserializeToolboxItem(e.Data);
            }
            string label = item != null ? item.DisplayName : e.Data.GetFormats()[0];
            AddObject(label, PointToClient(new Point(e.X, e.Y)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (KeyValuePair<Rectangle, string> entry in objects)
            {
                e.Graphics.FillRectangle(Brushes.LightYellow, entry.Key);
                e.Graphics.DrawRectangle(Pens.DimGray, entry.Key);
                TextRenderer.DrawText(e.Graphics, entry.Value, Font, entry.Key, Color.Black,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        #endregion

        #region IView, IServiceProvider

        bool IView.CanClose()
        {
            return true;
        }

        bool IView.Close()
        {
            return true;
        }

        IServiceProvider IView.ServiceProvider
        {
            get { return this; }
        }

        ISnapIn IView.SnapIn
        {
            get { return null; }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IToolboxUserDynamic) || serviceType == typeof(IToolboxDataItemCreator))
            {
                return this;
            }
            return context.GetService(serviceType);
        }

        #endregion

        #region Toolbox contracts

        void IToolboxUserDynamic.SetToolboxItemsState(ICollection toolboxItems, IView currentView)
        {
            foreach (IToolboxItem item in toolboxItems)
            {
                item.State = ToolboxItemState.Enabled;
            }
        }

        bool IToolboxDataItemCreator.CanEditProperties(ToolboxDataItem item)
        {
            return item != null;
        }

        /// <summary>Shows the item's properties in a property grid.</summary>
        void IToolboxDataItemCreator.EditProperties(ToolboxDataItem item)
        {
            using (Form dialog = new Form())
            {
                PropertyGrid grid = new PropertyGrid();
                grid.Dock = DockStyle.Fill;
                grid.SelectedObject = item;
                dialog.Text = item.DisplayName;
                dialog.Size = new Size(360, 420);
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Controls.Add(grid);
                dialog.ShowDialog(FindForm());
            }
        }

        #endregion
    }
}
