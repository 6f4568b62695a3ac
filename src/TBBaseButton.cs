using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Siemens.Welrator.Hmi.Utah.Text;

#pragma warning disable 1573

namespace Siemens.Welrator.Hmi.Utah.Library
{
	/// <summary>
	/// Summary description for TBBaseButton.
	/// </summary>
	[DesignerCategory( "None" )]
	public abstract class TBBaseButton : Control
	{
		/// <summary>
		/// Button state lives in these three flags; SetState changes them without repainting, so
		/// callers must Invalidate themselves.
		/// </summary>
		private bool _captured;
		private bool _checked;
		private bool _hovering;

		/// <summary>
		/// string returned by the DisplayName member.
		/// </summary>
		private string displayName = string.Empty;
		private bool _enable = true;

		internal bool bShowText = true;
		internal bool bBigIcon;

		internal Image smallImage;
		internal Image largeImage;
		internal Image smallDisabledImage;
		internal Image largeDisabledImage;

		/// <summary>
		/// Initialised to -1 so the first comparison against any real mouse-move state differs.
		/// </summary>
		internal int nOldMouseMoveState = -1;

		public event EventHandler ItemClick;
		public event ItemDragEventHandler ItemBeginDrag;
		public event EventHandler ItemEndDrag;
		public event EventHandler ItemContextMenu;

		/// <summary>
		/// Returns if mouse is hovering over.
		/// </summary>
		protected bool IsHovering
		{
			get
			{
				return _hovering;
			}
		}

		/// <summary>
		/// Returns if the button is checked.
		/// </summary>
		protected bool IsChecked
		{
			get
			{
				return _checked;
			}
		}

		/// <summary>
		/// Returns if mouse is captured by this control.
		/// </summary>
		protected bool IsCaptured
		{
			get
			{
				return _captured;
			}
		}

		/// <summary>
		/// Sets/Gets if control is checked.
		/// </summary>
		public bool Checked
		{
			get
			{
				return IsChecked;
			}
			set
			{
				// Repaints only when the value actually changes, so setting the same state
				// repeatedly costs no redraw.
				bool saveCheck = IsChecked;

				_checked = value;

				if ( saveCheck != value )
				{
					Invalidate();
				}
			}
		}

		/// <summary>
		/// sets a specific state
		/// </summary>
		/// <param name="buttonState"></param>
		/// <param name="newValue"></param>
		internal void SetState( TBButtonStates buttonState, bool newValue )
		{
			// States not listed here are ignored without error.
			switch ( buttonState )
			{
				case TBButtonStates.Captured:
					_captured = newValue;
					break;

				case TBButtonStates.Checked:
					_checked = newValue;
					break;

				case TBButtonStates.Hovering:
					_hovering = newValue;
					break;
			}
		}

		/// <summary>
		/// Enables/Disables control.
		/// </summary>
		public virtual bool Enable
		{
			get
			{
				return _enable;
			}
			set
			{
				_enable = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Holds up the text, here for inherritence by PaneItem class.
		/// </summary>
		public virtual string DisplayName
		{
			get
			{
				// A null assigned through the setter reads back as the fallback text, so painting
				// never receives null.
				if ( displayName != null )
				{
					return displayName;
				}
				return "No DisplayName";
			}
			set
			{
				displayName = value;
			}
		}

		#region Layer
		/// <summary>
		/// Holds up the image, here for inherritence by PaneItem class.
		/// </summary>
		public virtual Image SmallImage
		{
			get
			{
				return smallImage;
			}
			set
			{
				smallImage = value;
			}
		}

		/// <summary>
		/// Holds up the image, here for inherritence by PaneItem class.
		/// </summary>
		public virtual Image LargeImage
		{
			get
			{
				return largeImage;
			}
			set
			{
				largeImage = value;
			}
		}

		/// <summary>
		/// Holds up the image, here for inherritence by PaneItem class.
		/// </summary>
		public virtual Image SmallDisabledImage
		{
			get
			{
				return smallDisabledImage;
			}
			set
			{
				smallDisabledImage = value;
			}
		}

		/// <summary>
		/// Holds up the image, here for inherritence by PaneItem class.
		/// </summary>
		public virtual Image LargeDisabledImage
		{
			get
			{
				return largeDisabledImage;
			}
			set
			{
				largeDisabledImage = value;
			}
		}
		#endregion

		public bool ShowText
		{
			get
			{
				return bShowText;
			}
			set
			{
				bShowText = value;
				Invalidate();
			}
		}

		public bool BigIcon
		{
			get
			{
				return bBigIcon;
			}
			set
			{
				// Unlike ShowText, this setter does not repaint; callers changing the icon size
				// must Invalidate themselves.
				bBigIcon = value;
			}
		}

		public TBBaseButton()
		{
			// create double buffered surface for smooth (and fast) painting
			SetStyle(ControlStyles.DoubleBuffer, true);
			// UserMouse makes the control handle mouse input itself, so the overrides below see
			// every button event.
			SetStyle(ControlStyles.UserMouse, true);

			// set some appearance values
			this.BackColor = ToolboxConstants.PaneBackColor;
			
			// new PaneItemFont
			this.Font = FontGenerator.GenerateFont( "Tahoma", 8.0f );
		}
		#region overwrite wherever necessary

		/// <summary>
		/// Left empty because OnPaint in derived classes fills the whole client area; together with
		/// double buffering this avoids flicker.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		/// <summary>
		/// Repaint the whole control on resize, since text and border positions depend on the
		/// client size.
		/// </summary>
		protected override void OnSizeChanged( EventArgs e )
		{
			Invalidate();
			base.OnSizeChanged(e);
		}

		protected override void OnMouseEnter( EventArgs e )
		{
			// The derived hook runs before the base handler, so state is updated before external
			// MouseEnter subscribers run.
			OnTBButtonMouseEnter( e );
			base.OnMouseEnter( e );
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			OnTBButtonMouseLeave( e );
			base.OnMouseLeave( e );
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			OnTBButtonMouseMove( e );
			base.OnMouseMove( e );
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			OnTBButtonMouseDown( e );
			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			OnTBButtonMouseUp( e );
			base.OnMouseUp( e );
		}

		#endregion

		#region overwrite in derived class

		protected virtual void OnTBButtonMouseMove( MouseEventArgs e )
		{
		}

		protected virtual void OnTBButtonMouseLeave( EventArgs e )
		{
		}

		protected virtual void OnTBButtonMouseUp( MouseEventArgs e )
		{
		}

		protected virtual void OnTBButtonMouseEnter( EventArgs e )
		{
		}

		protected virtual void OnTBButtonMouseDown( MouseEventArgs e )
		{
		}
		#endregion

		#region invoke methods

		/// <summary>
		/// Each raiser is a no-op when nobody has subscribed.
		/// </summary>
		protected void InvokeItemClick( object sender, EventArgs e )
		{
			if ( ItemClick != null )
			{
				ItemClick( sender, e );
			}
		}

		protected void InvokeItemBeginDrag( PaneItemCtrl sender, ItemDragEventArgs e )
		{
			if ( ItemBeginDrag != null )
			{
				ItemBeginDrag( sender, e );
			}
		}

		protected void InvokeItemEndDrag( object sender, EventArgs e )
		{
			if ( ItemEndDrag != null )
			{
				ItemEndDrag( sender, e );
			}
		}

		protected void InvokeItemContextMenu( object sender, EventArgs e )
		{
			if ( ItemContextMenu != null )
			{
				ItemContextMenu( sender, e );
			}
		}
		#endregion
	}
}
#pragma warning restore 1573
