// Plain stand-in of the browser control library: an element of the shown page.
using System.Windows.Forms;
using System.Xml;

namespace Browser
{
    /// <summary>An element of the shown page and the control that shows it.</summary>
    public class HtmlElement : Html.IHTMLElement
    {
        private readonly XmlElement element;

        internal HtmlElement(XmlElement element, Control control)
        {
            this.element = element;
            Control = control;
        }

        internal Control Control { get; private set; }

        /// <summary>The text the control shows now; the page text for elements shown by several controls.</summary>
        public string innerText
        {
            get
            {
                if (Control is TextBoxBase || Control is Label || Control is ButtonBase)
                {
                    return Control.Text;
                }
                return element.InnerText;
            }
        }

        /// <summary>The element with the given id in a browser's <c>Document</c>, or null.</summary>
        public static object FromDocument(object document, string id)
        {
            return ((WebBrowserCtl)document).GetElement(id);
        }
    }
}
