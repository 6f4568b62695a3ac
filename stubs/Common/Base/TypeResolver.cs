// Plain stand-in of the host workbench: the HMI types the library works with.
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>HMI types (the classes of the objects) used as keys of managers and snap-in responsibilities.</summary>
    public static class TypeResolver
    {
        public static Type Folder = typeof(HmiFolder);
        public static Type LibraryItem = typeof(HmiLibraryItem);
        public static Type LibraryLink = typeof(HmiLibraryLink);
        public static Type LibraryBlob = typeof(HmiLibraryBlob);
        public static Type TextHmiUiLanguageSettings = typeof(HmiUiLanguageSettings);

        /// <summary>True for device types.</summary>
        public static bool IsDevice(object hmiType)
        {
            Type type = hmiType as Type;
            return type != null && typeof(HmiDevice).IsAssignableFrom(type);
        }
    }
}
