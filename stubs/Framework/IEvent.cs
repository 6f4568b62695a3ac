// Plain stand-in of the host workbench: a named event.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>A named host event; handlers are added with Targets += handler.</summary>
    public interface IEvent
    {
        EventTargets Targets { get; set; }
    }
}
