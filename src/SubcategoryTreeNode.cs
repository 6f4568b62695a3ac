using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Project;

namespace Siemens.Welrator.Hmi.Utah.Library
{
	/// <summary>
	/// This treenode represents a subcategory of a library.
	/// </summary>
	public class SubcategoryTreeNode : LibraryTreeNodeBase
	{
        private bool _disposed = false;
        public override string Name
        {
            // Reads subCategory without a null check, unlike the other members.
            get { return subCategory.Name; }
        }

		public override Siemens.Welrator.Hmi.Utah.Library.Library Library
		{
			get
			{
				if (null != subCategory)
				{ 
					return subCategory.Library;
				}
				return null;
			}
		}

        /// <summary>
        /// Returns true if this node may be renamed
        /// sets  Renamable to false if this library is readonly
        /// </summary>
        public override bool Renameable 
        {
            get
            {
                bool isRenameable = base.Renameable;
                if (isRenameable)
                {
                    // A read-only library makes the node non-renamable even when the base class
                    // allows renaming.
                    if (subCategory.Library.Readonly)
                        return false;
                }
                return isRenameable;
            }
        }

		public override SubCategory SubCategory
		{
			get { return subCategory; }
		}
        
        #region constructor
		/// <summary>
		/// Creates a new subcategory tree node.
		/// </summary>
		/// <param name="sub">Subcategory which is represented by this node.</param>
		public SubcategoryTreeNode(Siemens.Welrator.Hmi.Utah.Library.SubCategory sub):base(sub.DisplayName)
		{
			subCategory = sub;
            // Image list positions 2 and 3 are the subcategory icons for normal and selected
            // state.
            ImageIndex = (int)LibraryTreeView.ImageIndices.FOLDERCLOSED;
            SelectedImageIndex = (int)LibraryTreeView.ImageIndices.FOLDEROPEN;

			// The handler is removed in Dispose; without that the subcategory would keep this node
			// alive and keep updating it.
			subCategory.Changed+= new LibraryCategoryChangedEventHandler(OnSubCategoryChanged);
            this.renameable = true;
		}
        #endregion

        #region disposing events
        public override void Dispose()
        {
            // The flag stops a second Dispose from removing the handler again; base.Dispose still
            // runs each time.
            if (!_disposed)
            {
                subCategory.Changed -= new LibraryCategoryChangedEventHandler(OnSubCategoryChanged);
                _disposed = true;
            }

            base.Dispose();
        }
        #endregion

        #region subcategory events
		private void OnSubCategoryChanged(object sender, LibraryCategoryChangedEventArgs e)
		{
			// Only Refreshed changes update the text; other change types are ignored.
			if( e.changeType == LibraryChangeTypes.Refreshed )
			{
				this.Text = subCategory.DisplayName;
			}
		}
        #endregion

        #region refresh
		/// <summary>
		/// Refreshes the displayed name.
		/// </summary>
		public override void RefreshDisplayName()
		{
			if(subCategory != null)
			{
				this.Text = subCategory.DisplayName;
			}
		}

        /// <summary>
        /// Refreshes the displayed name of all children and siblings.
        /// </summary>
        public override void RefreshDisplayNameWithChildren()
        {
            RefreshDisplayName();

            // Casting assumes every child node derives from LibraryTreeNodeBase, otherwise it
            // throws InvalidCastException.
            foreach (LibraryTreeNodeBase child in this.Nodes)
            {
                child.RefreshDisplayNameWithChildren();
            }
        }
        #endregion
        
        #region Hashcode
		/// <summary>
		/// Creates a hashcode which is used to identify the category and subcategories 
		/// represented by this node.
		/// </summary>
		public override string FullPathHashCode 
		{
			get
			{
				// Builds "library\parentSub\...\thisSub\" from object hash codes, outermost first;
				// for example codes 10, 20 and 30 give "10\20\30\".
				string hashCode = string.Empty;

				if(subCategory != null)
				{
					// append the current hashcode
					hashCode = subCategory.GetHashCode().ToString() + "\\";

					// get the parent
					HmiObjectHandle parent = subCategory.LibraryCategory.Parent;

					HmiObject parentObj = null;

					// Walks upward through subcategory folders only; the first parent that cannot
					// be resolved or is not a subcategory ends the walk.
					while(parent != HmiObjectHandle.Empty)
					{
						// get parent
						parentObj = parent.GetHmiObject(subCategory.LibraryCategory.Context) as HmiObject;
						if(parentObj != null)
						{
							// test if the parent is a subcategory
							IHmiFolder parentAsFolder = parentObj as IHmiFolder;
							if(parentAsFolder != null && parentAsFolder.FolderType == FolderTypes.SubCategory)
							{
								// A temporary SubCategory is built only to get its hash code, so
								// the path stays the same only if SubCategory hashes the same for
								// the same folder.
								SubCategory parentSub = new SubCategory(parentAsFolder, Library);

                                //We need to ask only for the subcategory GetHashCode
								// prepend the haschcode of the parent so far
                                hashCode = parentSub.GetHashCode().ToString() + "\\" + hashCode;

								//continue with next parent
								parent = parentAsFolder.Parent;
							}
							else
							{
								parent = HmiObjectHandle.Empty;
							}
						}
						else
						{
							parent = HmiObjectHandle.Empty;
						}
					}

					// finally append the hashcode of the parent library
					hashCode = Library.GetHashCode().ToString() + "\\" + hashCode;

					return hashCode;
				}
                
				return string.Empty;
			}
		}
        #endregion
	}
}
