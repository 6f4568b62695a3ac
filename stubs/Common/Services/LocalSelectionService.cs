// Plain stand-in of the host workbench: a selection service local to one frame.
using System;
using System.Collections;
using System.ComponentModel.Design;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>The selected components of one frame; the first one is the primary selection.</summary>
    public class LocalSelectionService : ISelectionService
    {
        private readonly ArrayList selection = new ArrayList();

        public LocalSelectionService()
        {
        }

        public event EventHandler SelectionChanging;

        public event EventHandler SelectionChanged;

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
            // Only the Add flag keeps the current selection in this stub, so Toggle and Remove
            // clear it and then add the given components; the ISelectionService contract instead
            // has Toggle flip and Remove drop just those components.
            if ((selectionType & SelectionTypes.Add) == 0)
            {
                selection.Clear();
            }
            if (components != null)
            {
                foreach (object component in components)
                {
                    if (component != null && !selection.Contains(component))
                    {
                        selection.Add(component);
                    }
                }
            }
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Selects just the given object (null clears the selection).</summary>
        public void SetPrimarySelection(object component)
        {
            SetSelectedComponents(component == null ? new object[0] : new object[] { component });
        }
    }
}
