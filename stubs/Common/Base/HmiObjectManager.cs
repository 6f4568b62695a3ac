// Plain stand-in of the host workbench: the manager of the objects of one HMI type in a context.
using System;
using System.Drawing;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>The objects of one HMI type in one context; raises their events.</summary>
    public class HmiObjectManager : IHmiObjects, IHmiObjectManagerEvents, IHmiObjectManagerResources
    {
        private readonly HmiContext context;
        private readonly Type hmiType;
        private HmiDataAccess dataAccess;

        internal HmiObjectManager(HmiContext context, Type hmiType)
        {
            this.context = context;
            this.hmiType = hmiType;
            InstanceIcon = SystemIcons.Application;
        }

        public event ObjectChangedEventHandler ObjectChangedEvent;

        public event HmiObjectEventHandler ObjectCreatedEvent;

        public event HmiObjectEventHandler ObjectDeletedEvent;

        public event HmiObjectEventHandler ObjectLoadedEvent;

        public HmiContext Context
        {
            get { return context; }
        }

        public object HmiType
        {
            get { return hmiType; }
        }

        public HmiDataAccess DataAccess
        {
            get
            {
                if (dataAccess == null)
                {
                    dataAccess = new HmiDataAccess(context);
                }
                return dataAccess;
            }
        }

        /// <summary>The icon of the type's objects (settable by the host).</summary>
        public Icon InstanceIcon { get; set; }

        /// <summary>The icon of folders holding the type's objects (settable by the host).</summary>
        public Icon FolderIcon { get; set; }

        public string HmiTypeName
        {
            get { return hmiType.Name; }
        }

        public string HmiTypeNamePlural
        {
            get { return hmiType.Name + "s"; }
        }

        /// <summary>The object of this type at a path such as "Library\LibraryLinks\".</summary>
        public IHmiObject GetHmiObject(string path)
        {
            HmiObject obj = context.GetObject(path);
            return obj != null && hmiType.IsInstanceOfType(obj) ? obj : null;
        }

        public Icon GetFolderIcon(bool open)
        {
            return FolderIcon;
        }

        public Icon GetInstanceIcon()
        {
            return InstanceIcon;
        }

        internal void RaiseCreated(HmiObject obj, bool recreated)
        {
            if (ObjectCreatedEvent != null)
            {
                ObjectCreatedEvent(this, new ObjectCreatedEventArgs(obj, recreated));
            }
        }

        internal void RaiseDeleted(HmiObject obj)
        {
            if (ObjectDeletedEvent != null)
            {
                ObjectDeletedEvent(this, new ObjectDeletedEventArgs(obj));
            }
        }

        internal void RaiseLoaded(HmiObject obj)
        {
            if (ObjectLoadedEvent != null)
            {
                ObjectLoadedEvent(this, new HmiObjectEventArgs(obj));
            }
        }

        internal void RaiseChanged(HmiObject obj, string propertyName)
        {
            if (ObjectChangedEvent != null)
            {
                ObjectChangedEvent(this, new ObjectChangedEventArgs(obj, propertyName));
            }
        }
    }
}
