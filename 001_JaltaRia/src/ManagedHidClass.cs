using System;
using Microsoft.Win32.SafeHandles;

namespace JaltaRia
{
    public class ManagedHidClass
    {
        /// <summary>
        /// Opens the hub interface whose product id is the HidObject's through
        /// SensorHubClass.GetDeviceHandle, and gives the HidObject the report buffers and the
        /// version that search returns. The buffers are kept while their sizes stay the same.
        /// </summary>
        public static SafeFileHandle GetDeviceHandle(HidObject Device)
        {
            byte[][] ReportBuffers = new byte[][] { Device.InputReportBuffer, Device.OutputReportBuffer, Device.FeatureReportBuffer };
            UInt16 Version = 0;

            SafeFileHandle DeviceHandle = new SensorHubClass().GetDeviceHandle((SensorHubHandleType_t)Device.ProductId, ReportBuffers, ref Version);

            if ((DeviceHandle != null) && !DeviceHandle.IsClosed && !DeviceHandle.IsInvalid)
            {
                Device.InputReportBuffer = ReportBuffers[Native.InputReport];
                Device.OutputReportBuffer = ReportBuffers[Native.OutputReport];
                Device.FeatureReportBuffer = ReportBuffers[Native.FeatureReport];
                Device.VersionNumber = unchecked((short)Version);
            }
            return DeviceHandle;
        }
    }
}
