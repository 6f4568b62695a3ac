using System.Collections;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// A category of a library: wraps one folder (FolderTypes.SubCategory) of the library data.
    /// The library hands out one instance per folder; every wrapper of the same folder has the
    /// same hash code.
    /// </summary>
    public class SubCategory : ILibraryCategory
    {
        #region Fields
        private readonly IHmiFolder folder;
        private readonly Library library;
        #endregion

        /// <summary>
        /// Raised with Refreshed when the name of the category changed.
        /// </summary>
        public event LibraryCategoryChangedEventHandler Changed;

        public SubCategory(IHmiFolder folder, Library library)
        {
            this.folder = folder;
            this.library = library;
        }

        #region Properties
        public string Name
        {
            get { return folder.Name; }
        }

        /// <summary>
        /// The name shown; setting it renames the folder unless the name is empty or already
        /// used by a sibling category.
        /// </summary>
        public string DisplayName
        {
            get { return folder.Name; }
            set
            {
                HmiFolder hmiFolder = folder as HmiFolder;
                if (hmiFolder == null || value == null || value.Trim().Length == 0 || value == hmiFolder.Name)
                {
                    return;
                }
                foreach (SubCategory sibling in library.GetSubCategories(folder.Parent))
                {
                    if (sibling != this && string.Compare(sibling.Name, value, true) == 0)
                    {
                        return;
                    }
                }
                hmiFolder.Name = value;
            }
        }

        public Library Library
        {
            get { return library; }
        }

        ILibrary ILibraryCategory.Library
        {
            get { return library; }
        }

        /// <summary>
        /// The folder of the library data.
        /// </summary>
        public IHmiFolder LibraryCategory
        {
            get { return folder; }
        }

        /// <summary>
        /// The categories directly below this one.
        /// </summary>
        public ICollection SubCategories
        {
            get { return library.GetSubCategories(folder.Handle); }
        }
        #endregion

        #region Methods
        public ILibraryCategory CreateCategory(string name)
        {
            return library.CreateCategory(name, this);
        }

        /// <summary>
        /// Deletes the category with its content.
        /// </summary>
        public void Delete()
        {
            folder.Delete();
        }

        public int GetItemCount(bool recursive)
        {
            return library.GetItemCount(folder.Handle, recursive);
        }

        public int GetSubCategoryCount(bool recursive)
        {
            return library.GetSubCategoryCount(folder.Handle, recursive);
        }

        internal void RaiseChanged(LibraryChangeTypes changeType)
        {
            if (Changed != null)
            {
                Changed(this, new LibraryCategoryChangedEventArgs(changeType, library, this, null, null));
            }
        }

        public override int GetHashCode()
        {
            return folder.Handle.GetHashCode();
        }
        #endregion
    }
}
