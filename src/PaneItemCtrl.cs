using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using Siemens.Welrator.Hmi.Utah.Text;

namespace Siemens.Welrator.Hmi.Utah.Library
{
	/// <summary>
	/// Summary description for PaneItemCtrl.
	/// </summary>
	public class PaneItemCtrl : TBBaseButton
	{
		/// <summary>
		/// Textbox for renaming purpose
		/// </summary>
		private TextBox _renameTextBox = new TextBox();

		/// <summary>
		/// Answering this message with 1 (DLGC_WANTARROWS) makes the control keep arrow keys
		/// instead of letting the dialog use them for navigation.
		/// </summary>
		private const int WM_GETDLGCODE = 0x87;
		// see MSDN
		// WM_GETDLGCODE information:

		//   Windows sends this message to controls for information about the control and the type of keyboard input the control 
		//   can accept or needs.

		//   return value:  DLGC_WANTARROWS (0x1)

		private PaneItem item;
		private bool _disposed = false;
		/// <summary>
		/// a helping member which keeps track about the cancelled renaming of an item
		/// </summary>
		private bool cancelRenaming = false;

		/// <summary>
		/// Return the Text that shows up in toloboxes tooltip.
		/// </summary>
		public virtual string HelpText
		{
			get
			{
				if ( null == item )
				{
					return string.Empty;
				}
				return item.DisplayName;
			}
		}
		/// <summary>
		/// Gets or sets the PaneItem that is linked with this PaneItemCtrl
		/// </summary>
		public PaneItem Item
		{
			get
			{
				return this.item;
			}
			set
			{
				if ( null != value )
				{
					this.Text = value.DefaultName;					
				}
				// The rename subscription is moved only when the previous or the new item is a
				// LibraryPaneItem; otherwise the item is replaced without touching handlers.
				if ( this.item is LibraryPaneItem || value is LibraryPaneItem )
				{
					// must not execute this code for TLI LibraryPaneItemCtrl,
					// because an exception will be thrown in the event handler
					// (base.Enable=value)!!!
					// Reason: TargetInvocationException

					if ( null != this.item)
                    {
						this.item.OnRename -= new EventHandler(OnRename);
                    }

					this.item = value;

					if ( null != this.item)
                    {
						this.item.OnRename += new EventHandler(OnRename);
                    }
				}
				else
				{
					this.item = value;
				}
			}
		}

		public sealed override bool Enable
		{
			get
            {
                // Reads the item state, not the stored flag, so the setter below only triggers a
                // repaint; a null item throws here.
                return item.State == ToolboxItemState.Ready;
            }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				base.Enable = value;
			}
		}

		/// <summary>
		/// adds a * to the item name, if it is a predefined item
		/// </summary>
		public sealed override string DisplayName
		{
			get
			{
				// Predefined items get a " *" suffix, e.g. "Valve" shows as "Valve *"; library
				// controls never get it.
				if ( !( this is LibraryPaneItemCtrl ) && item.ToolboxDataItem.IsPredefined )
				{
					return item.DisplayName + " *";
				}
				return item.DisplayName;
			}
			set
			{
				item.DisplayName = value;
			}
		}

		/// <summary>
		/// Gets/Sets the small image of the item given in base class.
		/// </summary>
		public sealed override Image SmallImage
		{
			get
			{
				return item.SmallImage;
			}
			set
			{
				item.SmallImage = value;
			}
		}

		/// <summary>
		/// Gets/Sets the large image of the item given in base class.
		/// </summary>
		public sealed override Image LargeImage
		{
			get
			{
				return item.LargeImage;
			}
			set
			{
				item.LargeImage = value;
			}
		}

		/// <summary>
		/// Gets/Sets the small disabled image of the item given in base class.
		/// </summary>
		public sealed override Image SmallDisabledImage
		{
			get
			{
				return item.SmallDisabledImage;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				base.SmallDisabledImage = value;
			}
		}

		/// <summary>
		/// Gets/Sets the large disabled image of the item given in base class.
		/// </summary>
		public sealed override Image LargeDisabledImage
		{
			get
			{
				return item.LargeDisabledImage;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				base.LargeDisabledImage = value;
			}
		}
		public PaneItemCtrl( PaneItem item )
		{
			_renameTextBox.LostFocus += new EventHandler(OnRenameLostFocus);
			_renameTextBox.KeyPress += new KeyPressEventHandler(OnRenameKeyPress);
			// Text is set again after Item because the Item setter skips Text for a null item; a
			// null item throws here.
			this.Item = item;
			// we have to do this to avoid the name to be empty
			// if the constructor does get an empty name
			this.Text = this.Item.DefaultName;
		}
		

