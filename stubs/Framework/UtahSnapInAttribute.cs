// Plain stand-in of the host workbench: the attributes that mark a snap-in class.
using System;

namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>Marks a class as a snap-in the host may create.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UtahSnapInAttribute : Attribute
    {
    }

    /// <summary>Marks a snap-in that runs in the local workbench.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UtahLocalAttribute : Attribute
    {
    }
}
