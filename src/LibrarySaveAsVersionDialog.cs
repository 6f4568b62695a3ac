using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls.FileControls;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// class for saving libraries
    /// </summary>
    public class LibrarySaveAsVersionDialog : LibraryBaseDialog
    {
        #region Private fields
        private UtahVersion[] _utahVersions = null;

        #endregion Private fields

        public override string FileName
        {
            set
            {
                // The suggested name is made unique within the current folder, using "_2007" when
                // building the unique name.
                string path = System.IO.Path.Combine(this.Path, value);
                base.FileName = FileSystemHelper.GetUniqueLibraryName(path, "_2007");
            }
            get
            {
                return base.FileName;
            }
        }
        
        /// <summary>
        /// Instantiates a new Dialog
        /// </summary>
        /// <param name="inUtahVersions"></param>
        /// <param name="inContext"> for the workbench and error service</param>
        /// <param name="inFullPath"> initial path</param>
        /// <param name="inLibraryService"></param>
        public LibrarySaveAsVersionDialog(UtahVersion[] inUtahVersions, IContext inContext, string inFullPath, ILibraryService inLibraryService)
            : base(inContext, inFullPath, inLibraryService)
        {
            _utahVersions = inUtahVersions;
        }

        #region Callback methods
        protected override void InitDialog()
        {
            _resourcePrefix = "SaveDlg";
            // Path here reads _fullPath, which the base constructor has already set before it
            // calls InitDialog.
            _dialogControl = new OpenDialogControl(_context, Path, BrowseModes.AllowFileName, true);
            _dialog = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Dialog.SimpleDialog();
        }
        #endregion Callback methods

        #region Overrides

        /// <summary>
        /// Method is called, when entered file exists. 
        /// Error message is not shown.
        /// </summary>
        /// <returns>bool value</returns>
        protected override bool OnFileExists()
        {
            // An existing file rejects the input without showing a message, so the dialog simply
            // shows again.
            return false;
        }

        /// <summary>
        /// Checks, if the file or path name is valid.
        /// </summary>
        /// <returns> Contains the result of all checks</returns>
        protected override bool IsInputValid()
        {
            if (!base.IsInputValid())
            {
                return false;
            }

            // Read-only and write-access checks run only after all the base checks have passed.
            if (!CheckFileReadonly(_fullPath))
            {
                return false;
            }

            // Path is the directory part of the validated file path, unless the validated value is
            // rooted.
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
        protected override string GetFileFilter()
        {
            if (_fileFilter == null)
            {
                return String.Empty;
            }

            StringBuilder tFileFilter = new StringBuilder();

            for (int counter = 0; counter < _fileFilter.Length; counter++)
            {
                // Each version gives one "label(*.wlf)|*.wlf|" pair; the last pair keeps a
                // trailing "|" because no "All Files" entry follows.
                tFileFilter.Append(_fileFilter[counter] + "(*.wlf)");
                tFileFilter.Append("|*.wlf|");
            }

            return tFileFilter.ToString();
        }

        /// <summary>
        /// returns a list of string with a friendly name for all available library format
        /// </summary>
        /// <returns> List of string </returns>
        protected override void FillFileFilter()
        {
            // This builds one filter entry per version; it is called from Show after the
            // constructor has set _utahVersions.
            this._fileFilter = new string[this._utahVersions.Length];
            for (int i = 0; i < this._utahVersions.Length; i++)
            {
                _fileFilter[i] = this.localizedLibraryName + " " + GetUserFriendlyNameForLibrary(this._utahVersions[i]) + " ";
            }
        }

        private string GetUserFriendlyNameForLibrary(UtahVersion utahVersion)
        {
            // This result is overwritten by the next assignment.
            string name = utahVersion.ToString(false, true, true);
            string prefix = "WinCC flexible ";
            name = utahVersion.GetUserFriendlyName();
            // This assumes the friendly name starts with the prefix; a shorter name makes
            // Substring throw.
            name = name.Substring(prefix.Length);
            return name;
        }
        #endregion Overrides
    } // class LibrarySaveAsVersionDialog

} // namespace Siemens.Welrator.Hmi.Utah.Library
