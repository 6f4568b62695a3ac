using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region ConfigurationPathType

    /// <summary>
    /// Folders of the toolbox configuration.
    /// </summary>
    public enum ConfigurationPathType
    {
        /// <summary>Per-user working folder of the toolbox.</summary>
        WorkingDir,
        /// <summary>Installed data folder.</summary>
        ConfigurationPathTypeDataSystemRoot,
        /// <summary>Installed toolbox folder.</summary>
        ConfigurationPathTypeToolboxSystemRoot,
        /// <summary>Per-user data folder.</summary>
        ConfigurationPathTypeDataUserRoot
    }
    #endregion
}
