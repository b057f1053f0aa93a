using System;
using System.Management;

namespace JaltaRia
{
    public class NativeDevconClass
    {
        /// <summary>
        /// Asks WMI for the PnP entries whose DeviceID is LIKE the pattern (WQL escapes and
        /// wildcards included) and answers as st_devcon's status does: NoMatchingDevices, or for a
        /// match DriverRunning (error code 0), DeviceDisabled (22) or DriverFailedLoad.
        /// </summary>
        public static int GetStatusWmi(string DeviceIdPattern)
        {
            int rv = (int)STDevConReturnCodes.NoMatchingDevices;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '" + DeviceIdPattern + "'");
            foreach (ManagementObject device in searcher.Get())
            {
                UInt32 ErrorCode = Convert.ToUInt32(device.GetPropertyValue("ConfigManagerErrorCode"));
                if (ErrorCode == 0)
                {
                    rv = (int)STDevConReturnCodes.DriverRunning;
                }
                else if (ErrorCode == 22)
                {
                    rv = (int)STDevConReturnCodes.DeviceDisabled;
                }
                else
                {
                    rv = (int)STDevConReturnCodes.DriverFailedLoad;
                }
            }
            return rv;
        }

        /// <summary>
        /// Disables and enables the I2C hub with st_devcon (SensorHubClass.ReenumerateDevice).
        /// </summary>
        public static bool ReenumerateDevice(string HardwareId, int DelayTime, ref bool RestartRequired)
        {
            return new SensorHubClass().ReenumerateDevice(DelayTime, ref RestartRequired);
        }
    }
}
