using System;
using System.Collections;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Modules.ScreenModules;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// The headless owner of the libraries: opens, creates and converts libraries and owns the
    /// pane "Library".
    /// </summary>
    public class LibraryService : ILibraryService
    {
        #region Constants
        /// <summary>
        /// The project folder holding the links of the file libraries.
        /// </summary>
        internal const string LibraryLinksPath = "Library\\LibraryLinks\\";

        /// <summary>
        /// The link of the project library in the project.
        /// </summary>
        internal const string ProjectLibraryPath = "Library\\Project library";

        /// <summary>
        /// The property of a library item holding the type of a screen module.
        /// </summary>
        internal const string ModuleTypeProperty = "ModuleType";
        #endregion

        #region Fields
        private readonly IContext context;
        private LibraryPane pane;
        #endregion

        public LibraryService(IContext context)
        {
            this.context = context;
        }

        #region Properties
        /// <summary>
        /// The snap-in context.
        /// </summary>
        public IContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// The user's library folder.
        /// </summary>
        public string MyLibrariesPath
        {
            get { return GetLibraryPath(LibraryPath.LP_MyLibraries); }
        }
        #endregion

        #region Pane
        /// <summary>
        /// The pane "Library", created and registered with the toolbox service on the first call.
        /// </summary>
        public LibraryPane GetOrCreatePane()
        {
            if (pane == null)
            {
                ToolboxService toolboxService = context.GetService(typeof(IToolboxService)) as ToolboxService;
                pane = new LibraryPane(toolboxService, this, LibraryPane.PaneName);
                if (toolboxService != null)
                {
                    toolboxService.AddPane(pane);
                }
            }
            return pane;
        }

        /// <summary>
        /// The pane "Library"; null if it was not created.
        /// </summary>
        public LibraryPane GetProjectLibraryPane()
        {
            return pane;
        }
        #endregion

        #region Libraries
        /// <summary>
        /// Opens every library linked in the open project.
        /// </summary>
        public void OpenAllLibraries()
        {
            HmiContext project = ProjectContext;
            if (project == null)
            {
                return;
            }
            LibraryPane libraryPane = GetOrCreatePane();
            foreach (HmiLibraryLink link in GetLibraryLinks(project))
            {
                if (!IsOpen(libraryPane, link.PathName))
                {
                    libraryPane.AddLibrary(Library.LoadFromLibraryLink(link));
                }
            }
        }

        /// <summary>
        /// Opens a library file and links it into the project.
        /// </summary>
        public void OpenLibraryFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            LibraryPane libraryPane = GetOrCreatePane();
            if (IsOpen(libraryPane, fileName))
            {
                return;
            }
            libraryPane.AddLibrary(Library.LoadFromLibraryLink(CreateLink(fileName, null)));
        }

        /// <summary>
        /// Creates an empty library file, links it into the project and opens it.
        /// </summary>
        public void CreateNewFileLibrary(LibraryPane libraryPane, string fullFileName)
        {
            Library library = Library.LoadFromLibraryLink(CreateLink(fullFileName, HmiContext.CreateLibraryContext(ProjectContext)));
            library.Save();
            libraryPane.AddLibrary(library);
        }

        /// <summary>
        /// The project library if it is open in the pane, else null.
        /// </summary>
        public Library GetProjectLibrary()
        {
            if (pane != null)
            {
                foreach (Library library in pane.Libraries)
                {
                    if (library.LibraryType == LibraryTypes.Internal)
                    {
                        return library;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the project library in the pane, creating it in the project if missing.
        /// </summary>
        public Library CreateNewProjectLibrary(LibraryPane libraryPane)
        {
            HmiContext project = ProjectContext;
            if (project == null || libraryPane == null)
            {
                return null;
            }
            HmiLibraryLink link = project.GetObject(ProjectLibraryPath) as HmiLibraryLink;
            if (link == null)
            {
                HmiObject libraryFolder = project.GetObject(LibraryLinksPath);
                libraryFolder = libraryFolder != null ? project.GetObject(libraryFolder.Parent) : null;
                link = new HmiLibraryLink();
                link.Name = Path.GetFileName(ProjectLibraryPath);
                project.Add(link, libraryFolder != null ? libraryFolder.Handle : HmiObjectHandle.Empty);
            }
            if (link.LibraryContext == null)
            {
                link.LibraryContext = HmiContext.CreateLibraryContext(project);
            }
            Library library = Library.LoadFromLibraryLink(link);
            libraryPane.AddLibrary(library);
            return GetProjectLibrary();
        }

        /// <summary>
        /// Converts a library of an older format; it is Open afterwards (ConversionFailed on error).
        /// </summary>
        public void ConvertLibrary(ILibrary library)
        {
            Library convertible = library as Library;
            if (convertible != null)
            {
                convertible.Convert();
            }
        }

        /// <summary>
        /// Creates a library item from a toolbox data item in a category (null = the root) and
        /// returns its pane item.
        /// </summary>
        public LibraryPaneItem AddLibraryItem(Library library, SubCategory subCategory, ToolboxDataItem toolboxDataItem)
        {
            HmiContext store = library != null ? HmiContext.From(library.LibraryContext) : null;
            if (store == null || toolboxDataItem == null)
            {
                return null;
            }
            IDataObject data = toolboxDataItem.DataDescription;
            if (data != null && data.GetDataPresent("utah_root_objects") && !data.GetDataPresent("utah_mini_project"))
            {
                IFormatterService formatterService = context.GetService(typeof(IFormatterService)) as IFormatterService;
                IProjectMerger merger = formatterService != null ? formatterService.GetProjectMerger(store, data) : null;
                if (merger != null)
                {
                    merger.RenderMiniProject();
                    data = merger.DataObject;
                }
            }

            HmiLibraryItem item = new HmiLibraryItem();
            item.Name = string.IsNullOrEmpty(toolboxDataItem.DisplayName) ? toolboxDataItem.TypeName : toolboxDataItem.DisplayName;
            item.Creator = Environment.UserName;
            item.DateOfCreation = DateTime.UtcNow;
            item.DateOfLastChange = item.DateOfCreation;
            item.ItemType = toolboxDataItem.TypeName;
            item.SmallImage = toolboxDataItem.SmallImage;
            item.LargeImage = toolboxDataItem.LargeImage;
            item.Data = data;
            if (data != null && data.GetDataPresent(typeof(IHmiScreenModuleType).FullName))
            {
                item[ModuleTypeProperty] = data.GetData(typeof(IHmiScreenModuleType).FullName) as IHmiScreenModuleType;
            }
            HmiObjectHandle folder = subCategory != null ? subCategory.LibraryCategory.Handle : library.RootFolder.Handle;
            store.Add(item, folder);
            return library.GetPaneItem(item);
        }

        /// <summary>
        /// The user's library folder (LP_MyLibraries) or the installed one (LP_SystemLibraries).
        /// </summary>
        public string GetLibraryPath(LibraryPath libraryPath)
        {
            IConfiguration configuration = context.GetService(typeof(IConfiguration)) as IConfiguration;
            if (configuration == null)
            {
                return string.Empty;
            }
            if (libraryPath == LibraryPath.LP_MyLibraries)
            {
                return Path.Combine(configuration.GetSubdirectory("UserApplicationData"), "MyLibraries");
            }
            return Path.Combine(configuration.BaseDirectory, "Libraries");
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The context of the open project; null if no project is open.
        /// </summary>
        private HmiContext ProjectContext
        {
            get
            {
                IContext projectContext = context != null && context.Project != null ? context.Project.ProjectContext : null;
                return HmiContext.From(projectContext);
            }
        }

        /// <summary>
        /// True when the library file is open in the pane.
        /// </summary>
        private static bool IsOpen(LibraryPane libraryPane, string pathName)
        {
            foreach (Library library in libraryPane.Libraries)
            {
                if (!string.IsNullOrEmpty(pathName) && string.Compare(library.PathName, pathName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The library links of a project.
        /// </summary>
        internal static IList GetLibraryLinks(HmiContext project)
        {
            ArrayList links = new ArrayList();
            HmiObject folder = project.GetObject(LibraryLinksPath);
            if (folder != null)
            {
                foreach (HmiObject child in folder.Children)
                {
                    if (child is HmiLibraryLink)
                    {
                        links.Add(child);
                    }
                }
            }
            return links;
        }

        /// <summary>
        /// A link to a library file, added to the project's library links when a project is open.
        /// </summary>
        private HmiLibraryLink CreateLink(string fileName, IContext libraryContext)
        {
            HmiLibraryLink link = new HmiLibraryLink();
            link.Name = Path.GetFileNameWithoutExtension(Library.LocalPath(fileName));
            link.PathName = fileName;
            link.LibraryContext = libraryContext;
            HmiContext project = ProjectContext;
            HmiObject folder = project != null ? project.GetObject(LibraryLinksPath) : null;
            if (folder != null)
            {
                project.Add(link, folder.Handle);
            }
            return link;
        }
        #endregion
    }
}
