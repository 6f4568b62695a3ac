/*
 * Hosts a scrollable item list between an up and a down scroll button, and passes most public
 * calls straight through to that inner PaneItemListCtrl. Both buttons are handed to the inner
 * list's constructor. Their DoScroll events, like the mouse wheel, call the list's ScrollUp or
 * ScrollDown. OnSizeChanged sets the inner list's bounds to the band between the two buttons.
 * Dispose detaches the button handlers, disposes the children and nulls the fields, so the
 * forwarding members may only be used before it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using Common=Siemens.Welrator.Hmi.Utah.Common;
using Library=Siemens.Welrator.Hmi.Utah.Library;

namespace Siemens.Welrator.Hmi.Utah.Library
{
   public class ContentPanelCtrl : Panel
   {
      /// <summary>
      /// Makes the managed cleanup in Dispose run at most once.
      /// </summary>
      private bool _disposed = false;
      private PaneCtrl _paneControl=null;
      private PaneItemListCtrl _innerPanel=null;
      private TBScrollButton _buttonScrollUp=null;
      private TBScrollButton _buttonScrollDown=null;

      public ContentPanelCtrl(PaneCtrl inPaneControl)
      {
         // Must be stored before Initialize, because the inner list is built from it.
         _paneControl=inPaneControl;
         this.Initialize();
      }

      private void Initialize()
      {
         // Button bitmaps come from the embedded Toolbox resource set; the "as Bitmap" casts yield
         // null when an entry is not a Bitmap.
         ResourceManager resources =
            new ResourceManager("Siemens.Welrator.Hmi.Utah.Library.Toolbox",
               Assembly.GetExecutingAssembly());

         _buttonScrollUp=new TBScrollButton();
         // Only the up button is docked; the down button's width and position are set by hand in
         // OnSizeChanged.
         _buttonScrollUp.Dock=DockStyle.Top;
         _buttonScrollUp.Name="ScrollUp";
         _buttonScrollUp.Height=12;
         _buttonScrollUp.ScrollType=ScrollTypes.Up;
         _buttonScrollUp.DoScroll+=new EventHandler(ScrollUp_Clicked);
         // Both buttons share one MouseUp handler that returns focus to the list.
         _buttonScrollUp.MouseUp+=new MouseEventHandler(ScrollButtons_MouseUp);
         _buttonScrollUp.SmallImage=resources.GetObject("bmpUpEnabled") as System.Drawing.Bitmap;
         _buttonScrollUp.SmallDisabledImage=resources.GetObject("bmpUpDisabled") as System.Drawing.Bitmap;

         _buttonScrollDown=new TBScrollButton();
         _buttonScrollDown.Name="ScrollDown";
         _buttonScrollDown.Height=12;
         _buttonScrollDown.ScrollType=ScrollTypes.Down;
         _buttonScrollDown.DoScroll+=new EventHandler(ScrollDown_Clicked);
         _buttonScrollDown.MouseUp+=new MouseEventHandler(ScrollButtons_MouseUp);
         _buttonScrollDown.SmallImage=resources.GetObject("bmpDownEnabled") as System.Drawing.Bitmap;
         _buttonScrollDown.SmallDisabledImage=resources.GetObject("bmpDownDisabled") as System.Drawing.Bitmap;

         // The list keeps references to both scroll buttons, so they must exist before it is
         // created.
         _innerPanel=new PaneItemListCtrl(_paneControl,_buttonScrollDown,_buttonScrollUp);
         _innerPanel.BackColor=ToolboxConstants.PaneBackColor;

         // The inner list is not docked; its bounds are set only in OnSizeChanged.
         _buttonScrollUp.Parent=this;
         _innerPanel.Parent=this;
         _buttonScrollDown.Parent=this;
      }

      #region IDisposable Implementierung
      /// <summary>
      /// With disposing false, only the flag is set; with true, each child is unhooked and disposed
      /// once, then its field is nulled.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         base.Dispose(disposing);

         if(!_disposed)
         {
            if(disposing)
            {
               if(_buttonScrollDown!=null)
               {
                  _buttonScrollDown.DoScroll-=new EventHandler(ScrollDown_Clicked);
                  _buttonScrollDown.MouseUp-=new MouseEventHandler(ScrollButtons_MouseUp);
                  _buttonScrollDown.Dispose();
                  _buttonScrollDown=null;
               }

               if(_buttonScrollUp!=null)
               {
                  _buttonScrollUp.DoScroll-=new EventHandler(ScrollUp_Clicked);
                  _buttonScrollUp.MouseUp-=new MouseEventHandler(ScrollButtons_MouseUp);
                  _buttonScrollUp.Dispose();
                  _buttonScrollUp=null;
               }

               if(_innerPanel!=null)
               {
                  _innerPanel.Dispose();
                  _innerPanel=null;
               }

               _innerPanel=null;
            }

            _disposed=true;
         }
      }
      #endregion

      internal PaneItemListCtrl ListControl
      {
         get
         {
            return _innerPanel;
         }
      }

      /// <summary>
      /// Reads and writes the inner list directly, so it is valid only until Dispose nulls
      /// _innerPanel.
      /// </summary>
      public bool BigIcons
      {
         get
         {
            return _innerPanel.BigIcons; 
         }
         set
         {
            _innerPanel.BigIcons=value; 
         }
      }

      public bool ShowItemText
      {
         get
         {
            return _innerPanel.ShowItemText; 
         }
         set
         {
            _innerPanel.ShowItemText=value; 
         }
      }

      private void ScrollUp_Clicked(object sender,EventArgs e)
      {
         _innerPanel.ScrollUp();
      }

      private void ScrollDown_Clicked(object sender,EventArgs e)
      {
         _innerPanel.ScrollDown();
      }

      /// <summary>
      /// After a scroll button is clicked, focus goes back to the list so it keeps keyboard input.
      /// </summary>
      private void ScrollButtons_MouseUp(object sender,MouseEventArgs e)
      {
         _innerPanel.Focus();
      }

      /// <summary>
      /// Setting the top index to 0 scrolls the list back to its first item.
      /// </summary>
      public void ResetTopItemIndex()
      {
         _innerPanel.TopItemIndex=0;
      }

      public void EnsureVisibilityOfItem(int index)
      {
         _innerPanel.EnsureVisibilityOfItem(index);
      }

      public string GetTooltip( Point point)
      {
         return _innerPanel.GetTooltip(point);
      }

      public void Clear()
      {
         _innerPanel.Clear();
      }

      /// <summary>
      /// The index is passed unchanged to the list's RefreshControl.
      /// </summary>
      public void CalculateLayout(int index)
      {
         _innerPanel.RefreshControl(index);
      }

      public void UpdateLayout()
      {
         _innerPanel.RefreshItemControls();
      }

      public void Redraw()
      {
         _innerPanel.ForceRedraw();
      }

      public void SelectAll()
      {
         _innerPanel.SelectAll();
      }

      public void DeSelectAll()
      {
         _innerPanel.DeselectAll();
      }

      /// <summary>
      /// Any negative delta, such as -120, scrolls down one step, and zero or positive scrolls up;
      /// the delta's size does not change the step count.
      /// </summary>
      protected override void OnMouseWheel(MouseEventArgs e)
      {
         base.OnMouseWheel(e);
         if(e.Delta<0)
            _innerPanel.ScrollDown();
         else
            _innerPanel.ScrollUp();
      }

      protected override void OnSizeChanged(EventArgs e)
      {
         // Example: with a client size of 200x300, the down button sits at y=288, the up button
         // spans y 0 to 12, and the list gets (0,12) with size 200x276.
         base.OnSizeChanged(e);
         //aktualisiere die Maße der Scrollbuttons und des inneren Panels entsprechend
         //den neuen Maßen des ContentPanelCtrls.
         int sizeWidth=ClientSize.Width;

         _buttonScrollDown.Width=sizeWidth;
         // The 12 must match the Height set on both buttons in Initialize.
         _buttonScrollDown.Location=new Point(0,ClientRectangle.Bottom-12);
         _buttonScrollUp.Width=sizeWidth;

         Size panSize=new Size(sizeWidth,
            _buttonScrollDown.Top-_buttonScrollUp.Bottom);
         Point panLocation=new Point(0,_buttonScrollUp.Bottom);
         _innerPanel.Bounds=new Rectangle(panLocation,panSize);
      }
   }
}
