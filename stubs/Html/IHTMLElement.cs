// Plain stand-in of the browser's HTML object model: an element of a shown page.
namespace Html
{
    /// <summary>An element of the page shown by the browser.</summary>
    public interface IHTMLElement
    {
        /// <summary>The element's current text (for a text field: what it holds now).</summary>
        string innerText { get; }
    }
}
