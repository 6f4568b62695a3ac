/*
 * Wraps one library link. On construction it reuses the link's already open data context, or reads
 * the file's version attribute and loads the file, which leaves the library Open, Convertable or
 * Invalid. It then subscribes to the folder and item managers of that context and turns their
 * created, deleted and changed notifications into LibraryCategoryChanged and LibraryItemChanged
 * events. Category and pane-item wrappers are cached by object id, so each folder or library item
 * maps to one wrapper, and deletions evict them. Save and ExportAs write the context to a file and
 * then stamp a version attribute into it; Close and Dispose unsubscribe from the context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Utils;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// A library: one library file (*.wlf) opened as its own data context, linked into the project
    /// through an ILibraryLink. The project library is a link without a file (LibraryType Internal).
    /// </summary>
    public class Library : ILibrary, IDisposable
    {
        #region Constants
        /// <summary>
        /// The file format written by Save.
        /// </summary>
        internal static readonly UtahVersion CurrentVersion = new UtahVersion(1, 2, 0, "Library format 2008");

        /// <summary>
        /// The older file formats a library can be exported to (and converted from).
        /// </summary>
        private static readonly UtahVersion[] exportableVersions = { new UtahVersion(1, 1, 0, "Library format 2007") };

        /// <summary>
        /// Name of the root-element attribute holding the file format; ReadState reads it and
        /// WriteVersion writes it.
        /// </summary>
        private const string VersionAttribute = "version";
        #endregion

        #region Fields
        private readonly LibraryTypes libraryType;
        private readonly ILibraryLink libraryLink;
        /// <summary>
        /// Context the library data is loaded against; kept so Convert can load the file later.
        /// </summary>
        private readonly IContext projectContext;
        /// <summary>
        /// The library's data context; stays null for an Invalid library and for a Convertable one
        /// until Convert succeeds.
        /// </summary>
        private HmiContext store;
        private LibraryStates state;
        /// <summary>
        /// Defaults to the UI culture of the thread that creates the library.
        /// </summary>
        private string culture = Thread.CurrentThread.CurrentUICulture.Name;
        private LibraryPane pane;
        /// <summary>
        /// Event sources of the store's folder and item managers; non-null only while attached,
        /// which Attach and Detach use as their guard.
        /// </summary>
        private IHmiObjectManagerEvents folderEvents;
        private IHmiObjectManagerEvents itemEvents;
        /// <summary>
        /// Caches keyed by object id so each folder or library item gets one wrapper;
        /// OnFolderDeleted and OnItemDeleted evict entries.
        /// </summary>
        private readonly Dictionary<Guid, SubCategory> categories = new Dictionary<Guid, SubCategory>();
        private readonly Dictionary<Guid, LibraryPaneItem> paneItems = new Dictionary<Guid, LibraryPaneItem>();
        #endregion

        #region Events
        public event LibraryCategoryChangedEventHandler LibraryCategoryChanged;
        public event LibraryItemChangedEventHandler LibraryItemChanged;
        #endregion

        #region Construction
        /// <summary>
        /// Wraps a link; opens the library data from the link's context or from its file.
        /// </summary>
        private Library(ILibraryLink link, IContext projectContext, bool keepContext)
        {
            this.libraryLink = link;
            this.projectContext = projectContext;
            // A link without a path is the project library; any path, even one whose file fails to
            // load, makes it a File library.
            this.libraryType = string.IsNullOrEmpty(link.PathName) ? LibraryTypes.Internal : LibraryTypes.File;

            // An already open context on the link is reused and counts as Open without checking
            // the file version.
            store = HmiContext.From(link.LibraryContext);
            if (store != null)
            {
                state = LibraryStates.Open;
            }
            else
            {
                // Otherwise the state comes from the file's version attribute; only the current
                // format is loaded here, an older one waits for Convert.
                state = ReadState(link.PathName);
                if (state == LibraryStates.Open)
                {
                    try
                    {
                        store = HmiContext.LoadLibraryContext(projectContext, link.PathName);
                        HmiLibraryLink hmiLink = link as HmiLibraryLink;
                        // With keepContext the loaded context is stored back on the link, so a
                        // later wrapper of the same link reuses it through the branch above;
                        // LoadAllLibraries passes false.
                        if (keepContext && hmiLink != null)
                        {
                            hmiLink.LibraryContext = store;
                        }
                    }
                    catch (Exception e)
                    {
                        // A load failure is logged and leaves store null, so Readonly is true and
                        // the counting and listing members return empty results.
                        LibraryConstants.LogMessageWarning("Library : cannot load " + link.PathName, this, e);
                        state = LibraryStates.Invalid;
                    }
                }
            }
            // Attach does nothing while store is null, so Invalid and unconverted libraries raise
            // no events.
            Attach();
        }

        /// <summary>
        /// The library of a link (e.g. a link re-created by undo).
        /// </summary>
        public static Library LoadFromLibraryLink(ILibraryLink link)
        {
            IHmiObject linkObject = link as IHmiObject;
            // The link's own context is preferred; a link not attached to a context falls back to
            // the main project context.
            IContext context = linkObject != null && linkObject.Context != null ? linkObject.Context : HmiSimplifier.GetMainProjectContext();
            return new Library(link, context, true);
        }

        /// <summary>
        /// All libraries of the project of the given context (the project library first); the
        /// caller disposes them.
        /// </summary>
        public static ICollection LoadAllLibraries(IContext context)
        {
            ArrayList libraries = new ArrayList();
            // A null context, or one without a project, yields an empty list.
            IContext projectContext = context != null && context.Project != null ? context.Project.ProjectContext : null;
            HmiContext project = HmiContext.From(projectContext);
            if (project == null)
            {
                return libraries;
            }
            // The project library sits at a fixed path in the project and is added first when
            // present.
            HmiLibraryLink projectLibraryLink = project.GetObject(LibraryService.ProjectLibraryPath) as HmiLibraryLink;
            if (projectLibraryLink != null)
            {
                libraries.Add(new Library(projectLibraryLink, projectContext, false));
            }
            foreach (HmiLibraryLink link in LibraryService.GetLibraryLinks(project))
            {
                libraries.Add(new Library(link, projectContext, false));
            }
            return libraries;
        }
        #endregion

        #region Properties
        public string DisplayName
        {
            get
            {
                // The project library shows the link name; a file library shows the file name
                // without folder or extension, e.g. Libs\Pumps.wlf gives Pumps.
                if (libraryType == LibraryTypes.Internal)
                {
                    return libraryLink.Name;
                }
                return Path.GetFileNameWithoutExtension(LocalPath(libraryLink.PathName));
            }
        }

        public string PathName
        {
            // Never null, so callers can test or measure it without a check.
            get { return libraryLink.PathName != null ? libraryLink.PathName : string.Empty; }
        }

        public IContext LibraryContext
        {
            get { return store; }
        }

        public ILibraryLink LibraryLink
        {
            get { return libraryLink; }
        }

        public LibraryTypes LibraryType
        {
            get { return libraryType; }
        }

        public LibraryStates State
        {
            get { return state; }
        }

        public bool Convertible
        {
            get { return state == LibraryStates.Convertable; }
        }

        /// <summary>
        /// True when the library cannot be changed: not open, or its file is write-protected.
        /// </summary>
        public bool Readonly
        {
            get
            {
                // Anything not Open, or Open with no context, counts as read-only.
                if (state != LibraryStates.Open || store == null)
                {
                    return true;
                }
                if (libraryType == LibraryTypes.Internal)
                {
                    return false;
                }
                string path = LocalPath(PathName);
                // A missing file is not read-only here; only an existing file with the ReadOnly
                // attribute is.
                return File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
            }
        }

        /// <summary>
        /// True when a file library has unsaved changes.
        /// </summary>
        public bool Modified
        {
            // Always false for the project library, which Save never writes to a file.
            get { return libraryType != LibraryTypes.Internal && store != null && store.Modified; }
        }

        /// <summary>
        /// The UI culture the display names follow.
        /// </summary>
        public string Culture
        {
            get { return culture; }
            // Null is stored as an empty string.
            set { culture = value != null ? value : string.Empty; }
        }

        /// <summary>
        /// The top-level categories.
        /// </summary>
        public ICollection SubCategories
        {
            // A fresh empty list when nothing is loaded; otherwise only the root's direct children
            // that are SubCategory folders.
            get { return store == null ? new ArrayList() : GetSubCategories(store.RootFolder.Handle); }
        }

        /// <summary>
        /// The pane the library is shown in (set by LibraryPane.AddLibrary).
        /// </summary>
        internal LibraryPane Pane
        {
            get { return pane; }
            set { pane = value; }
        }

        /// <summary>
        /// The root category folder.
        /// </summary>
        internal HmiFolder RootFolder
        {
            get { return store != null ? store.RootFolder : null; }
        }
        #endregion

        #region Save / close / export
        /// <summary>
        /// Writes a file library in the current format.
        /// </summary>
        public void Save()
        {
            // Readonly also covers every state other than Open, so store is non-null past this
            // check.
            if (libraryType == LibraryTypes.Internal || Readonly)
            {
                return;
            }
            store.Save(PathName);
            // The version stamp comes after the store has saved, because WriteVersion reloads the
            // written file from disk and rewrites it.
            WriteVersion(PathName, CurrentVersion);
        }

        /// <summary>
        /// Closes the library: removes it from the pane and, for a file library, its link from the
        /// project. The project library stays in the project.
        /// </summary>
        public void Close()
        {
            LibraryPane libraryPane = pane;
            if (libraryPane != null)
            {
                // The library leaves its pane before its store events are unsubscribed.
                libraryPane.RemoveLibrary(this);
            }
            Detach();
            HmiLibraryLink hmiLink = libraryLink as HmiLibraryLink;
            if (libraryType == LibraryTypes.File && hmiLink != null)
            {
                // Clearing the link's context means a later LoadFromLibraryLink of this link loads
                // the file afresh instead of reusing this context.
                hmiLink.LibraryContext = null;
                // Only a link still in a context and not already deleted is deleted, so a second
                // Close does not delete it again.
                if (hmiLink.Context != null && !hmiLink.Deleted)
                {
                    hmiLink.Delete();
                }
            }
        }

        /// <summary>
        /// Releases a library loaded by LoadAllLibraries.
        /// </summary>
        public void Dispose()
        {
            // Only unsubscribes; the link, the pane and the context are left as they are.
            Detach();
        }

        public UtahVersion[] GetExportableVersions()
        {
            // The project library and any library that is not Open cannot be exported and get an
            // empty array.
            if (libraryType == LibraryTypes.Internal || state != LibraryStates.Open)
            {
                return new UtahVersion[0];
            }
            // A clone, so callers cannot change the shared static array.
            return (UtahVersion[])exportableVersions.Clone();
        }

        /// <summary>
        /// Writes a copy of the library in the file format of the given version.
        /// </summary>
        public void ExportAs(string fileName, UtahVersion version)
        {
            if (store == null)
            {
                return;
            }
            // The Modified flag is saved before writing to the other file and restored after, so
            // exporting leaves the library's unsaved-change status as it was.
            bool modified = store.Modified;
            store.Save(fileName);
            store.Modified = modified;
            // The copy is stamped with the requested version rather than CurrentVersion.
            WriteVersion(fileName, version);
        }

        /// <summary>
        /// Opens a library of an older format (Convertable); it is Open afterwards, or
        /// ConversionFailed.
        /// </summary>
        internal void Convert()
        {
            // Only a Convertable library is converted; in any other state this returns without
            // change.
            if (state != LibraryStates.Convertable)
            {
                return;
            }
            try
            {
                // The older-format file is loaded as a context and put on the link, so other
                // wrappers of the link find it open.
                store = HmiContext.LoadLibraryContext(projectContext, PathName);
                HmiLibraryLink hmiLink = libraryLink as HmiLibraryLink;
                if (hmiLink != null)
                {
                    hmiLink.LibraryContext = store;
                }
                // Marked modified so the library counts as having unsaved changes until Save
                // writes it in the current format.
                store.Modified = true;
                state = LibraryStates.Open;
                // Events start only now, since the constructor's Attach found no store.
                Attach();
            }
            catch (Exception e)
            {
                LibraryConstants.LogMessageWarning("Library.Convert : " + PathName, this, e);
                // ConversionFailed is not Open, so Readonly keeps treating the library as
                // read-only.
                state = LibraryStates.ConversionFailed;
            }
        }

        /// <summary>
        /// Open for the current format, Convertable for an older one, Invalid for a missing file
        /// or a newer format.
        /// </summary>
        private static LibraryStates ReadState(string pathName)
        {
            string path = LocalPath(pathName);
            if (!File.Exists(path))
            {
                return LibraryStates.Invalid;
            }
            try
            {
                using (XmlReader reader = XmlReader.Create(path))
                {
                    // MoveToContent positions the reader on the root element, so GetAttribute
                    // reads the root's version attribute.
                    reader.MoveToContent();
                    Version version;
                    // A missing or unparsable version attribute is taken as the current format,
                    // i.e. Open.
                    if (!Version.TryParse(reader.GetAttribute(VersionAttribute), out version))
                    {
                        return LibraryStates.Open;
                    }
                    // The stamp is compared with the current version's text parsed as a Version;
                    // e.g. if that is 1.2.0, a file at 1.1.0 gives Convertable and one at 1.3.0
                    // gives Invalid, and a stamp of 1.2 sorts below 1.2.0 because Version compares
                    // the unset build part as lower.
                    int compared = version.CompareTo(new Version(CurrentVersion.ToString(true, true, true)));
                    if (compared < 0)
                    {
                        return LibraryStates.Convertable;
                    }
                    return compared == 0 ? LibraryStates.Open : LibraryStates.Invalid;
                }
            }
            catch (Exception e)
            {
                // Any read or parse error, such as malformed XML, is logged and treated as
                // Invalid.
                LibraryConstants.LogMessageWarning("Library.ReadState : " + pathName, null, e);
                return LibraryStates.Invalid;
            }
        }

        /// <summary>
        /// Stamps the file format into a written library file and creates its companion log file
        /// "&lt;name&gt;_log.LDF" beside it.
        /// </summary>
        private static void WriteVersion(string fileName, UtahVersion version)
        {
            string path = LocalPath(fileName);
            XmlDocument document = new XmlDocument();
            // Reloads the file just written and sets the version on its root element, so the
            // library file must be XML with a root element.
            document.Load(path);
            document.DocumentElement.SetAttribute(VersionAttribute, version.ToString(true, true, true));
            document.Save(path);
            // The log file sits in the same folder, e.g. Pumps.wlf gets Pumps_log.LDF; an existing
            // log file is left untouched.
            string logFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileNameWithoutExtension(path) + "_log.LDF");
            if (!File.Exists(logFile))
            {
                File.WriteAllText(logFile, string.Empty);
            }
        }

        internal static string LocalPath(string fileName)
        {
            if (fileName == null)
            {
                return string.Empty;
            }
            // Where the separator is not a backslash, stored backslashes are converted, e.g.
            // Libs\Pumps.wlf becomes Libs/Pumps.wlf; null becomes empty, which File.Exists reports
            // as missing.
            return Path.DirectorySeparatorChar == '\\' ? fileName : fileName.Replace('\\', Path.DirectorySeparatorChar);
        }
        #endregion

        #region Categories and items
        public ILibraryCategory CreateCategory(string name, SubCategory parent)
        {
            if (store == null)
            {
                return null;
            }
            // A null parent creates the category at the root.
            HmiObjectHandle parentHandle = parent != null ? parent.LibraryCategory.Handle : store.RootFolder.Handle;
            string uniqueName = name;
            // Appends a counter from 2 until no sibling category matches case-insensitively; e.g.
            // with Pumps and Pumps (2) present, a new Pumps becomes Pumps (3).
            for (int i = 2; ContainsCategory(parentHandle, uniqueName); i++)
            {
                uniqueName = name + " (" + i + ")";
            }
            // Goes through the same cache as the folder events, so both see one wrapper per
            // folder.
            return GetCategory(store.CreateFolder(parentHandle, uniqueName, FolderTypes.SubCategory));
        }

        /// <summary>
        /// The pane items of a category (null = the root) from index first on, at most count.
        /// </summary>
        public IList GetPaneItems(SubCategory subCategory, int first, int count)
        {
            ArrayList result = new ArrayList();
            // Null means the root; a category whose folder is not an HmiObject, or an unloaded
            // library, gives an empty list.
            HmiObject folder = subCategory != null ? subCategory.LibraryCategory as HmiObject : RootFolder;
            if (folder == null)
            {
                return result;
            }
            // index counts only library items, not subfolders, so first and count page through
            // items alone; e.g. first 2 and count 3 over six items return the third to fifth.
            int index = 0;
            foreach (HmiObject child in folder.Children)
            {
                HmiLibraryItem item = child as HmiLibraryItem;
                if (item == null)
                {
                    continue;
                }
                if (index >= first && result.Count < count)
                {
                    result.Add(GetPaneItem(item));
                }
                index++;
            }
            return result;
        }

        public int GetItemCount(bool recursive)
        {
            return store == null ? 0 : GetItemCount(store.RootFolder.Handle, recursive);
        }

        public int GetSubCategoryCount(bool recursive)
        {
            return store == null ? 0 : GetSubCategoryCount(store.RootFolder.Handle, recursive);
        }

        internal int GetItemCount(HmiObjectHandle folderHandle, bool recursive)
        {
            int count = 0;
            foreach (HmiObject child in GetChildren(folderHandle))
            {
                if (child is HmiLibraryItem)
                {
                    count++;
                }
                else if (recursive && IsCategory(child))
                {
                    count += GetItemCount(child.Handle, true);
                }
            }
            return count;
        }

        internal int GetSubCategoryCount(HmiObjectHandle folderHandle, bool recursive)
        {
            int count = 0;
            foreach (HmiObject child in GetChildren(folderHandle))
            {
                if (IsCategory(child))
                {
                    count++;
                    // E.g. a root with categories A and B, where A holds C, gives 2 flat and 3
                    // recursive.
                    if (recursive)
                    {
                        count += GetSubCategoryCount(child.Handle, true);
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// The categories directly below a folder.
        /// </summary>
        internal ICollection GetSubCategories(HmiObjectHandle folderHandle)
        {
            ArrayList result = new ArrayList();
            foreach (HmiObject child in GetChildren(folderHandle))
            {
                if (IsCategory(child))
                {
                    result.Add(GetCategory((IHmiFolder)child));
                }
            }
            return result;
        }

        /// <summary>
        /// The one SubCategory of a folder; null for the root folder or no folder.
        /// </summary>
        internal SubCategory GetCategory(IHmiFolder folder)
        {
            // The root folder has no wrapper; null stands for the root throughout this class.
            if (folder == null || store == null || folder == store.RootFolder)
            {
                return null;
            }
            SubCategory category;
            Guid id = folder.Handle.Id;
            if (!categories.TryGetValue(id, out category))
            {
                category = new SubCategory(folder, this);
                categories[id] = category;
            }
            return category;
        }

        /// <summary>
        /// The one pane item of a library item.
        /// </summary>
        internal LibraryPaneItem GetPaneItem(HmiLibraryItem item)
        {
            LibraryPaneItem paneItem;
            if (!paneItems.TryGetValue(item.Id, out paneItem))
            {
                // The wrapper takes the pane set at its first request; a later change of Pane does
                // not update items already cached.
                paneItem = new LibraryPaneItem(pane, this, item);
                paneItems[item.Id] = paneItem;
            }
            return paneItem;
        }

        /// <summary>
        /// The category holding an object of this library; null for the root.
        /// </summary>
        internal SubCategory GetParentCategory(IHmiObject hmiObject)
        {
            HmiObject obj = hmiObject as HmiObject;
            // Looks up the parent handle in the store; a parent that is the root or not a folder
            // gives null.
            return obj != null && store != null ? GetCategory(store.GetObject(obj.Parent) as IHmiFolder) : null;
        }

        private IList GetChildren(HmiObjectHandle folderHandle)
        {
            HmiObject folder = store != null ? store.GetObject(folderHandle) : null;
            // A missing store or folder gives an empty list rather than null, so the loops over
            // children need no check.
            return folder != null ? folder.Children : new ArrayList();
        }

        private bool ContainsCategory(HmiObjectHandle folderHandle, string name)
        {
            foreach (HmiObject child in GetChildren(folderHandle))
            {
                // Case-insensitive, so Pumps and PUMPS count as the same name.
                if (IsCategory(child) && string.Compare(child.Name, name, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsCategory(object obj)
        {
            HmiFolder folder = obj as HmiFolder;
            // Only folders of type SubCategory are categories; null and any other object are not.
            return folder != null && folder.FolderType == FolderTypes.SubCategory;
        }
        #endregion

        #region Store events
        private void Attach()
        {
            // No store, or already attached, does nothing, so Convert can call it again without
            // doubling handlers.
            if (store == null || folderEvents != null)
            {
                return;
            }
            folderEvents = store[TypeResolver.Folder] as IHmiObjectManagerEvents;
            itemEvents = store[TypeResolver.LibraryItem] as IHmiObjectManagerEvents;
            folderEvents.ObjectCreatedEvent += new HmiObjectEventHandler(OnFolderCreated);
            folderEvents.ObjectDeletedEvent += new HmiObjectEventHandler(OnFolderDeleted);
            folderEvents.ObjectChangedEvent += new ObjectChangedEventHandler(OnFolderChanged);
            itemEvents.ObjectCreatedEvent += new HmiObjectEventHandler(OnItemCreated);
            itemEvents.ObjectDeletedEvent += new HmiObjectEventHandler(OnItemDeleted);
            itemEvents.ObjectChangedEvent += new ObjectChangedEventHandler(OnItemChanged);
        }

        private void Detach()
        {
            if (folderEvents == null)
            {
                return;
            }
            // Removing new delegate instances works because delegates for the same method and
            // target compare equal.
            folderEvents.ObjectCreatedEvent -= new HmiObjectEventHandler(OnFolderCreated);
            folderEvents.ObjectDeletedEvent -= new HmiObjectEventHandler(OnFolderDeleted);
            folderEvents.ObjectChangedEvent -= new ObjectChangedEventHandler(OnFolderChanged);
            itemEvents.ObjectCreatedEvent -= new HmiObjectEventHandler(OnItemCreated);
            itemEvents.ObjectDeletedEvent -= new HmiObjectEventHandler(OnItemDeleted);
            itemEvents.ObjectChangedEvent -= new ObjectChangedEventHandler(OnItemChanged);
            // Clearing the fields lets a later Attach subscribe again.
            folderEvents = null;
            itemEvents = null;
        }

        private void OnFolderCreated(object sender, HmiObjectEventArgs e)
        {
            HmiFolder folder = e.Object as HmiFolder;
            if (!IsCategory(folder))
            {
                return;
            }
            ObjectCreatedEventArgs created = e as ObjectCreatedEventArgs;
            // A re-created folder is reported as Insert, a newly made one as AddSubCategory; a
            // null parent category means the root.
            LibraryChangeTypes changeType = created != null && created.Recreated ? LibraryChangeTypes.Insert : LibraryChangeTypes.AddSubCategory;
            RaiseCategoryChanged(changeType, GetCategory(folder), GetParentCategory(folder));
        }

        private void OnFolderDeleted(object sender, HmiObjectEventArgs e)
        {
            HmiFolder folder = e.Object as HmiFolder;
            SubCategory category;
            // Only folders with a cached wrapper are reported; a category that was never wrapped
            // raises nothing.
            if (folder == null || !categories.TryGetValue(folder.Id, out category))
            {
                return;
            }
            categories.Remove(folder.Id);
            // No parent is passed for a removal.
            RaiseCategoryChanged(LibraryChangeTypes.RemoveSubCategory, category, null);
        }

        private void OnFolderChanged(object sender, ObjectChangedEventArgs e)
        {
            HmiFolder folder = e.Object as HmiFolder;
            if (!IsCategory(folder))
            {
                return;
            }
            SubCategory category = GetCategory(folder);
            // A rename refreshes the category itself and then tells listeners; a move is sent as a
            // removal followed by an insert under the new parent; other property changes raise
            // nothing.
            if (e.PropertyName == "Name")
            {
                category.RaiseChanged(LibraryChangeTypes.Refreshed);
                RaiseCategoryChanged(LibraryChangeTypes.Update, category, GetParentCategory(folder));
            }
            else if (e.PropertyName == "Parent")
            {
                RaiseCategoryChanged(LibraryChangeTypes.RemoveSubCategory, category, null);
                RaiseCategoryChanged(LibraryChangeTypes.Insert, category, GetParentCategory(folder));
            }
        }

        private void OnItemCreated(object sender, HmiObjectEventArgs e)
        {
            // An object that is not an HmiLibraryItem arrives as null and RaiseItemChanged drops
            // it.
            RaiseItemChanged(LibraryChangeTypes.InsertItem, e.Object as HmiLibraryItem);
        }

        private void OnItemDeleted(object sender, HmiObjectEventArgs e)
        {
            HmiLibraryItem item = e.Object as HmiLibraryItem;
            if (item != null)
            {
                // The cached pane item is dropped before listeners hear of the deletion, so an
                // item that comes back with the same id gets a fresh wrapper.
                paneItems.Remove(item.Id);
            }
            RaiseItemChanged(LibraryChangeTypes.RemoveItem, item);
        }

        private void OnItemChanged(object sender, ObjectChangedEventArgs e)
        {
            HmiLibraryItem item = e.Object as HmiLibraryItem;
            LibraryPaneItem paneItem;
            if (item != null && paneItems.TryGetValue(item.Id, out paneItem))
            {
                // Only items already wrapped are refreshed; the event goes out either way.
                paneItem.Refresh();
            }
            RaiseItemChanged(LibraryChangeTypes.Update, item);
        }

        private void RaiseCategoryChanged(LibraryChangeTypes changeType, SubCategory category, SubCategory parent)
        {
            if (LibraryCategoryChanged != null)
            {
                // The parent is null for the root and for removals.
                LibraryCategoryChanged(this, new LibraryCategoryChangedEventArgs(changeType, this, category, parent, null));
            }
        }

        private void RaiseItemChanged(LibraryChangeTypes changeType, HmiLibraryItem item)
        {
            // A null item is never reported.
            if (item != null && LibraryItemChanged != null)
            {
                LibraryItemChanged(this, new LibraryItemChangedEventArgs(changeType, this, item));
            }
        }
        #endregion

        #region Report
        /// <summary>
        /// The report element of the library; item images are written into imagePath when given.
        /// </summary>
        public XmlElement GetXMLDescription(XmlDocument document, string imagePath)
        {
            // Type and State are written as enum names; an unloaded library gets only these
            // attributes and no content.
            XmlElement element = document.CreateElement("Library");
            element.SetAttribute("DisplayName", DisplayName);
            element.SetAttribute("Path", PathName);
            element.SetAttribute("Type", libraryType.ToString());
            element.SetAttribute("State", state.ToString());
            if (store != null)
            {
                AppendContent(element, store.RootFolder, imagePath);
            }
            return element;
        }

        private void AppendContent(XmlElement parent, HmiObject folder, string imagePath)
        {
            XmlDocument document = parent.OwnerDocument;
            // Walks the folder tree depth-first in child order: items become Item elements,
            // SubCategory folders become nested Category elements, other children are skipped.
            foreach (HmiObject child in folder.Children)
            {
                HmiLibraryItem item = child as HmiLibraryItem;
                if (item != null)
                {
                    XmlElement itemElement = document.CreateElement("Item");
                    itemElement.SetAttribute("DisplayName", item.Name);
                    itemElement.SetAttribute("Creator", item.Creator != null ? item.Creator : string.Empty);
                    // Dates are converted to local time and written in the current culture's
                    // default format.
                    itemElement.SetAttribute("CreationDate", item.DateOfCreation.ToLocalTime().ToString());
                    itemElement.SetAttribute("ModificationDate", item.DateOfLastChange.ToLocalTime().ToString());
                    itemElement.SetAttribute("Comment", item.Comment != null ? item.Comment : string.Empty);
                    itemElement.SetAttribute("Type", item.ItemType != null ? item.ItemType : string.Empty);
                    if (!string.IsNullOrEmpty(imagePath) && item.LargeImage != null)
                    {
                        // Image files are named after the item id, so names do not collide within
                        // one image folder.
                        string imageFile = item.Id.ToString() + ".png";
                        try
                        {
                            // The folder is created as needed; if writing an image fails, this is
                            // logged and the item element is still added, without an Image
                            // attribute.
                            Directory.CreateDirectory(LocalPath(imagePath));
                            item.LargeImage.Save(Path.Combine(LocalPath(imagePath), imageFile), ImageFormat.Png);
                            itemElement.SetAttribute("Image", imageFile);
                        }
                        catch (Exception e)
                        {
                            LibraryConstants.LogMessageWarning("Library.GetXMLDescription : image of " + item.Name, this, e);
                        }
                    }
                    parent.AppendChild(itemElement);
                }
                else if (IsCategory(child))
                {
                    XmlElement categoryElement = document.CreateElement("Category");
                    categoryElement.SetAttribute("Name", child.Name);
                    // Children are filled in before the category is appended to its parent.
                    AppendContent(categoryElement, child, imagePath);
                    parent.AppendChild(categoryElement);
                }
            }
        }
        #endregion
    }
}
