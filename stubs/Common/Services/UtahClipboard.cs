// Plain stand-in of the host workbench: the clipboard of the workbench.
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>
    /// Holds the data object of the last copy or cut in the process, so that every format survives;
    /// when nothing was set in the process, the system clipboard is read.
    /// </summary>
    public static class UtahClipboard
    {
        private static IDataObject current;

        /// <summary>May throw ExternalException when the system clipboard cannot be read.</summary>
        public static IDataObject GetDataObject()
        {
            if (current != null)
            {
                return current;
            }
            return Clipboard.GetDataObject();
        }

        public static void SetDataObject(IDataObject dataObject)
        {
            current = dataObject;
        }
    }
}
