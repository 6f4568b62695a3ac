// Plain stand-in of the host workbench: the XML form of object trees (library files and mini projects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>
    /// Writes and reads object trees as XML:
    /// &lt;object type="..." id="..." name="..."&gt;&lt;property name="..." type="..."&gt;value&lt;/property&gt;...&lt;object .../&gt;&lt;/object&gt;.
    /// Property values: string, bool, int, date, guid, bytes (base64), image (PNG, base64), handles (an ArrayList
    /// of HmiObjectHandle) and data
    /// (a data object: &lt;format name="..." type="..."&gt; elements with the same value types).
    /// </summary>
    internal static class HmiXml
    {
        internal static XmlElement Write(XmlDocument doc, HmiObject obj)
        {
            XmlElement element = doc.CreateElement("object");
            element.SetAttribute("type", obj.GetType().FullName);
            element.SetAttribute("id", obj.id.ToString());
            element.SetAttribute("name", obj.name);
            foreach (KeyValuePair<string, object> property in obj.properties)
            {
                XmlElement propertyElement = WriteValue(doc, "property", property.Key, property.Value);
                if (propertyElement != null)
                {
                    element.AppendChild(propertyElement);
                }
            }
            foreach (HmiObject child in obj.children)
            {
                element.AppendChild(Write(doc, child));
            }
            return element;
        }

        /// <summary>Builds the object tree of an element (outside any context); newIds gives every object a new id.</summary>
        internal static HmiObject Read(XmlElement element, bool newIds)
        {
            Type type = ResolveType(element.GetAttribute("type"));
            HmiObject obj = (type != null && typeof(HmiObject).IsAssignableFrom(type))
                ? (HmiObject)Activator.CreateInstance(type)
                : new HmiObject();
            if (!newIds)
            {
                obj.id = new Guid(element.GetAttribute("id"));
            }
            obj.name = element.GetAttribute("name");
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                {
                    continue;
                }
                if (child.Name == "property")
                {
                    object value = ReadValue(child);
                    if (value != null)
                    {
                        obj.properties[child.GetAttribute("name")] = value;
                    }
                }
                else if (child.Name == "object")
                {
                    HmiObject childObject = Read(child, newIds);
                    childObject.parent = obj;
                    obj.children.Add(childObject);
                }
            }
            return obj;
        }

        /// <summary>The root objects' subtrees as one XML string (a mini project).</summary>
        internal static string WriteObjects(IEnumerable<HmiObject> objects)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("objects");
            doc.AppendChild(root);
            foreach (HmiObject obj in objects)
            {
                root.AppendChild(Write(doc, obj));
            }
            return doc.OuterXml;
        }

        /// <summary>The top-level object elements of a mini project, by id.</summary>
        internal static Dictionary<Guid, XmlElement> ReadObjects(string xml)
        {
            Dictionary<Guid, XmlElement> result = new Dictionary<Guid, XmlElement>();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == "object")
                {
                    result[new Guid(element.GetAttribute("id"))] = element;
                }
            }
            return result;
        }

        internal static Type ResolveType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            Type type = typeof(HmiObject).Assembly.GetType(typeName);
            if (type != null)
            {
                return type;
            }
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private static bool IsHandleList(ArrayList list)
        {
            foreach (object entry in list)
            {
                if (!(entry is HmiObjectHandle))
                {
                    return false;
                }
            }
            return true;
        }

        private static XmlElement WriteValue(XmlDocument doc, string elementName, string name, object value)
        {
            XmlElement element = doc.CreateElement(elementName);
            element.SetAttribute("name", name);
            string type;
            if (value is string)
            {
                type = "string";
                element.InnerText = (string)value;
            }
            else if (value is bool)
            {
                type = "bool";
                element.InnerText = XmlConvert.ToString((bool)value);
            }
            else if (value is int)
            {
                type = "int";
                element.InnerText = XmlConvert.ToString((int)value);
            }
            else if (value is DateTime)
            {
                type = "date";
                element.InnerText = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            else if (value is Guid)
            {
                type = "guid";
                element.InnerText = value.ToString();
            }
            else if (value is byte[])
            {
                type = "bytes";
                element.InnerText = Convert.ToBase64String((byte[])value);
            }
            else if (value is Image)
            {
                type = "image";
                using (MemoryStream stream = new MemoryStream())
                {
                    new Bitmap((Image)value).Save(stream, ImageFormat.Png);
                    element.InnerText = Convert.ToBase64String(stream.ToArray());
                }
            }
            else if (value is ArrayList && IsHandleList((ArrayList)value))
            {
                type = "handles";
                foreach (HmiObjectHandle handle in (ArrayList)value)
                {
                    XmlElement handleElement = doc.CreateElement("handle");
                    handleElement.SetAttribute("id", handle.Id.ToString());
                    handleElement.SetAttribute("type", handle.HmiType == null ? string.Empty : ((Type)handle.HmiType).FullName);
                    element.AppendChild(handleElement);
                }
            }
            else if (value is IDataObject)
            {
                type = "data";
                IDataObject dataObject = (IDataObject)value;
                foreach (string format in dataObject.GetFormats(false))
                {
                    XmlElement formatElement = WriteValue(doc, "format", format, dataObject.GetData(format, false));
                    if (formatElement != null)
                    {
                        element.AppendChild(formatElement);
                    }
                }
            }
            else
            {
                return null;
            }
            element.SetAttribute("type", type);
            return element;
        }

        private static object ReadValue(XmlElement element)
        {
            string text = element.InnerText;
            switch (element.GetAttribute("type"))
            {
                case "string":
                    return text;
                case "bool":
                    return XmlConvert.ToBoolean(text);
                case "int":
                    return XmlConvert.ToInt32(text);
                case "date":
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "guid":
                    return new Guid(text);
                case "bytes":
                    return Convert.FromBase64String(text);
                case "image":
                    using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
                    {
                        return new Bitmap(Image.FromStream(stream));
                    }
                case "handles":
                    ArrayList handles = new ArrayList();
                    foreach (XmlNode node in element.ChildNodes)
                    {
                        XmlElement handleElement = node as XmlElement;
                        if (handleElement != null)
                        {
                            handles.Add(new HmiObjectHandle(new Guid(handleElement.GetAttribute("id")), ResolveType(handleElement.GetAttribute("type"))));
                        }
                    }
                    return handles;
                case "data":
                    UtahDataObject dataObject = new UtahDataObject();
                    foreach (XmlNode node in element.ChildNodes)
                    {
                        XmlElement formatElement = node as XmlElement;
                        if (formatElement != null)
                        {
                            object value = ReadValue(formatElement);
                            string format = formatElement.GetAttribute("name");
                            if (value != null && format == value.GetType().FullName)
                            {
                                dataObject.SetData(value);
                            }
                            else if (value != null)
                            {
                                dataObject.SetData(format, value);
                            }
                        }
                    }
                    return dataObject;
                default:
                    return null;
            }
        }
    }
}
