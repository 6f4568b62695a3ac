// Plain stand-in of the host workbench: the snap-in that owns the screen editor.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Modules.ScreenModules;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>
    /// The editor view's snap-in; the toolbox items naming "ScreenSnapIn" belong to it.
    /// It is responsible for screen-module types: "ScreenModuleType.Edit" opens one in the editor, the menu command
    /// "Screen.NewModule" creates one (shown in the editor), and a library item made of one keeps the type.
    /// </summary>
    public class ScreenSnapIn : SnapInBase, ILibraryItemCallback
    {
        private int moduleCount;

        private WorkbenchForm Workbench
        {
            get { return Context.GetService(typeof(IWorkbenchFrame)) as WorkbenchForm; }
        }

        protected override void DoSetTypeResponsibility()
        {
            SnapInHost.Add(typeof(HmiScreenModuleType), this);
        }

        protected override void DoCreateResources()
        {
            Workbench.AddMenuItem("Edit", "New screen module", "Screen.NewModule");
        }

        protected override bool DoCommand(object sender, CommandArgs commandArgs)
        {
            switch (commandArgs.CommandID)
            {
                case "Screen.NewModule.UpdateCommandUI":
                    ((IMenuItemResource)sender).Enabled = true;
                    return true;
                case "Screen.NewModule":
                    HmiContext project = (HmiContext)Context;
                    HmiObject folder = project.GetObject("Screen modules") ?? project.CreateFolder(HmiObjectHandle.Empty, "Screen modules", FolderTypes.Standard);
                    HmiObject type = project.CreateObject(typeof(HmiScreenModuleType), folder.Handle, "Module_" + (++moduleCount));
                    Workbench.Editor.AddObject(type, new Point(20, 20 + 44 * (moduleCount % 10)));
                    return true;
                case "ScreenModuleType.Edit":
                    IHmiObject moduleType = commandArgs.Parameter as IHmiObject;
                    if (moduleType != null)
                    {
                        Workbench.Editor.Open(moduleType);
                    }
                    return moduleType != null;
            }
            return false;
        }

        /// <summary>A library item made of a screen-module type carries the type under the IHmiScreenModuleType format.</summary>
        public void CustomizeLibraryItem(ToolboxDataItem toolboxDataItem)
        {
            IDataObject data = toolboxDataItem.DataDescription;
            ArrayList rootObjects = data == null ? null : data.GetData("utah_root_objects") as ArrayList;
            IUtahFormatter formatter = data == null ? null : data.GetData("utah_formatter") as IUtahFormatter;
            HmiContext source = formatter == null ? null : HmiContext.From(formatter.SourceContext);
            if (rootObjects == null || rootObjects.Count == 0 || source == null)
            {
                return;
            }
            HmiScreenModuleType type = source.GetObject((HmiObjectHandle)rootObjects[0]) as HmiScreenModuleType;
            if (type != null)
            {
                data.SetData(typeof(IHmiScreenModuleType).FullName, type);
            }
        }
    }
}
