/*
 * Wraps one stored library item as an entry of the library pane. Reads pass through to the item,
 * and the comment and name setters write back and stamp DateOfLastChange in UTC. Missing images
 * fall back to the base pane-item images, and a 16x16 thumbnail made from the large image is
 * cached. The toolbox data item is built once from the item's type, name, images and data and kept
 * until Refresh clears it, so changes to the item show only after Refresh.
 */
using System;
using System.Drawing;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Modules.ScreenModules;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// The list entry of one library item.
    /// </summary>
    public class LibraryPaneItem : PaneItem, ILibraryObject
    {
        #region Fields
        private readonly Library library;
        private readonly HmiLibraryItem libraryItem;
        private Image smallThumbnail;
        /// <summary>
        /// The large image the cached thumbnail was scaled from, compared by reference to tell when
        /// the thumbnail must be rebuilt.
        /// </summary>
        private Image smallThumbnailSource;
        #endregion

        internal LibraryPaneItem(LibraryPane pane, Library library, HmiLibraryItem libraryItem)
            : base(pane)
        {
            this.library = library;
            this.libraryItem = libraryItem;
        }

        #region Properties
        public ILibrary Library
        {
            get { return library; }
        }

        /// <summary>
        /// The category holding the item; null for the root of the library.
        /// </summary>
        public ILibraryCategory Category
        {
            get { return library.GetParentCategory(libraryItem); }
        }

        public Guid Id
        {
            get { return libraryItem.Id; }
        }

        public string Creator
        {
            // A null creator reads as an empty string, so callers never get null here.
            get { return libraryItem.Creator != null ? libraryItem.Creator : string.Empty; }
        }

        public DateTime DateOfCreation
        {
            get { return libraryItem.DateOfCreation; }
        }

        public DateTime DateOfLastChange
        {
            get { return libraryItem.DateOfLastChange; }
        }

        /// <summary>
        /// The comment, stored in the library.
        /// </summary>
        public string Comment
        {
            get { return libraryItem.Comment != null ? libraryItem.Comment : string.Empty; }
            set
            {
                libraryItem.Comment = value;
                // The change date is stamped on every set, even when the comment is unchanged.
                libraryItem.DateOfLastChange = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// The screen-module type of a screen module, else null.
        /// </summary>
        public object ModuleType
        {
            // The 'as' cast yields null when the property is missing or holds another type, which
            // makes IsModule false.
            get { return libraryItem[LibraryService.ModuleTypeProperty] as IHmiScreenModuleType; }
        }

        public bool IsModule
        {
            get { return ModuleType != null; }
        }

        /// <summary>
        /// The name of the library item; setting it renames the item.
        /// </summary>
        public override string DisplayName
        {
            get { return libraryItem.Name; }
            set
            {
                // Null, whitespace-only and unchanged names are ignored, so they neither rename
                // the item nor touch the change date; a name such as " A " passes and is stored
                // untrimmed.
                if (value == null || value.Trim().Length == 0 || value == libraryItem.Name)
                {
                    return;
                }
                libraryItem.Name = value;
                libraryItem.DateOfLastChange = DateTime.UtcNow;
            }
        }

        public override Image SmallImage
        {
            get
            {
                if (libraryItem.SmallImage != null)
                {
                    return libraryItem.SmallImage;
                }
                Image large = libraryItem.LargeImage;
                if (large == null)
                {
                    return base.SmallImage;
                }
                // The first call with a large image scales it; later calls reuse the bitmap until
                // the item returns a different large image object.
                if (smallThumbnailSource != large)
                {
                    smallThumbnailSource = large;
                    smallThumbnail = new Bitmap(large, 16, 16);
                }
                return smallThumbnail;
            }
            // Once a small image is stored, the getter returns it directly and the thumbnail is no
            // longer used.
            set { libraryItem.SmallImage = value; }
        }

        public override Image LargeImage
        {
            get { return libraryItem.LargeImage != null ? libraryItem.LargeImage : base.LargeImage; }
            set { libraryItem.LargeImage = value; }
        }

        /// <summary>
        /// A toolbox data item describing the library item (name, images, data).
        /// </summary>
        public override ToolboxDataItem ToolboxDataItem
        {
            get
            {
                if (toolboxDataItem == null)
                {
                    // Built on first use and kept in the inherited field until Refresh sets it
                    // back to null.
                    toolboxDataItem = CreateToolboxDataItem();
                }
                return toolboxDataItem;
            }
        }
        #endregion

        #region Methods
        public ILibraryItem GetLibraryItem()
        {
            return libraryItem;
        }

        public override ToolboxDataItem CreateToolboxDataItem()
        {
            // A null or empty item type becomes "LibraryItem".
            string typeName = string.IsNullOrEmpty(libraryItem.ItemType) ? "LibraryItem" : libraryItem.ItemType;
            ToolboxDataItem item = new ToolboxDataItem(typeName);
            item.DisplayName = libraryItem.Name;
            // Uses the stored images directly, not the fallbacks of SmallImage and LargeImage, so
            // these may be null.
            item.SmallImage = libraryItem.SmallImage;
            item.LargeImage = libraryItem.LargeImage;
            // Without stored data, the DataDescription of the new toolbox item is left unset.
            if (libraryItem.Data != null)
            {
                item.DataDescription = libraryItem.Data;
            }
            return item;
        }

        /// <summary>
        /// Deletes the library item.
        /// </summary>
        public override void Delete()
        {
            libraryItem.Delete();
        }

        /// <summary>
        /// Drops the cached toolbox data item after the library item changed.
        /// </summary>
        internal void Refresh()
        {
            // The next read of ToolboxDataItem rebuilds it from the current item.
            toolboxDataItem = null;
        }
        #endregion
    }
}
