using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Resources;

using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Start;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Dialog;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Bars;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls.FileControls;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    ///  Base dialog for opening, selecting and saving libraries.
    /// </summary>
    public abstract class LibraryBaseDialog : IDisposable
    {
        #region Protected fields
        protected OpenDialogControl _dialogControl = null;
        protected IDialog _dialog = null;
        protected IContext _context = null;

        protected String path = null;           // current working directory
        protected String _resourcePrefix = null;  // resource prefix
        protected String[] _fileFilter = null;
        protected String _fullPath;             // current path, maybe a file
        protected String _fileName;             // only used by saave as dialog

        // Strings
        protected String localizedLibraryName;
        protected String localizedAllFiles;
        #endregion Protected field

        // Localized strings
        private String _localizedDialogTitle = null;
        private String _localizedOKText = null;
        private String _localizedSystemLibraries = null;
        private String _localizedMyLibraries = null;
        private String _errFileNameInvalid = null;
        private String _errFileExists = null;
        private String _errPathTooLong = null;
        private String _errDirectoryDoesNotExists = null;
        private String _errDirectoryNameInvalid = null;
        private String _errDirectoryNoWriteAccess = null;
        private String _errFileReadOnly = null;

        // Icons
        private Icon _iconMyLibraries;
        private Icon _iconSystemLibraries;

        private ILibraryService _libraryService;

        bool _disposed = false;
        // dialog was successfully initialized
        private bool _isValid = false;

        /// <summary>
        /// Abstract method for creating the dialog control.
        /// Must be implemented by derived classes.
        /// </summary>
        protected abstract void InitDialog();

        /// <summary>
        /// Index of the selected file filter
        /// </summary>
        public int SelectedFileFilterIndex
        {
            get 
            {
                return _dialogControl.SelectedFileFilterIndex;
            }
        }

        /// <summary>
        /// Gets the full path except anything has been selected.
        /// </summary>
        public virtual String FullFileName
        {
            get
            {
                return _fullPath;
            }
        }

        /// <summary>
        /// Gets the name of the currently selected file.
        /// </summary>
        public virtual String FileName
        {
            get
            {
                return _dialogControl.FileName;
            }
            set
            {
                _dialogControl.FileName = value;
            }
        }

        /// <summary>
        /// Returns the selected path which may be the dir or the complete filename.
        /// </summary>
        public String Path
        {
            get
            {
                // A rooted value is returned whole; otherwise only its directory part is returned.
                if (FileSystemHelper.PathIsRooted(_fullPath))
                {
                    return _fullPath;
                }
                else
                {
                    return FileSystemHelper.PathGetDirectoryName(_fullPath);
                }
            }
        }

        /// <summary>
        /// Service provider for error service
        /// </summary>
        protected IUIErrorService ErrorService
        {
            get
            {
                IUIErrorService retValue = null;

                // This is null when the context is not a service provider or does not offer the
                // service.
                IServiceProvider iServiceProvider = _context as IServiceProvider;
                if (iServiceProvider != null)
                {
                    retValue = iServiceProvider.GetService(typeof(IUIErrorService)) as IUIErrorService;
                }
                return retValue;
            }
        }

        /// <summary>
        /// Service provider for workbench frame service
        /// </summary>
        protected IWorkbenchFrame WorkbenchFrame
        {
            get
            {
                IWorkbenchFrame tRetValue = null;

                IServiceProvider iServiceProvider = _context as IServiceProvider;
                if (iServiceProvider != null)
                {
                    tRetValue = iServiceProvider.GetService(typeof(IWorkbenchFrame)) as IWorkbenchFrame;
                }

                return tRetValue;
            }
        }

        /// <summary>
        /// Derived constructors run their own bodies only after this one returns, so fields they
        /// set there are not yet assigned while InitDialog runs.
        /// </summary>
        public LibraryBaseDialog(IContext inContext, String inFullPath, ILibraryService inLibraryService)
        {
            _context = inContext;

            // Provide some defaults...
            if ((inFullPath == null) || (inFullPath.Length == 0))
            {
                // An empty or null start path falls back to the user's temp folder, so the dialog
                // always has a directory to browse.
                _fullPath = System.IO.Path.GetTempPath();
            }
            else if (inFullPath[inFullPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
            {
                // A trailing separator is appended so the value reads as a folder; for example
                // "C:\Libs" becomes "C:\Libs\".
                _fullPath = inFullPath + System.IO.Path.DirectorySeparatorChar;
            }
            else
            {
                _fullPath = inFullPath;
            }
            _libraryService = inLibraryService;

            // create dialog control
            InitDialog();

            // If the derived InitDialog did not create both the dialog and its control, _isValid
            // stays false and Show returns Cancel without displaying anything.
            if ((_dialog == null) || (_dialogControl == null))
            {
                return;
            }

            // Resources are loaded after InitDialog because the OK text and the title keys are
            // built from _resourcePrefix, which InitDialog sets.
            _isValid = true;

            // get resources
            GetResources();
        }

        #region Resource handling
        /// <summary>
        /// Get all Localized Resources via "ResourceManager"
        /// </summary>
        private void GetResources()
        {
            // Set default Strings
            _localizedSystemLibraries = "System Libraries";
            _localizedMyLibraries= "My Libraries";
            localizedLibraryName = "WinCC Flexible Libraries";
            localizedAllFiles = "All Files";

            _localizedDialogTitle = "Base dialog global libraries";
            _localizedOKText = "OK";

            _errFileNameInvalid = "File name may contain some invalid characters or maybe of an incorrect format.";
            _errFileExists = "A file with this file name already exists in this directory. Please choose another one.";
            _errPathTooLong = "The length of the specified path exceeds the system limit.";
            _errDirectoryDoesNotExists = "The directory you specified does not exist. Please choose another one.";
            _errDirectoryNameInvalid = "The directory name may contain some invalid characters or maybe of an incorrect format.";
            _errDirectoryNoWriteAccess = "Could not write to the specified directory. Directory may be read only or not available.";
            _errFileReadOnly = "Cannot overwrite file. It is read only. Please choose another one.";

            // Get the current Language via "ResourceManager"
            ResourceManager rm = new ResourceManager(typeof(Localization));

            if (rm != null)
            {
                try
                {
                    // The English defaults above apply only if the resource lookup throws; a key
                    // that is merely absent makes GetString return null and overwrites the
                    // default.
                    _localizedSystemLibraries = rm.GetString("Dlg_SystemLibraries");
                    _localizedMyLibraries = rm.GetString("Dlg_MyLibraries");
                    localizedAllFiles = rm.GetString("Dlg_AllFiles");
                    localizedLibraryName = rm.GetString("Dlg_UtahLibrary");

                    // An icon that is missing or of another type ends up as null because of the
                    // "as" cast.
                    _iconMyLibraries = rm.GetObject("Dlg_IconMyLibraries") as Icon;
                    _iconSystemLibraries = rm.GetObject("Dlg_IconSystemLibraries") as Icon;

                    // The key is the prefix plus a suffix, for example "SaveDlg" gives
                    // "SaveDlg_OKButton".
                    _localizedOKText = rm.GetString(_resourcePrefix + "_OKButton");
                    _localizedDialogTitle = rm.GetString(_resourcePrefix + "_Title");

                    _errDirectoryDoesNotExists = rm.GetString("Error_DirNotExists");
                    _errDirectoryNameInvalid = rm.GetString("Error_DirNameInvalid");
                    _errDirectoryNoWriteAccess = rm.GetString("Error_DirNoWriteAccess");
                    _errFileExists = rm.GetString("Error_FileExists");
                    _errFileNameInvalid = rm.GetString("Error_FileNameInvalid");
                    _errFileReadOnly = rm.GetString("Error_FileReadOnly");
                    _errPathTooLong = rm.GetString("Error_PathTooLong");
                }
                catch (MissingManifestResourceException)
                {
                    // do nothing, there are minimum default resources, errors 
                }
            }
        }
        #endregion Resource

        /// <summary>
        ///  Procedure for defining Controlproperties
        /// </summary>
        private void InitControls()
        {
            // route for "my libraries" and "sys libraries"
            String cMyPath = GetLibraryPath(LibraryPath.LP_MyLibraries);
            String cSysPath = GetLibraryPath(LibraryPath.LP_SystemLibraries);

            // add my library
            _dialogControl.AddSideBarIcon(_iconMyLibraries, _localizedMyLibraries, cMyPath);

            // add system library
            _dialogControl.AddSideBarIcon(_iconSystemLibraries, _localizedSystemLibraries, cSysPath);

            _dialog.Style = DialogStyle.Default;
            _dialog.Buttons = DialogButtons.OK | DialogButtons.Cancel;
            _dialog.Title = _localizedDialogTitle;
            _dialog.SetButtonText(DialogButtons.OK, _localizedOKText);

            // The control must be added before the filter is assigned, because the filter is
            // filled and set only after this call.
            _dialog.Add(_dialogControl);

            // Get filefilter and localized names
            FillFileFilter();

            // FillFileFilter must run first; GetFileFilter in the derived classes builds its
            // string from the _fileFilter array it fills.
            _dialogControl.FileFilter = GetFileFilter();
        }

        /// <summary>
        /// Returns the default path for the libraries.
        /// </summary>
        /// <param name="kindOfPath">kind of path for the libraries, whether system or user library path</param>
        /// <returns>library path</returns>
        String GetLibraryPath(LibraryPath kindOfPath)
        {
            if (_libraryService != null)
            {
                return _libraryService.GetLibraryPath(kindOfPath);
            }

            return String.Empty;
        }

        /// <summary>
        /// public method to show the dialog
        /// </summary>
        /// <returns> DialogResult </returns>
        public DialogResult Show()
        {
            // check validation of the dialog control
            if (!_isValid)
            {
                return DialogResult.Cancel;
            }

            // Controls are set up on every call to Show, so calling Show twice adds the sidebar
            // icons and the control to the dialog again.
            InitControls();

            DialogResult cRet = DialogResult.None;

            bool finish = false;

            // all error messages should allow to resolve the problem,
            // that's why a while loop is added, to allow this back jump
            while (finish == false)
            {
                // The dialog is shown again after every failed check, so the user can correct the
                // input without losing the dialog.
                cRet = _dialog.Show();

                // check return value, if in a neutral mode we should exit the function
                if (cRet == DialogResult.Cancel)
                {
                    finish = true;
                }

                // Only OK runs the checks; any result other than OK or Cancel leaves finish false
                // and the dialog reappears.
                if (cRet == DialogResult.OK)
                {
                    // Each failing check has already shown its error message, so a false result
                    // here simply loops back.
                    finish = IsInputValid();
                }
            };
            return cRet;
        }

        #region Methods for handling the file format
        /// <summary>
        /// Gets the file filter for libraries
        /// </summary>
        /// <returns></returns>
        protected virtual String GetFileFilter()
        {
            return String.Empty;
        }

        /// <summary>
        /// Fills a list of all available library formats.
        /// </summary>
        protected virtual void FillFileFilter()
        {

        }
        #endregion Methods for handling the file format

        /// <summary>
        /// Checks, if the file or path name is valid.
        /// </summary>
        /// <returns>Contains the result of all checks</returns>
        protected virtual bool IsInputValid()
        {
            // The selected value replaces _fullPath even when validation later fails, so
            // FullFileName and Path reflect the last attempt.
            _fullPath = _dialogControl.SelectedFile;

            // An empty selection fails silently, with no error message, and the dialog is shown
            // again.
            if (_fullPath == null || _fullPath.Length == 0)
            {
                return false;
            }

            _fullPath = _fullPath.Trim();

            // The name is normalized before the length check, so the limit applies to the extended
            // name.
            _fullPath = FileSystemHelper.GetExtendedLibraryName(_fullPath);

            if (!CheckPathLength(_fullPath))
            {
                return false;
            }

            // get filename and directory path from pathname
            String pathName = FileSystemHelper.PathGetDirectoryName(_fullPath);
            String fileName = FileSystemHelper.PathGetFileName(_fullPath);

            // Check directory
            if (!CheckDirectoryName(pathName))
            {
                return false;
            }

            // Check filename
            if (!CheckFileName(fileName))
            {
                return false;
            }

            // Check directory
            if (!CheckDirectoryExist(pathName))
            {
                return false;
            }

            // Whether an existing file is an error depends on the OnFileExists override in each
            // dialog.
            if (!CheckFileExists(_fullPath))
            {
                return false;
            }

            return true;
        }

        protected bool CheckDirectoryReadOnly(String fullPath)
        {
            // Each check returns true on success; on failure it returns the result of its On...
            // callback, which decides both the message and the outcome.
            return FileSystemHelper.HasWritingPermission(fullPath) ? true : OnDirectoryNoWriteAccess();
        }

        protected bool CheckFileReadonly(String fullPath)
        {
            // The file read-only check is inverted compared with the others: a true result from
            // the helper is the failure case.
            return FileSystemHelper.FileIsReadonly(fullPath) ? OnFileIsReadOnly() : true;
        }

        protected bool CheckFileExists(String fullPath)
        {
            // This tests the _fullPath field, not the fullPath parameter.
            return FileSystemHelper.FileExists(_fullPath) ? OnFileExists() : true;
        }

        protected bool CheckDirectoryExist(String pathName)
        {
            return FileSystemHelper.DirectoryExists(pathName) ? true : OnDirectoryNotExists();
        }

        protected bool CheckFileName(String fileName)
        {
            return FileSystemHelper.FileNameIsValid(fileName) ? true : OnFileInvalid();
        }

        protected bool CheckDirectoryName(String pathName)
        {
            return FileSystemHelper.PathIsValid(pathName) ? true : OnDirectoryInvalid();
        }

        protected bool CheckPathLength(String fullPath)
        {
            // This measures the _fullPath field, and the path must be strictly shorter than
            // MAXPATHLENGTH to pass.
            return (_fullPath.Length < FileSystemHelper.MAXPATHLENGTH) ? true : OnPathTooLong();
        }

        #region Callback methods

        /// <summary>
        /// Method is called, when entered file is invalid.
        /// Error message is shown.
        /// Allows manipulation in derived classes.
        /// </summary>
        /// <returns>bool value</returns>
        protected virtual bool OnFileInvalid()
        {
            IUIErrorService tErrService = ErrorService;
            IWorkbenchFrame tFrame = WorkbenchFrame;

            // Without the error service or the main frame, no message is shown, but the input is
            // still rejected.
            if ( tErrService == null || tFrame == null)
            {
                return false;
            }

            tErrService.DisplayErrorMessage(tFrame.MainFrame,
                                                    MessageBoxButtons.OK,
                                                    UIErrorServiceLevel.Error,
                                                    _localizedDialogTitle,
                                                    _errFileNameInvalid);

            return false;
        }

        /// <summary>
        /// Method is called, when entered file exists. 
        /// Error message is shown.
        /// Allows manipulation in derived classes.
        /// </summary>
        /// <returns>bool value</returns>
        protected virtual bool OnFileExists()
        {
            IUIErrorService tErrService = ErrorService;
            IWorkbenchFrame tFrame = WorkbenchFrame;

            if ( tErrService == null || tFrame == null)
            {
                return false;
            }

            tErrService.DisplayErrorMessage(tFrame.MainFrame,
                                                    MessageBoxButtons.OK,
                                                    UIErrorServiceLevel.Error,
                                                    _localizedDialogTitle,
                                                    _errFileExists);

            return false;
        }

        /// <summary>
        /// Method is called, when entered path name is too long.
        /// Error message is shown.
        /// Allows manipulation in derived classes.
        /// </summary>
        /// <returns>bool value</returns>
        protected virtual bool OnPathTooLong()
        {
            IUIErrorService tErrService = ErrorService;
            IWorkbenchFrame tFrame = WorkbenchFrame;

            if ( tErrService == null || tFrame == null)
            {
                return false;
            }

            tErrService.DisplayErrorMessage(tFrame.MainFrame,
                                                    MessageBoxButtons.OK,
                                                    UIErrorServiceLevel.Error,
                                                    _localizedDialogTitle,
                                                    _errPathTooLong);

            return false;
        }

        /// <summary>
        /// Method is called, when entered directory does not exist. 
        /// Error message is shown.
        /// Allows manipulation in derived classes.
        /// </summary>
        /// <returns>bool value</returns>
        protected virtual bool OnDirectoryNotExists()
        {
            IUIErrorService tErrService = ErrorService;
            IWorkbenchFrame tFrame = WorkbenchFrame;

            if ( tErrService == null || tFrame == null)
            {
                return false;
            }

            tErrService.DisplayErrorMessage(tFrame.MainFrame,
                                                    MessageBoxButtons.OK,
                                                    UIErrorServiceLevel.Error,
                                                    _localizedDialogTitle,
                                                    _errDirectoryDoesNotExists);

            return false;
        }

        /// <summary>
        /// Method is called, when entered directory is invalid. 
        /// Error message is shown.
        /// Allows manipulation in derived classes.
        /// </summary>
        /// <returns>bool value</returns>
        protected virtual bool OnDirectoryInvalid()
        {
            IUIErrorService tErrService = ErrorService;
            IWorkbenchFrame tFrame = WorkbenchFrame;

            if ( tErrService == null || tFrame == null)
            {
                return false;
            }

            tErrService.DisplayErrorMessage(tFrame.MainFrame,
                                                    MessageBoxButtons.OK,
                                                    UIErrorServiceLevel.Error,
                                                    _localizedDialogTitle,
                                                    _errDirectoryNameInvalid);

            return false;
        }

        /// <summary>
        /// Method is called, when entered directory is readonly or protected. 
        /// Error message is shown.
        /// Allows manipulation in derived classes.
        /// </summary>
        /// <returns>bool value</returns>
        protected virtual bool OnDirectoryNoWriteAccess()
        {
            IUIErrorService tErrService = ErrorService;
            IWorkbenchFrame tFrame = WorkbenchFrame;

            if ( tErrService == null || tFrame == null)
            {
                return false;
            }

            tErrService.DisplayErrorMessage(tFrame.MainFrame,
                                                    MessageBoxButtons.OK,
                                                    UIErrorServiceLevel.Error,
                                                    _localizedDialogTitle,
                                                    _errDirectoryNoWriteAccess);

            return false;
        }

        /// <summary>
        /// Method is called, when entered file is read only. 
        /// Error message is shown.
        /// Allows manipulation in derived classes.
        /// </summary>
        /// <returns>bool value</returns>
        protected virtual bool OnFileIsReadOnly()
        {
            IUIErrorService tErrService = ErrorService;
            IWorkbenchFrame tFrame = WorkbenchFrame;

            if ( tErrService == null || tFrame == null)
            {
                return false;
            }

            tErrService.DisplayErrorMessage(tFrame.MainFrame,
                                                    MessageBoxButtons.OK,
                                                    UIErrorServiceLevel.Error,
                                                    _localizedDialogTitle,
                                                    _errFileReadOnly);

            return false;
        }
        #endregion Callback methods

        #region IDisposable Members

        public void Dispose()
        {
            // The _disposed flag makes repeated calls do nothing; the dialog is released before
            // its control.
            if (!_disposed)
            {
                IDisposable iTempDispose = _dialog as IDisposable;
                if (iTempDispose != null)
                {
                    iTempDispose.Dispose();
                }

                if (_dialogControl != null)
                {
                    _dialogControl.Dispose();
                }

                _disposed = true;
            }
        }
        #endregion

    } // class LibraryBaseDialog

} // namespace Siemens.Welrator.Hmi.Utah.Library
