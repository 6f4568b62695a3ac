// Plain stand-in of the host workbench: the events of the HMI object model.
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    public delegate void HmiObjectEventHandler(object sender, HmiObjectEventArgs e);

    public delegate void ObjectChangedEventHandler(object sender, ObjectChangedEventArgs e);

    /// <summary>An event about one object.</summary>
    public class HmiObjectEventArgs : EventArgs
    {
        private readonly object obj;

        public HmiObjectEventArgs(object obj)
        {
            this.obj = obj;
        }

        public object Object
        {
            get { return obj; }
        }
    }

    /// <summary>An object was created, or re-created by a rollback.</summary>
    public class ObjectCreatedEventArgs : HmiObjectEventArgs
    {
        private readonly bool recreated;

        public ObjectCreatedEventArgs(object obj, bool recreated)
            : base(obj)
        {
            this.recreated = recreated;
        }

        public bool Recreated
        {
            get { return recreated; }
        }
    }

    /// <summary>An object was deleted.</summary>
    public class ObjectDeletedEventArgs : HmiObjectEventArgs
    {
        public ObjectDeletedEventArgs(object obj)
            : base(obj)
        {
        }
    }

    /// <summary>A property of an object changed.</summary>
    public class ObjectChangedEventArgs : EventArgs
    {
        private readonly object obj;
        private readonly string propertyName;

        public ObjectChangedEventArgs(object obj, string propertyName)
        {
            this.obj = obj;
            this.propertyName = propertyName;
        }

        public object Object
        {
            get { return obj; }
        }

        public string PropertyName
        {
            get { return propertyName; }
        }
    }
}
