using System;
using System.Reflection;
using Microsoft.Win32;

namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// The central place where paths and other configuration details are stored.
    /// If such information need to be added/removed/modified it can be done here.
    /// Methods in this class must be short and fast, let there be no side-effects.
    /// </summary>
    internal static class WinCCConfiguration
    {
        /// <summary>
        /// Public consts are compiled into every assembly that references them, so changing this
        /// value takes effect only after those callers are rebuilt.
        /// </summary>
        public const string VersionTypeWinCCFlexible      = "V";
        private const string versionIndependentName       = "WELRATOR WinCC flexible";
        private const string registryKeyNameWinCCFlexible = "WinCC flexible 2008";
        private const string registryKeyNameWinCCFlexibleVersionIndependent = "WELRATOR WinCC flexible";
        private const string registryKeyNameWinCCFlexibleMicro = "WinCC flexible 2008 Micro";
        private const string copyRight                    = "Copyright © 2004-2010, Siemens AG. All rights reserved.";
        // Registry
        private const string registryKeyAutSW                   = "AutSW";
        private const string nameOfCacheFolder                  = "Caches";

        //STEP 7
        private const string step7SubKey                        = "STEP7";
        private const string step7VersionEntry                  = "STEP7_Version";
        
        /// <summary>
        /// Every registry path below starts with this folder. For example,
        /// RegistryKeyPathWinCCFlexibleAutSW gives
        /// registrySiemensFolder\registryKeyAutSW\registryKeyNameWinCCFlexible.
        /// </summary>
        private static string registrySiemensFolder     = @"SOFTWARE\SIEMENS";
        /// <summary>
        /// Public const, so referencing assemblies keep the old value until they are rebuilt.
        /// </summary>
        public const string RegProductDefaultVersion         = "V1.3SP2";

        /// <summary>
        /// Reads the product name from this library's own assembly, not from the host process. The
        /// assembly must carry an AssemblyProductAttribute. Without it GetAssemblyAttribute returns
        /// null, the next line throws, and the type fails to initialize on first use of any member.
        /// </summary>
        static WinCCConfiguration()
        {
            System.Reflection.AssemblyProductAttribute product =
                (System.Reflection.AssemblyProductAttribute)WinCCConfiguration.GetAssemblyAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute));
            winCCFlexibleCurrentVersion = product.Product;
        }

        /// <summary>
        /// Returns an attribute of the given assembly. Attribute is given by type.
        /// </summary>
        /// <param name="assembly">
        /// Assembly to be examined.
        /// </param>
        /// <param name="attrType">
        /// Searched for attribute.
        /// </param>
        /// <returns>
        /// Found attribute if assembly has an attribute of the given type, null otherwise.
        /// </returns>
        static private object GetAssemblyAttribute(System.Reflection.Assembly assembly, Type attrType)
        {
            // Get the attributes of this assembly.
            object[] attrs = assembly.GetCustomAttributes(false);

            // Iterate over the attributes and find the one of the given type.
            // Note, use the gettype() method to find the class of an object.
            foreach (object attr in attrs)
            {
                // IsAssignableFrom also matches subclasses of attrType. The first match in the
                // order returned by GetCustomAttributes wins.
                if (attrType.IsAssignableFrom(attr.GetType()))
                    return attr;
            }
            // Callers must handle null when the assembly has no attribute of that type.
            return null;
        }
        
        /// <summary>The copyright text of the application.</summary>
        static public string CopyRight
        {
            get { return WinCCConfiguration.copyRight; }
        }
        
        /// <summary>The version independent name of the application.</summary>
        static public string VersionIndependentName
        {
            get { return WinCCConfiguration.versionIndependentName; }
        }

        /// <summary>
        /// Returns the current version of WinCC flexible.
        /// </summary>
        private static string winCCFlexibleCurrentVersion = null;
        /// <summary>
        /// Holds the product name read in the static constructor. It is fixed for the life of the
        /// process.
        /// </summary>
        static public string WinCCFlexibleCurrentVersion
        {
            get { return WinCCConfiguration.winCCFlexibleCurrentVersion; }
        }

        /// <summary>
        /// Returns the name of the resource for WinCC flexible.
        /// </summary>
        static public string RegistryKeyNameWinCCFlexible
        { get { return WinCCConfiguration.registryKeyNameWinCCFlexible; } }

        static public string RegistryKeyNameWinCCFlexibleMicro
        { get { return registryKeyNameWinCCFlexibleMicro; } }

        static public string RegistrySiemensFolder
        {get{return WinCCConfiguration.registrySiemensFolder;}}

        /// <summary>
        /// Returns the path of the registry to WinCC flexible's AutSW folder.
        /// </summary>
        static public string RegistryKeyPathWinCCFlexibleAutSW
        { get { return RegistrySiemensFolder + "\\" + registryKeyAutSW + "\\" + WinCCConfiguration.registryKeyNameWinCCFlexible; } }

        ///<summary>
        /// Returns the path of the registry to AutSW folder.
        ///</summary>
        static public string RegistryKeyPathAutSW
        { get { return RegistrySiemensFolder + "\\" + registryKeyAutSW; } }

        /// <summary>
        /// Returns the path of the registry to WinCC flexibles.
        /// </summary>
        static public string RegistryKeyPathWinCCFlexibleVersionIndependent
        { get { return registrySiemensFolder + "\\" + registryKeyNameWinCCFlexibleVersionIndependent; } }

        static public string RegistryKeyPathWinCCFlexible
        { get { return registrySiemensFolder + @"\" + registryKeyNameWinCCFlexible;} }

        static public string RegistryKeyPathStep7
        { get { return registrySiemensFolder + @"\" + step7SubKey; } }


        /// <summary>
        /// Returns the name of the entry of the version of step7
        /// </summary>
        static public string RegistryEntryStep7Version
        { get { return step7VersionEntry; } }


        /// <summary>
        /// Returns the folder name of the cache directories.
        /// </summary>
        static public string SubFolderCaches
        { get { return WinCCConfiguration.nameOfCacheFolder; } }

        /// <summary>
        /// Static field initializers run in textual order, before the static constructor body.
        /// These fields rely on registrySiemensFolder, which is declared above. If it were moved
        /// below them, it would still be null here, and the paths would start with a bare
        /// backslash.
        /// </summary>
        public static string RegKeyCurrentUserLanguageSettings = RegistryKeyPathWinCCFlexibleVersionIndependent + "\\" + "1.3" + "\\"+ "LanguageSettings";
        public static string RegValCurrentUserLanguage = "UserDefinedLanguage";
        public static string RegValCurrentUserLanguageStep7Integrated = "UserDefinedLanguageStep7Integrated";
        public static string RegValCurrentUserExplicitSetLanguageStandAlone = "UserExplicitSetLanguageStandalone";
        public static string RegValCurrentUserLastEdition = "LastEdition";

        /// <summary>
        /// A copy of RegistryKeyPathWinCCFlexibleAutSW taken at type initialization.
        /// </summary>
        public static string RegKeyLocalMachineWinCCflexible2007 = WinCCConfiguration.RegistryKeyPathWinCCFlexibleAutSW;
        public static string RegValLocalMachineInstalledLanguages = "InstalledLanguages";
        public static string RegValLocalMachineStartLanguage  = "StartLanguage";
        public static string RegValLocalMachineEdition = "EditionSelection";
        public static string RegValLocalMachineInstallationStatus = "InstallationStatus";
        public static string RegValLocalMachineOnlineHelpInstallationStatus = "Help";
        public static string RegValLocalMachineProAgentInstallationStatus = "ProAgent";
        
        public static string ProAgentDisplayName = "ProAgent";


        #region registry path
        /// <summary>
        /// The Trace, Assemblies and program keys all nest under the version-independent key plus
        /// the 1.3 subkey. Assemblies is a child of Trace. All three are fixed at type
        /// initialization.
        /// </summary>
        private static string regKeyTraceRegistryPath = RegistryKeyPathWinCCFlexibleVersionIndependent + "\\" + "1.3\\Trace";
        private static string regKeyAssembliesRegistryPath = RegistryKeyPathWinCCFlexibleVersionIndependent + "\\" + "1.3\\Trace\\Assemblies";
        private static string regKey_UtahProgramRegistryPath = RegistryKeyPathWinCCFlexibleVersionIndependent + @"\1.3";
        ///<summary>
        /// Returns the path of the registry to traces.
        ///</summary>
        static public string RegKeyTraceRegistryPath
        { get { return regKeyTraceRegistryPath; } }

        ///<summary>
        /// Returns the path of the registry to Assemblies for trace.
        ///</summary>
        static public string RegKeyAssembliesRegistryPath
        { get { return regKeyAssembliesRegistryPath; } }

        static public string RegKey_UtahProgramRegistryPath
        { get { return regKey_UtahProgramRegistryPath; } }

        #endregion

        #region appsetting

        /// <summary>
        /// These strings are the lookup keys in the application settings. Renaming one breaks
        /// existing configuration entries that use the old spelling.
        /// </summary>
        public static string AppSettingKey_Edition
        {
            get { return "Edition"; }
        }
        public static string AppSettingKey_AllowHmiGarbageCollectorTest
        {
            get { return "AllowHmiGarbageCollectorTest"; }
        }

        public static string AppSettingKey_ES2RT_SaveOnDemandThreshold
        {
            get { return "ES2RT_SaveOnDemandThreshold"; }
        }

        public static string AppSettingKey_CBA_ComMerger
        {
            get { return "CBA.ComMerger"; }
        }

        public static string AppSettingKey_AllowHmiObjectExplorer
        {
            get { return "AllowHmiObjectExplorer"; }
        }


        public static string AppSettingKey_AllowHmiDataAccessDump
        {
            get { return "AllowHmiDataAccessDump"; }
        }

        /// <summary>
        /// Dotted keys must match exactly, including the dot, for example
        /// "HmiDataAccess.DumpObjects".
        /// </summary>
        public static string AppSettingKey_HmiDataAccess_DumpObjects
        {
            get { return "HmiDataAccess.DumpObjects"; }
        }

        public static string AppSettingKey_HmiDataAccess_DumpLoadedCons
        {
            get { return "HmiDataAccess.DumpLoadedCons"; }
        }

        public static string AppSettingKey_HmiDataAccess_DumpQueryResults
        {
            get { return "HmiDataAccess.DumpQueryResults"; }
        }

        public static string AppSettingKey_AllowHmiObjectCollectionDump
        {
            get { return "AllowHmiObjectCollectionDump"; }
        }

        public static string AppSettingKey_AllowEventMulticasterDump
        {
            get { return "AllowEventMulticasterDump"; }
        }

        public static string AppSettingKey_EventMulticaster_DumpListeners
        {
            get { return "EventMulticaster.DumpListeners"; }
        }

        public static string AppSettingKey_BackgroundCompile_DeltaSteps
        {
            get { return "BackgroundCompile_DeltaSteps"; }
        }

        public static string AppSettingKey_EnableSmartStart
        {
            get { return "EnableSmartStart"; }
        }

        public static string AppSettingKey_EnableSimotionTOExtender
        {
            get { return "EnableSimotionTOExtender"; }
        }

        /// <summary>
        /// The stored key carries a "Key" prefix that the property name lacks. Configuration files
        /// must use "KeyEnableChangeLogSilent".
        /// </summary>
        public static string AppSettingKey_EnableChangeLogSilent
        {
            get { return "KeyEnableChangeLogSilent"; }
        }


        public static string AppSettingKey_GMFP2
        {
            get { return "GMFP2"; }
        }

		public static string AppSettingKey_LoopBreakerEnabled
		{
			get { return "LoopBreakerEnabled"; }
		}

		public static string AppSettingKey_BitmapDuplication
        {
            get { return "BitmapDuplication"; }
        }


        public static string AppSettingKey_DisableBitmapsToSmallestPixelFormat
        {
            get { return "DisableBitmapsToSmallestPixelFormat"; }
        }

        public static string AppSettingKey_NewImageMaxSizeMode
        {
            get { return "NewImageMaxSizeMode"; }
        }

        #endregion
    }
}
