// Plain stand-in of the browser control library: access to the page a browser shows.
using System;
using System.Windows.Forms;

namespace Browser
{
    /// <summary>The page of a <see cref="WebBrowserCtl"/> (from its <c>Document</c>), for hooking element events.</summary>
    public class HtmlDocument
    {
        private readonly WebBrowserCtl browser;

        public HtmlDocument(object document)
        {
            browser = (WebBrowserCtl)document;
        }

        /// <summary>Calls the handler when the element with the id raises the event; only "onclick" is known.</summary>
        public void HookEvent(string elementId, string eventName, HtmlEvent handler)
        {
            HtmlElement element = browser.GetElement(elementId);
            if (element == null || !string.Equals(eventName, "onclick", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            element.Control.Click += delegate(object sender, EventArgs e) { handler(element); };
        }
    }
}
