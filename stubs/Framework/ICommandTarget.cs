// Plain stand-in of the host workbench: the command target of a view.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>Receives the commands of the view it belongs to.</summary>
    public interface ICommandTarget
    {
        bool OnCommand(object sender, CommandArgs commandArgs);
    }
}
