// Plain stand-in of the host workbench: the data object of clipboard and drag-and-drop.
using System;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>A data object that can be deep-copied.</summary>
    public class UtahDataObject : DataObject
    {
        public UtahDataObject()
        {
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
