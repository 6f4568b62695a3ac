using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    public class ImageFileBrowserListViewItem : ListViewItem
    {
        public ImageFileBrowserListViewItem(string text, int imageIndex)
            : base(text, imageIndex)
        {
        }

        /// <summary>
        /// Filename of the item.
        /// </summary>
        public string FileName
        {
            get
            {
                // Tag holds the full path set when the item was created; if it is not a string,
                // the result is empty.
                string filename = Tag as string;
                if (filename == null) return string.Empty;
                return filename;
            }
        }

        /// <summary>
        /// False if the filename is not given or the file deos not exist.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (FileName.Length == 0)
                {
                    return false;
                }
                return FileSystemHelper.FileExists(this.FileName);
            }
        }

        /// <summary>
        /// Wraps the full path as a one-element FileDrop array, so drop targets receive it like a
        /// file dragged from Explorer.
        /// </summary>
        public IDataObject GetDataObject()
        {
            string[] files = new string[1];
            files[0] = this.FileName;

            // The dataobject has to be available
            IDataObject data = new UtahDataObject();
            data.SetData(DataFormats.FileDrop, files);
            return data;
        }

    }
}
