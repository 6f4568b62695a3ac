// Plain stand-in of the browser control library: shows an XML page through its XSL stylesheet
// as plain WinForms controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

namespace Browser
{
    /// <summary>
    /// A browser for a small subset of HTML. <see cref="Navigate"/> loads an XML file, applies its
    /// xml-stylesheet instruction and shows the resulting page: text as labels, tables as grids,
    /// &lt;img&gt; as pictures, &lt;textarea&gt;/&lt;input&gt; as text boxes (read-only with a
    /// "readonly" attribute), &lt;button&gt; as buttons. An element whose children are only text and
    /// such controls is laid out in one line, other elements stack their children.
    /// </summary>
    public class WebBrowserCtl : Control
    {
        private readonly Dictionary<string, HtmlElement> elements = new Dictionary<string, HtmlElement>();
        private readonly System.Windows.Forms.Panel page = new System.Windows.Forms.Panel();
        private string baseFolder = string.Empty;
        private bool loaded;

        public event DocumentCompleteEventHandler DocumentComplete;

        public WebBrowserCtl()
        {
            BackColor = SystemColors.Window;
            page.Dock = DockStyle.Fill;
            page.AutoScroll = true;
            page.Padding = new Padding(8);
            Controls.Add(page);
        }

        /// <summary>The shown page, for <see cref="HtmlDocument"/> and <see cref="HtmlElement.FromDocument"/>; null before the first page.</summary>
        public object Document
        {
            // The page object handed out here is the control itself, not a page object model as a
            // browser control gives; HtmlDocument and HtmlElement.FromDocument depend on this by
            // casting it back to WebBrowserCtl.
            get { return loaded ? this : null; }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }

        /// <summary>The object the page's scripts reach as window.external; this stand-in runs no scripts.</summary>
        public void SetExternal(object external)
        {
        }

        /// <summary>Loads and shows the XML file (through its stylesheet), then raises DocumentComplete.</summary>
        public void Navigate(string url)
        {
            // Only a local file path is taken here, with backslashes turned into the platform
            // separator; a browser control would also navigate web addresses, and here a missing
            // or malformed file throws from Load instead of showing an error page.
            string path = Path.GetFullPath(NormalizePath(url));
            baseFolder = Path.GetDirectoryName(path);
            XmlDocument xml = new XmlDocument();
            xml.Load(path);

            XmlDocument html = xml;
            foreach (XmlNode node in xml.ChildNodes)
            {
                XmlProcessingInstruction instruction = node as XmlProcessingInstruction;
                Match href = instruction == null ? Match.Empty : Regex.Match(instruction.Data, "href\\s*=\\s*[\"']([^\"']*)[\"']");
                if (instruction != null && instruction.Name == "xml-stylesheet" && href.Success)
                {
                    XslCompiledTransform transform = new XslCompiledTransform();
                    transform.Load(ResolvePath(href.Groups[1].Value));
                    html = new XmlDocument();
                    using (XmlWriter writer = html.CreateNavigator().AppendChild())
                    {
                        transform.Transform(xml, null, writer);
                    }
                    break;
                }
            }

            elements.Clear();
            page.SuspendLayout();
            while (page.Controls.Count > 0)
            {
                page.Controls[0].Dispose();
            }
            // The page becomes WinForms controls built by Render instead of a rendered HTML view,
            // so no CSS styling applies and no script runs, unlike in a browser control.
            Control content = html.DocumentElement == null ? null : Render(html.DocumentElement);
            if (content != null)
            {
                page.Controls.Add(content);
            }
            page.ResumeLayout();
            loaded = true;

            // DocumentComplete is raised synchronously, before Navigate returns, whereas a browser
            // control finishes navigation later and raises the event afterwards; handlers that
            // hook page elements can therefore run inside the Navigate call here.
            if (DocumentComplete != null)
            {
                DocumentComplete(this, new DocumentCompleteEventArgs());
            }
        }

        internal HtmlElement GetElement(string id)
        {
            HtmlElement element;
            elements.TryGetValue(id, out element);
            return element;
        }

        #region Page building
        private static string NormalizePath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>A page reference: absolute, or relative to the folder of the navigated file.</summary>
        private string ResolvePath(string reference)
        {
            string path = NormalizePath(reference);
            return Path.IsPathRooted(path) ? path : Path.Combine(baseFolder, path);
        }

        private static string TagOf(XmlElement element)
        {
            return element.LocalName.ToLowerInvariant();
        }

        private static bool IsControlTag(string tag)
        {
            return tag == "img" || tag == "textarea" || tag == "input" || tag == "button";
        }

