/*
 * Sends every library log message through one formatter that writes a single trace line under the
 * category "Library", adding the sender's type name and the exception's type and message when they
 * are given. The user-facing error first logs its text, then shows it through the error service of
 * the main project context, or through a plain message box when no such service is found. Any
 * failure while showing the dialog is logged instead of thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.Utils;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Logging of the library snap-in.
    /// </summary>
    public static class LibraryConstants
    {
        #region Logging
        public static void LogMessageError(string message, object sender, Exception exception)
        {
            Write("Error", message, sender, exception);
        }

        public static void LogMessageWarning(string message, object sender)
        {
            Write("Warning", message, sender, null);
        }

        public static void LogMessageWarning(string message, object sender, Exception exception)
        {
            Write("Warning", message, sender, exception);
        }

        /// <summary>
        /// Shows the localized message to the user and logs it.
        /// </summary>
        public static void LogUserMessageError(MultiLanguageString message, object sender)
        {
            // A null message becomes empty text, so the log line and the dialog still appear.
            string text = message != null ? message.ToString() : string.Empty;
            Write("Error", text, sender, null);
            try
            {
                IContext context = HmiSimplifier.GetMainProjectContext();
                IUIErrorService errorService = context != null ? context.GetService(typeof(IUIErrorService)) as IUIErrorService : null;
                // The sender becomes the dialog owner only if it is a window; otherwise the owner
                // is null.
                IWin32Window owner = sender as IWin32Window;
                if (errorService != null)
                {
                    errorService.DisplayErrorMessage(owner, MessageBoxButtons.OK, UIErrorServiceLevel.Error, "Library", text);
                }
                else
                {
                    MessageBox.Show(owner, text, "Library", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception e)
            {
                Write("Error", "LibraryConstants.LogUserMessageError", null, e);
            }
        }

        private static void Write(string level, string message, object sender, Exception exception)
        {
            // Any failure while formatting or tracing is swallowed, so logging never throws into
            // its caller.
            try
            {
                // Example: level "Warning", message "x", a LibraryPane sender and no exception
                // give "Warning: x (LibraryPane)".
                string text = level + ": " + message;
                if (sender != null)
                {
                    text += " (" + sender.GetType().Name + ")";
                }
                if (exception != null)
                {
                    text += " - " + exception.GetType().Name + ": " + exception.Message;
                }
                Trace.WriteLine(text, "Library");
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
