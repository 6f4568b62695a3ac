// Plain stand-in of the host workbench: tooltips for registered help objects.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>
    /// Polls the mouse position; over a registered control it asks the help object's GetHelpString
    /// (sender = the control, point in screen coordinates) and shows the text as a tooltip.
    /// </summary>
    public class HmiHelp : IHmiHelp
    {
        private readonly Dictionary<IHmiHelpObjectSupport, Control> registered = new Dictionary<IHmiHelpObjectSupport, Control>();
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Timer timer = new Timer();
        private Control shownOn;
        private string shownText;

        public HmiHelp()
        {
            timer.Interval = 400;
            timer.Tick += OnTick;
        }

        public void RegisterHelpInterface(IHmiHelpObjectSupport helpObject, Control control, HelpKeyModes mode, bool enable)
        {
            registered[helpObject] = control;
            timer.Start();
        }

        public void UnregisterHelp(IHmiHelpObjectSupport helpObject)
        {
            Control control;
            if (registered.TryGetValue(helpObject, out control))
            {
                registered.Remove(helpObject);
                if (control == shownOn)
                {
                    Hide();
                }
            }
            if (registered.Count == 0)
            {
                timer.Stop();
            }
        }

        private void OnTick(object sender, System.EventArgs e)
        {
            Point mouse = Control.MousePosition;
            foreach (KeyValuePair<IHmiHelpObjectSupport, Control> entry in registered)
            {
                Control control = entry.Value;
                if (control.IsDisposed || !control.IsHandleCreated || !control.Visible)
                {
                    continue;
                }
                if (control.RectangleToScreen(control.ClientRectangle).Contains(mouse))
                {
                    string text = entry.Key.GetHelpString(control, mouse);
                    if (string.IsNullOrEmpty(text))
                    {
                        Hide();
                    }
                    else if (text != shownText || control != shownOn)
                    {
                        Point client = control.PointToClient(mouse);
                        toolTip.Show(text, control, client.X + 12, client.Y + 18, 5000);
                        shownOn = control;
                        shownText = text;
                    }
                    return;
                }
            }
            Hide();
        }

        private void Hide()
        {
            if (shownOn != null && !shownOn.IsDisposed)
            {
                toolTip.Hide(shownOn);
            }
            shownOn = null;
            shownText = null;
        }
    }
}
