// Plain stand-in of the third-party bar library: a link of a bar item inside a bar or menu.
namespace DevExpress.XtraBars
{
    /// <summary>A link to a bar item; menu implementations derive from it and name their item.</summary>
    public class BarItemLink
    {
        /// <summary>The internal name of the linked item.</summary>
        public virtual string ItemInternalName
        {
            get { return null; }
        }
    }
}
