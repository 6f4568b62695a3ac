// Plain stand-in of the host workbench: the project.
using System;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Project
{
    /// <summary>The project; GuidofStartFolder is Guid.Empty while no project is open.</summary>
    public interface IHmiProject
    {
        Guid GuidofStartFolder { get; }

        object Manager { get; }

        IContext ProjectContext { get; }
    }
}
