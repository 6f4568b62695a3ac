/*
 * Shows a ToolboxOptions control in a fixed tool window with OK and Cancel buttons, and replaces
 * the designer captions with strings from the Localization resources. The constructor builds the
 * controls, localizes them and then calls OnOptionsBegin. OK and Cancel forward to OnOptionsOK and
 * OnOptionsCancel, and each button's DialogResult closes a modally shown form after its handler
 * returns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using Siemens.Welrator.Hmi.Utah.Common.Base;



namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// This is the form for the config menu
    /// </summary>
    public class CfgForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ImageList smallImages = new ImageList();
        private System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private ToolboxOptions toolsOptions1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonResetToolbox;

        public CfgForm(IContext context, LibrarySnapIn snapin)
        {
            // InitializeComponent must run first, because Localize writes to the buttons it
            // creates and OnOptionsBegin needs toolsOptions1.
            InitializeComponent();
            Localize();
            if (toolsOptions1 != null)
            {
                toolsOptions1.OnOptionsBegin();
            }
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Method to localize strings
        /// </summary>
        private void Localize()
        {
            // Looks up resources named after the Localization type; if the resource file is
            // missing, the first GetString throws MissingManifestResourceException, which is
            // caught below.
            ResourceManager rm = new ResourceManager(typeof(Localization));

            if (rm != null)
            {
                try
                {

                    // If the lookup throws partway through, the captions set before the failure
                    // stay localized and the rest keep their designer text.
                    this.buttonOK.Text = rm.GetString("CfgForm_Ok");
                    this.buttonResetToolbox.Text = rm.GetString("CfgForm_Reset");
                    this.buttonCancel.Text = rm.GetString("CfgForm_Cancel");
                    this.Text = rm.GetString("CfgForm_Title");
                    
                }
                catch (System.Resources.MissingManifestResourceException)
                {
                    // Exceptions are ok if the resource is localized
                }
            }
        }
        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.toolsOptions1 = new ToolboxOptions();
            this.buttonResetToolbox = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Location = new System.Drawing.Point(312, 336);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(88, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "Ok";
            this.buttonOK.Click += new System.EventHandler(buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Location = new System.Drawing.Point(408, 336);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new EventHandler(buttonCancel_Click);
            
            // 
            // toolsOptions1
            // 
            this.toolsOptions1.AnimationIndex = 0;
            this.toolsOptions1.BackgroundImageMode = ToolboxOptions.ImageMode.Plain;
            this.toolsOptions1.Location = new System.Drawing.Point(10, 10);
            this.toolsOptions1.Name = "toolsOptions1";
            this.toolsOptions1.Size = new System.Drawing.Size(500, 320);
            this.toolsOptions1.SnapInContext = null;
            this.toolsOptions1.TabIndex = 2;
            this.toolsOptions1.TextDisplay = null;
            // 
            // CfgForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(514, 376);
            this.Controls.AddRange(new System.Windows.Forms.Control[]{this.buttonOK,
                                                                                this.buttonCancel,
                                                                                this.toolsOptions1});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CfgForm";
            this.ShowInTaskbar = false;
            this.Text = "Toolbox configuration";
            this.ResumeLayout(false);

        }
        #endregion

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The form closes only after this handler returns, so ToolboxOptions applies its
            // changes before the dialog goes away.
            toolsOptions1.OnOptionsOK();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            toolsOptions1.OnOptionsCancel();
        }


    }
}
