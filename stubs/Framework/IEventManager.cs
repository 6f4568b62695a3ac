// Plain stand-in of the host workbench: the event manager.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>Gives access to the named host events.</summary>
    public interface IEventManager
    {
        IEvent GetEvent(string name, bool create, EventPromoteFlags flags);
        object this[string name] { get; }
    }
}
