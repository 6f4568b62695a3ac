/*
 * Modal dialog for entering or viewing a folder link name and path in Add, Edit or Show mode. The
 * mode, fixed at construction, decides which controls InitializeComponent enables and which
 * headline Localize loads. Clicking OK runs CreateFolderLink, and only when it succeeds does
 * DialogResult become OK, which closes the dialog. The caller then reads LinkName and Path. In Add
 * mode the path is also checked against the user link list passed to the constructor, to reject a
 * folder that is already linked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using Common=Siemens.Welrator.Hmi.Utah.Common;
using Library=Siemens.Welrator.Hmi.Utah.Library;
using Project=Siemens.Welrator.Hmi.Utah.Project;


namespace Siemens.Welrator.Hmi.Utah.Library
{
	public class FolderLinkDialog : Form
	{
		private System.ComponentModel.IContainer components;
      private Common.UI.Controls.Label labelName;
      private Common.UI.Controls.Label labelPath;
      private Common.UI.Controls.TextBox textBoxFolderLinkName;
      private Common.UI.Controls.TextBox textBoxFolderLinkPath;
      private Common.UI.Controls.Button buttonFolderBrowse;
      private Common.UI.Controls.Button buttonCreate;
      private Common.UI.Controls.Button buttonCancel;
      private Common.UI.Controls.GroupPanel panelFileLibrary;
		/// <summary>
		/// Read by InitializeComponent, Localize and CreateFolderLink.
		/// </summary>
		private FolderLinkDialogModes _mode;
      private Common.Base.IContext _context;

      public string LinkName
      {
         get
         {
            return textBoxFolderLinkName.Text;
         }
         set
         {
            textBoxFolderLinkName.Text=value;
         }
      }

      public FolderLinkDialogModes DialogMode
      {
         get
         {
            return this._mode;
         }
      }

      public string Path
      {
         get
         {
            return this.textBoxFolderLinkPath.Text;
         }
         set
         {
            this.textBoxFolderLinkPath.Text=value;
         }
      }

      public Common.Base.IContext Context
      {
         get
         {
            return _context;
         }
         set
         {
            _context=value;
         }
      }

		/// <summary>
		/// Used as the window title when the resource set has no "Title" string.
		/// </summary>
		private string _localized_Title = "WinCC flexible ES";

      /// <summary>
      /// Holds FolderLink objects; the caller's list is referenced, not copied, and a null argument
      /// leaves this empty list.
      /// </summary>
      private System.Collections.ArrayList _userLinks = new ArrayList();
      private Common.UI.Controls.HeadLineBar headLineBar;


		public FolderLinkDialog(FolderLinkDialogModes inMode,ArrayList inUserLinks) : base()
		{
			ShowInTaskbar=false;
			// The mode and links must be set before InitializeComponent, which switches on _mode;
			// Localize needs the controls to exist already.
			_mode=inMode;
			if(inUserLinks!=null)
			{
				_userLinks=inUserLinks;
			}

			InitializeComponent();
			this.Localize();
		}


		/// <summary>
		/// Defaults to Add mode with no existing links, so every valid path counts as unique.
		/// </summary>
		public FolderLinkDialog():this(FolderLinkDialogModes.Add,null)
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
            _context=null;
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         this.buttonFolderBrowse = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
         this.textBoxFolderLinkPath = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.TextBox();
         this.textBoxFolderLinkName = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.TextBox();
         this.labelPath = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label();
         this.labelName = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label();
         this.buttonCreate = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
         this.buttonCancel = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
         this.panelFileLibrary = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel();
         this.headLineBar = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.HeadLineBar();
         this.panelFileLibrary.SuspendLayout();
         this.SuspendLayout();
         // 
         // buttonFolderBrowse
         // 
         this.buttonFolderBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
         this.buttonFolderBrowse.Location = new System.Drawing.Point(336, 48);
         this.buttonFolderBrowse.Name = "buttonFolderBrowse";
         this.buttonFolderBrowse.Size = new System.Drawing.Size(40, 24);
         this.buttonFolderBrowse.TabIndex = 3;
         this.buttonFolderBrowse.Text = "...";
         this.buttonFolderBrowse.Click += new System.EventHandler(this.buttonFolderBrowse_Click);
         // 
         // textBoxFolderLinkPath
         // 
         this.textBoxFolderLinkPath.FinishProvider = null;
         this.textBoxFolderLinkPath.Location = new System.Drawing.Point(72, 48);
         this.textBoxFolderLinkPath.Name = "textBoxFolderLinkPath";
         this.textBoxFolderLinkPath.Size = new System.Drawing.Size(256, 20);
         this.textBoxFolderLinkPath.SolutionProvider = null;
         this.textBoxFolderLinkPath.TabIndex = 2;
         this.textBoxFolderLinkPath.Text = "C:\\";
         // 
         // textBoxFolderLinkName
         // 
         this.textBoxFolderLinkName.FinishProvider = null;
         this.textBoxFolderLinkName.Location = new System.Drawing.Point(72, 24);
         this.textBoxFolderLinkName.Name = "textBoxFolderLinkName";
         this.textBoxFolderLinkName.Size = new System.Drawing.Size(256, 20);
         this.textBoxFolderLinkName.SolutionProvider = null;
         this.textBoxFolderLinkName.TabIndex = 1;
         this.textBoxFolderLinkName.Text = "";
         // 
         // labelPath
         // 
         this.labelPath.AutoSize = true;
         this.labelPath.Font = Siemens.Welrator.Hmi.Utah.Text.FontGenerator.GenerateFont("Tahoma", 8.25F);
         this.labelPath.Image = null;
         this.labelPath.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
         this.labelPath.ImageIndex = 0;
         this.labelPath.Location = new System.Drawing.Point(8, 48);
         this.labelPath.Name = "labelPath";
         this.labelPath.Size = new System.Drawing.Size(64, 24);
         this.labelPath.TabIndex = 21;
         this.labelPath.Text = "Path";
         this.labelPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         // 
         // labelName
         // 
         this.labelName.AutoSize = true;
         this.labelName.Font = Siemens.Welrator.Hmi.Utah.Text.FontGenerator.GenerateFont("Tahoma", 8.25F);
         this.labelName.Image = null;
         this.labelName.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
         this.labelName.ImageIndex = 0;
         this.labelName.Location = new System.Drawing.Point(8, 24);
         this.labelName.Name = "labelName";
         this.labelName.Size = new System.Drawing.Size(64, 24);
         this.labelName.TabIndex = 20;
         this.labelName.Text = "Name";
         this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         // 
         // buttonCreate
         // 
         this.buttonCreate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
         this.buttonCreate.Location = new System.Drawing.Point(208, 136);
         this.buttonCreate.Name = "buttonCreate";
         this.buttonCreate.Size = new System.Drawing.Size(88, 24);
         this.buttonCreate.TabIndex = 4;
         this.buttonCreate.Text = "OK";
         this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
         // 
         // buttonCancel
         // 
         this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
         this.buttonCancel.Location = new System.Drawing.Point(304, 136);
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Size = new System.Drawing.Size(88, 24);
         this.buttonCancel.TabIndex = 5;
         this.buttonCancel.Text = "Cancel";
         // 
         // panelFileLibrary
         // 
         this.panelFileLibrary.AcceptsReturn = false;
         this.panelFileLibrary.AllowCopy = false;
         this.panelFileLibrary.AllowCut = false;
         this.panelFileLibrary.AllowDrop = false;
         this.panelFileLibrary.AllowEmptyInput = false;
         this.panelFileLibrary.AllowPaste = false;
         this.panelFileLibrary.AllowRedo = false;
         this.panelFileLibrary.AllowUndo = false;
         this.panelFileLibrary.AutoHeight = false;
         this.panelFileLibrary.BorderStyleFlat = System.Windows.Forms.BorderStyle.None;
         this.panelFileLibrary.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                        this.textBoxFolderLinkName,
                                                                                        this.buttonFolderBrowse,
                                                                                        this.textBoxFolderLinkPath,
                                                                                        this.labelName,
                                                                                        this.labelPath});
         this.panelFileLibrary.Location = new System.Drawing.Point(10, 40);
         this.panelFileLibrary.Name = "panelFileLibrary";
         this.panelFileLibrary.Size = new System.Drawing.Size(384, 80);
         this.panelFileLibrary.TabIndex = 16;
         this.panelFileLibrary.Title = "";
         this.panelFileLibrary.TitleAlignment = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel.Alignment.Left;
         this.panelFileLibrary.TitleVisible = true;
         this.panelFileLibrary.UserInputConstraints = new Siemens.Welrator.Hmi.Utah.Common.Base.IUserInputConstraints[0];
         // 
         // headLineBar
         // 
         this.headLineBar.AllowCopy = false;
         this.headLineBar.AllowCut = false;
         this.headLineBar.AllowDrop = false;
         this.headLineBar.AllowPaste = false;
         this.headLineBar.AllowRedo = false;
         this.headLineBar.AllowUndo = false;
         this.headLineBar.ForeColor = System.Drawing.Color.Orange;
         this.headLineBar.HeadlineAlignment = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.HeadLineBar.Alignment.Center;
         this.headLineBar.HeadLineText = "Add/edit folder link";
         this.headLineBar.Name = "headLineBar";
         this.headLineBar.ShadeColor = System.Drawing.Color.FromArgb(((System.Byte)(99)), ((System.Byte)(101)), ((System.Byte)(99)));
         this.headLineBar.Size = new System.Drawing.Size(400, 26);
         this.headLineBar.TabIndex = 17;
         // 
         // FolderLinkDialog
         // 
         this.AcceptButton = this.buttonCreate;
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.CancelButton = this.buttonCancel;
         this.ClientSize = new System.Drawing.Size(404, 176);
         this.ControlBox = false;
         this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.headLineBar,
                                                                      this.panelFileLibrary,
                                                                      this.buttonCancel,
                                                                      this.buttonCreate});
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.Name = "FolderLinkDialog";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "WinCC flexible ES";
         this.panelFileLibrary.ResumeLayout(false);
         this.ResumeLayout(false);

         this.textBoxFolderLinkName.UserInputConstraints = new Siemens.Welrator.Hmi.Utah.Common.Base.IUserInputConstraints[] {
            new Siemens.Welrator.Hmi.Utah.Common.Base.BasicUserInputConstraints(
               new char[] {'*', '?', '<', '>', '|', '"', '\\', '/', ':'}, 128)};
         this.textBoxFolderLinkPath.UserInputConstraints = new Siemens.Welrator.Hmi.Utah.Common.Base.IUserInputConstraints[] {
            new Siemens.Welrator.Hmi.Utah.Common.Base.BasicUserInputConstraints(
               new char[] {'*', '?', '<', '>', '|', '"'})};

         switch(_mode)
         {
            case FolderLinkDialogModes.Show:
               this.buttonCancel.Visible = false;
               this.textBoxFolderLinkName.Enabled = false;
               this.textBoxFolderLinkPath.Enabled = false;
               this.buttonFolderBrowse.Enabled = false;
               break;
            case FolderLinkDialogModes.Add:
            case FolderLinkDialogModes.Edit:
               this.buttonCancel.Visible = true;
               this.textBoxFolderLinkName.Enabled = true;
               this.textBoxFolderLinkPath.Enabled = true;
               this.buttonFolderBrowse.Enabled = true;
               break;
         }
      }


		#endregion

		/// <summary>
		/// Each text is replaced only when its resource string is found. A
		/// MissingManifestResourceException skips the remaining assignments and leaves the designer
		/// texts in place.
		/// </summary>
		private void Localize()
		{
			ResourceManager reshMan=new ResourceManager(typeof(Localization));
			if(reshMan!=null)
			{
				string localizedString=null;
				try
				{
					// A mode with no case here leaves the string null, so the headline keeps its
					// designer text.
					switch(_mode)
					{
						case FolderLinkDialogModes.Add:
							localizedString=reshMan.GetString("FolderLinkDialog_HeaderAdd");
							break;
						case FolderLinkDialogModes.Edit:
							localizedString=reshMan.GetString("FolderLinkDialog_HeaderEdit");
							break;
                  case FolderLinkDialogModes.Show:
                     localizedString=reshMan.GetString("FolderLinkDialog_HeaderShow");
                     break;
					}
					if(localizedString != null)
					{
						headLineBar.HeadLineText=localizedString;
					}

					localizedString=reshMan.GetString("Text_Name");
					if(localizedString != null)
					{
						labelName.Text=localizedString;
					}

					localizedString=reshMan.GetString("Text_Path");
					if(localizedString != null)
					{
						labelPath.Text=localizedString;
					}

					localizedString=reshMan.GetString("Text_Cancel");
					if(localizedString != null)
					{
						buttonCancel.Text=localizedString;
					}

					localizedString=reshMan.GetString("Text_OK");
					if(localizedString != null)
					{
						buttonCreate.Text=localizedString;
					}

					localizedString=reshMan.GetString("Title");
					if(localizedString!=null)
					{
						_localized_Title=localizedString;
					}
					Text=_localized_Title;
				}
				catch(MissingManifestResourceException)
				{
				}
			}
		}

		private void buttonFolderBrowse_Click(object sender, System.EventArgs e)
		{
			// The browser opens at the path currently typed, and the text changes only if a folder
			// was selected.
			BrowseForFolder browser=new BrowseForFolder(this.Handle);
			string selectedPath=this.textBoxFolderLinkPath.Text;
			browser.GetFolder(selectedPath);
			if(browser.Selected)
			{
				this.textBoxFolderLinkPath.Text=browser.ResultDirectory;
			}
		}

		/// <summary>
		/// Checks in order: path not empty, name not empty, path format, directory exists and, when
		/// adding, no user link to it yet; each failure selects and focuses the offending box and
		/// keeps the dialog open.
		/// </summary>
		private bool CreateFolderLink()
		{
         string path=textBoxFolderLinkPath.Text;
         string name=textBoxFolderLinkName.Text;

         if(path==null || path.Length==0)
         {
            this.textBoxFolderLinkPath.SelectAll();
            this.textBoxFolderLinkPath.Focus();
            return false;
         }

         if(name==null || name.Length==0)
         {
            this.textBoxFolderLinkName.SelectAll();
            this.textBoxFolderLinkName.Focus();
            return false;
         }

         // Example: " C:\Data " becomes "C:\Data\"; the box receives this form only after every
         // check below passes.
         path = path.Trim();
         if(path.Length>0)
         {
            if (path.Substring(path.Length - 1) != "\\")
               path += "\\";
         }

         // ValidatePath reads the text box, which still holds the untrimmed input at this point.
         if(!ValidatePath())
         {
            this.textBoxFolderLinkPath.SelectAll();
            this.textBoxFolderLinkPath.Focus();
            return false;
         }

         if(!FileSystemHelper.DirectoryExists(path))
         {
            this.textBoxFolderLinkPath.SelectAll();
            this.textBoxFolderLinkPath.Focus();
            return false;
         }

         // Edit mode skips the uniqueness check, so a link being edited does not clash with its
         // own path.
         if(_mode==FolderLinkDialogModes.Add && !isUnique(path))
         {
            this.textBoxFolderLinkPath.SelectAll();
            this.textBoxFolderLinkPath.Focus();
            return false;
         }

         this.textBoxFolderLinkPath.Text=path;
         this.textBoxFolderLinkName.Text=name;

         return true;
      }


		/// <summary>
		/// Returns true for an empty list. It compares full paths with case-sensitive Equals, and
		/// links whose path normalizes to empty are ignored. Example: "C:\Data\" against an
		/// existing link "C:\Data\" returns false. Each list element is cast to FolderLink by the
		/// foreach.
		/// </summary>
		private bool isUnique(string inPath)
		{
			if(inPath==null || inPath.Length==0)
			{
				return false;
			}

			if(_userLinks==null || _userLinks.Count==0)
			{
				return true;
			}

			string myNormalizedPath=FileSystemHelper.PathGetFullPath(inPath);
			if(myNormalizedPath==null || myNormalizedPath.Length==0)
			{
				return false;
			}

			string nPath=null;
			foreach(FolderLink fLink in this._userLinks)
			{
				nPath=FileSystemHelper.PathGetFullPath(fLink.Path);
				if(nPath!=null && nPath.Length>0 && nPath.Equals(myNormalizedPath))
				{
					return false;
				}
			}
			return true;
		}

		private void buttonCreate_Click(object sender, System.EventArgs e)
		{
			// Returning without setting DialogResult keeps the dialog open with the focus on the
			// box that failed.
			if(!this.CreateFolderLink())
			{
				return;
			}
			DialogResult=DialogResult.OK;
		}

      /// <summary>
      /// Checks only the format of the path text, not whether the folder exists.
      /// </summary>
      private bool ValidatePath()
      {
         string pathToValidate=this.textBoxFolderLinkPath.Text;
         return FileSystemHelper.PathDirectoryFormatIsValid(pathToValidate);
      }
   }
}
