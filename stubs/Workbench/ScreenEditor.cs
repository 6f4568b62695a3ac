// Plain stand-in of the host workbench: a screen editor view that takes toolbox items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>
    /// A surface that inserts an object of the selected toolbox item on a click, or of the dropped data, and draws
    /// each object as a labelled box. Its service provider offers IToolboxUserDynamic and IToolboxDataItemCreator.
    /// </summary>
    /// Each object is an HmiObject of the project's folder "Screen"; a clicked object is selected, Edit.Copy or a drag
    /// hands it out as formatter data, and dropped formatter data (e.g. a library item) is pasted there as new objects.
    public class ScreenEditor : UserControl, IView, IServiceProvider, IToolboxUserDynamic, IToolboxDataItemCreator, ICommandTarget
    {
        private static readonly Size BoxSize = new Size(120, 40);

        private readonly IServiceProvider context;
        private readonly List<KeyValuePair<Rectangle, string>> objects = new List<KeyValuePair<Rectangle, string>>();
        private ToolboxItem pendingItem;
        private readonly List<HmiObject> hmiObjects = new List<HmiObject>();
        private int selectedIndex = -1;
        private Point dragStart;
        private readonly ScreenSnapIn snapIn = new ScreenSnapIn();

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
            ToolboxDataItem dataItem = item as ToolboxDataItem;
            AddObject(LabelOf(dataItem == null ? null : dataItem.DataDescription, item.DisplayName), location);
            toolboxService.SelectedToolboxItemUsed();
            return true;
        }

        /// <summary>The preconfigured label ("object_label"), "Picture &lt;file name&gt;" for data holding a file drop (an image file), else the fallback.</summary>
        private static string LabelOf(IDataObject data, string fallback)
        {
            string label = data == null ? null : data.GetData(LabelFormat) as string;
            if (label != null)
            {
                return label;
            }
            string[] files = data == null ? null : data.GetData(DataFormats.FileDrop) as string[];
            return files != null && files.Length > 0 ? "Picture " + System.IO.Path.GetFileName(files[0]) : fallback;
        }

        private void AddObject(string label, Point location)
        {
            HmiContext project = context as HmiContext;
            AddObject(project == null ? null : project.CreateObject(typeof(HmiObject), ScreenFolder.Handle, label), label, location);
        }

        /// <summary>Shows an object of the project (e.g. a new screen-module type) in the editor.</summary>
        public void AddObject(HmiObject hmiObject, Point location)
        {
            AddObject(hmiObject, hmiObject.Name, location);
        }

        private void AddObject(HmiObject hmiObject, string label, Point location)
        {
            objects.Add(new KeyValuePair<Rectangle, string>(new Rectangle(location, BoxSize), label));
            hmiObjects.Add(hmiObject);
            Invalidate();
        }

        /// <summary>The project folder "Screen" holding the editor's objects (created when missing).</summary>
        private HmiObject ScreenFolder
        {
            get
            {
                HmiContext project = (HmiContext)context;
                return project.GetObject("Screen") ?? project.CreateFolder(HmiObjectHandle.Empty, "Screen", FolderTypes.Standard);
            }
        }

        /// <summary>Opens an object (a screen-module type) for editing: the editor shows its name as title.</summary>
        public void Open(IHmiObject hmiObject)
        {
            Text = hmiObject.Name;
            Invalidate();
        }

        /// <summary>Formatter data of the selected object; null if none is selected.</summary>
        private IDataObject SelectedData()
        {
            IFormatterService formatterService = context.GetService(typeof(IFormatterService)) as IFormatterService;
            if (selectedIndex < 0 || hmiObjects[selectedIndex] == null || formatterService == null)
            {
                return null;
            }
            IUtahFormatter formatter = formatterService.GetFormatter((IContext)context);
            formatter.AddRootObject(hmiObjects[selectedIndex]);
            return formatter.DataObject;
        }

        /// <summary>Pastes the objects of formatter data into the folder "Screen"; false if it holds none.</summary>
        private bool PasteObjects(IDataObject data, Point location)
        {
            IFormatterService formatterService = context.GetService(typeof(IFormatterService)) as IFormatterService;
            IProjectMerger merger = formatterService == null ? null : formatterService.GetProjectMerger((IContext)context, data);
            IList rootObjects = merger == null ? null : merger.GetRootObjects();
            if (rootObjects == null || rootObjects.Count == 0)
            {
                return false;
            }
            HmiObject folder = ScreenFolder;
            IList before = folder.Children;
            merger.SetParent(rootObjects, folder.Handle);
            merger.PasteObjects(rootObjects);
            foreach (HmiObject pasted in folder.Children)
            {
                if (!before.Contains(pasted))
                {
                    AddObject(pasted, location);
                    location.Offset(0, BoxSize.Height + 4);
                }
            }
            return true;
        }

        #region Mouse, drop and paint

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The item is taken before the editor gets the focus, because selecting the view may refresh the toolbox.
            IToolboxService toolboxService = ToolboxService;
            pendingItem = (e.Button == MouseButtons.Left && toolboxService != null) ? toolboxService.GetSelectedToolboxItem() : null;
            selectedIndex = objects.FindLastIndex(o => o.Key.Contains(e.Location));
            dragStart = e.Location;
            Invalidate();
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

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left && pendingItem == null && e.Location != dragStart)
            {
                IDataObject data = SelectedData();
                if (data != null)
                {
                    DoDragDrop(data, DragDropEffects.Copy);
                }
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
            if (PasteObjects(e.Data, PointToClient(new Point(e.X, e.Y))))
            {
                return;
            }
            IToolboxService toolboxService = ToolboxService;
            ToolboxItem item = null;
            if (toolboxService != null && toolboxService.IsToolboxItem(e.Data))
            {
                item = toolboxService.DeserializeToolboxItem(e.Data);
            }
            string typeName = e.Data.GetData("component_types") as string;
            string label = item != null ? item.DisplayName : LabelOf(e.Data, typeName ?? e.Data.GetFormats()[0]);
            AddObject(label, PointToClient(new Point(e.X, e.Y)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Point(4, 4), Color.DimGray);
            foreach (KeyValuePair<Rectangle, string> entry in objects)
            {
                e.Graphics.FillRectangle(selectedIndex >= 0 && objects[selectedIndex].Key == entry.Key ? Brushes.LightBlue : Brushes.LightYellow, entry.Key);
                e.Graphics.DrawRectangle(Pens.DimGray, entry.Key);
                TextRenderer.DrawText(e.Graphics, entry.Value, Font, entry.Key, Color.Black,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        #endregion

        #region ICommandTarget

        /// <summary>Edit.Copy puts the selected object on the clipboard as formatter data.</summary>
        bool ICommandTarget.OnCommand(object sender, CommandArgs commandArgs)
        {
            switch (commandArgs.CommandID)
            {
                case "Edit.Copy.UpdateCommandUI":
                    ((IMenuItemResource)sender).Enabled = selectedIndex >= 0;
                    return true;
                case "Edit.Copy":
                    IDataObject data = SelectedData();
                    if (data != null)
                    {
                        UtahClipboard.SetDataObject(data);
                    }
                    return data != null;
            }
            return false;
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
            get { return snapIn; }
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
            // the editor knows its own snap-in's items and those naming none (ActiveX controls); the others stay Unknown
            foreach (IToolboxItem item in toolboxItems)
            {
                if (string.IsNullOrEmpty(item.SnapIn) || item.SnapIn == snapIn.GetType().Name)
                {
                    item.State = ToolboxItemState.Enabled;
                }
            }
        }

        bool IToolboxDataItemCreator.CanEditProperties(ToolboxDataItem item)
        {
            return item != null;
        }

        /// <summary>
        /// Shows the item's default settings in a property grid; OK stores them as the item's DataDescription.
        /// </summary>
        void IToolboxDataItemCreator.EditProperties(ToolboxDataItem item)
        {
            ItemDefaults defaults = new ItemDefaults();
            defaults.Label = LabelOf(item.DataDescription, item.DisplayName);
            using (Form dialog = new Form())
            {
                PropertyGrid grid = new PropertyGrid();
                grid.Dock = DockStyle.Fill;
                grid.SelectedObject = defaults;
                Button ok = new Button();
                ok.Text = "OK";
                ok.Dock = DockStyle.Bottom;
                ok.DialogResult = DialogResult.OK;
                dialog.Text = item.DisplayName;
                dialog.Size = new Size(360, 420);
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.AcceptButton = ok;
                dialog.Controls.Add(grid);
                dialog.Controls.Add(ok);
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    UtahDataObject data = new UtahDataObject();
                    data.SetData("component_types", item.TypeName);
                    data.SetData(LabelFormat, defaults.Label);
                    item.DataDescription = data;
                }
            }
        }

        private const string LabelFormat = "object_label";

        /// <summary>The settings an object of a toolbox item starts with.</summary>
        public class ItemDefaults
        {
            public string Label { get; set; }
        }

        #endregion
    }
}
