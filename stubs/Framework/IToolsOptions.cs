// Plain stand-in of the host workbench: a tools-options page.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>Marks a tools-options page.</summary>
    public interface IToolsOptions
    {
    }
}
