using System;
using System.Diagnostics;
using System.Drawing;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region ToolboxConstants

    /// <summary>
    /// Names, limits, colours and fonts shared by the toolbox controls.
    /// </summary>
    public static class ToolboxConstants
    {
        #region Pane names and limits

        /// <summary>
        /// Key of the pane holding the user's ActiveX controls.
        /// </summary>
        public static readonly string MyControlsPaneName = "MyControls";

        /// <summary>
        /// Key of the image browser pane.
        /// </summary>
        public static readonly string ImageFileBrowserPaneName = "ImageFileBrowser";

        /// <summary>
        /// Maximum content height (pixels) of an expanded pane.
        /// </summary>
        public static readonly int MaxPaneSize = 4000;

        /// <summary>
        /// Extensions of the image files shown by the image browser (lower case, leading dot).
        /// </summary>
        public static readonly string[] IMAGEFILEEXTENSIONS = new string[]
        {
            ".bmp", ".jpg", ".jpeg", ".gif", ".png", ".tif", ".tiff", ".ico", ".wmf", ".emf"
        };
        #endregion

        #region Colours

        public static readonly Color ToolboxBackColor = Color.FromArgb(240, 240, 240);
        public static readonly Color ToolboxForeColor = Color.Black;
        public static readonly Color ToolboxHeader = Color.FromArgb(214, 219, 233);
        public static readonly Color ToolboxFooter = Color.FromArgb(214, 219, 233);

        public static readonly Color PaneBackColor = Color.FromArgb(245, 245, 245);
        public static readonly Color PaneAreaFillColor = Color.White;
        public static readonly Color PaneFontColor = Color.Black;
        public static readonly Color PaneHooverFontColor = Color.FromArgb(0, 51, 153);
        public static readonly Color PaneCheckedFontColor = Color.Black;
        public static readonly Color PaneBorderLeftColor = Color.FromArgb(255, 255, 255);
        public static readonly Color PaneBorderTopColor = Color.FromArgb(255, 255, 255);
        public static readonly Color PaneBorderRightColor = Color.FromArgb(160, 160, 160);
        public static readonly Color PaneBorderBottomColor = Color.FromArgb(160, 160, 160);
        public static readonly Color SelectedPaneBorderLeftColor = Color.FromArgb(160, 160, 160);
        public static readonly Color SelectedPaneBorderTopColor = Color.FromArgb(160, 160, 160);
        public static readonly Color SelectedPaneBorderRightColor = Color.FromArgb(255, 255, 255);
        public static readonly Color SelectedPaneBorderBottomColor = Color.FromArgb(255, 255, 255);

        public static readonly Color PaneItemBackColor = Color.White;
        public static readonly Color PaneItemBackHooveredChecked = Color.FromArgb(255, 214, 132);
        public static readonly Color PaneItemBackHooveredNotChecked = Color.FromArgb(255, 238, 194);
        public static readonly Color PaneItemBackNotHooveredChecked = Color.FromArgb(255, 226, 163);
        public static readonly Color PaneItemBorderChecked = Color.FromArgb(75, 75, 111);
        public static readonly Color PaneItemBorderNotChecked = Color.FromArgb(75, 75, 111);
        public static readonly Color PaneItemFontColor = Color.Black;
        public static readonly Color PaneItemCheckedFontColor = Color.Black;
        public static readonly Color PaneItemCheckedHoveredFontColor = Color.Black;
        public static readonly Color DisabledPaneItemFontColor = Color.FromArgb(141, 141, 141);
        public static readonly Color DisabledPaneItemFontShadowColor = Color.White;
        #endregion

        #region Fonts

        public static readonly Font PaneFont = new Font("Tahoma", 8.25f, FontStyle.Regular);
        public static readonly Font PaneHooverFont = new Font("Tahoma", 8.25f, FontStyle.Underline);
        public static readonly Font PaneCheckedFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
        public static readonly Font PaneItemFont = new Font("Tahoma", 8.25f, FontStyle.Regular);
        public static readonly Font PaneItemSmallFont = new Font("Tahoma", 7f, FontStyle.Regular);
        #endregion

        #region Logging

        #region public static void LogMessageError(string message, object sender, Exception exception)
        /// <summary>
        /// Writes an error to the trace; never throws.
        /// </summary>
        public static void LogMessageError(string message, object sender, Exception exception)
        {
            Log("Error", message, sender, exception);
        }
        #endregion

        #region public static void LogMessageWarning(string message, object sender, Exception exception)
        /// <summary>
        /// Writes a warning to the trace; never throws.
        /// </summary>
        public static void LogMessageWarning(string message, object sender, Exception exception)
        {
            Log("Warning", message, sender, exception);
        }
        #endregion

        #region private static void Log(string level, string message, object sender, Exception exception)
        private static void Log(string level, string message, object sender, Exception exception)
        {
            try
            {
                Trace.WriteLine(string.Format("{0}: {1} ({2}){3}", level, message,
                    sender == null ? "-" : sender.GetType().Name,
                    exception == null ? string.Empty : " " + exception.GetType().Name + ": " + exception.Message));
            }
            catch
            {
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
