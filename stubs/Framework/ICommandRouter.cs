// Plain stand-in of the host workbench: the command router.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>Sends a command to its target.</summary>
    public interface ICommandRouter
    {
        bool DispatchCommand(object sender, CommandArgs commandArgs);
    }
}
