// Plain stand-in of the host workbench: the event of a change of the device type.
using System;

namespace Siemens.Welrator.Hmi.Utah.Device
{
    public delegate void DeviceTypeChangeEventHandler(object sender, DeviceTypeChangeEventArgs e);

    /// <summary>The device type of the project changed.</summary>
    public class DeviceTypeChangeEventArgs : EventArgs
    {
    }
}
