// Plain stand-in of the host workbench: an HMI data context (service container, object store, managers).
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Project;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>
    /// A context: services (own ones first, then the parent provider's), the project, and a store of
    /// objects under an invisible root folder with one manager per HMI type. The project context and
    /// every library (one context per library file) are HmiContexts.
    /// </summary>
    public class HmiContext : IContext, IServiceContainer, IManagerHost
    {
        private readonly ServiceContainer services;
        private readonly IHmiProject project;
        private readonly HmiFolder rootFolder = new HmiFolder();
        private readonly Dictionary<Guid, HmiObject> objects = new Dictionary<Guid, HmiObject>();
        private readonly Dictionary<Type, HmiObjectManager> managers = new Dictionary<Type, HmiObjectManager>();

        /// <summary>
        /// A context whose parent provider yields an IContext shares that context's project;
        /// any other context makes its own project (not open yet).
        /// </summary>
        public HmiContext(IServiceProvider parentProvider)
        {
            services = new ServiceContainer(parentProvider);
            IContext parentContext = parentProvider == null ? null : parentProvider.GetService(typeof(IContext)) as IContext;
            project = parentContext != null ? parentContext.Project : null;
            if (project == null)
            {
                project = new HmiProject(this);
            }
            rootFolder.context = this;
            objects[rootFolder.id] = rootFolder;
        }

        /// <summary>The context of the open project; set by the host.</summary>
        public static IContext MainProjectContext { get; set; }

        public IHmiProject Project
        {
            get { return project; }
        }

        /// <summary>The invisible root of the object tree (the root category of a library).</summary>
        public HmiFolder RootFolder
        {
            get { return rootFolder; }
        }

        /// <summary>Set by every store change; Save resets it.</summary>
        public bool Modified { get; set; }

        /// <summary>The manager of an HMI type (a Type), created on demand; null for anything else.</summary>
        public IHmiObjects this[object hmiType]
        {
            get
            {
                Type type = hmiType as Type;
                return type == null ? null : GetManager(type);
            }
        }

        /// <summary>The HmiContext behind a context (the context itself or its IContext service).</summary>
        public static HmiContext From(IContext context)
        {
            HmiContext hmiContext = context as HmiContext;
            if (hmiContext == null && context != null)
            {
                hmiContext = context.GetService(typeof(IContext)) as HmiContext;
            }
            return hmiContext;
        }

        #region services

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IContext) || serviceType == typeof(IManagerHost)
                || serviceType == typeof(IServiceContainer) || serviceType == typeof(HmiContext))
            {
                return this;
            }
            return services.GetService(serviceType);
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            services.AddService(serviceType, serviceInstance);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            services.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            services.AddService(serviceType, callback);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            services.AddService(serviceType, callback, promote);
        }

        public void RemoveService(Type serviceType)
        {
            services.RemoveService(serviceType);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            services.RemoveService(serviceType, promote);
        }

        #endregion

        #region project

        /// <summary>Opens the project of this context: creates the folders "Library\LibraryLinks\".</summary>
        public HmiProject OpenProject()
        {
            using (HmiJournal.Suspend())
            {
                HmiFolder library = CreateFolder(HmiObjectHandle.Empty, "Library", FolderTypes.Standard);
                CreateFolder(library.Handle, "LibraryLinks", FolderTypes.Standard).SourceHmiType = TypeResolver.LibraryLink;
            }
            HmiProject hmiProject = (HmiProject)project;
            hmiProject.Open(rootFolder.id);
            return hmiProject;
        }

        /// <summary>Closes the project: deletes its objects.</summary>
        public void CloseProject()
        {
            using (HmiJournal.Suspend())
            {
                foreach (HmiObject child in rootFolder.Children)
                {
                    Remove(child);
                }
            }
            ((HmiProject)project).Close();
            Modified = false;
        }

        #endregion

        #region store

        /// <summary>Adds an object (with its subtree) under a parent; Empty or unknown parent = RootFolder.</summary>
        public HmiObject Add(HmiObject obj, HmiObjectHandle parent)
        {
            Insert(obj, GetObject(parent) ?? rootFolder, -1, false);
            return obj;
        }

        public HmiFolder CreateFolder(HmiObjectHandle parent, string name, FolderTypes folderType)
        {
            HmiFolder folder = new HmiFolder();
            folder.Name = name;
            folder.FolderType = folderType;
            return (HmiFolder)Add(folder, parent);
        }

        /// <summary>Creates an object of an HMI type (an HmiObject class with a public parameterless constructor).</summary>
        public HmiObject CreateObject(Type hmiType, HmiObjectHandle parent, string name)
        {
            HmiObject obj = (HmiObject)Activator.CreateInstance(hmiType);
            obj.Name = name;
            return Add(obj, parent);
        }

        /// <summary>The object of a handle, null if it is not (or no longer) in this context.</summary>
        public HmiObject GetObject(HmiObjectHandle handle)
        {
            HmiObject obj;
            objects.TryGetValue(handle.Id, out obj);
            return obj;
        }

        /// <summary>The object at a path of names below RootFolder, e.g. "Library\LibraryLinks\".</summary>
        public HmiObject GetObject(string path)
        {
            HmiObject current = rootFolder;
            foreach (string part in path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                HmiObject next = null;
                foreach (HmiObject child in current.children)
                {
                    if (string.Equals(child.name, part, StringComparison.OrdinalIgnoreCase))
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        internal HmiObjectManager GetManager(Type hmiType)
        {
            HmiObjectManager manager;
            if (!managers.TryGetValue(hmiType, out manager))
            {
                manager = new HmiObjectManager(this, hmiType);
                managers[hmiType] = manager;
            }
            return manager;
        }

        internal void Insert(HmiObject obj, HmiObject parent, int index, bool recreated)
        {
            if (index < 0 || index > parent.children.Count)
            {
                index = parent.children.Count;
            }
            obj.parent = parent;
            parent.children.Insert(index, obj);
            Register(obj);
            Modified = true;
            HmiJournal.Record(delegate { Remove(obj); });
            RaiseCreated(obj, recreated);
        }

        internal void Remove(HmiObject obj)
        {
            HmiObject parent = obj.parent;
            if (parent == null || obj.deleted)
            {
                return;
            }
            int index = parent.children.IndexOf(obj);
            parent.children.RemoveAt(index);
            Unregister(obj);
            Modified = true;
            HmiJournal.Record(delegate { Insert(obj, parent, index, true); });
            RaiseDeleted(obj);
        }

        internal void Rename(HmiObject obj, string name)
        {
            string oldName = obj.name;
            obj.name = name;
            Modified = true;
            HmiJournal.Record(delegate { Rename(obj, oldName); });
            GetManager(obj.GetType()).RaiseChanged(obj, "Name");
        }

        internal void Move(HmiObject obj, HmiObject newParent)
        {
            HmiObject oldParent = obj.parent;
            if (oldParent == null || obj.deleted)
            {
                return;
            }
            int oldIndex = oldParent.children.IndexOf(obj);
            MoveTo(obj, newParent, -1);
            HmiJournal.Record(delegate { MoveTo(obj, oldParent, oldIndex); });
        }

        internal void SetProperty(HmiObject obj, string property, object value)
        {
            object oldValue = obj[property];
            if (value == null)
            {
                obj.properties.Remove(property);
            }
            else
            {
                obj.properties[property] = value;
            }
            Modified = true;
            HmiJournal.Record(delegate { SetProperty(obj, property, oldValue); });
            GetManager(obj.GetType()).RaiseChanged(obj, property);
        }

        private void MoveTo(HmiObject obj, HmiObject newParent, int index)
        {
            obj.parent.children.Remove(obj);
            if (index < 0 || index > newParent.children.Count)
            {
                index = newParent.children.Count;
            }
            newParent.children.Insert(index, obj);
            obj.parent = newParent;
            Modified = true;
            GetManager(obj.GetType()).RaiseChanged(obj, "Parent");
        }

        private void Register(HmiObject obj)
        {
            obj.context = this;
            obj.deleted = false;
            objects[obj.id] = obj;
            foreach (HmiObject child in obj.children)
            {
                Register(child);
            }
        }

        private void Unregister(HmiObject obj)
        {
            foreach (HmiObject child in obj.children)
            {
                Unregister(child);
            }
            obj.deleted = true;
            objects.Remove(obj.id);
        }

        private void RaiseCreated(HmiObject obj, bool recreated)
        {
            GetManager(obj.GetType()).RaiseCreated(obj, recreated);
            foreach (HmiObject child in obj.children.ToArray())
            {
                RaiseCreated(child, recreated);
            }
        }

        private void RaiseDeleted(HmiObject obj)
        {
            foreach (HmiObject child in obj.children.ToArray())
            {
                RaiseDeleted(child);
            }
            GetManager(obj.GetType()).RaiseDeleted(obj);
        }

        private void RaiseLoaded(HmiObject obj)
        {
            GetManager(obj.GetType()).RaiseLoaded(obj);
            foreach (HmiObject child in obj.children.ToArray())
            {
                RaiseLoaded(child);
            }
        }

        #endregion

        #region library files

        /// <summary>An empty library data context; its RootFolder is the library's root category.</summary>
        public static HmiContext CreateLibraryContext(IContext projectContext)
        {
            return new HmiContext(projectContext);
        }

        /// <summary>A library data context read from a library file; raises ObjectLoadedEvent for every object.</summary>
        public static HmiContext LoadLibraryContext(IContext projectContext, string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(LocalPath(fileName));
            XmlElement rootElement = doc.DocumentElement["object"];
            HmiObject loaded = HmiXml.Read(rootElement, false);

            HmiContext context = new HmiContext(projectContext);
            HmiFolder root = context.rootFolder;
            context.objects.Remove(root.id);
            root.id = loaded.id;
            root.name = loaded.name;
            foreach (KeyValuePair<string, object> property in loaded.properties)
            {
                root.properties[property.Key] = property.Value;
            }
            foreach (HmiObject child in loaded.children)
            {
                child.parent = root;
                root.children.Add(child);
            }
            context.Register(root);
            context.RaiseLoaded(root);
            context.Modified = false;
            return context;
        }

        /// <summary>Writes the whole object tree to a library file (plain XML) and resets Modified.</summary>
        public void Save(string fileName)
        {
            string path = LocalPath(fileName);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement library = doc.CreateElement("library");
            library.SetAttribute("version", "1");
            doc.AppendChild(library);
            library.AppendChild(HmiXml.Write(doc, rootFolder));
            doc.Save(path);
            Modified = false;
        }

        private static string LocalPath(string fileName)
        {
            return Path.DirectorySeparatorChar == '\\' ? fileName : fileName.Replace('\\', Path.DirectorySeparatorChar);
        }

        #endregion
    }
}
