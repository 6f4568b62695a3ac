// Plain stand-in of the host workbench: the UI-language settings of the project.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>UI-language settings; setting the property "EditingLanguageName" notifies its manager's listeners.</summary>
    public class HmiUiLanguageSettings : HmiObject
    {
    }
}
