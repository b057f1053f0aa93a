/*
 * Looks up individual sensors through the Windows sensor API. Each static getter queries the API
 * afresh on every read and returns null rather than throwing. Most getters take the first sensor
 * of a type whose Manufacturer contains "ST", and retry up to five times, with no pause, whenever
 * the lookup or the match throws. The proximity, humidity and temperature getters instead accept a
 * type only when exactly one sensor of it is listed. GetVersion derives a number from the custom
 * sensor's model string.
 */
using System;
using System.Linq;
using Microsoft.WindowsAPICodePack.Sensors;
using System.Globalization;

namespace JaltaRia
{
    public class SensorApiClass
    {
        /// <summary>
        /// Sensor type id of the custom sensor; it is looked up by this id rather than through one
        /// of the predefined SensorTypes.
        /// </summary>
        private static Guid CustomSensorGuid = new Guid("E83AF229-8640-4D18-A213-E226" + "75EBB2C3");

        public static Sensor STCustomSensor
        {
            get
            {
                // Unlike the other getters there is no retry. A failed lookup returns null at
                // once, and so does a list with no sensor whose Manufacturer contains "ST",
                // because First then throws.
                try
                {
                    SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(CustomSensorGuid);

                    return sensorList.First(sensor => sensor.Manufacturer.Contains("ST"));

                }
                catch { }
                return null;
            }
        }

        public static Sensor STAccelerometer
        {
            get
            {
                int retryCount = 5;

                // First throws when no sensor matches, so an absent sensor also uses up all five
                // attempts, one straight after another, before null is returned.
                while (retryCount > 0)
                {
                    try
                    {
                        SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(SensorTypes.Accelerometer3D);

                        return sensorList.First(sensor => sensor.Manufacturer.Contains("ST"));
                    }
                    catch
                    {
                        retryCount--;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same five-attempt pattern as STAccelerometer, applied to the 3D gyrometer type.
        /// </summary>
        public static Sensor STGyrometer
        {
            get
            {
                int retryCount = 5;

                while (retryCount > 0)
                {
                    try
                    {
                        SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(SensorTypes.Gyrometer3D);

                        return sensorList.First(sensor => sensor.Manufacturer.Contains("ST"));
                    }
                    catch
                    {
                        retryCount--;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same five-attempt pattern, applied to the 3D compass type.
        /// </summary>
        public static Sensor STCompass
        {
            get
            {
                int retryCount = 5;

                while (retryCount > 0)
                {
                    try
                    {
                        SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(SensorTypes.Compass3D);

                        return sensorList.First(sensor => sensor.Manufacturer.Contains("ST"));
                    }
                    catch
                    {
                        retryCount--;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same five-attempt pattern, applied to the atmospheric pressure type.
        /// </summary>
        public static Sensor STBarometer
        {
            get
            {
                int retryCount = 5;

                while (retryCount > 0)
                {
                    try
                    {
                        SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(SensorTypes.EnvironmentalAtmosphericPressure);

                        return sensorList.First(sensor => sensor.Manufacturer.Contains("ST"));
                    }
                    catch
                    {
                        retryCount--;
                    }
                }
                return null;
            }
        }

        public static Sensor ProximitySensor
        {
            get
            {
                int retryCount = 5;

                while (retryCount > 0)
                {
                    try
                    {
                        SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(SensorTypes.HumanProximity);

                        // Exactly one sensor of the type is accepted, whatever its manufacturer;
                        // zero or several sensors give null.
                        if (sensorList.Count == 1)
                            return sensorList[0];

                        // This return leaves the loop, so only an exception leads to another of
                        // the five attempts.
                        return null;
                    }
                    catch
                    {
                        retryCount--;
                    }
                }
                return null;
            }
        }

        public static Sensor STHygrometer
        {
            get
            {
                int retryCount = 5;

                while (retryCount > 0)
                {
                    try
                    {
                        SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(SensorTypes.EnvironmentalHumidity);

                        // Same single-sensor rule as ProximitySensor, for the humidity type.
                        if (sensorList.Count == 1)
                            return sensorList[0];

                        return null;
                    }
                    catch
                    {
                        retryCount--;
                    }
                }
                return null;
            }
        }

        public static Sensor STThermometer
        {
            get
            {
                int retryCount = 5;

                while (retryCount > 0)
                {
                    try
                    {
                        SensorList<Sensor> sensorList = SensorManager.GetSensorsByTypeId(SensorTypes.EnvironmentalTemperature);

                        // Same single-sensor rule, for the temperature type.
                        if (sensorList.Count == 1)
                            return sensorList[0];

                        return null;
                    }
                    catch
                    {
                        retryCount--;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the custom sensor is absent, when its model is shorter than five
        /// characters, or when characters 1 to 4 are not hex. Otherwise those four characters are
        /// parsed as a hex short, so a model "V1A2B" gives "1A2B" = 0x1A2B = 6699.
        /// </summary>
        public static short GetVersion()
        {
            short retValue = 0;
            try
            {
                // The property is read twice, so the API is queried twice. If the second read
                // yields null, the resulting exception is swallowed and 0 is returned.
                if (STCustomSensor != null)
                {
                    string model = STCustomSensor.Model.Substring(1, 4);
                    // On a parse failure TryParse writes 0 into retValue, so the result stays 0.
                    Int16.TryParse(model, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out retValue);
                }
            }
            catch
            {

            }

            return retValue;
        }

    }
}
