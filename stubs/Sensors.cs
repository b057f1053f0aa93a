// Stand-ins for the Windows sensor platform libraries Microsoft.WindowsAPICodePack.Sensors and
// Windows7.Sensors, only the members JaltaRia calls. In sensor mode they list the hub file's
// "sensor" lines that are not hidden (shared/HOST.md).
using System;
using System.Collections.Generic;
using System.Linq;
using HostStubs;

namespace Microsoft.WindowsAPICodePack.Sensors
{
    public class Sensor
    {
        public string Manufacturer { get; internal set; }
        public string Model { get; internal set; }
        /// <summary>
        /// ReportInterval is only stored here, whereas on the real platform setting it is passed to
        /// the device.
        /// </summary>
        public uint ReportInterval { get; set; }
    }

    public class SensorList<T> : List<T> where T : Sensor { }

    public static class SensorTypes
    {
        public static readonly Guid Accelerometer3D = new Guid("5e1f0001-0000-4000-8000-000000000001");
        public static readonly Guid Gyrometer3D = new Guid("5e1f0001-0000-4000-8000-000000000002");
        public static readonly Guid Compass3D = new Guid("5e1f0001-0000-4000-8000-000000000003");
        public static readonly Guid EnvironmentalAtmosphericPressure = new Guid("5e1f0001-0000-4000-8000-000000000004");
        public static readonly Guid HumanProximity = new Guid("5e1f0001-0000-4000-8000-000000000005");
        public static readonly Guid EnvironmentalHumidity = new Guid("5e1f0001-0000-4000-8000-000000000006");
        public static readonly Guid EnvironmentalTemperature = new Guid("5e1f0001-0000-4000-8000-000000000007");
    }

    public static class SensorManager
    {
        private static readonly Dictionary<string, Guid> TypeByName = new Dictionary<string, Guid>
        {
            { "Accelerometer", SensorTypes.Accelerometer3D }, { "Gyrometer", SensorTypes.Gyrometer3D },
            { "Compass", SensorTypes.Compass3D }, { "Barometer", SensorTypes.EnvironmentalAtmosphericPressure },
            { "Proximity", SensorTypes.HumanProximity }, { "Hygrometer", SensorTypes.EnvironmentalHumidity },
            { "Thermometer", SensorTypes.EnvironmentalTemperature }
        };

        public static SensorList<Sensor> GetSensorsByTypeId(Guid TypeId)
        {
            SensorList<Sensor> list = new SensorList<Sensor>();
            foreach (string[] sensor in HubFile.ListedSensors())
            {
                // A sensor is matched by a type word in its friendly name rather than by the
                // platform's type id.
                if (TypeByName.Any(type => type.Value == TypeId && sensor[2].Contains(type.Key)))
                    list.Add(new Sensor { Model = sensor[1], Manufacturer = sensor[3] });
            }
            return list;
        }
    }
}

namespace Windows7.Sensors
{
    public class Sensor
    {
        public string FriendlyName { get; internal set; }
        public string SensorModel { get; internal set; }
    }

    public static class SensorManager
    {
        public static Sensor[] GetAllSensors()
        {
            return HubFile.ListedSensors().Select(sensor => new Sensor { SensorModel = sensor[1], FriendlyName = sensor[2] }).ToArray();
        }
    }
}
