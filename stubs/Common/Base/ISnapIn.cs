// Plain stand-in of the host workbench: the marker of a snap-in.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A plug-in of the workbench.</summary>
    public interface ISnapIn
    {
    }
}
