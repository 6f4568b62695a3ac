/*
 * Keeps the model of the library pane: the open libraries, the library and category being shown, a
 * lazily built list of their pane items, and a multi-selection made of a selection list, an active
 * item and an anchor item for Shift ranges. Mouse input enters through Handle, which edits the
 * selection and moves the active item. Change events of each added library lead to
 * InvalidateCache, or reset the shown category, so the list and the selection follow the library.
 * Select, Unselect and ClearSelection keep each item's Selected flag equal to its membership in
 * the list. Opening and closing a library raises Events.
 */
using System.Collections;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// The pane "Library": the open libraries, the selected library/category and the items of
    /// that selection with a multi-selection.
    /// </summary>
    public class LibraryPane : Pane
    {
        #region Constants
        internal const string PaneName = "Library";
        #endregion

        #region Fields
        /// <summary>
        /// Filled by AddLibrary, which subscribes to each library; RemoveLibrary unsubscribes it
        /// again.
        /// </summary>
        private readonly ArrayList libraries = new ArrayList();
        /// <summary>
        /// Items picked through Select; the active item is not forced into this list, which is why
        /// SelectedPaneItems adds it.
        /// </summary>
        private readonly ArrayList selection = new ArrayList();
        private LibraryService libraryService;
        private Library selectedLibrary;
        private SubCategory selectedSubCategory;
        /// <summary>
        /// Null means stale; Items rebuilds it on the next read.
        /// </summary>
        private ArrayList cache;
        private LibraryPaneItem activeItem;
        /// <summary>
        /// The start of a Shift range; plain and Ctrl clicks set it, Shift clicks leave it in place
        /// so further Shift clicks range from the same item.
        /// </summary>
        private LibraryPaneItem anchorItem;
        /// <summary>
        /// Index of an active item that was removed, reported by SelectedIndexOfVisible while no
        /// item is active; -1 otherwise.
        /// </summary>
        private int removedIndex = -1;
        private IUndoContext undoContext;
        #endregion

        /// <summary>
        /// Raised with Insert/Remove when a library is opened/closed.
        /// </summary>
        public event LibraryPaneEventHandler Events;

        internal LibraryPane(ToolboxService toolboxService, LibraryService libraryService, string displayName)
            : base(toolboxService, PaneName, displayName, 0)
        {
            this.libraryService = libraryService;
        }

        #region Properties
        /// <summary>
        /// The open libraries.
        /// </summary>
        public ArrayList Libraries
        {
            get { return libraries; }
        }

        public LibraryService LibraryService
        {
            get { return libraryService; }
            set { libraryService = value; }
        }

        public Library SelectedLibrary
        {
            get { return selectedLibrary; }
        }

        public SubCategory SelectedSubCategory
        {
            get { return selectedSubCategory; }
        }

        /// <summary>
        /// The selected items; always includes the active item.
        /// </summary>
        public ICollection SelectedPaneItems
        {
            get
            {
                // A copy is returned, so callers cannot change the selection through it; the
                // active item is appended when it is not in the selection, so the count includes
                // it.
                ArrayList result = new ArrayList(selection);
                if (activeItem != null && !result.Contains(activeItem))
                {
                    result.Add(activeItem);
                }
                return result;
            }
        }

        public int SelectedPaneItemsCount
        {
            get { return SelectedPaneItems.Count; }
        }

        /// <summary>
        /// The undo context shared by all library contexts.
        /// </summary>
        public IUndoContext UndoContext
        {
            get
            {
                // Created once on first access; while the service or its context is missing, null
                // is returned and creation is tried again on the next read.
                if (undoContext == null && libraryService != null && libraryService.Context != null)
                {
                    IUndoContextCreateService createService = libraryService.Context.GetService(typeof(IUndoContextCreateService)) as IUndoContextCreateService;
                    if (createService != null)
                    {
                        undoContext = createService.CreateUndoContext(true);
                    }
                }
                return undoContext;
            }
        }

        public ITransactionHost TransactionHost
        {
            // Null when no undo context exists yet or it does not implement ITransactionHost.
            get { return UndoContext as ITransactionHost; }
        }
        #endregion

        #region Pane overrides
        /// <summary>
        /// The items of the selected library/category.
        /// </summary>
        public override ArrayList Items
        {
            get
            {
                if (cache == null)
                {
                    // Asks for every item of the selected category, from index 0 with no upper
                    // limit; with no library the list is empty, not null.
                    cache = selectedLibrary != null ? new ArrayList(selectedLibrary.GetPaneItems(selectedSubCategory, 0, int.MaxValue)) : new ArrayList();
                }
                return cache;
            }
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        public override int GetItemCount(CountArgs countArgs)
        {
            // The count arguments are ignored; the count is that of the whole cached list.
            return ItemCount;
        }

        public override PaneItem ActiveItem
        {
            get { return activeItem; }
            set
            {
                LibraryPaneItem item = value as LibraryPaneItem;
                // Setting the current item again does nothing, so no event fires.
                if (item == activeItem)
                {
                    return;
                }
                removedIndex = -1;
                if (item != null && !Active && ToolboxService != null)
                {
                    // When this pane is not the active one, choosing an item first makes it the
                    // toolbox's selected category.
                    ToolboxService.SelectedCategory = name;
                }
                activeItem = item;
                // Clearing the active item clears the selection; an unselected item replaces the
                // selection and becomes the anchor, while an already selected item keeps the
                // multi-selection.
                if (item == null)
                {
                    ClearSelection();
                }
                else if (!selection.Contains(item))
                {
                    ClearSelection();
                    Select(item);
                    anchorItem = item;
                }
                if (Active)
                {
                    FireEvent(ToolboxServiceEvents.ActiveItemChanged);
                }
            }
        }

        public override int SelectedIndexOfVisible
        {
            // With no active item this gives the index of a removed active item, or -1, so the
            // view can keep its position after a delete.
            get { return activeItem != null ? GetIndexOfVisible(activeItem) : removedIndex; }
            set
            {
                ArrayList items = Items;
                // An out-of-range index, such as -1 or Items.Count, clears the active item and
                // with it the selection.
                ActiveItem = value >= 0 && value < items.Count ? items[value] as PaneItem : null;
            }
        }

        public override bool SelectAll()
        {
            bool changed = false;
            foreach (LibraryPaneItem item in Items)
            {
                if (!item.Selected)
                {
                    Select(item);
                    changed = true;
                }
            }
            // The first item becomes active and anchor only when none is active; it is assigned
            // directly, so no ActiveItemChanged event is raised.
            if (activeItem == null && Items.Count > 0)
            {
                activeItem = (LibraryPaneItem)Items[0];
                anchorItem = activeItem;
            }
            // True only if at least one item was newly selected.
            return changed;
        }

        public override void ResetSelection(bool moveMouse)
        {
            ActiveItem = null;
            // The setter returns early when no item is active, so this call is what clears the
            // selection in that case.
            ClearSelection();
        }
        #endregion

        #region Selection
        /// <summary>
        /// Shows the items of a library (and category; null = its root).
        /// </summary>
        public void SetSelection(Library library, SubCategory subCategory)
        {
            selectedLibrary = library;
            // A category is kept only together with a library.
            selectedSubCategory = library != null ? subCategory : null;
            ResetSelection(false);
            // The next read of Items loads the list of the new library and category.
            ResetCache();
        }

        /// <summary>
        /// Mouse selection of list items: a click selects one item, Ctrl toggles an item, Shift
        /// selects the range from the last clicked item. A click on an already selected item keeps
        /// the multi-selection (for dragging) until the button is released.
        /// </summary>
        public void Handle(Keys modifierKeys, LibraryPaneItem item, bool mouseDown)
        {
            bool control = (modifierKeys & Keys.Control) == Keys.Control;
            bool shift = (modifierKeys & Keys.Shift) == Keys.Shift;
            if (item == null)
            {
                // A plain click on empty space clears everything; with Ctrl or Shift held, nothing
                // changes.
                if (mouseDown && !control && !shift)
                {
                    ResetSelection(false);
                }
                return;
            }
            if (!mouseDown)
            {
                // On release after a plain click into a multi-selection, the selection narrows to
                // the clicked item; waiting for the release lets a drag carry the whole selection.
                if (!control && !shift && selection.Count > 1)
                {
                    ClearSelection();
                    Select(item);
                    SetActive(item);
                    anchorItem = item;
                }
                return;
            }
            if (control)
            {
                if (item.Selected)
                {
                    Unselect(item);
                    // The most recently selected remaining item becomes active, or none when the
                    // selection is empty.
                    SetActive(selection.Count > 0 ? (LibraryPaneItem)selection[selection.Count - 1] : null);
                }
                else
                {
                    Select(item);
                    SetActive(item);
                }
                anchorItem = item;
            }
            else if (shift && anchorItem != null && Items.Contains(anchorItem))
            {
                // Example: anchor at index 5 and a click at index 2 select items 2 to 5 and make
                // item 2 active.
                int from = Items.IndexOf(anchorItem);
                int to = Items.IndexOf(item);
                ClearSelection();
                for (int i = System.Math.Min(from, to); i <= System.Math.Max(from, to); i++)
                {
                    Select((LibraryPaneItem)Items[i]);
                }
                SetActive(item);
            }
            else
            {
                // A plain click on a selected item keeps the others selected until the button is
                // released.
                if (!item.Selected)
                {
                    ClearSelection();
                    Select(item);
                }
                SetActive(item);
                anchorItem = item;
            }
        }

        /// <summary>
        /// Moves the active item like the ActiveItem setter, but leaves the selection untouched.
        /// </summary>
        private void SetActive(LibraryPaneItem item)
        {
            if (item == activeItem)
            {
                return;
            }
            if (item != null && !Active && ToolboxService != null)
            {
                ToolboxService.SelectedCategory = name;
            }
            activeItem = item;
            removedIndex = -1;
            if (Active)
            {
                FireEvent(ToolboxServiceEvents.ActiveItemChanged);
            }
        }

        private void Select(LibraryPaneItem item)
        {
            // The check keeps each item only once in the list.
            if (!selection.Contains(item))
            {
                selection.Add(item);
            }
            item.Selected = true;
        }

        private void Unselect(LibraryPaneItem item)
        {
            selection.Remove(item);
            item.Selected = false;
        }

        private void ClearSelection()
        {
            // Flags are cleared before the list is emptied, because the loop reads the list.
            foreach (LibraryPaneItem item in selection)
            {
                item.Selected = false;
            }
            selection.Clear();
        }
        #endregion

        #region Cache
        /// <summary>
        /// Drops the cached item list; it is rebuilt on the next access.
        /// </summary>
        public void ResetCache()
        {
            cache = null;
        }

        /// <summary>
        /// Rebuilds the item list now and drops selected items that are gone.
        /// </summary>
        public void ForceCacheRefresh()
        {
            // The list is rebuilt at once, not on the next read, so the selection can be checked
            // against it.
            cache = null;
            ArrayList items = Items;
            // Iterates over a copy because Unselect removes from the selection.
            foreach (LibraryPaneItem item in new ArrayList(selection))
            {
                if (!items.Contains(item))
                {
                    Unselect(item);
                }
            }
            if (activeItem != null && !items.Contains(activeItem))
            {
                // The active item is dropped directly, without an ActiveItemChanged event.
                activeItem = null;
            }
        }

        /// <summary>
        /// Keeps the item list consistent after a change of a library item. A removed active item
        /// leaves its index as SelectedIndexOfVisible.
        /// </summary>
        public void InvalidateCache(ILibraryItem libraryItem, ILibrary library, LibraryChangeTypes changeType)
        {
            // Changes to another library, or before any list was built, need nothing: the list is
            // built from the library when it is next read.
            if (library != selectedLibrary || cache == null)
            {
                return;
            }
            if (changeType == LibraryChangeTypes.RemoveItem && libraryItem != null)
            {
                foreach (LibraryPaneItem item in cache)
                {
                    // Matched by Id, because the cache holds pane items, not library items.
                    if (item.Id == libraryItem.Id)
                    {
                        int index = cache.IndexOf(item);
                        Unselect(item);
                        if (item == activeItem)
                        {
                            activeItem = null;
                            // Example: removing the active item at index 3 leaves
                            // SelectedIndexOfVisible at 3.
                            removedIndex = index;
                        }
                        break;
                    }
                }
            }
            // The removed index is carried across the rebuild; every change type, not only a
            // removal, rebuilds the list.
            int keptIndex = removedIndex;
            ForceCacheRefresh();
            removedIndex = keptIndex;
        }
        #endregion

        #region Libraries
        /// <summary>
        /// Shows a library in the pane unless it is already shown.
        /// </summary>
        public void AddLibrary(Library library)
        {
            // Duplicates are found through ToolboxService.LibraryContained rather than by
            // reference.
            if (library == null || ToolboxService.LibraryContained(libraries, library))
            {
                return;
            }
            libraries.Add(library);
            library.Pane = this;
            library.LibraryItemChanged += new LibraryItemChangedEventHandler(OnLibraryItemChanged);
            library.LibraryCategoryChanged += new LibraryCategoryChangedEventHandler(OnLibraryCategoryChanged);
            // Insert is raised only after the pane reference and both subscriptions are set.
            RaiseEvent(LibraryPaneEvents.Insert, library);
        }

        /// <summary>
        /// Removes the library of a deleted link.
        /// </summary>
        public void RemoveLibraryLink(ILibraryLink link)
        {
            // Iterates over a copy because RemoveLibrary edits the list; each library using the
            // link is removed.
            foreach (Library library in new ArrayList(libraries))
            {
                if (library.LibraryLink == link)
                {
                    RemoveLibrary(library);
                }
            }
        }

        internal void RemoveLibrary(Library library)
        {
            if (!libraries.Contains(library))
            {
                return;
            }
            libraries.Remove(library);
            // Unsubscribing with new delegate instances works because delegates compare equal by
            // target and method.
            library.LibraryItemChanged -= new LibraryItemChangedEventHandler(OnLibraryItemChanged);
            library.LibraryCategoryChanged -= new LibraryCategoryChangedEventHandler(OnLibraryCategoryChanged);
            if (library == selectedLibrary)
            {
                // A library being closed is no longer shown before Remove is raised.
                SetSelection(null, null);
            }
            RaiseEvent(LibraryPaneEvents.Remove, library);
            // The pane reference is cleared last, so listeners of Remove still see it.
            library.Pane = null;
        }

        /// <summary>
        /// Where a library item is in a library; null if it is not there.
        /// </summary>
        public SearchResults SearchLibraryPaneItem(Library library, ILibraryItem libraryItem)
        {
            HmiLibraryItem item = libraryItem as HmiLibraryItem;
            // Not an HmiLibraryItem, from another library context, or marked deleted all give
            // null.
            if (library == null || item == null || item.Context != library.LibraryContext || item.Deleted)
            {
                return null;
            }
            SearchResults results = new SearchResults();
            results.Library = library;
            results.SubCategory = library.GetParentCategory(item);
            results.LibraryPaneItem = library.GetPaneItem(item);
            return results;
        }

        /// <summary>
        /// Where a folder is in a library; null if it is not there.
        /// </summary>
        public SearchResults SearchLibraryCategory(Library library, IHmiFolder folder)
        {
            if (library == null || folder == null || folder.Context != library.LibraryContext)
            {
                return null;
            }
            SearchResults results = new SearchResults();
            results.Library = library;
            results.SubCategory = library.GetCategory(folder);
            return results;
        }

        private void OnLibraryItemChanged(object sender, LibraryItemChangedEventArgs e)
        {
            InvalidateCache(e.libraryItem, e.library, e.changeType);
        }

        private void OnLibraryCategoryChanged(object sender, LibraryCategoryChangedEventArgs e)
        {
            // Only when the removed category is the one shown does the view fall back to the
            // library's root.
            if (e.changeType == LibraryChangeTypes.RemoveSubCategory && e.library == selectedLibrary && e.category == selectedSubCategory)
            {
                SetSelection(selectedLibrary, null);
            }
        }

        private void RaiseEvent(LibraryPaneEvents action, Library library)
        {
            // Without listeners nothing is raised.
            if (Events != null)
            {
                Events(this, new LibraryPaneEventArgs(action, library));
            }
        }
        #endregion
    }
}