		/// <summary>
		/// Guarded by _disposed so unhooking and disposing the rename box happen once even if
		/// Dispose is called twice.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( !_disposed )
			{
				// let the base class clear its resources
				if ( disposing )
				{
					if ( null != _renameTextBox )
					{
						_renameTextBox.LostFocus -= new EventHandler(OnRenameLostFocus);
						_renameTextBox.KeyPress -= new KeyPressEventHandler(OnRenameKeyPress);
						_renameTextBox.Dispose();
						_renameTextBox = null;
					}
					this.item = null;
				}
				_disposed = true;
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// mouse enters PaneItemCtrl
		/// </summary>
		/// <param name="e"></param>
		protected sealed override void OnTBButtonMouseEnter( EventArgs e )
		{
			this.SetState( TBButtonStates.Hovering, true );
			Invalidate();
		}

		/// <summary>
		/// mouse leaves PaneItemCtrl
		/// </summary>
		/// <param name="e"></param>
		protected sealed override void OnTBButtonMouseLeave( EventArgs e )
		{
			this.SetState( TBButtonStates.Hovering, false );
			Invalidate();
		}

		/// <summary>
		/// mouse hovers around PaneItemCtrl
		/// </summary>
		/// <param name="e"></param>
		protected sealed override void OnTBButtonMouseMove( MouseEventArgs e )
		{
			// mouse button is still pressed and it was the original drag starter and the drag starter is valid
			// do another check: mouse moved outside the control
			if ( this.IsCaptured && PaneCtrl.ValidPaneItem( this ) )
			{
				// A drag starts only once a captured press leaves the client area; capture is
				// cleared first so it cannot start again on the next move.
				if ( !this.ClientRectangle.Contains( e.X, e.Y ) )
				{
					this.SetState( TBButtonStates.Captured, false );
					Invalidate();
					InvokeItemBeginDrag( this, new ItemDragEventArgs( null, DragDropEffects.All ) );
                    // End of drag and drop
                    InvokeItemEndDrag(this, e);
					return;
				}
       		}
		}

		/// <summary>
		/// mouse button has been pressed whil  over PaneItemCtrl
		/// </summary>
		/// <param name="e"></param>
		protected override void OnTBButtonMouseDown( MouseEventArgs e )
		{
			// keep track here!! important for DD later
			if ( e.Button == MouseButtons.Left )
			{
				// Disabled items never capture, so they can be neither clicked nor dragged.
				if ( this.ClientRectangle.Contains( e.X, e.Y ) && Enable )
				{
					SetState( TBButtonStates.Captured, true );
					Invalidate();
				}
			}
		}

		/// <summary>
		/// mouse button has been released while over PaneItemCtrl
		/// </summary>
		/// <param name="e"></param>
		protected sealed override void OnTBButtonMouseUp( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				// A click needs both press and release over this control; releasing elsewhere only
				// clears capture.
				if ( this.IsCaptured && this.IsHovering )
				{
					InvokeItemClick( this, e );
				}
                SetState(TBButtonStates.Captured, false);
				Invalidate();
			}
			else
			{
				// Any non-left button release opens the context menu.
				InvokeItemContextMenu( this, new EventArgs() );
			}
		}

		protected override void WndProc( ref Message m )
		{
			switch ( m.Msg )
			{
				case WM_GETDLGCODE:
					m.Result = (IntPtr)1;
					break;
				default:
					base.WndProc( ref m );
					break;
			}
		}

		protected override bool IsInputKey( Keys keyData )
		{
			return keyData == Keys.Down || keyData == Keys.Up || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey( keyData );
		}

		#region OnPaint

