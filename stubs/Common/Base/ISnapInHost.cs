// Plain stand-in of the host workbench: the registry of snap-ins and the types they are responsible for.
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Registry of the snap-ins and of the HMI types each one is responsible for.</summary>
    public interface ISnapInHost
    {
        void Add(Type hmiType, ISnapIn snapIn);

        object this[string snapInTypeName] { get; }

        object this[Type hmiType] { get; }
    }
}
