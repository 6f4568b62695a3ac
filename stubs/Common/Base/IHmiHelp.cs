// Plain stand-in of the host workbench: the help system.
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Tooltips and F1 help for registered controls.</summary>
    public interface IHmiHelp
    {
        void RegisterHelpInterface(IHmiHelpObjectSupport helpObject, Control control, HelpKeyModes mode, bool flag);

        void UnregisterHelp(IHmiHelpObjectSupport helpObject);
    }

    /// <summary>Where help keys are looked up.</summary>
    public enum HelpKeyModes
    {
        InternalFile = 0,
        CurrentControl
    }

    /// <summary>Implemented by controls that give help for the objects they show.</summary>
    public interface IHmiHelpObjectSupport
    {
        string GetActualValue(object sender, string key);

        string GetHelpKey(object sender, Point point);

        Rectangle GetHelpObjectRectangle(object sender);

        string GetHelpString(object sender, Point point);

        HelpSupportType GetSupportType();

        string HelpFile(object sender);
    }

    /// <summary>The kind of help a control supports.</summary>
    public enum HelpSupportType
    {
        None,
        OnControl,
        ExternalObject
    }

    /// <summary>Fallback access to the help system.</summary>
    public class HelpIDResolver
    {
        private static readonly HelpIDResolver instance = new HelpIDResolver();

        public static HelpIDResolver GetInstance()
        {
            return instance;
        }

        /// <summary>The help system, when the host has set one.</summary>
        public IHmiHelp IHelp { get; set; }
    }
}
