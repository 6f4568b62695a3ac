using System;
using System.Xml;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IPaneSettings

    /// <summary>
    /// Settings of one content control (pane), kept in the UI settings file.
    /// </summary>
    public interface IPaneSettings
    {
        /// <summary>
        /// Returns the value of a setting or null.
        /// </summary>
        string GetSetting(string key);

        /// <summary>
        /// Writes the settings as a child of the given node.
        /// </summary>
        void SaveToXML(XmlNode parentNode);
    }
    #endregion
}
