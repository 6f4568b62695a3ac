// Plain stand-in of the host workbench: the toolbox item shared by all snap-ins (type name, images, default settings).
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// A toolbox item: the type it creates, its images and its default settings (DataDescription).
    /// </summary>
    public class ToolboxDataItem : System.Drawing.Design.ToolboxItem
    {
        private IDataObject _dataDescription;
        private Image _smallImage;
        private Image _largeImage;
        private bool _toBeDeleted;

        public ToolboxDataItem(string typeName)
        {
            TypeName = typeName;
            DisplayName = typeName;
        }

        /// <summary>
        /// Default-settings template placed in an editor when the item is used; unless preconfigured, a new
        /// built-in default holding the item's type name under "component_types".
        /// </summary>
        public IDataObject DataDescription
        {
            get
            {
                if (_dataDescription != null)
                {
                    return _dataDescription;
                }
                UtahDataObject builtIn = new UtahDataObject();
                builtIn.SetData("component_types", TypeName);
                return builtIn;
            }
            set { _dataDescription = value; }
        }

        /// <summary>
        /// True when the user has preconfigured default settings.
        /// </summary>
        public bool IsPredefined
        {
            get { return _dataDescription != null; }
        }

        public Image SmallImage
        {
            get { return _smallImage != null ? _smallImage : Bitmap; }
            set { _smallImage = value; }
        }

        public Image LargeImage
        {
            get { return _largeImage; }
            set { _largeImage = value; }
        }

        /// <summary>
        /// Marks the item for removal by the toolbox.
        /// </summary>
        public bool ToBeDeleted
        {
            get { return _toBeDeleted; }
            set { _toBeDeleted = value; }
        }

        /// <summary>
        /// Restores the built-in default settings.
        /// </summary>
        public void ResetDataDescription()
        {
            _dataDescription = null;
        }

        /// <summary>
        /// Resolves TypeName to a Type; null if unknown.
        /// </summary>
        public Type LoadItemType()
        {
            string typeName = TypeName;
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            try
            {
                Type type = Type.GetType(typeName, false);
                if (type != null)
                {
                    return type;
                }
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Deep copy of all formats of a data object.
        /// </summary>
        public static IDataObject CloneDataObject(IDataObject data)
        {
            if (data == null)
            {
                return null;
            }
            UtahDataObject copy = new UtahDataObject();
            foreach (string format in data.GetFormats(false))
            {
                object value = data.GetData(format, false);
                if (value != null)
                {
                    copy.SetData(format, false, CopyValue(value));
                }
            }
            return copy;
        }

        private static object CopyValue(object value)
        {
            if (value is string)
            {
                return value;
            }
            Image image = value as Image;
            if (image != null)
            {
                return image.Clone();
            }
            if (value.GetType().IsSerializable)
            {
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    using (MemoryStream stream = new MemoryStream())
                    {
                        formatter.Serialize(stream, value);
                        stream.Position = 0;
                        return formatter.Deserialize(stream);
                    }
                }
                catch (Exception)
                {
                }
            }
            ICloneable cloneable = value as ICloneable;
            return cloneable != null ? cloneable.Clone() : value;
        }
    }
}
