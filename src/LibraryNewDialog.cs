using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls.FileControls;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// class for creating new libraries
    /// </summary>
    public class LibraryNewDialog : LibraryBaseDialog
    {
        public override string FileName
        {
            set
            {
                string path = System.IO.Path.Combine(this.Path, value);
                // The suggested name is made unique within the current folder, so a new library
                // does not clash with an existing file.
                base.FileName = FileSystemHelper.GetUniqueLibraryName(path);
            }
            get
            {
                return base.FileName;
            }
        }
        
        /// <summary>
        /// Instantiates a new Dialog
        /// </summary>
        /// <param name="inContext"> for the workbench and error service </param>
        public LibraryNewDialog(IContext inContext, String inFullPath, ILibraryService inLibraryService)
            : base(inContext, inFullPath, inLibraryService)
        {
        }

        #region Callback methods
        protected override void InitDialog()
        {
            _resourcePrefix = "NewDlg";
            // The control is created with BrowseModes.AllowFileName so the user can type a new
            // file name.
            _dialogControl = new OpenDialogControl(_context, _fullPath, BrowseModes.AllowFileName, true);
            _dialog = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Dialog.SimpleDialog();
        }
        #endregion Callback methods

        #region Overrides

        /// <summary>
        /// Checks, if the file or path name is valid.
        /// </summary>
        /// <returns>Contains the result of all checks</returns>
        protected override bool IsInputValid()
        {
            if (!base.IsInputValid())
            {
                return false;
            }

            // An existing file already fails the base check, so the read-only check normally sees
            // a file that does not exist.
            if (!CheckFileReadonly(_fullPath))
            {
                return false;
            }

            // A new library needs write access to the target folder.
            if (!CheckDirectoryReadOnly(Path))
            {
                return false;
            }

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

            // This appends a catch-all entry after the library filter, with no trailing separator.
            tFileFilter.Append(this.localizedAllFiles + "(*.*)");
            tFileFilter.Append("|*.*");

            return tFileFilter.ToString();
        }

        /// <summary>
        /// returns a list of string with a friendly name for all available library format
        /// </summary>
        /// <returns> List of string </returns>
        protected override void FillFileFilter()
        {
            // There is a single entry using the localized library name.
            this._fileFilter = new string[1];
            _fileFilter[0] = localizedLibraryName;
        }

        #endregion Overrides
    } // class LibraryNewDialog

} // namespace Siemens.Welrator.Hmi.Utah.Library
