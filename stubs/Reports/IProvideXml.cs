// Plain stand-in of the host workbench: the contract of the report engine.
using System.Collections;

namespace Siemens.Welrator.Hmi.Utah.Reports
{
    /// <summary>Writes report data of objects to an XML file.</summary>
    public interface IProvideXml
    {
        bool ProvideXml(string fileName, IList objectHandles);

        string DatasetPattern { get; }

        string PropertySequence { get; }
    }
}
