// Plain stand-in of the host workbench: its wrapper of the desktop shell's "open"/"explore".
using System;
using System.Diagnostics;
using System.IO;

namespace Siemens.Welrator.Hmi.Utah.Common.Utils
{
    /// <summary>
    /// Opens files and folders through the desktop's opener (xdg-open).
    /// </summary>
    public static class ShellWrapper
    {
        public enum ShellVerbTypes
        {
            SHELL_VERB_OPEN,
            SHELL_VERB_EXPLORE
        }

        private const string Opener = "xdg-open";

        // Return values as the shell's ShellExecute gives them: above 32 is success.
        private const int Success = 33;
        private const int ErrorFileNotFound = 2;
        private const int ErrorNoAssociation = 31;

        /// <summary>
        /// The program that opens the file: the desktop opener's path if it is installed, else "".
        /// </summary>
        public static string GetExecuteable(string fileName)
        {
            try
            {
                string pathVariable = Environment.GetEnvironmentVariable("PATH") ?? "";
                foreach (string folder in pathVariable.Split(Path.PathSeparator))
                {
                    if (folder.Length > 0)
                    {
                        string candidate = Path.Combine(folder, Opener);
                        if (File.Exists(candidate))
                        {
                            return candidate;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Opens the file with its program (SHELL_VERB_OPEN) or the folder in the file manager
        /// (SHELL_VERB_EXPLORE). Returns a value above 32 on success, 31 if there is no opener,
        /// 2 if the path does not exist or the start failed.
        /// </summary>
        public static int Execute(IntPtr ownerHandle, ShellVerbTypes verb, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return ErrorFileNotFound;
            }
            if (Path.DirectorySeparatorChar != '\\')
            {
                path = path.Replace('\\', Path.DirectorySeparatorChar);
            }
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return ErrorFileNotFound;
            }
            string opener = GetExecuteable(path);
            if (opener.Length == 0)
            {
                return ErrorNoAssociation;
            }
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(opener, "\"" + path.Replace("\"", "\\\"") + "\"");
                startInfo.UseShellExecute = false;
                using (Process.Start(startInfo))
                {
                }
                return Success;
            }
            catch (Exception)
            {
                return ErrorFileNotFound;
            }
        }
    }
}
