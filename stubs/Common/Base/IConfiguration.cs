// Plain stand-in of the host workbench: the installation and user configuration.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Folders and features of the installation.</summary>
    public interface IConfiguration
    {
        string GetSubdirectory(string name);

        bool IsFeatureSupported(Feature feature);

        string BaseDirectory { get; }

        Integrations Integration { get; }
    }

    /// <summary>Optional features of the installation.</summary>
    public enum Feature
    {
        Library,
        OnlyBigSymbols
    }

    /// <summary>The product the workbench is integrated into.</summary>
    public enum Integrations
    {
        None,
        Simotion
    }
}