		/// <summary>
		/// Overriding painting of PaneItemCtrl
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint( PaintEventArgs e )
		{
			Graphics g = e.Graphics;
			Rectangle rect = ClientRectangle;
			// Shrink by one so Right and Bottom are the last visible pixel rows for the border
			// lines.
			rect.Width--;
			rect.Height--;

			Color borderColor;

			// what is to paint?
			//  1) checked & hoovered
			//  2) checked
			//  3) hoovered
			// depend on that we have to decide which back color we have to paint

			Brush brushBackColor = null;

			if ( IsChecked )
			{
				borderColor = ToolboxConstants.PaneItemBorderChecked;
				if ( IsHovering )
				{
					// checked & hoovered
					brushBackColor = new SolidBrush( ToolboxConstants.PaneItemBackHooveredChecked );
				}
				else
				{
					// only checked
					brushBackColor = new SolidBrush( ToolboxConstants.PaneItemBackNotHooveredChecked );
				}
			}
			else
			{
				borderColor = ToolboxConstants.PaneItemBorderNotChecked;
				if ( IsHovering )
				{
					// only hoovered
					brushBackColor = new SolidBrush( ToolboxConstants.PaneItemBackHooveredNotChecked );
				}
				else
				{
					// nothing
					brushBackColor = new SolidBrush( ToolboxConstants.PaneItemBackColor );
				}
			}
			g.FillRectangle( brushBackColor, rect );
			brushBackColor.Dispose();

			Pen p = new Pen( borderColor );

			g.DrawLine( p, rect.Left, rect.Bottom, rect.Left, rect.Top );
			g.DrawLine( p, rect.Left, rect.Top, rect.Right, rect.Top );
			// The right and bottom lines start one pixel in so corner pixels are not drawn twice.
			g.DrawLine( p, rect.Right, rect.Top+1, rect.Right, rect.Bottom );
			g.DrawLine( p, rect.Right, rect.Bottom, rect.Left+1, rect.Bottom );

			p.Dispose();

			RectangleF rectText;
			Font textFont = null;
			StringFormat stringFormat  = null;

			if ( bShowText )
			{
				stringFormat = new StringFormat();
				stringFormat.Trimming = StringTrimming.EllipsisCharacter;

				if ( bBigIcon )
				{
					// In big-icon mode the text sits in the bottom 25 pixels of the fixed big item
					// size, inset one pixel each side.
					rectText = new RectangleF( 1, PaneCtrl.PaneBigItemHeight - 1 - 25, PaneCtrl.PaneBigItemWidth - 2, 25 );
					stringFormat.Alignment = StringAlignment.Center;
					stringFormat.LineAlignment = StringAlignment.Center;
					textFont = ToolboxConstants.PaneItemSmallFont;
				}
				else
				{
					// Small mode places text right of the 2-pixel-offset icon, at x=22.
					rectText = new RectangleF( 22, 3, rect.Width - 23, 14 );
					stringFormat.Alignment = StringAlignment.Near;
					textFont = ToolboxConstants.PaneItemFont;
				}

				if ( !Enable )
				{
					// draw first a white text a bit right and down
					// this simulates a shadow
					rectText.X = rectText.X + 1;
					rectText.Y = rectText.Y + 1;
					SolidBrush shadowBrush = new SolidBrush( ToolboxConstants.DisabledPaneItemFontShadowColor );
					g.DrawString( DisplayName, textFont, shadowBrush, rectText, stringFormat );
					shadowBrush.Dispose();
					// draw the gray text at correct position
					rectText.X = rectText.X - 1;
					rectText.Y = rectText.Y - 1;
					SolidBrush disabledBrush = new SolidBrush( ToolboxConstants.DisabledPaneItemFontColor );
					g.DrawString( DisplayName, textFont, disabledBrush, rectText, stringFormat );
					disabledBrush.Dispose();
				}
				else
				{
					Brush brushText = null;
					if ( IsChecked )
					{
						if ( IsHovering )
						{
							brushText = new SolidBrush( ToolboxConstants.PaneItemCheckedHoveredFontColor );
						}
						else
						{
							brushText = new SolidBrush( ToolboxConstants.PaneItemCheckedFontColor );
						}
						// draw font a little bit right bottom
						// this will look a little bit like a "button is pressed" look
						rectText.X = rectText.X + 1;
						rectText.Y = rectText.Y + 1;
					}
					else
					{
						brushText = new SolidBrush( ToolboxConstants.PaneItemFontColor );
					}
					g.DrawString( DisplayName, textFont, brushText, rectText, stringFormat );
					brushText.Dispose();
				}
				stringFormat.Dispose();
			}
			else
			{
				rectText = new RectangleF( 0, 0, 0, 0 );
			}

			// draw image
			// handle enabled/disabled image

			Image image;

			if ( Enable )
			{
				if ( bBigIcon )
				{
					image = LargeImage;
				}
				else
				{
					image = SmallImage;
				}
			}
			else
			{
				if ( bBigIcon )
				{
					image = LargeDisabledImage;
				}
				else
				{
					image = SmallDisabledImage;
				}
			}

			if ( null != image )
			{				
				// A copy is made so MakeTransparent never alters the shared item image.
				Bitmap bmp = new Bitmap( image );
				bmp.MakeTransparent();
				Point pt;
				if ( bBigIcon )
				{
					// Centres the icon in the area above the text, clamped to at least 2 pixels
					// from the top.
					int nHeightPixel = ( PaneCtrl.PaneBigItemHeight - (int)( rectText.Height ) ) / 2 - ( bmp.Height / 2 );
					if ( nHeightPixel < 2  )
					{
						nHeightPixel = 2;
					}
					pt = new Point( PaneCtrl.PaneBigItemWidth / 2 - ( bmp.Width / 2 ), nHeightPixel );
				}
				else
				{
					pt = new Point( 2, 2 );
				}

				if ( IsChecked )
				{
					pt.X += 1;
					pt.Y += 1;
				}

				g.DrawImageUnscaled( bmp, pt );
				bmp.Dispose();
			}
		}

