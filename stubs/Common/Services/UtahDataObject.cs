// Plain stand-in of the host workbench: the data object of clipboard and drag-and-drop.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>A data object that can be deep-copied.</summary>
    public class UtahDataObject : DataObject
    {
        public UtahDataObject()
        {
        }

        /// <summary>
        /// As on Windows, a bitmap stored under its type name is also found under DataFormats.Bitmap (Mono's
        /// DataObject registers a bitmap only as "System.Drawing.Bitmap").
        /// </summary>
        public override bool GetDataPresent(string format, bool autoConvert)
        {
            return base.GetDataPresent(format, autoConvert) || (format == DataFormats.Bitmap && base.GetDataPresent(typeof(Bitmap).FullName, false));
        }

        public override object GetData(string format, bool autoConvert)
        {
            object data = base.GetData(format, autoConvert);
            return data == null && format == DataFormats.Bitmap ? base.GetData(typeof(Bitmap).FullName, false) : data;
        }

        /// <summary>A new UtahDataObject with copies of every value (values that cannot be copied are shared).</summary>
        public object Clone()
        {
            UtahDataObject clone = new UtahDataObject();
            foreach (string format in GetFormats(false))
            {
                object value = GetData(format, false);
                UtahDataObject dataObject = value as UtahDataObject;
                ICloneable cloneable = value as ICloneable;
                if (dataObject != null)
                {
                    value = dataObject.Clone();
                }
                else if (cloneable != null)
                {
                    value = cloneable.Clone();
                }
                clone.SetData(format, false, value);
            }
            return clone;
        }
    }
}
