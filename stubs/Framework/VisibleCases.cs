// Plain stand-in of the host workbench: small enums of the snap-in life cycle.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>The case a snap-in is asked about in IsVisible.</summary>
    public enum VisibleCases
    {
        Default
    }

    /// <summary>Answer of a snap-in to a pre-detach request.</summary>
    public enum PreDetachResult
    {
        OK,
        Cancel
    }

    /// <summary>How far an event is promoted between contexts.</summary>
    public enum EventPromoteFlags
    {
        LocalOnly,
        GlobalOnly,
        Global,
        Cool
    }
}
