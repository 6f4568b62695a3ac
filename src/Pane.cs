using System;
using System.Collections;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region Pane

    /// <summary>
    /// A pane of the toolbox: a named, ordered list of toolbox items.
    /// </summary>
    public class Pane : IPane
    {
        #region Member

        /// <summary>
        /// Key of the pane.
        /// </summary>
        public string name;

        protected ArrayList items = new ArrayList();

        private ToolboxService _toolboxService;
        private string _displayName;
        private int _index;
        private bool _visible = true;
        private bool _isPreconfigurable;
        private PaneItem _activeItem;
        #endregion

        #region Constructor

        public Pane(ToolboxService toolboxService, string name, string displayName, int index)
        {
            _toolboxService = toolboxService;
            this.name = name;
            _displayName = displayName;
            _index = index;
        }
        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
        }

        public string Key
        {
            get { return name; }
        }

        public virtual string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Display order; panes are shown by descending index.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// True when this pane is the selected category of the toolbox.
        /// </summary>
        public bool Active
        {
            get { return _toolboxService != null && _toolboxService.SelectedCategory == name; }
        }

        /// <summary>
        /// True when the items may carry user default settings.
        /// </summary>
        public bool IsPreconfigurable
        {
            get { return _isPreconfigurable; }
            internal set { _isPreconfigurable = value; }
        }

        public ToolboxService ToolboxService
        {
            get { return _toolboxService; }
        }

        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                {
                    return;
                }
                _visible = value;
                FireEvent(ToolboxServiceEvents.PaneItemsChanged);
            }
        }

        public virtual ArrayList Items
        {
            get { return items; }
        }

        public virtual int ItemCount
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// The selected tool of this pane.
        /// </summary>
        public virtual PaneItem ActiveItem
        {
            get { return _activeItem; }
            set
            {
                if (_activeItem == value)
                {
                    return;
                }
                if (value != null && !Active && _toolboxService != null)
                {
                    _toolboxService.SelectedCategory = name;
                }
                foreach (PaneItem item in items)
                {
                    item.Selected = false;
                }
                _activeItem = value;
                if (Active)
                {
                    FireEvent(ToolboxServiceEvents.ActiveItemChanged);
                }
            }
        }

        /// <summary>
        /// Display index of the active item; -1 = none.
        /// </summary>
        public virtual int SelectedIndexOfVisible
        {
            get { return ActiveItem == null ? -1 : GetIndexOfVisible(ActiveItem); }
            set
            {
                ArrayList list = Items;
                ActiveItem = (value >= 0 && value < list.Count) ? list[value] as PaneItem : null;
            }
        }
        #endregion

        #region Methods

        public virtual int GetItemCount(CountArgs countArgs)
        {
            if (countArgs == CountArgs.AllItems)
            {
                return ItemCount;
            }
            int count = 0;
            foreach (PaneItem item in Items)
            {
                if (item.State == ToolboxItemState.Ready)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The items with a display index in [from, to).
        /// </summary>
        public virtual ICollection GetItemsToDisplay(int from, int to)
        {
            ArrayList list = Items;
            if (from < 0)
            {
                from = 0;
            }
            if (to > list.Count)
            {
                to = list.Count;
            }
            if (from >= to)
            {
                return new ArrayList();
            }
            return list.GetRange(from, to - from);
        }

        /// <summary>
        /// Display index of an item or -1.
        /// </summary>
        public virtual int GetIndexOfVisible(PaneItem item)
        {
            return Items.IndexOf(item);
        }

        /// <summary>
        /// Selects all items; true if the selection changed.
        /// </summary>
        public virtual bool SelectAll()
        {
            bool changed = false;
            foreach (PaneItem item in Items)
            {
                if (!item.Selected)
                {
                    item.Selected = true;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Clears the selection and the active item.
        /// </summary>
        public virtual void ResetSelection(bool moveMouse)
        {
            foreach (PaneItem item in Items)
            {
                item.Selected = false;
            }
            ActiveItem = null;
        }

        /// <summary>
        /// Raises a toolbox service event for this pane.
        /// </summary>
        protected void FireEvent(ToolboxServiceEvents action)
        {
            if (_toolboxService != null)
            {
                _toolboxService.FireEvent(action, this);
            }
        }

        internal void AddItem(PaneItem item)
        {
            items.Add(item);
        }

        internal void RemoveItem(PaneItem item)
        {
            if (_activeItem == item)
            {
                _activeItem = null;
            }
            items.Remove(item);
        }

        internal void ClearItems()
        {
            _activeItem = null;
            items.Clear();
        }

        /// <summary>
        /// Drops the active item without raising an event (another pane became active).
        /// </summary>
        internal void DropActiveItem()
        {
            _activeItem = null;
        }

        internal void SetVisible(bool visible)
        {
            _visible = visible;
        }
        #endregion
    }
    #endregion
}