		#endregion

		#region renaming

		protected virtual void RenameItem()
		{
			// Escape sets this flag before focus leaves, so the lost-focus handler skips the
			// rename once and resets it.
			if ( cancelRenaming )
			{
                // reset the bool value
				cancelRenaming = false;
				return;
			}
			// replace dead characters with a symbol, which can't got into a customer name
			DisplayName = ValidateName( _renameTextBox.Text );
		}

		/// <summary>
		/// replace the dead characters in the input
		/// </summary>
		/// <param name="input">the empty input is also accepted</param>
		/// <returns></returns>
		private string ValidateName( string input )
		{
			// Empty names are returned unchanged rather than replaced.
			if ( input == string.Empty )
			{
				// no modification of empty text
				return input;
			}
			// replace dead characters with a symbol, which can't got into a customer name
			foreach ( char c in Siemens.Welrator.Hmi.Utah.Common.Base.NameServiceGlobal.DeadCharacters )
			{
				// Each dead character becomes a space, e.g. with '/' dead "A/B" becomes "A B".
				input = input.Replace( c, ' ' );
			}
			return input;
		}

		private void OnRenameLostFocus(object sender, EventArgs e)
		{
			RenameItem();
			this._renameTextBox.Hide();
		}

		/// <summary>
		/// handle different key pressings
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">KeyPressEventArgs</param>
		private void OnRenameKeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter commits and Escape cancels; both move focus back to this control, which raises
			// LostFocus and hides the box.
			if (e.KeyChar == '\r' || e.KeyChar == (char)27)
			{
				if ( e.KeyChar == (char)27 )
				{
					cancelRenaming = true;
				}
				// don't pass to the TextBox to close the "Beep".
				e.Handled = true;
				Focus();
			}
		}

		/// <summary>
		/// the OnRename event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnRename(object sender, EventArgs args)
		{
			this.DoRename();
		}

		/// <summary>
		/// we want to change the name of this ToolboxItem.
		/// We use the TextBox to do this. It will completely replace this PaneCtrl until the editing is over.
		/// </summary>
		private void DoRename()
		{
			if ( bBigIcon )
			{
				// Same geometry as the text area in OnPaint so the editor covers the drawn name.
				_renameTextBox.Location = new Point( 1, PaneCtrl.PaneBigItemHeight - 1 - 25);
				_renameTextBox.Size = new Size( PaneCtrl.PaneBigItemWidth - 2, 24 );
				_renameTextBox.Font = this.Font;
				_renameTextBox.TextAlign = HorizontalAlignment.Center;
				_renameTextBox.Multiline = true;
			}
			else
			{
				_renameTextBox.Location = new Point( 22, 3);
				_renameTextBox.Size = new Size( this.ClientRectangle.Width - 24, 14 );
				this._renameTextBox.Font = this.Font;
				_renameTextBox.TextAlign = HorizontalAlignment.Left;
				_renameTextBox.Multiline = false;
			}
			this._renameTextBox.BackColor = this.BackColor;
			this._renameTextBox.Text = this.DisplayName;
			this._renameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._renameTextBox.Parent = this;
			this._renameTextBox.Show();

			// Focus must follow Show; the box only commits on losing focus, so it must hold it
			// first.
			this._renameTextBox.Focus();
		}
		#endregion
	}
}
