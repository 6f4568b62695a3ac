/*
 * Shows a page in a browser control that fills a tool window, and on each completed load hooks
 * click handlers on the page's ok and close elements. OK stores the comment element's text in
 * Comment and closes with DialogResult.OK; close or Escape closes without it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Browser;
using Html;

namespace Siemens.Welrator.Hmi.Utah.Library
{
	public class PropertyForm : System.Windows.Forms.Form
	{
		// Required designer variable.
		private System.ComponentModel.Container components = null;

		private Browser.WebBrowserCtl     browser       = new WebBrowserCtl();
		private Browser.HtmlDocument      myDocument    = null;
		/// <summary>
		/// Holds the text read when OK is clicked and stays empty otherwise.
		/// </summary>
		public string                Comment       = String.Empty;

		public PropertyForm()
		{
			InitializeComponent();

			SuspendLayout();
			// Browser Control
			browser.BeginInit();
			browser.SetExternal(this);		
			browser.Parent                   = this;
			browser.Dock                     = System.Windows.Forms.DockStyle.Fill;
			browser.DocumentComplete        += new DocumentCompleteEventHandler(this.OnDocumentComplete);
			browser.EndInit();
			ResumeLayout(false);

			// Add own Event handler to detect Browser Key events 
			this.KeyPreview=true;
			browser.LostFocus += new EventHandler(OnBrowserLostFocus);

			// Center Form
			this.StartPosition=FormStartPosition.CenterScreen;   
     
		}
		public string URL
		{
			set
			{
				// Write-only: each assignment starts a new load.
				browser.Navigate(value);
			}
		}
		/// <summary>
		/// The wrapper is built lazily over the current document and dropped on each load.
		/// </summary>
		private Browser.HtmlDocument MyDocument
		{
			get
			{
				if(myDocument == null)
				{
					myDocument = new Browser.HtmlDocument((Object)browser.Document);
				}
				return myDocument;
			}
		}
		private Html.IHTMLElement GetTag(string tagname)
		{
			return Browser.HtmlElement.FromDocument((Object)browser.Document, tagname) as Html.IHTMLElement;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// remove eventhandler
				browser.LostFocus -= new EventHandler(OnBrowserLostFocus);

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(540, 240);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "PropertyForm";
			this.ShowInTaskbar = false;
		}
		#region overrides
		protected override void OnLostFocus(EventArgs e)
		{
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// 27 is the Escape character.
			if(e.KeyChar == 27)
				Close();
		}

		#endregion

		#region event handlers
		private void OnBrowserLostFocus(object sender, EventArgs e)
		{
		}

		private void OnDocumentComplete(object sender, DocumentCompleteEventArgs e)
		{
			// Each load brings a new document, so the wrapper of the previous one is dropped.
			myDocument = null;
			MyDocument.HookEvent("ok", "onclick", new Browser.HtmlEvent(OnClickOK));
			MyDocument.HookEvent("close", "onclick", new Browser.HtmlEvent(OnClickClose));
		}
		private bool OnClickOK(Object o)
		{
			Html.IHTMLElement sub=GetTag("comment");
			DialogResult=DialogResult.OK;
			Comment=sub.innerText;
			// Closing is posted, so it runs after the click handler has returned.
			this.BeginInvoke(new AsyncClose(Close));
			return true;
		}
		private bool OnClickClose(Object o)
		{
			DialogResult=DialogResult.Cancel;
			this.BeginInvoke(new AsyncClose(Close));
			return true;
		}
		#endregion


		private delegate void AsyncClose();
	}
}
