using System;
using System.Collections.Generic;
using System.Text;

using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls.FileControls;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    ///  class for opening libraries
    /// </summary>
    public class LibraryOpenDialog : LibraryBaseDialog
    {
        /// <summary>
        /// Instantiates a new Dialog
        /// </summary>
        /// <param name="inContext"> for the workbench and error service </param>
        public LibraryOpenDialog(IContext inContext, String inFullPath, ILibraryService inLibraryService)
            : base(inContext, inFullPath, inLibraryService)
        {
        }

        #region Callback methods
        protected override void InitDialog()
        {
            _resourcePrefix = "OpenDlg";
            _dialogControl = new OpenDialogControl(_context, _fullPath);
            _dialog = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Dialog.SimpleDialog();
        }
        #endregion Callback methods

        #region Overrides

        /// <summary>
        /// Method is called, when entered file exists. 
        /// Error message is not shown.
        /// </summary>
        /// <returns> bool value </returns>
        protected override bool OnFileExists()
        {
            // For opening, an existing file is exactly what is wanted, so the check passes
            // silently.
            return true;
        }

        /// <summary>
        /// Gets the file filter for libraries
        /// </summary>
        /// <returns></returns>
        protected override String GetFileFilter()
        {
            if (_fileFilter == null)
            {
                return String.Empty;
            }

            StringBuilder tFileFilter = new StringBuilder();

            for (int counter = 0; counter < _fileFilter.Length; counter++)
            {
                tFileFilter.Append(_fileFilter[counter] + "(*.wlf)");
                tFileFilter.Append("|*.wlf|");
            }

            // The final "All Files" pair has no trailing "|", which keeps the Windows Forms filter
            // format of alternating label and pattern.
            tFileFilter.Append(this.localizedAllFiles + "(*.*)");
            tFileFilter.Append("|*.*");

            return tFileFilter.ToString();
        }

        /// <summary>
        /// returns a list of string with a friendly name for all available library format
        /// </summary>
        /// <returns>  List of string </returns>
        protected override void FillFileFilter()
        {
            // There is a single library entry, so the filter becomes "Library(*.wlf)|*.wlf|All
            // Files(*.*)|*.*".
            this._fileFilter = new string[1];
            _fileFilter[0] = localizedLibraryName;
        }
        #endregion Overrides
    } // class LibraryOpenDialog

} // namespace Siemens.Welrator.Hmi.Utah.Library
