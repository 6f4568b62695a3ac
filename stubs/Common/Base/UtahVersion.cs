// Plain stand-in of the host workbench: a product version.
using System.Collections.Generic;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A product version with its user-friendly name.</summary>
    public class UtahVersion
    {
        private readonly int major;
        private readonly int minor;
        private readonly int build;
        private readonly string userFriendlyName;

        public UtahVersion(int major, int minor, int build, string userFriendlyName)
        {
            this.major = major;
            this.minor = minor;
            this.build = build;
            this.userFriendlyName = userFriendlyName;
        }

        public string GetUserFriendlyName()
        {
            return userFriendlyName;
        }

        /// <summary>The chosen parts joined by dots, e.g. "1.2".</summary>
        public string ToString(bool withMajor, bool withMinor, bool withBuild)
        {
            List<string> parts = new List<string>();
            if (withMajor)
            {
                parts.Add(major.ToString());
            }
            if (withMinor)
            {
                parts.Add(minor.ToString());
            }
            if (withBuild)
            {
                parts.Add(build.ToString());
            }
            return string.Join(".", parts.ToArray());
        }

        public override string ToString()
        {
            return ToString(true, true, true);
        }
    }
}
