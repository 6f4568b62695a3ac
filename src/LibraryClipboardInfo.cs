using System.Collections;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Utils;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Describes the source of library data on the clipboard or in a drag (data format
    /// "utah_library_data"): either a category or an item (a library item or a toolbox item).
    /// Libraries and categories are identified by their hash codes, valid within one session.
    /// </summary>
    public class LibraryClipboardInfo
    {
        #region Fields
        private readonly bool containsCategory;
        private readonly string categoryPath = string.Empty;
        private readonly int libraryHashCode;
        private readonly int subCategoryHashCode;
        private readonly bool libraryReadOnly;
        private readonly bool wasDragDropData;
        private readonly bool isToolboxItem;
        private readonly ToolboxDataItem toolboxDataItem;
        private readonly int projectHashCode;
        private IDataObject libraryItemDataObject;
        private ICollection libraryItemCollection;
        #endregion

        #region Construction
        /// <summary>
        /// Category form: the category with the given path hash of the given library.
        /// </summary>
        public LibraryClipboardInfo(string categoryPath, Library library, bool wasDragDropData)
        {
            this.containsCategory = true;
            this.categoryPath = categoryPath != null ? categoryPath : string.Empty;
            this.wasDragDropData = wasDragDropData;
            if (library != null)
            {
                this.libraryHashCode = library.GetHashCode();
                this.libraryReadOnly = library.Readonly;
            }
            this.projectHashCode = CurrentProjectHashCode();
        }

        /// <summary>
        /// Item form: a toolbox data item from the given library and category; a null library
        /// marks an item of the toolbox.
        /// </summary>
        public LibraryClipboardInfo(ToolboxDataItem toolboxDataItem, string displayName, ILibrary library, ILibraryCategory category, bool wasDragDropData, bool isScreenModule)
        {
            this.toolboxDataItem = toolboxDataItem;
            this.wasDragDropData = wasDragDropData;
            this.isToolboxItem = library == null;
            if (library != null)
            {
                this.libraryHashCode = library.GetHashCode();
                this.libraryReadOnly = library.Readonly;
            }
            if (category != null)
            {
                this.subCategoryHashCode = category.GetHashCode();
            }
            this.projectHashCode = CurrentProjectHashCode();
        }
        #endregion

        #region Properties
        public bool ContainsCategory
        {
            get { return containsCategory; }
        }

        /// <summary>
        /// True when library items (not a toolbox item) are carried.
        /// </summary>
        public bool ContainsLibraryItem
        {
            get { return !containsCategory && !isToolboxItem && (libraryItemDataObject != null || SelectedObjectsCount > 0); }
        }

        public bool IsToolboxItem
        {
            get { return !containsCategory && isToolboxItem; }
        }

        /// <summary>
        /// The path of hash codes of the category ("library\category\...\").
        /// </summary>
        public string CategoryPath
        {
            get { return categoryPath; }
        }

        public int LibraryHashCode
        {
            get { return libraryHashCode; }
        }

        public int SubCategoryHashCode
        {
            get { return subCategoryHashCode; }
        }

        public bool LibraryReadOnly
        {
            get { return libraryReadOnly; }
        }

        public bool WasDragDropData
        {
            get { return wasDragDropData; }
        }

        public ToolboxDataItem ToolboxDataItem
        {
            get { return toolboxDataItem; }
        }

        /// <summary>
        /// The data object of a single library item.
        /// </summary>
        public IDataObject LibraryItemDataObject
        {
            get { return libraryItemDataObject; }
            set { libraryItemDataObject = value; }
        }

        /// <summary>
        /// The data objects of the selected library items (one per item).
        /// </summary>
        public ICollection LibraryItemCollection
        {
            get { return libraryItemCollection; }
            set { libraryItemCollection = value; }
        }

        public int SelectedObjectsCount
        {
            get { return libraryItemCollection != null ? libraryItemCollection.Count : 0; }
        }
        #endregion

        #region Comparison
        public bool IsSameLibrary(ILibrary library)
        {
            return library != null && !isToolboxItem && library.GetHashCode() == libraryHashCode;
        }

        public bool IsSameSubCategory(SubCategory subCategory)
        {
            return subCategory != null && subCategory.GetHashCode() == subCategoryHashCode;
        }

        /// <summary>
        /// True when the data was taken while the project now open was open.
        /// </summary>
        public bool IsSameProject()
        {
            return projectHashCode == CurrentProjectHashCode();
        }

        private static int CurrentProjectHashCode()
        {
            IContext context = HmiSimplifier.GetMainProjectContext();
            return context != null ? context.GetHashCode() : 0;
        }
        #endregion
    }
}
