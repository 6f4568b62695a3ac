// Plain stand-in of the host workbench: the context (a service provider plus the project).
using System;
using Siemens.Welrator.Hmi.Utah.Project;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A service provider that also knows the project.</summary>
    public interface IContext : IServiceProvider
    {
        IHmiProject Project { get; }
    }
}
