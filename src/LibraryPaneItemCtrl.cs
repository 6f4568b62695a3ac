using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.Utils;

namespace Siemens.Welrator.Hmi.Utah.Library
{
	/// <summary>
	/// Summary description for LibraryPaneItemCtrl.
	/// </summary>
	public class LibraryPaneItemCtrl : PaneItemCtrl
	{
        private static Icon iconForScreenModules;
		private bool _disposed = false;
		private ITransactionHost transactionHost;

		public LibraryPaneItemCtrl( PaneItem pi )
			: base( pi )
		{
		}

		/// <summary>
		/// ctor with transaction host
		/// </summary>
		public LibraryPaneItemCtrl( PaneItem pi, ITransactionHost transactionHost ) : base( pi )
		{
			this.transactionHost = transactionHost;
		}
		

		protected override void Dispose( bool disposing )
		{
			if ( !_disposed )
			{
				// let the base class clear its resources
				if ( disposing )
				{
					this.transactionHost = null;
				}
				_disposed = true;
				base.Dispose ( disposing );
			}
		}
		/// <summary>
		/// Returns attributes of the ToolboxItem corresponding to this PluginItemCtrl
		/// </summary>
		public sealed override string HelpText
		{
			get
			{
				// Resource lookups can return null; those placeholders then print as empty labels.
				StringBuilder sb = new StringBuilder(50);
				LibraryPaneItem libItem = Item as LibraryPaneItem;

				// Build and return the tooltip text
                if (libItem != null)
                {
					// This is the default message
					string strCreatorMsg = "Creator:", strActionDateMsg = "Modified:", strNameMsg = "Name:";

					// we have to use resources here, because we may be running on a different machine using localized OS
					// so we need resources for different languages
					ResourceManager rm = new ResourceManager(typeof(LibraryPaneCtrl));
					if (null != rm)
					{
						// get the string for 'created'
						strCreatorMsg = rm.GetString("localized_Creator");
						// get the string for 'last change'
						strNameMsg = rm.GetString("localized_Name");
						strActionDateMsg = rm.GetString("localized_ModificationDate");
					}

                    try
                    {
                        // Errors reading item data yield a fixed message instead of failing the
                        // tooltip, but out-of-memory and stack overflow are rethrown.
                        sb.AppendFormat("{0} {1}\n{2} {3}\n{4} {5}", strNameMsg, libItem.DisplayName,
                            strCreatorMsg, libItem.Creator,
                            strActionDateMsg, libItem.DateOfLastChange.ToLocalTime().ToString());
                    }
                    catch (StackOverflowException)
                    {
                        throw;
                    }
                    catch (OutOfMemoryException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        return "Error while trying to retrieve data!";
                    }
                }
                else
                {
                    return "Sorry! No data available.";
                }
				return sb.ToString();
			}
		}

		protected sealed override void OnTBButtonMouseDown( MouseEventArgs e )
		{
			// Selection goes through Parent rather than Owner, because Owner is not set after the
			// control is swapped into a clip item control.
			base.OnTBButtonMouseDown( e );

			// replace 'Owner' by 'Parent', because 'Owner' will return an empty PaneItem selection
			// in TLI mode, because the LibraryPaneItemCtrl is changed into an LibraryClipItemCtrl 
			// in TLI mode. And the Owner in the new LibraryClipItemCtrl is not set.
			// It is set in the PaneItemListCtrl! SelectionChanged
			PaneItemListCtrl paneItemListCtrl = Parent as PaneItemListCtrl;
			if ( null != paneItemListCtrl )
			{
				paneItemListCtrl.SetSelection( this );
			}

			if ( !ContainsFocus )
			{
				Focus();
			}
		}

		protected sealed override void RenameItem()
		{
			if ( null == transactionHost )
			{
				base.RenameItem();
			}
			else
			{
				// A transaction is used only when a host was supplied; disposing without Commit
				// leaves the rename uncommitted if it throws.
				using (UtahTransaction transaction = TransactionString.CreateUtahTransaction( "Item_Rename", this.transactionHost ) )
				{
					base.RenameItem();
					transaction.Commit();
				}
			}
		}

		protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
		{
			base.OnPaint( e );

			LibraryPaneItem item = Item as LibraryPaneItem;

			if ( null != item && item.IsModule )
			{
                // The module icon is looked up once and cached for all instances; if lookup fails
                // it is retried on every paint and a warning is logged.
                if (iconForScreenModules == null)
                {
                    IContext context = HmiSimplifier.GetMainProjectContext();
                    HmiSimplifier hmiSimp = new HmiSimplifier(context);
                    IHmiObjectManagerResources resources = hmiSimp.Managers.ScreenModuleTypeManager as IHmiObjectManagerResources;
                    if (resources != null)
                    {
                        iconForScreenModules = resources.GetInstanceIcon();
                    }
                } 
                if (iconForScreenModules != null)
				{
					Graphics g = e.Graphics;
					if ( bBigIcon )
					{
						// diagonal icon
						GraphicsPath gp = new GraphicsPath();
						// Fills a 30-pixel triangle in the top-right corner as backing for the
						// 16x16 module icon.
						gp.AddLine( new Point( this.Width - 30, 0 ), new Point( this.Width, 0 ) );
						gp.AddLine( new Point( this.Width, 0 ), new Point( this.Width, 30 ) );
						gp.AddLine( new Point( this.Width - 30, 0 ), new Point( this.Width, 30 ) );
						SolidBrush sb = new SolidBrush( ToolboxConstants.PaneItemBackNotHooveredChecked );
						g.FillPath( sb, gp );
						sb.Dispose();
						gp.Dispose();
						g.DrawIcon( iconForScreenModules, new Rectangle( this.Width - 17, 1, 16, 16 ) );
					}
					else
					{
						// Small mode shows only a 4-pixel dot just left of the text start at x=22.
						g.FillEllipse( Brushes.LightSalmon, 18, 0, 4, 4 );
					}
				} 
				else
					LibraryConstants.LogMessageWarning( "Icon for ScreenModules not found", this );
			}
		}
	}
}
