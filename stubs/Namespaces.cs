// Plain stand-in of the host workbench: namespaces the plug-in imports although it uses nothing from them.
namespace Siemens.Welrator.Hmi.Utah.Common.InterfacesUI
{
    internal class NamespacePlaceholder
    {
    }
}

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Bars
{
    internal class NamespacePlaceholder
    {
    }
}

namespace Siemens.Welrator.Hmi.Utah.Framework.UI
{
    internal class NamespacePlaceholder
    {
    }
}

namespace Siemens.Welrator.Hmi.Utah.Framework.InterfacesUI
{
    internal class NamespacePlaceholder
    {
    }
}

namespace Siemens.Welrator.Hmi.Utah.Framework.Services
{
    internal class NamespacePlaceholder
    {
    }
}

namespace Siemens.Welrator.Hmi.Utah.Start
{
    internal class NamespacePlaceholder
    {
    }
}

namespace Siemens.Welrator.Hmi.Utah.Startup.Forms
{
    internal class NamespacePlaceholder
    {
    }
}
