/*
 * Detects how a sensor hub is attached and which mode it is running in, and lists the sensors it
 * exposes. Refresh probes two HID interfaces and then the Windows sensor API, recording the mode,
 * versions and processor in instance fields. For an I2C hub that no probe reached, it
 * re-enumerates the device and probes once more. The hardware id and both HidObject descriptors
 * are static, so every instance shares them and the latest constructor call decides the id used by
 * DeviceConnection. SetMode sends a mode switch, waits or re-enumerates, then refreshes and
 * reports whether the wanted mode was reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace JaltaRia
{
    public class SensorHubObject
    {
        public enum Connection
        {
            Unknown = 0,
            I2C,
            USB
        }

        public enum Mode
        {
            Unknown = 0,
            Bootloader,
            Sensor
        }

        public enum Processor
        {
            Unknown = 0,
            STM32F103,
            STM32L151
        }

        /// <summary>
        /// Static and overwritten by each constructor call; DeviceConnection and the I2C
        /// re-enumeration both read it.
        /// </summary>
        private static string hardwareId = "SMO91D0";
        /// <summary>
        /// The bootloader and sensor interfaces share the vendor id and differ only in product id,
        /// 0x91D0 versus 0x91D1.
        /// </summary>
        private static HidObject bootloaderHidObject = new HidObject(0x483, 0x91D0);
        private static HidObject sensorHidObject = new HidObject(0x483, 0x91D1);
        /// <summary>
        /// Refresh resets only deviceMode. The version and processor fields keep their previous
        /// values unless the probe that succeeds writes them.
        /// </summary>
        private Mode deviceMode;
        private Processor deviceProcessor;
        private short bootloaderVersion;
        private short sensorVersion;
        private static int STsensorCount = 0;

        /// <summary>
        /// Runs a full probe at construction, so creating the object touches the hardware and, for
        /// an undetected I2C hub, re-enumerates it.
        /// </summary>
        public SensorHubObject(string HardwareId = "SMO91D0")
        {
            hardwareId = HardwareId;
            Refresh();
        }

        /// <summary>
        /// Order matters: the bootloader is probed first, then the sensor HID, then the Windows
        /// sensor API as a fallback. Each successful probe sets deviceMode as a side effect. The
        /// mode starts from Unknown, so a hub that no probe reaches is reported as Unknown.
        /// </summary>
        private void Refresh()
        {
            deviceMode = Mode.Unknown;
            // These two settings on the shared sensor descriptor are applied on every refresh,
            // before the first handle is opened.
            sensorHidObject.ColumnNumber = 2;
            sensorHidObject.IsColumnNumberValid = true;

            if (!IsBootloaderMode())
            {
                if (IsSensorMode())
                {
                    // Reached only when the sensor HID answered, which has already set the mode to
                    // Sensor; the bootloader version and processor then come from SensorClass.
                    bootloaderVersion = SensorClass.GetBootloaderVersion();
                    deviceProcessor = SensorClass.GetProcessorType();
                }
                else
                {
                    try
                    {
                        // Fallback when neither HID interface opens. The mode becomes Sensor if
                        // the API lists the custom sensor, with the version parsed from its model;
                        // the processor and bootloader version are left unchanged.
                        if (SensorApiClass.STCustomSensor != null)
                        {
                            deviceMode = Mode.Sensor;
                            sensorVersion = SensorApiClass.GetVersion();
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // Re-enumeration with zero delay is tried once per refresh; a USB hub, or a hub
            // already found, gets no second probe.
            if (DeviceConnection.Equals(Connection.I2C) && deviceMode.Equals(Mode.Unknown))
            {
                bool RestartRequired = false;
                // The restart flag is local and is not reported to the caller.
                NativeDevconClass.ReenumerateDevice(hardwareId, 0, ref RestartRequired);

                if (!IsBootloaderMode())
                {
                    if (IsSensorMode())
                    {
                        bootloaderVersion = SensorClass.GetBootloaderVersion();
                        deviceProcessor = SensorClass.GetProcessorType();
                    }
                    else
                    {
                        try
                        {
                            if (SensorApiClass.STCustomSensor != null)
                            {
                                deviceMode = Mode.Sensor;
                                sensorVersion = SensorApiClass.GetVersion();
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// These setters only change the cached values; nothing is sent to the device, and the next
        /// Refresh overwrites the mode.
        /// </summary>
        public Mode DeviceMode
        {
            get { return deviceMode; }
            set { deviceMode = value; }
        }

        public Processor DeviceProcessor
        {
            get { return deviceProcessor; }
            set { deviceProcessor = value; }
        }

        public short BootloaderVersion
        {
            get { return bootloaderVersion; }
            set { bootloaderVersion = value; }
        }

        public short SensorVersion
        {
            get { return sensorVersion; }
            set { sensorVersion = value; }
        }

        public void PrintInfo()
        {
            // Nothing is printed for an Unknown mode. DeviceConnection is queried live here, and
            // both versions print in lowercase hex, so 6699 appears as 1a2b.
            if (!DeviceMode.Equals(Mode.Unknown))
            {
                Console.WriteLine("Sensor Hub Type:\t" + DeviceConnection.ToString());
                Console.WriteLine("Current Mode:\t\t" + DeviceMode.ToString());
                Console.WriteLine("Processor Type: \t" + DeviceProcessor.ToString());
                Console.WriteLine("Current Version:\t" + SensorVersion.ToString("x"));
                Console.WriteLine("Bootloader Version:\t" + BootloaderVersion.ToString("x"));
            }
        }

        /// <summary>
        /// Reads the sensor list through the Windows7.Sensors library and fills model names into
        /// fixed keys, each starting as "Not Detected". Unlike GetSensors, the temperature and
        /// humidity keys here are "Temperature Sensor" and "Hygrometer Sensor".
        /// </summary>
        public Dictionary<string, string> GetSensorsWin10FromWindows7dll()
        {
            Dictionary<string, string> stSensorsDictionary = new Dictionary<string, string>()
           {
               {"Accelerometer","Not Detected"},
               {"Gyrometer","Not Detected"},
               {"Magnetometer","Not Detected"},
               {"Barometer","Not Detected"},
               {"Light Sensor","Not Detected"},
               {"Proximity Sensor","Not Detected"},
               {"Temperature Sensor","Not Detected"},
               {"Hygrometer Sensor","Not Detected"}
           };

            try
            {
                Windows7.Sensors.Sensor[] allSensors = null;
                int stSensor = 0;
                allSensors = Windows7.Sensors.SensorManager.GetAllSensors();
                for (int i = 0; i < allSensors.Length; i++)
                {
                    if (allSensors[i].FriendlyName.Contains("ZenviTixelectronics") || allSensors[i].FriendlyName.Contains("HID"))
                    {
                        stSensor = stSensor + 1;
                    }
                }


                for (int i = 0; i < allSensors.Length; i++)
                {
                    // Only sensors whose friendly name contains one of two substrings are used.
                    // The keyword checks are independent, so one name can fill several keys, and a
                    // later sensor with the same keyword overwrites an earlier one.
                    if (allSensors[i].FriendlyName.Contains("ZenviTixelectronics") || allSensors[i].FriendlyName.Contains("HID"))
                    {

                        if (allSensors[i].FriendlyName.Contains("Accelerometer"))
                        {
                            stSensorsDictionary["Accelerometer"] = allSensors[i].SensorModel;
                        }

                        // Either spelling fills the same key.
                        if (allSensors[i].FriendlyName.Contains("Gyrometer") || allSensors[i].FriendlyName.Contains("Gyroscope"))
                        {
                            stSensorsDictionary["Gyrometer"] = allSensors[i].SensorModel;
                        }

                        // A compass name fills the Magnetometer key.
                        if (allSensors[i].FriendlyName.Contains("Compass"))
                        {
                            stSensorsDictionary["Magnetometer"] = allSensors[i].SensorModel;
                        }

                        if (allSensors[i].FriendlyName.Contains("Barometer"))
                        {
                            stSensorsDictionary["Barometer"] = allSensors[i].SensorModel;
                        }

                        if (allSensors[i].FriendlyName.Contains("Proximity"))
                        {
                            stSensorsDictionary["Proximity Sensor"] = allSensors[i].SensorModel;
                        }

                        if (allSensors[i].FriendlyName.Contains("Thermometer"))
                        {
                            stSensorsDictionary["Temperature Sensor"] = allSensors[i].SensorModel;
                        }

                        if (allSensors[i].FriendlyName.Contains("Hygrometer"))
                        {
                            stSensorsDictionary["Hygrometer Sensor"] = allSensors[i].SensorModel;
                        }

                    }


                }



            }
            catch { }

            // Runs after the try, so the light sensor model is set even when enumeration throws,
            // and it always replaces the initial "Not Detected".
            stSensorsDictionary["Light Sensor"] = SensorClass.GetLightSensorModel();

            return stSensorsDictionary;

        }

        /// <summary>
        /// Gives the same result shape, but reads it from Sensors.txt, opened relative to the
        /// process's current directory. Each line is split on ':'; the first field is searched for
        /// a keyword and the second becomes the value. For example, "Compass:ModelA" sets
        /// Magnetometer to "ModelA", and "Compass:A:B" keeps only "A".
        /// </summary>
        public Dictionary<string, string> GetSensorsWin10FromFile()
        {
            Dictionary<string, string> stSensorsDictionary = new Dictionary<string, string>()
           {
               {"Accelerometer","Not Detected"},
               {"Gyrometer","Not Detected"},
               {"Magnetometer","Not Detected"},
               {"Barometer","Not Detected"},
               {"Light Sensor","Not Detected"},
               {"Proximity Sensor","Not Detected"},
               {"Temperature Sensor","Not Detected"},
               {"Hygrometer Sensor","Not Detected"}
           };

            try
            {
                using (System.IO.StreamReader file = System.IO.File.OpenText("Sensors.txt"))
                {

                    string line;
                    // A matched line with no colon makes fields[1] throw. The catch then stops
                    // reading and keeps the entries set by earlier lines. A missing file leaves
                    // every entry except the light sensor as "Not Detected".
                    while ((line = file.ReadLine()) != null)
                    {
                        string[] fields = line.Split(':');
                        if (fields[0].Contains("Accelerometer"))
                        {
                            stSensorsDictionary["Accelerometer"] = fields[1];

                        }

                        if (fields[0].Contains("Gyrometer"))
                        {
                            stSensorsDictionary["Gyrometer"] = fields[1];
                        }

                        if (fields[0].Contains("Compass"))
                        {
                            stSensorsDictionary["Magnetometer"] = fields[1];
                        }

                        if (fields[0].Contains("Barometer"))
                        {
                            stSensorsDictionary["Barometer"] = fields[1];
                        }

                        if (fields[0].Contains("Proximity"))
                        {
                            stSensorsDictionary["Proximity Sensor"] = fields[1];
                        }

                        // The keyword here is "Temperature", where the Windows7 path looks for
                        // "Thermometer".
                        if (fields[0].Contains("Temperature"))
                        {
                            stSensorsDictionary["Temperature Sensor"] = fields[1];
                        }

                        if (fields[0].Contains("Hygrometer"))
                        {
                            stSensorsDictionary["Hygrometer Sensor"] = fields[1];
                        }

                    }
                }

            }
            catch { }

            stSensorsDictionary["Light Sensor"] = SensorClass.GetLightSensorModel();

            return stSensorsDictionary;

        }

        /// <summary>
        /// Builds the dictionary from the SensorApiClass getters. Its keys "Thermometer" and
        /// "Hygrometer" differ from those of the two Win10 methods, so callers must use the
        /// matching names.
        /// </summary>
        public Dictionary<string, string> GetSensors()
        {
            Dictionary<string, string> stSensorsDictionary = new Dictionary<string, string>()
           {
               {"Accelerometer","Not Detected"},
               {"Gyrometer","Not Detected"},
               {"Magnetometer","Not Detected"},
               {"Barometer","Not Detected"},
               {"Light Sensor","Not Detected"},
               {"Proximity Sensor","Not Detected"},
               {"Thermometer","Not Detected"},
               {"Hygrometer","Not Detected"}
           };

            try
            {
                // Each getter property queries the sensor API again, so one sensor is looked up up
                // to three times, with retries each time.
                if (SensorApiClass.STAccelerometer != null && SensorApiClass.STAccelerometer.Model != null)
                {
                    stSensorsDictionary["Accelerometer"] = SensorApiClass.STAccelerometer.Model;
                }

                if (SensorApiClass.STGyrometer != null && SensorApiClass.STGyrometer.Model != null)
                {
                    stSensorsDictionary["Gyrometer"] = SensorApiClass.STGyrometer.Model;
                }

                if (SensorApiClass.STCompass != null && SensorApiClass.STCompass.Model != null)
                {
                    stSensorsDictionary["Magnetometer"] = SensorApiClass.STCompass.Model;
                }

                if (SensorApiClass.STBarometer != null && SensorApiClass.STBarometer.Model != null)
                {
                    stSensorsDictionary["Barometer"] = SensorApiClass.STBarometer.Model;
                }

                // Proximity, temperature and humidity sensors are not filtered by manufacturer;
                // they appear only when the API lists exactly one sensor of their type.
                if (SensorApiClass.ProximitySensor != null && SensorApiClass.ProximitySensor.Model != null)
                {
                    stSensorsDictionary["Proximity Sensor"] = SensorApiClass.ProximitySensor.Model;
                }

                if (SensorApiClass.STThermometer != null && SensorApiClass.STThermometer.Model != null)
                {
                    stSensorsDictionary["Thermometer"] = SensorApiClass.STThermometer.Model;
                }

                if (SensorApiClass.STHygrometer != null && SensorApiClass.STHygrometer.Model != null)
                {
                    stSensorsDictionary["Hygrometer"] = SensorApiClass.STHygrometer.Model;
                }


            }
            catch { }

            // Set after the try, as in the other two listing methods.
            stSensorsDictionary["Light Sensor"] = SensorClass.GetLightSensorModel();

            return stSensorsDictionary;

        }

        public static HidObject BootloaderHidObject
        {
            get { return bootloaderHidObject; }
        }

        public static HidObject SensorHidObject
        {
            get { return sensorHidObject; }
        }

        /// <summary>
        /// Returns null when no handle is obtained or when it is closed or invalid. A non-null
        /// handle belongs to the caller, which must dispose it, as IsBootloaderMode does with
        /// using.
        /// </summary>
        public static SafeFileHandle GetBootloaderHandle()
        {
            SafeFileHandle hFile = ManagedHidClass.GetDeviceHandle(BootloaderHidObject);

            if (hFile != null)
            {
                if (hFile.IsClosed || hFile.IsInvalid)
                {
                    hFile = null;
                }
            }
            return hFile;
        }

        /// <summary>
        /// Same contract as GetBootloaderHandle, for the sensor interface.
        /// </summary>
        public static SafeFileHandle GetSensorHandle()
        {
            SafeFileHandle hFile = ManagedHidClass.GetDeviceHandle(SensorHidObject);


            if (hFile != null)
            {
                if (hFile.IsClosed || hFile.IsInvalid)
                {
                    hFile = null;
                }
            }

            return hFile;
        }

        /// <summary>
        /// Re-queried on every read and never cached. The ACPI id is checked first, so a hub
        /// visible both ways reports I2C. A running, disabled or failed-to-load driver counts as
        /// present. The USB pattern ends in "91D%" so it matches both product ids.
        /// </summary>
        public static Connection DeviceConnection
        {
            get
            {
                Connection deviceConnection = Connection.Unknown;

                // The literal holds two backslash characters; with the default id the pattern is
                // ACPI\\SMO91D0%.
                int status = NativeDevconClass.GetStatusWmi("ACPI\\\\" + hardwareId + "%");

                if (status == (int)STDevConReturnCodes.DriverRunning || status == (int)STDevConReturnCodes.DeviceDisabled || status == (int)STDevConReturnCodes.DriverFailedLoad)
                {
                    deviceConnection = Connection.I2C;
                }
                else
                {
                    // Checked only when the ACPI status is none of the three present states.
                    status = NativeDevconClass.GetStatusWmi("USB\\\\VID_0483&PID_91D%");

                    if (status == (int)STDevConReturnCodes.DriverRunning || status == (int)STDevConReturnCodes.DeviceDisabled || status == (int)STDevConReturnCodes.DriverFailedLoad)
                    {
                        deviceConnection = Connection.USB;
                    }
                }


                return deviceConnection;
            }
        }

        /// <summary>
        /// If the cached mode already equals the wanted one, no switch is sent and only Refresh
        /// runs. From Bootloader the switch goes through UpdateClass, and from Sensor through
        /// SensorClass; from Unknown no command is sent, but the wait still happens. An I2C hub is
        /// re-enumerated with DelayTime, the only path that passes RestartRequired on; a USB hub
        /// gets a fixed 5000 ms instead.
        /// </summary>
        public bool SetMode(Mode DesiredMode, int DelayTime, ref bool RestartRequired)
        {
            if (!deviceMode.Equals(DesiredMode))
            {
                switch (deviceMode)
                {
                    case Mode.Bootloader:
                        new UpdateClass().SwitchModes(Mode.Sensor);
                        break;
                    case Mode.Sensor:
                        SensorClass.SwitchModes(Mode.Bootloader);
                        break;
                }
                if (DeviceConnection.Equals(Connection.I2C))
                    NativeDevconClass.ReenumerateDevice(hardwareId, DelayTime, ref RestartRequired);
                else
                    Thread.Sleep(5000);

            }

            // The return value depends only on what this refresh detects, not on whether the
            // switch command itself succeeded.
            Refresh();

            return deviceMode.Equals(DesiredMode);
        }

        /// <summary>
        /// Opening the handle is the whole presence test; the using block closes it at once, and
        /// the version is copied from the shared bootloader descriptor.
        /// </summary>
        private bool IsBootloaderMode()
        {
            bool returnBool = false;

            using (SafeFileHandle hFile = GetBootloaderHandle())
            {
                if (hFile != null)
                {
                    deviceMode = Mode.Bootloader;
                    bootloaderVersion = BootloaderHidObject.VersionNumber;
                    returnBool = true;
                }

            }

            return returnBool;
        }

        /// <summary>
        /// Same test for the sensor interface. Refresh calls it only after the bootloader test
        /// fails, so a hub that answers on both interfaces is reported as Bootloader.
        /// </summary>
        private bool IsSensorMode()
        {
            bool returnBool = false;

            using (SafeFileHandle hFile = GetSensorHandle())
            {
                if (hFile != null)
                {
                    deviceMode = Mode.Sensor;
                    sensorVersion = SensorHidObject.VersionNumber;
                    returnBool = true;
                }

            }

            return returnBool;
        }

    }
}
