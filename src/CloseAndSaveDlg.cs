/*
 * Asks which global libraries to save before closing. Callers fill ListBox, which checks an item
 * on a single click, show the dialog modally, and then read DoSave and the checked items. OK sets
 * DoSave to true and Discard All sets it to false. Both return DialogResult.OK, so only DoSave
 * tells the two choices apart. The constructor builds the controls, localizes their captions and
 * centers the dialog on its parent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;

using Siemens.Welrator.Hmi.Utah.Text;


namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Summary description for CloseAndSaveDlg.
    /// </summary>
    public class CloseAndSaveDlg : System.Windows.Forms.Form
    {
        private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button buttonYes;
        private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.CheckedListBox listBoxLibraries;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.HeadLineBar headLineBar;
        private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel panelFileLibrary;
        private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label labelText;
        private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button buttonDiscard;
        /// <summary>
        /// True after the OK button, false after "Discard All"; both close with DialogResult.OK.
        /// </summary>
        public bool DoSave;
        
        /// <summary>
        /// Returned as the base WinForms CheckedListBox, so callers can add entries and read
        /// CheckedItems without depending on the custom control type.
        /// </summary>
        public System.Windows.Forms.CheckedListBox ListBox 
        {
            get
            {
                return listBoxLibraries;
            }
        }
        
        public CloseAndSaveDlg()
        {
            InitializeComponent();
            Localize();
            // Set after InitializeComponent, so the dialog opens centered over the owner passed to
            // ShowDialog.
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonYes = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.listBoxLibraries = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.CheckedListBox();
            this.labelText = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label();
            this.headLineBar = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.HeadLineBar();
            this.panelFileLibrary = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel();
            this.buttonDiscard = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.panelFileLibrary.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonYes
            // 
            this.buttonYes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonYes.Location = new System.Drawing.Point(296, 232);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(96, 24);
            this.buttonYes.TabIndex = 0;
            this.buttonYes.Text = "OK";
            this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
            // 
            // listBoxLibraries
            // 
            this.listBoxLibraries.CheckOnClick = true;
            this.listBoxLibraries.HorizontalScrollbar = true;
            this.listBoxLibraries.Location = new System.Drawing.Point(16, 40);
            this.listBoxLibraries.Name = "listBoxLibraries";
            this.listBoxLibraries.Size = new System.Drawing.Size(352, 124);
            this.listBoxLibraries.TabIndex = 1;
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Font = Utah.Text.FontGenerator.GenerateFont("Tahoma", 8.25F);
            this.labelText.Image = null;
            this.labelText.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelText.ImageIndex = 0;
            this.labelText.Location = new System.Drawing.Point(16, 16);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(352, 24);
            this.labelText.TabIndex = 2;
            this.labelText.Text = "Save changes to the following libraries?";
            this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // headLineBar
            // 
            this.headLineBar.ForeColor = System.Drawing.Color.Orange;
            this.headLineBar.HeadLineText = "Save global libraries";
            this.headLineBar.Location = new System.Drawing.Point(0, 0);
            this.headLineBar.Name = "headLineBar";
            this.headLineBar.ShadeColor = System.Drawing.Color.FromArgb(((System.Byte)(99)), ((System.Byte)(101)), ((System.Byte)(99)));
            this.headLineBar.Size = new System.Drawing.Size(400, 26);
            this.headLineBar.TabIndex = 3;
            // 
            // panelFileLibrary
            // 
            this.panelFileLibrary.AutoHeight = false;
            this.panelFileLibrary.BorderStyleFlat = System.Windows.Forms.BorderStyle.None;
            this.panelFileLibrary.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                           this.labelText,
                                                                                           this.listBoxLibraries});
            this.panelFileLibrary.DrawStyle = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel.Style.Round;
            this.panelFileLibrary.Location = new System.Drawing.Point(10, 40);
            this.panelFileLibrary.Name = "panelFileLibrary";
            this.panelFileLibrary.Size = new System.Drawing.Size(382, 176);
            this.panelFileLibrary.TabIndex = 17;
            this.panelFileLibrary.Title = "";
            this.panelFileLibrary.TitleAlignment = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel.Alignment.Left;
            this.panelFileLibrary.TitleVisible = true;
            // 
            // buttonDiscard
            // 
            this.buttonDiscard.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonDiscard.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDiscard.Location = new System.Drawing.Point(192, 232);
            this.buttonDiscard.Name = "buttonDiscard";
            this.buttonDiscard.Size = new System.Drawing.Size(96, 24);
            this.buttonDiscard.TabIndex = 0;
            this.buttonDiscard.Text = "Discard All";
            this.buttonDiscard.Click += new System.EventHandler(this.buttonNo_Click);
            // 
            // CloseAndSaveDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(404, 264);
            this.Controls.Add(this.panelFileLibrary);
            this.Controls.Add(this.headLineBar);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.buttonDiscard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CloseAndSaveDlg";
            this.ShowInTaskbar = false;
            this.Text = "WinCC Flexible ES";
            this.panelFileLibrary.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Local the strings
        /// </summary>
        private void Localize()
        {
            // A missing resource file makes GetString throw MissingManifestResourceException; it
            // is caught below, and the remaining captions keep their designer text.
            ResourceManager rm = new ResourceManager(typeof(Localization));

            if (rm != null)
            {
                try
                {
                    this.headLineBar.HeadLineText = rm.GetString("CloseAndSaveDlg_Header");
                    this.labelText.Text = rm.GetString("CloseAndSaveDlg_Text");
                    this.buttonYes.Text = rm.GetString("CloseAndSaveDlg_OK");
                    this.buttonDiscard.Text = rm.GetString("CloseAndSaveDlg_Discard");
                    // The window title uses the shared "Title" key instead of a key specific to
                    // this dialog.
                    this.Text = rm.GetString("Title");
                }
                catch (System.Resources.MissingManifestResourceException)
                {/* Exceptions are ok if the resource is localized */}
            }
        }

        #region EventHandlers
/// <summary>
/// Save button click
/// </summary>
/// <param name="sender"></param>
/// <param name="e"></param>
        private void buttonYes_Click(object sender, System.EventArgs e)
        {
            // DoSave is set before DialogResult, which closes the modal dialog, so callers that
            // read it after ShowDialog see the choice.
            DoSave = true;
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        /// <summary>
        /// Close dialog with no save button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonNo_Click(object sender, System.EventArgs e)
        {
            // buttonDiscard's designer DialogResult is Cancel, which the button applies before
            // raising Click. Assigning OK here overrides it, so Discard All also returns OK.
            // Closing through the title bar instead returns Cancel and leaves DoSave at its
            // previous value.
            DoSave = false;
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        #endregion
    }
}
