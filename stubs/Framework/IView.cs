// Plain stand-in of the host workbench: a view.
using System;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>A view shown by the workbench (editor or frame content).</summary>
    public interface IView
    {
        bool CanClose();
        bool Close();
        IServiceProvider ServiceProvider { get; }
        ISnapIn SnapIn { get; }
    }
}
