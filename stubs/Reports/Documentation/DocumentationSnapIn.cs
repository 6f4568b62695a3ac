// Plain stand-in of the host workbench: the documentation snap-in that prints report views.
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Reports.Documentation
{
    /// <summary>
    /// On "OnPrintViewID" asks the snap-in responsible for each selected object (for a folder: for the type the
    /// folder holds) for its report XML (IProvideXml) and shows the written file in a window.
    /// </summary>
    public class DocumentationSnapIn : SnapInBase
    {
        public const string PrintCommand = "OnPrintViewID";
        public const string ReportWindowName = "DocumentationReport";

        protected override bool DoCommand(object sender, CommandArgs commandArgs)
        {
            if (commandArgs.CommandID != PrintCommand)
            {
                return false;
            }
            ISelectionService selection = Context.GetService(typeof(IGlobalFocusService)) as ISelectionService;
            if (selection == null)
            {
                return false;
            }
            bool printed = false;
            foreach (object selected in selection.GetSelectedComponents())
            {
                IHmiObject hmiObject = selected as IHmiObject;
                if (hmiObject == null)
                {
                    continue;
                }
                IHmiFolder folder = hmiObject as IHmiFolder;
                Type type = ((folder != null ? folder.SourceHmiType : null) ?? hmiObject.Handle.HmiType) as Type;
                IProvideXml provider = SnapInHost[type] as IProvideXml;
                if (provider == null)
                {
                    continue;
                }
                string folderName = Path.Combine(Path.GetTempPath(), "Documentation-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folderName);
                string fileName = Path.Combine(folderName, hmiObject.Name + ".xml");
                if (provider.ProvideXml(fileName, new ArrayList { hmiObject.Handle }) && File.Exists(fileName))
                {
                    Show(fileName);
                    printed = true;
                }
            }
            return printed;
        }

        private void Show(string fileName)
        {
            Form form = new Form();
            form.Name = ReportWindowName;
            form.Text = "Documentation - " + fileName;
            form.Size = new System.Drawing.Size(640, 480);
            TextBox text = new TextBox();
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            text.Text = File.ReadAllText(fileName);
            form.Controls.Add(text);
            IWorkbenchFrame workbench = Context.GetService(typeof(IWorkbenchFrame)) as IWorkbenchFrame;
            form.Show(workbench != null ? workbench.MainFrame : null);
        }
    }
}
