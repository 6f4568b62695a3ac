// Plain stand-in of the host workbench: its file-system utility (paths, files, folders, XML saving).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// File and path helpers that never throw: bad input gives false, "" or an empty array.
    /// Backslash paths are accepted on every platform; file name patterns match case-insensitively.
    /// </summary>
    public static class FileSystemHelper
    {
        public static readonly int MAXPATHLENGTH = 260;
        public static readonly int MAXFILENAMELENGTH = 255;

        /// <summary>Placeholder in stored paths for the folder the assemblies are installed in.</summary>
        private const string BaseDirSymbol = "%BASEDIR%";
        private const string LibraryExtension = ".wlf";

        // The characters Windows forbids in names; kept on every platform since the files travel.
        private static readonly char[] InvalidNameChars = "<>:\"/\\|?*".ToCharArray();
        private static readonly char[] InvalidPathChars = "<>\"|?*".ToCharArray();

        #region Paths

        /// <summary>Turns backslashes into the platform separator where that is not the backslash.</summary>
        private static string Normalize(string path)
        {
            if (path == null)
            {
                return "";
            }
            if (Path.DirectorySeparatorChar != '\\')
            {
                path = path.Replace('\\', Path.DirectorySeparatorChar);
            }
            return path;
        }

        private static bool HasControlChars(string text)
        {
            foreach (char c in text)
            {
                if (c < ' ')
                {
                    return true;
                }
            }
            return false;
        }

        public static string PathGetDirectoryName(string path)
        {
            try
            {
                return Path.GetDirectoryName(Normalize(path)) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string PathGetExtension(string path)
        {
            try
            {
                return Path.GetExtension(Normalize(path)) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string PathGetFileName(string path)
        {
            try
            {
                return Path.GetFileName(Normalize(path)) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string PathGetFileNameWithoutExtension(string path)
        {
            try
            {
                return Path.GetFileNameWithoutExtension(Normalize(path)) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Absolute form of the path without trailing separator (except for a root), so two spellings
        /// of one folder compare equal; "" when the path cannot be resolved.
        /// </summary>
        public static string PathGetFullPath(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    return "";
                }
                string full = Path.GetFullPath(Normalize(path.Trim()));
                string root = Path.GetPathRoot(full) ?? "";
                while (full.Length > root.Length &&
                       (full.EndsWith(Path.DirectorySeparatorChar.ToString()) || full.EndsWith(Path.AltDirectorySeparatorChar.ToString())))
                {
                    full = full.Substring(0, full.Length - 1);
                }
                return full;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>True only for a root folder ("C:\", "/"), not for any path below one.</summary>
        public static bool PathIsRooted(string path)
        {
            try
            {
                return !string.IsNullOrEmpty(path) && Path.GetPathRoot(Normalize(path)) == Normalize(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>True for a non-empty path of allowed characters shorter than MAXPATHLENGTH.</summary>
        public static bool PathIsValid(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.Length >= MAXPATHLENGTH)
            {
                return false;
            }
            return path.IndexOfAny(InvalidPathChars) < 0 && !HasControlChars(path);
        }

        /// <summary>True for a valid, rooted folder path (as typed by the user).</summary>
        public static bool PathDirectoryFormatIsValid(string path)
        {
            if (path == null)
            {
                return false;
            }
            path = path.Trim();
            return PathIsValid(path) && Path.IsPathRooted(Normalize(path));
        }

        /// <summary>
        /// Expands the symbols of a stored path: %BASEDIR% (the folder of the installed assemblies)
        /// and environment variables such as %USERPROFILE% or %HOME%; the result uses this platform's
        /// separators.
        /// </summary>
        public static string PathDesymbolizePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            try
            {
                int index = path.IndexOf(BaseDirSymbol, StringComparison.OrdinalIgnoreCase);
                while (index >= 0)
                {
                    string baseDir = GetBaseDirectory();
                    path = path.Substring(0, index) + baseDir + path.Substring(index + BaseDirSymbol.Length);
                    index = path.IndexOf(BaseDirSymbol, index + baseDir.Length, StringComparison.OrdinalIgnoreCase);
                }
                return Normalize(Environment.ExpandEnvironmentVariables(path));
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary>Folder of the installed assemblies, without trailing separator.</summary>
        private static string GetBaseDirectory()
        {
            string location;
            try
            {
                // CodeBase names the original folder even when the assembly was shadow-copied.
                location = new Uri(typeof(FileSystemHelper).Assembly.CodeBase).LocalPath;
            }
            catch (Exception)
            {
                location = typeof(FileSystemHelper).Assembly.Location;
            }
            return Path.GetDirectoryName(location) ?? AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        }

        public static string EnvironmentGetFolderPath(Environment.SpecialFolder folder)
        {
            try
            {
                return Environment.GetFolderPath(folder) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>True if the root (drive or share) of the path is reachable.</summary>
        public static bool DriveMapped(string path)
        {
            try
            {
                string full = PathGetFullPath(path);
                if (full.Length == 0)
                {
                    return false;
                }
                string root = Path.GetPathRoot(full);
                return !string.IsNullOrEmpty(root) && Directory.Exists(root);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Files and folders

        public static bool DirectoryExists(string path)
        {
            try
            {
                return !string.IsNullOrEmpty(path) && Directory.Exists(Normalize(path));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool FileExists(string path)
        {
            try
            {
                return !string.IsNullOrEmpty(path) && File.Exists(Normalize(path));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Full paths of the subfolders, sorted by name; empty on failure.</summary>
        public static string[] DirectoryGetDirectories(string path)
        {
            try
            {
                string[] folders = Directory.GetDirectories(Normalize(path));
                Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
                return folders;
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Full paths of the files whose name matches the pattern ('*' and '?' wildcards, any case),
        /// sorted by name; empty on failure.
        /// </summary>
        public static string[] DirectoryGetFiles(string path, string searchPattern)
        {
            try
            {
                if (string.IsNullOrEmpty(searchPattern))
                {
                    searchPattern = "*";
                }
                Regex pattern = new Regex("^" + Regex.Escape(searchPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
                                          RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
                List<string> files = new List<string>();
                foreach (string file in Directory.GetFiles(Normalize(path)))
                {
                    if (pattern.IsMatch(Path.GetFileName(file)))
                    {
                        files.Add(file);
                    }
                }
                files.Sort(StringComparer.OrdinalIgnoreCase);
                return files.ToArray();
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        public static bool FileIsReadonly(string path)
        {
            try
            {
                return FileExists(path) && (File.GetAttributes(Normalize(path)) & FileAttributes.ReadOnly) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>True for a non-empty name of allowed characters, at most MAXFILENAMELENGTH long.</summary>
        public static bool FileNameIsValid(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.Length > MAXFILENAMELENGTH)
            {
                return false;
            }
            return name.IndexOfAny(InvalidNameChars) < 0 && !HasControlChars(name) && name.Trim('.').Length > 0;
        }

        /// <summary>
        /// True if a file can be created in the folder; for a path that is not a folder, its parent
        /// folder is tried (and an existing file must not be read-only).
        /// </summary>
        public static bool HasWritingPermission(string path)
        {
            try
            {
                string folder = Normalize(path);
                if (!Directory.Exists(folder))
                {
                    if (FileIsReadonly(folder))
                    {
                        return false;
                    }
                    folder = Path.GetDirectoryName(folder);
                    if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    {
                        return false;
                    }
                }
                string probe = Path.Combine(folder, "~write" + Guid.NewGuid().ToString("N") + ".tmp");
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A not yet existing variant of "file.ext": the name itself, else "file_1.ext", "file_2.ext", …
        /// (an extension already on the name is not doubled).
        /// </summary>
        public static string GetUniqueFileName(string file, string extension)
        {
            file = Normalize(file);
            string ext = string.IsNullOrEmpty(extension) ? "" : "." + extension.TrimStart('.');
            if (ext.Length > 0 && file.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
            {
                file = file.Substring(0, file.Length - ext.Length);
            }
            string candidate = file + ext;
            for (int i = 1; FileExists(candidate) || DirectoryExists(candidate); i++)
            {
                candidate = file + "_" + i + ext;
            }
            return candidate;
        }

        /// <summary>The path with the library extension ".wlf" appended when it is missing.</summary>
        public static string GetExtendedLibraryName(string path)
        {
            if (path == null)
            {
                return LibraryExtension;
            }
            return string.Equals(PathGetExtension(path), LibraryExtension, StringComparison.OrdinalIgnoreCase)
                ? path
                : path + LibraryExtension;
        }

        /// <summary>File name (without folder) of a library not yet existing in the path's folder.</summary>
        public static string GetUniqueLibraryName(string path)
        {
            return GetUniqueLibraryName(path, "");
        }

        /// <summary>
        /// File name (without folder) of a library not yet existing in the path's folder, built from
        /// the path's name plus the suffix (e.g. "_2007").
        /// </summary>
        public static string GetUniqueLibraryName(string path, string suffix)
        {
            string name = GetExtendedLibraryName(Normalize(path));
            name = name.Substring(0, name.Length - LibraryExtension.Length);
            if (!string.IsNullOrEmpty(suffix) && !name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
            {
                name += suffix;
            }
            return PathGetFileName(GetUniqueFileName(name, LibraryExtension));
        }

        /// <summary>Writes the document, creating its folder; false (with a trace of the purpose) on failure.</summary>
        public static bool XmlSave(XmlDocument document, string path, string purpose)
        {
            try
            {
                path = Normalize(path);
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                document.Save(path);
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("XmlSave (" + purpose + ") failed for " + path + ": " + ex.Message);
                return false;
            }
        }

        #endregion
    }
}
