// Plain stand-in of the host workbench: the handle of an HMI object (its id and HMI type).
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Identifies an object by id; resolved to the object in a context.</summary>
    public struct HmiObjectHandle
    {
        public static readonly HmiObjectHandle Empty = new HmiObjectHandle();

        private readonly Guid id;
        private readonly Type hmiType;

        public HmiObjectHandle(Guid id, Type hmiType)
        {
            this.id = id;
            this.hmiType = hmiType;
        }

        public Guid Id
        {
            get { return id; }
        }

        public object HmiType
        {
            get { return hmiType; }
        }

        public bool IsEmpty
        {
            get { return id == Guid.Empty; }
        }

        public IHmiObject GetHmiBaseObject(IContext context)
        {
            HmiContext hmiContext = HmiContext.From(context);
            return hmiContext == null ? null : hmiContext.GetObject(this);
        }

        public object GetHmiObject(IContext context)
        {
            return GetHmiBaseObject(context);
        }

        public IHmiObject GetHmiObject(IHmiObjects manager)
        {
            HmiObjectManager hmiManager = manager as HmiObjectManager;
            return hmiManager == null ? null : hmiManager.Context.GetObject(this);
        }

        public static bool operator ==(HmiObjectHandle a, HmiObjectHandle b)
        {
            return a.id == b.id;
        }

        public static bool operator !=(HmiObjectHandle a, HmiObjectHandle b)
        {
            return a.id != b.id;
        }

        public override bool Equals(object obj)
        {
            return obj is HmiObjectHandle && ((HmiObjectHandle)obj).id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }
}
