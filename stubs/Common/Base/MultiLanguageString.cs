// Plain stand-in of the host workbench: a resource key resolved to text when shown.
using System;
using System.Resources;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A resource key plus the type whose resource set holds it.</summary>
    public class MultiLanguageString
    {
        private readonly string key;
        private readonly Type resourceType;

        public MultiLanguageString(string key, Type resourceType)
        {
            this.key = key;
            this.resourceType = resourceType;
        }

        /// <summary>The text in the current UI culture; the key itself when no resource has it.</summary>
        public override string ToString()
        {
            string text = null;
            try
            {
                text = new ResourceManager(resourceType).GetString(key);
            }
            catch (MissingManifestResourceException)
            {
            }
            return text ?? key;
        }
    }
}
