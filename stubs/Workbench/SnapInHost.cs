// Plain stand-in of the host workbench: the registry of attached snap-ins and their type responsibilities.
using System;
using System.Collections.Generic;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>Finds the snap-in responsible for a type, or the snap-in of a given type name.</summary>
    public class SnapInHost : ISnapInHost
    {
        private readonly Dictionary<Type, ISnapIn> responsible = new Dictionary<Type, ISnapIn>();
        private readonly List<ISnapIn> snapIns = new List<ISnapIn>();

        public void Add(Type type, ISnapIn snapIn)
        {
            responsible[type] = snapIn;
            Register(snapIn);
        }

        /// <summary>The snap-in whose class has this name or full name.</summary>
        public object this[string snapInTypeName]
        {
            get
            {
                foreach (ISnapIn snapIn in snapIns)
                {
                    Type type = snapIn.GetType();
                    if (type.Name == snapInTypeName || type.FullName == snapInTypeName)
                    {
                        return snapIn;
                    }
                }
                return null;
            }
        }

        public object this[Type type]
        {
            get
            {
                ISnapIn snapIn;
                responsible.TryGetValue(type, out snapIn);
                return snapIn;
            }
        }

        /// <summary>All snap-ins known to the host, in attach order.</summary>
        public IList<ISnapIn> SnapIns
        {
            get { return snapIns; }
        }

        internal void Register(ISnapIn snapIn)
        {
            if (!snapIns.Contains(snapIn))
            {
                snapIns.Add(snapIn);
            }
        }

        internal void Remove(ISnapIn snapIn)
        {
            snapIns.Remove(snapIn);
            foreach (Type type in new List<Type>(responsible.Keys))
            {
                if (responsible[type] == snapIn)
                {
                    responsible.Remove(type);
                }
            }
        }
    }
}
