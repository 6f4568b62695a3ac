/*
 * Draws a scroll arrow button and raises DoScroll repeatedly while it is held with the left mouse
 * button. A press raises DoScroll at once and starts a single-shot delay timer. When that timer
 * fires, it is replaced by a repeating timer that raises DoScroll at a fixed interval. A release,
 * or leaving the button with the left button down, stops both timers and resets their fields to
 * null so that the next press starts fresh. ScrollType flips the gradient and line shading so that
 * Up and Down buttons mirror each other.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Siemens.Welrator.Hmi.Utah.Common;
using Siemens.Welrator.Hmi.Utah.Startup.Forms;
using System.Resources;
using System.Drawing.Imaging;





namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Button used to scroll
    /// </summary>
    /// 
    public class TBScrollButton : TBBaseButton
    {
        public event EventHandler DoScroll;

        /// <summary>
        /// With these values, holding the button for one second raises DoScroll at 0, 500, 600,
        /// 700, 800, 900 and 1000 ms, which is seven events.
        /// </summary>
        private const int initialTimerInterval = 500; // Tick time in ms (=0,5 Sec)
        private const int eventSendingInterval = 100; // Tick time in ms (=0,1 Sec)

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so DoScroll handlers fired
        /// from the repeating timer run off the UI thread; the initial timer ticks on the UI thread.
        /// </summary>
        private System.Timers.Timer _initialTimer;
        /// <summary>
        /// Repeating timer created at handover; it is null whenever no repeat is running.
        /// </summary>
        private System.Timers.Timer _eventSendingTimer;


        private ScrollTypes scrollType = ScrollTypes.Down;

        public TBScrollButton()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            Rectangle r = ClientRectangle;
            Color fillColor1 = ToolboxConstants.PaneAreaFillColor;
            Color fillColor2 = ToolboxConstants.PaneBackColor;
            System.Drawing.Drawing2D.LinearGradientBrush backBrush;
            // Down runs the gradient from PaneAreaFillColor at the top to PaneBackColor at the
            // bottom; Up reverses it.
            if (ScrollType == ScrollTypes.Down)
            {
                backBrush = new System.Drawing.Drawing2D.LinearGradientBrush(r, fillColor1, fillColor2, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            }
            else
            {
                backBrush = new System.Drawing.Drawing2D.LinearGradientBrush(r, fillColor2, fillColor1, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            }

            g.FillRectangle(backBrush, r);

            // The lines sit at each fifth of the height; for a height of 20 they fall at y 4, 8,
            // 12 and 16. Below a height of 5, fifth is 0, and a single black line is drawn at the
            // middle instead.
            int fifth = Height / 5;

            if (fifth != 0)
            {
                if (ScrollType != ScrollTypes.Down)
                {
                    g.DrawLine(Pens.Black, 0, fifth, Width, fifth);
                    g.DrawLine(Pens.Gray, 0, fifth * 2, Width, fifth * 2);
                    g.DrawLine(Pens.DarkGray, 0, fifth * 3, Width, fifth * 3);
                    g.DrawLine(Pens.LightGray, 0, fifth * 4, Width, fifth * 4);
                }
                else
                {
                    g.DrawLine(Pens.LightGray, 0, fifth, Width, fifth);
                    g.DrawLine(Pens.DarkGray, 0, fifth * 2, Width, fifth * 2);
                    g.DrawLine(Pens.Gray, 0, fifth * 3, Width, fifth * 3);
                    g.DrawLine(Pens.Black, 0, fifth * 4, Width, fifth * 4);
                }
            }
            else
            {
                g.DrawLine(Pens.Black, 0, Height / 2, Width, Height / 2);
            }

            // A circle as wide as the height, centred horizontally and filled with the same
            // gradient, is drawn over the middle of the lines.
            g.FillEllipse(backBrush, Width / 2 - Height / 2, 0, Height, Height);

            backBrush.Dispose();

            Image image = Enable ? smallImage : smallDisabledImage;
            if (image != null)
            {

                // The copy means MakeTransparent turns magenta pixels clear without changing the
                // source image.
                Bitmap transBmp = new Bitmap(image);

                transBmp.MakeTransparent(Color.Magenta);

                Point p = new Point(r.Width / 2 - transBmp.Width / 2, 0 + 1);

                // A checked button draws its image one pixel right and down to look pressed.
                if (IsChecked)
                {
                    p.X += 1;
                    p.Y += 1;
                }

                g.DrawImageUnscaled(transBmp, p);
                transBmp.Dispose();
            }
        }

        public override bool Enable
        {
            get
            {
                return base.Enable;
            }
            set
            {
                base.Enable = value;
                // Repainting is needed because OnPaint picks the enabled or disabled image from
                // Enable.
                Invalidate();
            }
        }

        public ScrollTypes ScrollType
        {
            get
            {
                return scrollType;
            }
            set
            {
                scrollType = value;
                // Text is set to the enum member's name, for example "Down".
                this.Text = Enum.GetName(typeof(ScrollTypes), scrollType);
            }
        }

        protected override void OnTBButtonMouseEnter(EventArgs e)
        {
            SetState(TBButtonStates.Hovering, true);
            Invalidate();
        }

        protected override void OnTBButtonMouseLeave(EventArgs e)
        {
            // Leaving with the left button still down stops the repeat, so scrolling does not
            // continue off the button. Captured and Checked stay set until the release.
            if (Control.MouseButtons == MouseButtons.Left)
            {
                StopTimers();
            }

            SetState(TBButtonStates.Hovering, false);
            Invalidate();
        }

        /// <summary>
        /// An empty override, so mouse moves change no state here; hover is set only on enter and
        /// leave.
        /// </summary>
        protected override void OnTBButtonMouseMove(MouseEventArgs e)
        {
        }

        protected override void OnTBButtonMouseDown(MouseEventArgs e)
        {
            // A disabled button ignores presses entirely, so no scroll and no timer start.
            if (!Enable) return;

            if (e.Button == MouseButtons.Left)
            {
                if (ClientRectangle.Contains(e.X, e.Y))
                {
                    // For first click
                    SetState(TBButtonStates.Captured, true);
                    SetState(TBButtonStates.Checked, true);
                    Invalidate();

                    // Send first message.
                    InvokeDoScroll();

                    StartInitialTimer();
                }
            }
        }

        protected override void OnTBButtonMouseUp(MouseEventArgs e)
        {
            // Timers stop on any button's release, before the left-button check.
            StopTimers();

            if (e.Button == MouseButtons.Left)
            {
                if (IsCaptured)
                {
                    SetState(TBButtonStates.Captured, false);
                    SetState(TBButtonStates.Checked, false);
                }
                Invalidate();
            }
        }

        private void StartInitialTimer()
        {
            // Guard against a second press creating a second delay timer while one is pending.
            if (_initialTimer != null)
            {
                return;
            }

            _initialTimer = new System.Timers.Timer(initialTimerInterval);

            // Single shot: its only job is to hand over to the repeating timer. It ticks on the
            // UI thread, so the handover cannot run while a release stops the timers.
            _initialTimer.AutoReset = false;
            // Because the control is the SynchronizingObject, Elapsed is marshalled through the
            // control's ISynchronizeInvoke onto its thread.
            _initialTimer.SynchronizingObject = this;
            _initialTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnInitialTimerDone);
            _initialTimer.Start();
        }

        private void StartEventSendingTimer()
        {
            if (_eventSendingTimer != null)
            {
                return;
            }

            _eventSendingTimer = new System.Timers.Timer(eventSendingInterval);

            _eventSendingTimer.AutoReset = true;
            _eventSendingTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnEventSendingTimerDone);

            // DoScroll is raised immediately at handover, so the first repeat comes at 500 ms
            // rather than at 600 ms.
            InvokeDoScroll();

            _eventSendingTimer.Start();
        }

        private void StopInitialTimer()
        {
            if (_initialTimer != null)
            {
                _initialTimer.Stop();
                // Detaching Elapsed keeps a later tick from calling back after the timer has been
                // dropped; a tick already queued finds the field changed and does nothing.
                _initialTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnInitialTimerDone);
                // Resetting to null lets StartInitialTimer build a new timer on the next press.
                _initialTimer = null;
            }
        }

        private void StopEventSendingTimer()
        {
            if (_eventSendingTimer != null)
            {
                _eventSendingTimer.Stop();
                // Detaches the handler so this timer object can no longer reach
                // OnEventSendingTimerDone; the null field then lets StartEventSendingTimer build a
                // new one.
                _eventSendingTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnEventSendingTimerDone);
                _eventSendingTimer = null;
            }
        }

        private void StopTimers()
        {
            StopInitialTimer();
            StopEventSendingTimer();
        }

        // Wird aufgerufen wenn Initial Time abgelaufen
        private void OnInitialTimerDone(Object source, System.Timers.ElapsedEventArgs e)
        {
            // A tick queued before a release has nothing to hand over to.
            if (source != _initialTimer)
            {
                return;
            }
            // The delay timer is stopped and nulled before the repeating timer starts, so only one
            // of the two is ever live for a given press.
            StopInitialTimer();
            StartEventSendingTimer();
        }

        private void OnEventSendingTimerDone(Object source, System.Timers.ElapsedEventArgs e)
        {
            InvokeDoScroll();
        }

        private void InvokeDoScroll()
        {
            // Nothing is raised when no handler is attached; each raise passes a new empty
            // EventArgs.
            if (DoScroll != null)
            {
                DoScroll(this, new EventArgs());
            }
        }
    }
}
