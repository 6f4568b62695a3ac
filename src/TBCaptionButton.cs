/*
 * Paints a caption button and tracks its mouse states. The text style depends on hovering or
 * capture, and otherwise on whether the Pane held by the parent IPaneContainerCtrl is active. The
 * border colours depend on IsChecked. The mouse handlers set the Hovering, Checked and Captured
 * states kept by TBBaseButton and call Invalidate so that OnPaint redraws. A release with any
 * button other than the left one asks for the item context menu instead. When the button is built
 * with drop support, a drag that stays over it raises ControlActivated. ItemDragEventArgs is a
 * mutable carrier for a drag data object and its allowed effects.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Siemens.Welrator.Hmi.Utah.Common;
using Siemens.Welrator.Hmi.Utah.Startup.Forms;
using System.Resources;



namespace Siemens.Welrator.Hmi.Utah.Library
{
    [System.ComponentModel.DesignerCategory("None")]
    public class TBCaptionButton : TBBaseButton
    {
        /// <summary>
        /// Handler shape for ControlActivated; it passes only the raising button, with no event
        /// data.
        /// </summary>
        public delegate void Activated(object sender);
        public event TBCaptionButton.Activated ControlActivated;
        /// <summary>
        /// Counts DragOver events since the last DragEnter and drives the delayed ControlActivated.
        /// </summary>
        private int _dragDropCount;

        public TBCaptionButton()
        {
            this.AllowDrop = false;
        }

        /// <summary>
        /// dropSupport goes straight to AllowDrop, so the drag overrides below only run for buttons
        /// built with true.
        /// </summary>
        public TBCaptionButton(bool dropSupport)
        {
            this.AllowDrop = dropSupport;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r;

            // The rectangle is shrunk by one pixel so that r.Right and r.Bottom land on the last
            // visible pixel. For a width of 80, r.Right becomes 79; without this the right and
            // bottom borders would be drawn just outside the client area.
            r = ClientRectangle;
            r.Width -= 1;
            r.Height -= 1;

            SolidBrush backBrush = new SolidBrush(ToolboxConstants.PaneBackColor);
            g.FillRectangle(backBrush, r);
            backBrush.Dispose();

            // The text box is inset 5 px from the left and 2 px from the top, with ellipsis
            // trimming, so a long DisplayName is cut with "…" rather than running into the border.
            RectangleF rf = new RectangleF(5, 2, ClientSize.Width - 5, ClientSize.Height - 4);
            StringFormat sf = new StringFormat();
            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.Alignment = StringAlignment.Near;
            bool paneActive = false;

            // The pane is active only when the parent is an IPaneContainerCtrl whose GetPane
            // returns a Pane; any other parent paints as inactive.
            IPaneContainerCtrl paneContainerCtrl = Parent as IPaneContainerCtrl;
            if (paneContainerCtrl != null)
            {
                Pane pane = paneContainerCtrl.GetPane() as Pane;

                if (pane != null)
                {
                    paneActive = pane.Active;
                }
            }

            // Priority of the text style: hovering or captured beats an active pane, which beats
            // the normal style.
            if (IsHovering || IsCaptured)
            {
                SolidBrush hooverTextBrush = new SolidBrush(ToolboxConstants.PaneHooverFontColor);
                g.DrawString(DisplayName, ToolboxConstants.PaneHooverFont, hooverTextBrush, rf, sf);
                hooverTextBrush.Dispose();
            }
            else if (paneActive)
            {
                SolidBrush checkedTextBrush = new SolidBrush(ToolboxConstants.PaneCheckedFontColor);
                g.DrawString(DisplayName, ToolboxConstants.PaneCheckedFont, checkedTextBrush, rf, sf);
                checkedTextBrush.Dispose();
            }
            else
            {
                SolidBrush normalTextBrush = new SolidBrush(ToolboxConstants.PaneFontColor);
                g.DrawString(DisplayName, ToolboxConstants.PaneFont, normalTextBrush, rf, sf);
                normalTextBrush.Dispose();
            }

            sf.Dispose();

            // All four pens switch together between the selected and normal border colours on
            // IsChecked.
            Pen leftBorderPen = new Pen(IsChecked ? ToolboxConstants.SelectedPaneBorderLeftColor : ToolboxConstants.PaneBorderLeftColor);
            Pen rightBorderPen = new Pen(IsChecked ? ToolboxConstants.SelectedPaneBorderRightColor : ToolboxConstants.PaneBorderRightColor);
            Pen topBorderPen = new Pen(IsChecked ? ToolboxConstants.SelectedPaneBorderTopColor : ToolboxConstants.PaneBorderTopColor);
            Pen bottomBorderPen = new Pen(IsChecked ? ToolboxConstants.SelectedPaneBorderBottomColor : ToolboxConstants.PaneBorderBottomColor);

            g.DrawLine(leftBorderPen, r.Left, r.Bottom, r.Left, r.Top);
            leftBorderPen.Dispose();
            g.DrawLine(topBorderPen, r.Left, r.Top, r.Right, r.Top);
            topBorderPen.Dispose();
            // The right line starts at Top + 1 and the bottom line ends at Left + 1, so the corner
            // pixels already drawn by the top and left lines are not painted twice.
            g.DrawLine(rightBorderPen, r.Right, r.Top + 1, r.Right, r.Bottom);
            rightBorderPen.Dispose();

            if (!paneActive)
            {
                g.DrawLine(bottomBorderPen, r.Right, r.Bottom, r.Left + 1, r.Bottom);
            }
            else
            {
                //Paint the pane in the same color as the background so that it will be
                //connected to the dialog page
                {
                    Pen backPen = new Pen(ToolboxConstants.PaneBackColor);
                    g.DrawLine(backPen, r.Right, r.Bottom, r.Left + 1, r.Bottom);
                    backPen.Dispose();
                }
            }
            // The bottom pen is created unconditionally, so it is disposed here after either
            // branch.
            bottomBorderPen.Dispose();
        }

        protected override void OnTBButtonMouseMove(MouseEventArgs e)
        {
            // nOldMouseMoveState holds 1 for inside and 0 for outside. A repaint happens only when
            // this changes; for example, moving from (10,5) inside to (-3,5) outside compares 0
            // with 1 and invalidates.
            bool containsMouse = ClientRectangle.Contains(e.X, e.Y);
            int iNewMouseMoveState = (containsMouse) ? 1 : 0;

            if (!containsMouse)
            {
                if (IsHovering)
                {
                    Invalidate();
                }

                // Leaving the client area clears Hovering and Checked but not Captured; Captured
                // is cleared only by the left-button release.
                SetState(TBButtonStates.Hovering, false);
                SetState(TBButtonStates.Checked, false);
            }

            if (nOldMouseMoveState != iNewMouseMoveState)
            {
                Invalidate();
                nOldMouseMoveState = iNewMouseMoveState;
            }
        }

        protected override void OnTBButtonMouseLeave(EventArgs e)
        {
            SetState(TBButtonStates.Hovering, false);
            SetState(TBButtonStates.Checked, false);
            Invalidate();
        }

        protected override void OnTBButtonMouseEnter(EventArgs e)
        {
            // Re-entering while still captured restores the pressed look that leaving cleared.
            if (IsCaptured)
            {
                SetState(TBButtonStates.Checked, true);
            }

            SetState(TBButtonStates.Hovering, true);
            Invalidate();
        }

        protected override void OnTBButtonMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (IsCaptured)
                {
                    SetState(TBButtonStates.Captured, false);
                    SetState(TBButtonStates.Checked, false);
                    Invalidate();
                }
            }
            else
            {
                // Any non-left release, such as a right click, raises the item context menu. No
                // pressed state is set for those buttons on mouse down.
                InvokeItemContextMenu(this, new EventArgs());
            }
        }

        protected override void OnTBButtonMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A left press counts only inside the client rectangle; it marks the button
                // captured and checked until the left release.
                bool containsMouse = ClientRectangle.Contains(e.X, e.Y);

                if (containsMouse)
                {
                    SetState(TBButtonStates.Captured, true);
                    SetState(TBButtonStates.Checked, true);
                    Invalidate();
                }

            }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // Each new drag entry restarts the count, so the activation delay applies afresh every
            // time a drag comes over the button.
            _dragDropCount = 0;
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            drgevent.Effect = DragDropEffects.Copy;

            //Fire event after some OnDragOver events is ready

            if (++_dragDropCount > 25)
            {
                if (ControlActivated != null)
                {
                    ControlActivated(this);
                }
            }
        }
    }

    [Serializable]
    public class ItemDragEventArgs : System.EventArgs
    {
        private IDataObject _dataObject;
        private DragDropEffects _allowedEffect;

        public DragDropEffects AllowedEffect
        {
            get { return _allowedEffect; }
            set { _allowedEffect = value; }
        }

        public IDataObject DataObject
        {
            get { return _dataObject; }
            set { _dataObject = value; }
        }

        public ItemDragEventArgs(IDataObject dataObject
                                                        , DragDropEffects allowedEffects)
        {
            _dataObject = dataObject;
            _allowedEffect = allowedEffects;
        }
    }
}
