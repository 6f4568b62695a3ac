// Plain stand-in of the host workbench: the items an object picker offers for a property.
using System.ComponentModel;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>Offers picker items per property.</summary>
    public interface IObjectPickerItems
    {
        ObjectPickerItems this[PropertyDescriptor property] { get; }
    }

    /// <summary>The items of an object picker.</summary>
    public class ObjectPickerItems
    {
    }
}
