// Plain stand-in of the host workbench: the resource manager, reading the snap-ins' resource definition files.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Workbench;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>
    /// Builds frames, main-menu entries, context menus and menu items from the resource definition
    /// file a snap-in assembly embeds (manifest name ending "HostResources.xml"):
    /// &lt;HostResources&gt; with &lt;Frames&gt;&lt;Frame Name File Caption Dock Width Height/&gt;,
    /// &lt;MainMenu&gt;&lt;Menu Name&gt;&lt;MenuItem .../&gt;, &lt;ContextMenus&gt;&lt;ContextMenu Name&gt;&lt;MenuItem .../&gt;
    /// and &lt;MenuItems&gt;&lt;MenuItem Name CommandID Caption&gt; (nested MenuItems make a submenu).
    /// </summary>
    public class HostResourceManager : IResourceManager
    {
        /// <summary>The generic entries the host offers for every object: internal name, command ID, caption.</summary>
        private static readonly string[,] instanceEntries =
        {
            { "Copy", "Edit.Copy", "Copy" },
            { "Cut", "Edit.Cut", "Cut" },
            { "Paste", "Edit.Paste", "Paste" },
            { "Delete", "Edit.Delete", "Delete" },
            { "FlatCopy", "Edit.FlatCopy", "Flat copy" },
            { "Replace", "Edit.Replace", "Replace" },
            { "DoCrossReference", "Edit.CrossReference", "Cross-reference" },
            { "PrintViewMenuItem", "OnPrintViewID", "Print" },
        };

        private readonly IContext context;
        private readonly Hashtable definitions = new Hashtable();
        private readonly Hashtable frames = new Hashtable();

        public HostResourceManager(IContext context)
        {
            this.context = context;
        }

        public IContext Context
        {
            get { return context; }
        }

        /// <summary>Adds the main-menu entries of the snap-in's definition file to the workbench menus.</summary>
        public void CreateResource(IContext context, ISnapIn snapIn)
        {
            WorkbenchForm workbench = Workbench;
            XmlDocument doc = Definitions(snapIn.GetType());
            if (workbench == null || doc == null)
            {
                return;
            }
            foreach (XmlElement menu in doc.SelectNodes("/HostResources/MainMenu/Menu"))
            {
                foreach (XmlElement item in menu.SelectNodes("MenuItem"))
                {
                    workbench.AddMenuItem(menu.GetAttribute("Name"), item.GetAttribute("Caption"), item.GetAttribute("CommandID"));
                }
            }
        }

        /// <summary>Creates the frame defined for xmlFile (a DockFrame docked in the workbench), or null.</summary>
        public IResource CreateResource(string name, ResourceType resourceType, string xmlFile, Type type)
        {
            XmlDocument doc = Definitions(type);
            if (doc == null || resourceType != ResourceType.Frame)
            {
                return null;
            }
            foreach (XmlElement element in doc.SelectNodes("/HostResources/Frames/Frame"))
            {
                if (string.Equals(element.GetAttribute("File"), xmlFile, StringComparison.OrdinalIgnoreCase))
                {
                    DockStyle dock = (DockStyle)Enum.Parse(typeof(DockStyle), element.GetAttribute("Dock"));
                    Size size = new Size(XmlConvert.ToInt32(element.GetAttribute("Width")), XmlConvert.ToInt32(element.GetAttribute("Height")));
                    DockFrame frame = new DockFrame(name, element.GetAttribute("Caption"), dock, size, Workbench);
                    frames[Key(name, type)] = frame;
                    return frame;
                }
            }
            return null;
        }

        /// <summary>A new ContextMenuX for a context-menu name, a new MenuItemX for a menu-item name, else null.</summary>
        public object GetResource(string name, Type ownerType)
        {
            XmlDocument doc = Definitions(ownerType);
            if (doc == null)
            {
                return null;
            }
            foreach (XmlElement element in doc.SelectNodes("/HostResources/ContextMenus/ContextMenu"))
            {
                if (element.GetAttribute("Name") == name)
                {
                    ArrayList entries = new ArrayList();
                    foreach (XmlElement item in element.SelectNodes("MenuItem"))
                    {
                        entries.Add(CreateMenuItem(item));
                    }
                    return new ContextMenuX(context, entries);
                }
            }
            foreach (XmlElement element in doc.SelectNodes("/HostResources/MenuItems/MenuItem"))
            {
                if (element.GetAttribute("Name") == name)
                {
                    return CreateMenuItem(element);
                }
            }
            return null;
        }

        /// <summary>Adds the generic per-object entries (Edit commands and others) to the menu.</summary>
        public void CreateContextMenuForInstance(Type type, IContextMenuResource menu)
        {
            for (int i = 0; i < instanceEntries.GetLength(0); i++)
            {
                MenuItemX item = new MenuItemX();
                item.Name = instanceEntries[i, 0];
                item.CommandID = instanceEntries[i, 1];
                item.Caption = instanceEntries[i, 2];
                item.Context = context;
                menu.AddItem(item);
            }
        }

        /// <summary>Releases the frame created under this ID and owner type.</summary>
        public void ReleaseResource(string id, Type type)
        {
            string key = Key(id, type);
            IResource resource = frames[key] as IResource;
            if (resource != null)
            {
                frames.Remove(key);
                resource.Release();
            }
        }

        private WorkbenchForm Workbench
        {
            get { return context.GetService(typeof(IWorkbenchFrame)) as WorkbenchForm; }
        }

        private static string Key(string id, Type type)
        {
            return id + "|" + type.FullName;
        }

        private MenuItemX CreateMenuItem(XmlElement element)
        {
            MenuItemX item = new MenuItemX();
            item.CommandID = element.GetAttribute("CommandID");
            item.Name = element.HasAttribute("Name") ? element.GetAttribute("Name") : item.CommandID;
            item.ID = item.CommandID;
            item.Caption = element.GetAttribute("Caption");
            item.Context = context;
            foreach (XmlElement subElement in element.SelectNodes("MenuItem"))
            {
                item.SubItems.Add(CreateMenuItem(subElement));
            }
            return item;
        }

        /// <summary>The definition file embedded in the assembly of the owner type (read once per assembly).</summary>
        private XmlDocument Definitions(Type ownerType)
        {
            Assembly assembly = ownerType.Assembly;
            if (definitions.Contains(assembly))
            {
                return (XmlDocument)definitions[assembly];
            }
            XmlDocument doc = null;
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.EndsWith("HostResources.xml", StringComparison.Ordinal))
                {
                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        doc = new XmlDocument();
                        doc.Load(stream);
                    }
                    break;
                }
            }
            definitions[assembly] = doc;
            return doc;
        }
    }
}
