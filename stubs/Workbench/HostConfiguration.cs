// Plain stand-in of the host workbench: the installation and user folders and the feature set.
using System.IO;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>
    /// BaseDirectory holds the installed files; user data go below the user directory.
    /// </summary>
    public class HostConfiguration : IConfiguration
    {
        private readonly string baseDirectory;
        private readonly string userDirectory;

        public HostConfiguration(string baseDirectory, string userDirectory)
        {
            this.baseDirectory = baseDirectory;
            this.userDirectory = userDirectory;
        }

        public string BaseDirectory
        {
            get { return baseDirectory; }
        }

        public Integrations Integration
        {
            get { return Integrations.None; }
        }

        /// <summary>Creates and returns a named folder (no trailing separator); null for an unknown name.</summary>
        public string GetSubdirectory(string name)
        {
            string path;
            switch (name)
            {
                case "UserApplicationData":
                    path = userDirectory;
                    break;
                case "CommonApplicationDataReadWrite":
                    path = Path.Combine(userDirectory, "CommonData");
                    break;
                case "SnapinSettingsPath":
                    path = Path.Combine(baseDirectory, "SnapinSettings");
                    break;
                default:
                    return null;
            }
            Directory.CreateDirectory(path);
            return path.TrimEnd(Path.DirectorySeparatorChar);
        }

        public bool IsFeatureSupported(Feature feature)
        {
            return feature == Feature.Library;
        }
    }
}
