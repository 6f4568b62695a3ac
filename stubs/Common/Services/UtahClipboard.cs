// Plain stand-in of the host workbench: the clipboard of the workbench.
using System;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>
    /// Holds the data object of the last copy or cut in the process, so that every format survives, while the
    /// process owns the system clipboard; once another program has copied, the system clipboard is read.
    /// </summary>
    public static class UtahClipboard
    {
        private static IDataObject current;

        /// <summary>Of the system clipboard only what Mono reads from it without failing; null when that is nothing.</summary>
        public static IDataObject GetDataObject()
        {
            IDataObject system;
            try
            {
                system = Clipboard.GetDataObject();
            }
            catch (Exception)
            {
                // Mono's X11 clipboard throws on content that it cannot convert, for instance an image.
                return null;
            }
            // While this process owns the system clipboard with the mark below, Mono reads no format from it.
            if (current != null && system != null && system.GetFormats().Length == 0)
            {
                return current;
            }
            return system;
        }

        public static void SetDataObject(IDataObject dataObject)
        {
            current = dataObject;
            // Takes the system clipboard with a mark that Mono offers in no format.
            Clipboard.SetDataObject(new object());
        }
    }
}
