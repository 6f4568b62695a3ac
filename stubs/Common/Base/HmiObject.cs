// Plain stand-in of the host workbench: an object of an HMI data context (name, parent, children, properties).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>
    /// An object of an HMI data context. Its HMI type is its class. Before it is added to a context
    /// (HmiContext.Add) name and properties are set silently; afterwards every change goes through the
    /// context (journaled for UtahTransaction, raises the manager events).
    /// </summary>
    public class HmiObject : IHmiObject, IHmiObjectState, IHmiObjectResources
    {
        internal HmiContext context;
        internal Guid id = Guid.NewGuid();
        internal string name = string.Empty;
        internal HmiObject parent;
        internal bool deleted;
        internal readonly List<HmiObject> children = new List<HmiObject>();
        internal readonly SortedList<string, object> properties = new SortedList<string, object>(StringComparer.Ordinal);

        public Guid Id
        {
            get { return id; }
        }

        public Type HmiType
        {
            get { return GetType(); }
        }

        public HmiObjectHandle Handle
        {
            get { return new HmiObjectHandle(id, GetType()); }
        }

        /// <summary>Setting it renames the object.</summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (context == null)
                {
                    name = value ?? string.Empty;
                }
                else
                {
                    context.Rename(this, value ?? string.Empty);
                }
            }
        }

        /// <summary>The parent object; Empty for the root folder and for objects not in a context.</summary>
        public HmiObjectHandle Parent
        {
            get { return parent == null ? HmiObjectHandle.Empty : parent.Handle; }
        }

        public IContext Context
        {
            get { return context; }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        /// <summary>A copy of the list of child objects, in insertion order.</summary>
        public IList Children
        {
            get { return new ArrayList(children); }
        }

        /// <summary>The property bag; null removes a property.</summary>
        public object this[string property]
        {
            get
            {
                object value;
                properties.TryGetValue(property, out value);
                return value;
            }
            set
            {
                if (context == null)
                {
                    if (value == null)
                    {
                        properties.Remove(property);
                    }
                    else
                    {
                        properties[property] = value;
                    }
                }
                else
                {
                    context.SetProperty(this, property, value);
                }
            }
        }

        /// <summary>Deletes the object and its subtree.</summary>
        public void Delete()
        {
            if (context != null)
            {
                context.Remove(this);
            }
        }

        /// <summary>Moves the object under another object of the same context.</summary>
        public void Move(HmiObjectHandle newParent)
        {
            if (context != null)
            {
                HmiObject target = context.GetObject(newParent);
                context.Move(this, target ?? context.RootFolder);
            }
        }

        public string GetDisplayName()
        {
            return name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