        private static bool HasChildElements(XmlElement element)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                {
                    return true;
                }
            }
            return false;
        }

        private static string Collapse(string text)
        {
            return Regex.Replace(text, "\\s+", " ").Trim();
        }

        private static System.Windows.Forms.Label NewLabel(string text)
        {
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.AutoSize = true;
            label.MaximumSize = new Size(400, 0);
            label.Text = text;
            return label;
        }

        /// <summary>The control showing the element (null for nothing to show); elements with an id are remembered.</summary>
        private Control Render(XmlElement element)
        {
            Control control;
            switch (TagOf(element))
            {
                case "head":
                case "title":
                case "style":
                case "script":
                    return null;
                case "img":
                    control = RenderImage(element);
                    break;
                case "textarea":
                case "input":
                    control = RenderTextBox(element);
                    break;
                case "button":
                    System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                    button.AutoSize = true;
                    button.Text = Collapse(element.InnerText);
                    control = button;
                    break;
                case "table":
                    control = RenderTable(element);
                    break;
                default:
                    control = RenderContainer(element);
                    break;
            }
            string id = element.GetAttribute("id");
            if (control != null && id.Length > 0)
            {
                control.Name = id;
                elements[id] = new HtmlElement(element, control);
            }
            return control;
        }

        private Control RenderImage(XmlElement element)
        {
            PictureBox picture = new PictureBox();
            picture.SizeMode = PictureBoxSizeMode.AutoSize;
            string file = ResolvePath(element.GetAttribute("src"));
            if (File.Exists(file))
            {
                using (Image image = Image.FromFile(file))
                {
                    picture.Image = new Bitmap(image);
                }
            }
            return picture;
        }

        private static Control RenderTextBox(XmlElement element)
        {
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            if (TagOf(element) == "textarea")
            {
                textBox.Multiline = true;
                textBox.ScrollBars = ScrollBars.Vertical;
                textBox.Size = new Size(320, 64);
                textBox.Text = element.InnerText.Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
            else
            {
                textBox.Width = 320;
                textBox.Text = element.GetAttribute("value");
            }
            textBox.ReadOnly = element.HasAttribute("readonly");
            return textBox;
        }

        /// <summary>One grid row per &lt;tr&gt; (also inside thead/tbody/tfoot), one cell per &lt;td&gt;/&lt;th&gt;.</summary>
        private Control RenderTable(XmlElement table)
        {
            List<XmlElement> rows = new List<XmlElement>();
            foreach (XmlNode child in table.ChildNodes)
            {
                XmlElement element = child as XmlElement;
                if (element != null && TagOf(element) == "tr")
                {
                    rows.Add(element);
                }
                else if (element != null)
                {
                    foreach (XmlNode grandChild in element.ChildNodes)
                    {
                        if (grandChild is XmlElement && TagOf((XmlElement)grandChild) == "tr")
                        {
                            rows.Add((XmlElement)grandChild);
                        }
                    }
                }
            }

            TableLayoutPanel grid = new TableLayoutPanel();
            grid.AutoSize = true;
            grid.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            grid.RowCount = Math.Max(rows.Count, 1);
            grid.ColumnCount = 1;
            for (int row = 0; row < rows.Count; row++)
            {
                int column = 0;
                foreach (XmlNode child in rows[row].ChildNodes)
                {
                    XmlElement cell = child as XmlElement;
                    if (cell == null || (TagOf(cell) != "td" && TagOf(cell) != "th"))
                    {
                        continue;
                    }
                    if (column >= grid.ColumnCount)
                    {
                        grid.ColumnCount = column + 1;
                    }
                    Control control = Render(cell);
                    if (control != null)
                    {
                        grid.Controls.Add(control, column, row);
                    }
                    column++;
                }
            }
            return grid;
        }

        /// <summary>A label for text only; otherwise a line (text and controls only) or a stack of the children.</summary>
        private Control RenderContainer(XmlElement element)
        {
            if (!HasChildElements(element))
            {
                string text = Collapse(element.InnerText);
                return text.Length == 0 && !element.HasAttribute("id") ? null : NewLabel(text);
            }

            bool oneLine = true;
            foreach (XmlNode child in element.ChildNodes)
            {
                XmlElement childElement = child as XmlElement;
                if (childElement != null && !IsControlTag(TagOf(childElement)) && HasChildElements(childElement))
                {
                    oneLine = false;
                }
            }

            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.WrapContents = false;
            panel.FlowDirection = oneLine ? FlowDirection.LeftToRight : FlowDirection.TopDown;
            panel.Margin = new Padding(0);
            foreach (XmlNode child in element.ChildNodes)
            {
                Control control = null;
                if (child is XmlElement)
                {
                    control = Render((XmlElement)child);
                }
                else if ((child is XmlText || child is XmlCDataSection) && Collapse(child.Value).Length > 0)
                {
                    control = NewLabel(Collapse(child.Value));
                }
                if (control != null)
                {
                    panel.Controls.Add(control);
                }
            }
            return panel;
        }
        #endregion
    }
}
