// Plain stand-in of the host workbench: the active editor view and the workbench-wide object selection.
using System;
using System.Collections;
using System.ComponentModel.Design;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>Keeps the active editor view and a plain list of selected objects.</summary>
    public class GlobalSelectionService : IGlobalSelectionService, IGlobalFocusService
    {
        private IView activeView;
        private ArrayList selection = new ArrayList();

        public event EventHandler SelectionChanging;
        public event EventHandler SelectionChanged;

        public IView ActiveView
        {
            get { return activeView; }
            set { activeView = value; }
        }

        public object PrimarySelection
        {
            get { return selection.Count > 0 ? selection[0] : null; }
        }

        public int SelectionCount
        {
            get { return selection.Count; }
        }

        public bool GetComponentSelected(object component)
        {
            return selection.Contains(component);
        }

        public ICollection GetSelectedComponents()
        {
            return selection.ToArray();
        }

        public void SetSelectedComponents(ICollection components)
        {
            SetSelectedComponents(components, SelectionTypes.Replace);
        }

        public void SetSelectedComponents(ICollection components, SelectionTypes selectionType)
        {
            if (SelectionChanging != null)
            {
                SelectionChanging(this, EventArgs.Empty);
            }
            selection = components == null ? new ArrayList() : new ArrayList(components);
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
