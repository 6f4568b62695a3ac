/*
 * Shows a scrollable window of a pane's items inside a panel, either as a grid of big icons or as
 * a list with one item per row. The panel's size sets how many rows and columns fit. The start
 * index and that row count pick which items are fetched from the pane, and a pool of child
 * controls is reused to show them while spare ones are hidden. Keyboard, wheel and scroll-button
 * moves change the start index and the pane's selection, and RefreshControl clamps the start,
 * rebuilds the controls and repaints. Events of the child controls are passed on through this
 * control's own events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Library
{
	[ToolboxItem(false)] 
	internal class PaneItemListCtrl : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Upper bound in pixels for a partial last row: a leftover height above 10 and up to this
		/// value adds a row and allows scrolling one row past the end.
		/// </summary>
		private const int TRESHOLDSCROLLINGENABLED           = 64;
		/// <summary>
		/// Window message that asks which keys the control wants; WndProc answers it itself.
		/// </summary>
		private const int WM_GETDLGCODE                      = 0x0087;
	
		private bool			 _disposed                        = false;
		/// <summary>
		/// Pool of child item controls; entry i shows entry i of _items, and controls past the item
		/// count stay hidden for reuse.
		/// </summary>
		private ArrayList   _itemControls                    = new ArrayList();
		private Boolean     _bigIcons                        = true;
		private Boolean     _showItemText                    = true;
		/// <summary>
		/// Items of the pane that fall in the current sliding window, fetched again by
		/// RefreshItemControls.
		/// </summary>
		private ArrayList   _items                           = new ArrayList();
		/// <summary>
		/// Columns that fit, set by RecalculateSlidingWindowSize; it stays 0 until then, so it is
		/// read through ItemControlsPerRow.
		/// </summary>
		private int         _itemControlsPerRow              = 0;
		/// <summary>
		/// The pane's selected index, cached for layout; -1 is stored as -100 before each layout
		/// pass.
		/// </summary>
		private int         _selectedIndexOfVisible          = -1;
		/// <summary>
		/// Pane index of the first shown item; RefreshControl keeps it on a row boundary.
		/// </summary>
		private int         _slidingWindowStartIndex         = 0;
		/// <summary>
		/// Window height in rows; in list mode each row holds one item.
		/// </summary>
		private int         _slidingWindowSize               = 0;
		private PaneCtrl    _paneControl                     = null;
		private Pane        _pane                            = null;
		private TBScrollButton _scrollDown                   = null;
		private TBScrollButton _scrollUp                     = null;
		/// <summary>
		/// Number of controls shown by the last layout pass; zero makes OnPaint draw the no-items
		/// text and makes a double-click raise EmptyPageDoubleClick.
		/// </summary>
		private int         _visibleItemsCount               = 0;
		
		// Events
		public delegate void PaneItemMouseEventHandler(PaneItemCtrl paneItemCtrl, MouseEventArgs mouseArgs);
		public event PaneItemMouseEventHandler    ItemMouseUp;
		public event PaneItemMouseEventHandler ItemMouseDown;
		public delegate void PaneItemKeyEventHandler(PaneItemCtrl paneItemCtrl, KeyEventArgs keyArgs);
		public event PaneItemKeyEventHandler ItemKeyUp;
		public delegate void PaneItemEventHandler(PaneItemCtrl paneItemCtrl, EventArgs args);
		public event PaneItemEventHandler ItemContextMenu;
		public event PaneItemEventHandler ItemClick;
		public event PaneItemEventHandler ItemDoubleClick;
		public event ItemDragEventHandler ItemBeginDrag;
		public event PaneItemEventHandler ItemEndDrag;
		public event EventHandler EmptyPageDoubleClick;
		
		/// <summary>
		/// Set when the partial last row is 11 to 64 pixels tall; it lets RefreshControl keep empty
		/// rows at the end and lets AllowScrollDown go one row further.
		/// </summary>
		private bool _additionalScrollingEnabled             = false;
		/// <summary>
		/// Set when not even one full row fits the height.
		/// </summary>
		private bool _lessThanARow                           = false;
		/// <summary>
		/// Set by GetRowCount when the last row is only partly filled, so GetRowCount must run
		/// before this is read.
		/// </summary>
		private bool _addedLine                              = false;

		/// <summary>
		/// Keeps the pane control, its pane and the two scroll buttons; rows and columns are
		/// computed later, on a size change.
		/// </summary>
		public PaneItemListCtrl(PaneCtrl inPaneCtrl, TBScrollButton inScrollDown, 
			                      TBScrollButton inScrollUp)
		{
			// This call is necessary to show the bitmap on ActiveX
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			// This call is necessary to use the OnPaintBackground event
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			// Repaints the whole area on each resize, which keeps the centered no-items text in
			// place.
			SetStyle(ControlStyles.ResizeRedraw, true);

			_paneControl=inPaneCtrl;
			_pane=inPaneCtrl.Pane;
			_scrollDown=inScrollDown;
			_scrollUp=inScrollUp;
		}
		/// <summary>
		/// Calls the base first, then frees the item pool once; _disposed makes later calls do
		/// nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if(!_disposed)
			{
				if(disposing)
				{
					ClearItemControls();
					_paneControl=null;
					_pane=null;
					_scrollDown=null;
					_scrollUp=null;
				}
				_disposed=true;
			}
		}
		/// <summary>
		/// Removes each handler that CreatePaneItemControl added, detaches the item and parent and
		/// disposes each control before the pool is emptied; layout stays suspended during the loop
		/// and no layout is forced at the end.
		/// </summary>
		private void ClearItemControls()
		{
			if(_itemControls==null)
				return;
			int noOfItemControls=_itemControls.Count;
			SuspendLayout();
			PaneItemCtrl itemControl=null;
			for (int i=0; i < noOfItemControls; i++) 
			{
				itemControl=_itemControls[i] as PaneItemCtrl;
				if(itemControl!=null)
				{
					itemControl.ItemClick            -= new EventHandler(OnItemClick);
					itemControl.DoubleClick          -= new EventHandler(OnItemDoubleClick);
					itemControl.KeyUp                -= new KeyEventHandler(OnItemKeyUp);
					itemControl.ItemBeginDrag        -= new ItemDragEventHandler (OnItemBeginDrag);
					itemControl.ItemEndDrag          -= new EventHandler(OnItemEndDrag);
					itemControl.ItemContextMenu      -= new EventHandler(OnItemContextMenu);
					itemControl.MouseDown            -= new MouseEventHandler(OnItemMouseDown);
					itemControl.MouseUp              -= new MouseEventHandler(OnItemMouseUp);
					itemControl.Item=null;
					itemControl.Parent=null;
					itemControl.Dispose();
				}
			}
			_itemControls.Clear();
			ResumeLayout(false);
		}		
		/// <summary>
		/// Outward name for the sliding window start; writes pass the same checks but do not
		/// redraw.
		/// </summary>
		internal int TopItemIndex
		{
			get
			{
				return SlidingWindowStartIndex;
			}
			set
			{
				SlidingWindowStartIndex=value;
			}
		}
		private int SlidingWindowStartIndex
		{
			get
			{
				return _slidingWindowStartIndex;
			}
			// Ignores unchanged values, negatives and indices past the last item; 0 is always
			// accepted, even on an empty pane. With 10 items, 9 is taken and 10 is ignored. Only
			// the scroll buttons are updated here, so callers call RefreshControl to redraw.
			set
			{
				if(_slidingWindowStartIndex==value)
					return;
				if(value<0)
					return;
				int noOfItems=_pane.GetItemCount(CountArgs.AllItems);
				if(value>0 && value>noOfItems-1)
					return;
				_slidingWindowStartIndex=value;
				RefreshScrollButtons();
			}
		}
		//#COMMENT/WCAG Check disabled because if some changes it also has to be done in this way
		#pragma warning disable 618
		private int ItemControlsPerRow
		{
			// Never below 1, so the divisions and remainders by it never divide by zero; list mode
			// and a panel not yet sized both give 1.
			get
			{
				if(BigIcons==true)
				{
					if(_itemControlsPerRow>0)
						return _itemControlsPerRow;
					else
						return 1;
				}
				else
					return 1;
			}
		}
		 #pragma warning restore 618

		public Boolean BigIcons
		{
			get
			{
				return _bigIcons;
			}
			// Item height depends on the mode, so the window size is computed again; an inactive
			// pane is left as it is.
			set
			{
				_bigIcons=value;
				if(_pane!=null && _pane.Active==true)
				{
					RecalculateSlidingWindowSize();
					RefreshControl(-1);
				}
			}
		}
		public Boolean ShowItemText
		{
			get
			{
				return _showItemText;
			}
			// The text setting only changes drawing, so the window size is not computed again.
			set
			{
				_showItemText=value;
				if(_pane!=null && _pane.Active==true)
				{
					RefreshControl(-1);
				}
			}
		}
		/// <summary>
		/// Moves the pane's selection by key, scrolls the window to keep it in view and nudges the
		/// cursor so the tooltip follows. Escape clears the selection and Ctrl+A selects all; every
		/// move needs a current selection.
		/// </summary>
		private void KeyHandling(KeyEventArgs e)
		{
			//#COMMENT/WCAG Check disabled because if some changes it also has to be done in this way
			#pragma warning disable 618
			if(e.KeyCode==Keys.Escape)
			{
				ResetSelection();
				return;
			}

			if(e.KeyCode==Keys.A && e.Modifiers==Keys.Control)
			{
				SelectAll();
			}
			int oldIndex=_pane.SelectedIndexOfVisible;
			if(oldIndex==-1)
				return;
			int newIndex=oldIndex;
			switch(e.KeyCode)
			{
				case(Keys.Down):
					// Down goes one row further while that stays inside the item count; in list
					// mode a row is one item.
					if(oldIndex + ItemControlsPerRow < _pane.GetItemCount(CountArgs.AllItems))
						newIndex=oldIndex + ItemControlsPerRow;
					break;
				case(Keys.Up):
					if( oldIndex - ItemControlsPerRow >= 0)
					newIndex=oldIndex - ItemControlsPerRow;
					break;
				case(Keys.Right):
					if(BigIcons==false)
						return;
					// Right moves only inside the same row and not past the last item. With 4 per
					// row, index 3 gives rows 1 and 0, so the selection stays put.
					int row=(oldIndex + 1) / ItemControlsPerRow;
					int old=oldIndex / ItemControlsPerRow;
					if(old == row && oldIndex + 1 < _pane.GetItemCount(CountArgs.AllItems))
						newIndex=oldIndex + 1;
					break;
				case(Keys.Left):
					// Left stays within the row: with 4 per row, index 4 gives rows 1 and 0, so
					// the selection stays put.
					if(BigIcons==false || oldIndex==0)
						return;
					int row1=(oldIndex - 1) / ItemControlsPerRow;
					int old1=oldIndex / ItemControlsPerRow;
					if(old1 == row1)
						newIndex=oldIndex - 1;
					break;
				case(Keys.Home):
					if(oldIndex!=0)
						newIndex=0;
					break;
				case(Keys.End):
					int lastIndex=_pane.GetItemCount(CountArgs.AllItems)-1;
					if(oldIndex!=lastIndex)
						newIndex=lastIndex;
					break;
				case(Keys.PageUp):
					// Each helper returns -1 when no move is possible, which keeps the old index.
					if(OnKey_PageUp(oldIndex) != -1)
						newIndex=OnKey_PageUp(oldIndex);
					break;
				case(Keys.PageDown):
					if(OnKey_PageDown(oldIndex) != -1)
						newIndex=OnKey_PageDown(oldIndex);
					break;
				default:
					break;
			}

			if(oldIndex!=newIndex)
			{
				SlidingWindowAdaption(oldIndex, newIndex);

				//neuen Index setzen
				_pane.SelectedIndexOfVisible=newIndex;

				//erzwingen eines MouseOveres um die neue Tooltipposition zu setzen, das "sonst" über den Index aufgerufen wird
				Point currentPosition=Cursor.Position;
				Cursor.Position=new Point(currentPosition.X+1,Cursor.Position.Y);
				Cursor.Position=new Point(Cursor.Position.X-1,Cursor.Position.Y);
			}
		}
		/// <summary>
		/// Clears the active item, redraws, and moves the cursor one pixel and back so the tooltip
		/// is refreshed.
		/// </summary>
		private void ResetSelection()
		{
			if(_pane!=null)
			{
				_pane.ActiveItem=null;
				RefreshControl(-1);
				Point currentPosition=Cursor.Position;
				Cursor.Position=new Point(currentPosition.X+1,Cursor.Position.Y);
				Cursor.Position=new Point(Cursor.Position.X-1,Cursor.Position.Y);
			}
		}
		/// <summary>
		/// Scrolls only as far as needed: a row below the window becomes its last row, a row above
		/// becomes its first. With 4 per row, 3 rows and top row 0, index 13 is in row 3, so the
		/// start becomes (3-2)*4 = 4.
		/// </summary>
		private void SlidingWindowAdaption(int oldIndex, int newIndex)
		{
			//neue Row berechnen
			int newRow=newIndex / ItemControlsPerRow;
			int currentTopRow=SlidingWindowStartIndex/ItemControlsPerRow;

			if(newRow>currentTopRow+GetRowCountSlidingWindow()-1)
			{
				int rowInc= newRow-(GetRowCountSlidingWindow()-1);
				SlidingWindowStartIndex=rowInc * ItemControlsPerRow;
			}

			if(newRow < currentTopRow)
				SlidingWindowStartIndex=newRow * ItemControlsPerRow;
		}
		/// <summary>
		/// If the selection is not in the window's top row, it jumps to the same column there.
		/// Otherwise it moves up by the window height less one, but no further than the rows above
		/// the window. With 4 per row, 3 rows, start 8 and selection 9, it moves 2 rows to 1.
		/// Returns -1 at the very top.
		/// </summary>
		private int OnKey_PageUp(int oldIndex)
		{
			int newIndex=-1;
			int currentRow=SlidingWindowStartIndex/ItemControlsPerRow;
			int old=oldIndex / ItemControlsPerRow;
			if(currentRow!=old)
				return SlidingWindowStartIndex + oldIndex % ItemControlsPerRow;
			
			GetRowCount(CountArgs.AllItems);
			int diff=GetRowCountSlidingWindow() -1;

			int up=currentRow;
			int move=diff;
			if(diff>up)
				move=up;

			if(move!=0)
				newIndex=oldIndex - move*ItemControlsPerRow;
			
			
			return newIndex;
		}
		/// <summary>
		/// Off the window's bottom row, the selection goes to the same column move rows below the
		/// window start, one row less when that passes the last item. On the bottom row it moves
		/// down by the window height less one, limited to the rows below the window. Returns -1
		/// when nothing changes.
		/// </summary>
		private int OnKey_PageDown(int oldIndex)
		{
			int newIndex=-1;
			int currentRow=SlidingWindowStartIndex/ItemControlsPerRow;
			int selectedRow=oldIndex / ItemControlsPerRow;

			int rows=GetRowCount(CountArgs.AllItems);
			int diff=GetRowCountSlidingWindow() -1;

			int down=rows-1;
			int move=diff;
			if(down<move)
				move=down;
				
			if(currentRow+diff!=selectedRow)
			{
				// With start 0, selection 1, 5 rows and a 3-row window, move is 2, so 0 + 8 + 1 =
				// 9, the window's bottom row.
				int _new=SlidingWindowStartIndex + move*ItemControlsPerRow + (oldIndex % ItemControlsPerRow);
				if(_new < _pane.GetItemCount(CountArgs.AllItems))
					newIndex = _new;
				else
				{
					move--;
					_new=SlidingWindowStartIndex + move*ItemControlsPerRow + (oldIndex % ItemControlsPerRow);
					if(_new < _pane.GetItemCount(CountArgs.AllItems))
						newIndex = _new;
				}
			}
			else
			{
				// With 18 items, 4 per row, a 3-row window, start 0 and selection 9: _down =
				// 5-1-0-2 = 2, so 9+8 = 17; from 10 the result 18 is past the end, so one row less
				// gives 14.
				int _diff=GetRowCountSlidingWindow() -1;
				int _down=GetRowCount(CountArgs.AllItems)-1-(currentRow)-(GetRowCountSlidingWindow()-1);
				int _move=_diff;
				if(_diff>_down)
					_move=_down;

				if(_move!=0)
				{
					int temp=oldIndex + _move*ItemControlsPerRow;
					if(temp<_pane.GetItemCount(CountArgs.AllItems))
						newIndex=temp;
					else
					{
						_move--;
						temp=oldIndex + _move*ItemControlsPerRow;
						if(temp<_pane.GetItemCount(CountArgs.AllItems))
							newIndex=temp;
					}
				}
			}
			return newIndex;
		}
		/// <summary>
		/// The pane control builds the control; its events are routed to the forwarding handlers
		/// and it joins the pool. A null control is not pooled.
		/// </summary>
		private PaneItemCtrl CreatePaneItemControl(PaneItem paneItem)
		{
			PaneItemCtrl newControl=_paneControl.CreateItemControl(paneItem);
			if(newControl!=null)
			{
				newControl.BackColor=BackColor;
				newControl.ItemClick            += new EventHandler(OnItemClick);
				newControl.DoubleClick          += new EventHandler(OnItemDoubleClick);
				newControl.KeyUp                += new KeyEventHandler(OnItemKeyUp);
				newControl.ItemBeginDrag        += new ItemDragEventHandler (OnItemBeginDrag);
				newControl.ItemEndDrag          += new EventHandler(OnItemEndDrag);
				newControl.ItemContextMenu      += new EventHandler(OnItemContextMenu);
				newControl.MouseDown            += new MouseEventHandler(OnItemMouseDown);
				newControl.MouseUp              += new MouseEventHandler(OnItemMouseUp);
				_itemControls.Add(newControl);
			}
			return newControl;
		}
		/// <summary>
		/// Items the window holds: rows times columns for big icons, so 3 rows of 4 give 12; in
		/// list mode it is the row count itself.
		/// </summary>
		private int GetItemCountSlidingWindow()
		{
			int itemCount=_slidingWindowSize;
			if(_bigIcons)
				itemCount *= ItemControlsPerRow;
			return itemCount;
		}
		private int GetRowCountSlidingWindow()
		{
			if(BigIcons==false)
			{
				return GetItemCountSlidingWindow();
			}
			return _slidingWindowSize;
		}

		/// <summary>
		/// Keeps the start on a row and, unless extra scrolling is enabled, pulls it up so no empty
		/// rows show after the last one. It then optionally scrolls to an item and rebuilds and
		/// repaints the controls.
		/// </summary>
		internal void RefreshControl(int indexOfItem)
		{
			RefreshScrollButtons();

			int currentRow=SlidingWindowStartIndex/ItemControlsPerRow;
			if(currentRow>0)
			{
				int rowCount=GetRowCount(CountArgs.AllItems);
				int slidingWindowSize=GetRowCountSlidingWindow();
				// With 5 rows, a 3-row window and top row 4, two rows would be empty, so the top
				// row becomes 2.
				int emptyRows=slidingWindowSize + currentRow - rowCount;

				//Soll am Ende der Liste noch was nachgescrollt werden?
				if(emptyRows>0)
				{
					//keine leeren Zeilen am Ende anzeigen
					if(_additionalScrollingEnabled==false)
						currentRow -= emptyRows;
					
					//Anfang der Liste darf auch nicht unterschritten werden
					if(currentRow<0)
						currentRow=0;
				}
			}
			// Rounds the start down to a row start, so 6 with 4 per row gives 4 after a column
			// change.
			SlidingWindowStartIndex = currentRow*ItemControlsPerRow;
			
			if(indexOfItem!=-1)
			{
				EnsureVisibilityOfItem(indexOfItem);
			}

			RefreshItemControls();
			Invalidate();
		}
		/// <summary>
		/// Rows are whole item heights in the height less one, and a leftover above 10 pixels
		/// counts as another row. With an item height of 50 and 180 usable pixels, 3 rows leave 30,
		/// giving 4 rows and extra scrolling. Under one row, a single row is used.
		/// </summary>
		private void RecalculateSlidingWindowSize()
		{
			_additionalScrollingEnabled=false;
			_lessThanARow=false;
			int itemHeight=(_bigIcons==true)?PaneCtrl.PaneBigItemHeight:PaneCtrl.PaneItemHeight;
			int leftover,barwidth,cols,height,width;
			Rectangle rect=ClientRectangle;
			height=rect.Height - 1;
			width= ClientRectangle.Width - 1;
			int result=height / itemHeight;
			if(result < 1)
			{
				_lessThanARow=true;
				result=1;
			}
			else
			{
				leftover=height - (result * itemHeight);
				if(leftover>10 && _lessThanARow==false)
				{
					if(leftover<=TRESHOLDSCROLLINGENABLED)
						_additionalScrollingEnabled=true;
					result++;
				}
			}
			_slidingWindowSize=result;

//------ Calculation of Columns -------//
			
			result=width / PaneCtrl.PaneBigItemWidth;
			barwidth=width - (result*PaneCtrl.PaneBigItemWidth);
			cols=result;
			if(barwidth >= (PaneCtrl.PaneBigItemWidth*80/100))
			{
				result=cols + 1;
			}
			_itemControlsPerRow=result;
		}
		/// <summary>
		/// List mode gives one row per item. Big icons round up, so 10 items at 4 per row give 3
		/// rows with _addedLine set. Other CountArgs values give -1 in big-icon mode.
		/// </summary>
		private int GetRowCount(CountArgs inArgs)
		{
			_addedLine=false;
			// Wenn die Ansicht listenartig ist berechnet sich die GetRowCount
			// aus der Anzahl der ItemControls
			if(_bigIcons==false)
				return _pane.GetItemCount(inArgs);
			
			//ansonsten aus der Anzahl der Items mit der Anzahl der Items in 
			//der Row
			int result=-1;
			switch(inArgs)
			{
				case(CountArgs.AllItems):
				case(CountArgs.UserItems):
				case(CountArgs.VisibleUserItems):
					int itemCount=_pane.GetItemCount(inArgs);
					result=itemCount/ItemControlsPerRow;
					if(itemCount%ItemControlsPerRow!=0)
					{
						_addedLine=true;
						result++;
					}
					break;
			}
			return result;
		}
		#pragma warning restore 618
		
		/// <summary>
		/// Lays out again with the current selection but keeps the fetched items, so only check
		/// marks change.
		/// </summary>
		internal void ForceRedraw()
		{
			// erpfindung das es keine drawpfade gibt in denen der index != -1 sein; muss
			_selectedIndexOfVisible=_pane.SelectedIndexOfVisible; 
			if(_selectedIndexOfVisible==-1)  
				_selectedIndexOfVisible=-100;

			UpdateItemControls();
		}
		/// <summary>
		/// Fetches the window's items from the pane, from the start index to start plus the
		/// window's item count; a zero-size window asks for one row, and null becomes an empty
		/// list.
		/// </summary>
		internal void RefreshItemControls()
		{
			// erpfindung das es keine drawpfade gibt in denen der index != -1 sein; muss
			_selectedIndexOfVisible=_pane.SelectedIndexOfVisible; 
			if(_selectedIndexOfVisible==-1)  
				_selectedIndexOfVisible=-100;

			int itemCount=GetItemCountSlidingWindow();
			// Leere Pane wurde hereingefügt
			if(itemCount==0)
				itemCount=ItemControlsPerRow;

			ICollection icollect=_pane.GetItemsToDisplay(SlidingWindowStartIndex, 
																									 SlidingWindowStartIndex+ itemCount);
			if(icollect==null)
				icollect=new ArrayList();
			_items=new ArrayList(icollect);
			UpdateItemControls();
		}
		private void UpdateItemControls()
		{
			ReassignItemControls();
			PerformLayoutItemControls();
		}
		/// <summary>
		/// Gives item i to pooled control i and creates controls when the pool is too short; extra
		/// controls keep their old item until layout hides them.
		/// </summary>
		private void ReassignItemControls()
		{
			PaneItem paneItem=null;
			PaneItemCtrl itemControl=null;
			int count=_items.Count;
			for(int i=0; i<count; i++)
			{
				paneItem=_items[i] as PaneItem;
				if(i>=_itemControls.Count)
					itemControl=CreatePaneItemControl(paneItem);
				else
				{
					itemControl=_itemControls[i] as PaneItemCtrl;
					itemControl.Item=paneItem;
				}
			}
		}
		/// <summary>
		/// Big icons fill rows left to right and wrap after ItemControlsPerRow, going down by a
		/// control height; with 4 per row, item 5 lands in column 1 of row 1. List items stack at
		/// full width.
		/// </summary>
		private void PerformLayoutItemControls()
		{
			PaneItemCtrl itemControl=null;
			int top=0;
			int rowCount=0;
			
			int i=0;
			_visibleItemsCount=0;
			PaneItem item=null;
			int count=_items.Count;

			SuspendLayout();
			
			for(i=0; i<count; i++)
			{
				item = _items[i] as PaneItem;
				itemControl = _itemControls[i] as PaneItemCtrl;
				itemControl.SuspendLayout();
				
				if (_bigIcons == true)
				{
					//#COMMENT/WCAG Check disabled because if some changes it also has to be done in this way
					#pragma warning disable 618
					Size  size  = new Size (PaneCtrl.PaneBigItemWidth, PaneCtrl.PaneBigItemHeight);
					Point point = new Point(rowCount*PaneCtrl.PaneBigItemWidth, top);
					#pragma warning restore 618
					itemControl.bBigIcon = true;
					itemControl.Bounds = new Rectangle(point, size);
					rowCount++;

					//#COMMENT/WCAG Check disabled because if some changes it also has to be done in this way
					#pragma warning disable 618
					if (rowCount >= ItemControlsPerRow) 
					{
						rowCount=0; 
						top += itemControl.Height;
					}
					#pragma warning restore 618
				}
				else
				{
					Size  size  = new Size (ClientSize.Width - 1, PaneCtrl.PaneItemHeight);
					Point point = new Point(0, top);
					itemControl.bBigIcon = false;
					itemControl.Bounds = new Rectangle(point, size);
					top += itemControl.Height;
				}
				// A control is checked when its item is selected or its pane index, offset plus
				// start, is the pane's selected index.
				itemControl.Checked = item.Selected | _selectedIndexOfVisible == i + SlidingWindowStartIndex;
				itemControl.bShowText = _showItemText;
				itemControl.Parent = this;
				itemControl.Show();
				_visibleItemsCount++;
				itemControl.ResumeLayout(false);
				itemControl.Invalidate();
			}

			// Pooled controls past the item count are hidden and lose their item.
			for (; i < _itemControls.Count; i++) 
			{
				itemControl = _itemControls[i] as PaneItemCtrl;
				itemControl.Hide();
				itemControl.Item=null;
			}

			ResumeLayout(false);
			Invalidate();
		}
		internal void SelectAll()
		{
			if(_pane.SelectAll())
				this.ForceRedraw();
		}
		internal void DeselectAll()
		{
			this.ResetSelection();
		}
		public void SetSelection(object selection)
		{
			_paneControl.SetSelection(selection);
		}
		public void Clear()
		{
			ClearItemControls();
		}
		/// <summary>
		/// Turns the screen point into client coordinates; the text is empty when no visible item
		/// control is there.
		/// </summary>
		public string GetTooltip(Point point)
		{
			Point pPos= PointToClient(point);
			PaneItemCtrl itemControl=GetChildAtPoint(pPos) as PaneItemCtrl;
			if(itemControl==null)
				return string.Empty;
			if(itemControl.Visible==false)
				return string.Empty;
			return itemControl.HelpText;
		}
		/// <summary>
		/// Moves the start by whole rows until the item is inside the window: upward until the
		/// start is at or before it, clamped at 0, or downward until it is below start plus the
		/// window's item count. With 4 per row, 12 shown and start 0, index 13 gives start 4.
		/// </summary>
		public void EnsureVisibilityOfItem(int indexOfItem)
		{
			if(indexOfItem<0)
				return;

			int itemCount=GetItemCountSlidingWindow();
			int newTop=SlidingWindowStartIndex;
			int step=ItemControlsPerRow;

			if(SlidingWindowStartIndex>indexOfItem)
			{
				while(newTop>indexOfItem)
					newTop -= step;
				if(newTop<0)
					newTop=0;
			}
			else
			{
				while(newTop + itemCount<=indexOfItem)
					newTop += step;
			}
			if(newTop!=SlidingWindowStartIndex)
				SlidingWindowStartIndex=newTop;
		}
		/// <summary>
		/// Either button may be absent.
		/// </summary>
		private void RefreshScrollButtons()
		{
			if(_scrollUp!=null)
				_scrollUp.Enable=AllowScrollUp();
			if(_scrollDown!=null)
				_scrollDown.Enable=AllowScrollDown();
		}

		//#COMMENT/WCAG Check disabled because if some changes it also has to be done in this way
		#pragma warning disable 618
		private bool AllowScrollUp()
		{
			int currentRow=SlidingWindowStartIndex/ItemControlsPerRow;
			if(currentRow!=0)
				return true;
			return false;
		}
		/// <summary>
		/// True while rows lie below the window. In big-icon mode, when the window ends exactly at
		/// the last row and extra scrolling is on, one more step is allowed if that row is partial,
		/// otherwise only when at least a row fits. GetRowCount below sets _addedLine first.
		/// </summary>
		private bool AllowScrollDown()
		{
			int sliderWindowSize=GetRowCountSlidingWindow();
			int rowCount=GetRowCount(CountArgs.AllItems);
			int currentRow=SlidingWindowStartIndex/ItemControlsPerRow;

			if(sliderWindowSize==0)
				return false;

			if(currentRow+sliderWindowSize<rowCount)
				return true;
			else if(BigIcons==true && currentRow+sliderWindowSize==rowCount 
												&& _additionalScrollingEnabled==true)
			{
				if(_addedLine)
					return true;
				return !_lessThanARow;
			}
			return false;
		}
		/// <summary>
		/// Steps one item in list mode or one row of big icons; the setter may refuse, and
		/// RefreshControl clamps and redraws.
		/// </summary>
		public void ScrollUp()
		{
			if(AllowScrollUp()==true)
			{
				if(BigIcons==false)
					SlidingWindowStartIndex--;
				else
					SlidingWindowStartIndex -= ItemControlsPerRow;
				RefreshControl(-1);
			}
		}
		public void ScrollDown()
		{
			if(AllowScrollDown()==true)
			{
				if(BigIcons==false)
					SlidingWindowStartIndex++;
				else
					SlidingWindowStartIndex += ItemControlsPerRow;
				
				RefreshControl(-1);
			}
		}

		#region eventhandler
		private void OnDoubleClickEmptyPage(object sender, System.EventArgs e)
		{
			if (EmptyPageDoubleClick != null)
				EmptyPageDoubleClick(this, e);
		}
		/// <summary>
		/// The forwarders pass child events on with the sender cast to PaneItemCtrl, which is null
		/// for other senders.
		/// </summary>
		private void OnItemClick(object sender, EventArgs e)
		{
			if(ItemClick!=null)
				ItemClick(sender as PaneItemCtrl, e);
		}
		private void OnItemDoubleClick(object sender, EventArgs e)
		{
			if(ItemDoubleClick!=null)
				ItemDoubleClick(sender as PaneItemCtrl, e);
		}
		private void OnItemContextMenu(object sender, EventArgs e)
		{
			if(ItemContextMenu!=null)
				ItemContextMenu(sender as PaneItemCtrl, e);
		}
		private void OnItemMouseUp(object sender, MouseEventArgs e)
		{
			if(ItemMouseUp!=null)
				ItemMouseUp(sender as PaneItemCtrl, e);
		}
		private void OnItemMouseDown(object sender, MouseEventArgs e)
		{
			if(ItemMouseDown!=null)
				ItemMouseDown(sender as PaneItemCtrl, e);
		}
		private void OnItemBeginDrag (PaneItemCtrl sender, ItemDragEventArgs e)
		{
			if (ItemBeginDrag != null)
				ItemBeginDrag (sender, e);
		}
		private void OnItemEndDrag(object sender, EventArgs e)
		{
			if(ItemEndDrag!=null)
				ItemEndDrag(sender as PaneItemCtrl, e);
		}
		/// <summary>
		/// Child key presses drive the same navigation as the panel's own, so keys work while a
		/// child has focus.
		/// </summary>
		private void OnItemKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (ItemKeyUp != null)
				ItemKeyUp(sender as PaneItemCtrl, e);
			KeyHandling(e);
		}
		#endregion

		#region overrides
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			// Only a double-click on an empty view raises EmptyPageDoubleClick.
			if (_visibleItemsCount == 0)
				OnDoubleClickEmptyPage(this, new EventArgs());
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);

			// Geometry comes first, since RefreshControl uses the new rows and columns.
			RecalculateSlidingWindowSize();
			RefreshControl(-1);
		}
		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyUp(e);
			KeyHandling(e);
		}
		
		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				case WM_GETDLGCODE:
					//damit dem Controll Keystrokes übergeben werden
					m.Result=(IntPtr)1;
					break;
				default:
					base.WndProc (ref m);
					break;
			}
		}
		/// <summary>
		/// Arrow keys count as input, so they reach key handling instead of moving focus.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return keyData==Keys.Down || keyData==Keys.Up || keyData==Keys.Left || keyData==Keys.Right || base.IsInputKey(keyData);
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle rect=ClientRectangle;
			SolidBrush backgroundBrush = new SolidBrush(ToolboxConstants.PaneAreaFillColor);
			e.Graphics.FillRectangle(backgroundBrush, rect);
			backgroundBrush.Dispose();

			// With nothing shown, the pane control's no-items text is centered in the area.
			if(_visibleItemsCount==0)
			{
				Font       paintFont     = ToolboxConstants.PaneFont;
				StringFormat stringFormat=new StringFormat();
				stringFormat.Alignment=StringAlignment.Center;
				stringFormat.LineAlignment=StringAlignment.Center;
				SolidBrush stringbrush   = new SolidBrush(ToolboxConstants.PaneFontColor);
				e.Graphics.DrawString(_paneControl.GetNoItemsString(), paintFont, 
															 stringbrush, rect, stringFormat );
				stringbrush.Dispose();
				stringFormat.Dispose();
			}
		}
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Each wheel event scrolls one step whatever its size; a negative delta scrolls down.
			if(e.Delta<0)
				ScrollDown();
			else
				ScrollUp();
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Takes focus so later keys reach KeyHandling.
			if(!this.ContainsFocus)
				this.Focus();
		 }


		#endregion
	}
	#pragma warning restore 618
}
