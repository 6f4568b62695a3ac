/*
 * Starts the Windows Forms app: builds a workbench window from the executable's folder and a
 * per-user folder, attaches the library snap-in, then runs the message loop until that window
 * closes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Library;
using Siemens.Welrator.Hmi.Utah.Workbench;

namespace Example
{
    /// <summary>Starts the stand-in workbench with the library snap-in attached.</summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            string baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string userDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/HmiToolboxLibrary";

            WorkbenchForm workbench = new WorkbenchForm(baseDirectory, userDirectory);
            // Attached before Application.Run shows the window.
            workbench.AttachSnapIn(typeof(LibrarySnapIn));
            Application.Run(workbench);
        }
    }
}
