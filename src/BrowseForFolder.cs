/*
 * Shows a modal folder picker owned by the given window handle and keeps the outcome in fields.
 * GetFolder stores the start folder and subscribes OnInitDialog so the dialog preselects that
 * folder once it is initialized. It then shows the dialog, records Selected and ResultDirectory,
 * unhooks the handler and disposes the dialog before returning. Callers read Selected and
 * ResultDirectory after GetFolder returns, since the returned value is OK in both branches.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Siemens.Welrator.Hmi.Utah.Common.UI.FolderBrowser;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    public class BrowseForFolder : System.Windows.Forms.Design.FolderNameEditor
    {
        private string strInitDirectory;
        private string strResultDirectory;
        private bool   selected;
        private IntPtr _hwndParent;

        public BrowseForFolder(IntPtr hwndParent)
        {
            _hwndParent = hwndParent;
            strInitDirectory     = "";
            strResultDirectory   = "";
        }
        
        public string InitDirectory
        {
            get
            {
                return strInitDirectory;
            }
            set
            {
             strInitDirectory   = value;
            }

        }

        public string ResultDirectory
        {
            get
            {
                return strResultDirectory;
            }
        }

        public bool Selected
        {
            get
            {
                return selected;
            }
        }

        private void OnInitDialog(object sender, EventArgs args)
        {
            // Reads the field set by GetFolder through InitDirectory, not the method parameter; a
            // sender of another type is ignored.
            Siemens.Welrator.Hmi.Utah.Common.UI.FolderBrowser.FolderBrowser folderBrowser = sender as Siemens.Welrator.Hmi.Utah.Common.UI.FolderBrowser.FolderBrowser;
            if (folderBrowser != null)
            {
                folderBrowser.SetSelection(strInitDirectory);
            }
        }
         
        public DialogResult GetFolder(string strInitDirectory)
        {
            Siemens.Welrator.Hmi.Utah.Common.UI.FolderBrowser.FolderBrowser folderBrowser = new Siemens.Welrator.Hmi.Utah.Common.UI.FolderBrowser.FolderBrowser();
            InitDirectory = strInitDirectory;
            folderBrowser.Initialized += OnInitDialog;
            bool result = folderBrowser.ShowDialog(_hwndParent);
            if (result == true)
            {
                selected = true;
                strResultDirectory = folderBrowser.FolderPath;
            }
            else
            {
                // On cancel ResultDirectory is left unchanged, so it still holds the folder from
                // an earlier successful call, or the empty string set in the constructor.
                selected = false;
            } 
            
            // dispose the Dialog sync, because the handle is no longer available after this execution.
            folderBrowser.Initialized -= OnInitDialog;
            folderBrowser.Dispose();

            return DialogResult.OK;
        }
    }
}
