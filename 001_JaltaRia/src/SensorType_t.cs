/*
 * Numbers sensor roles from 0 to 6, with the primary accelerometer first.
 */
namespace JaltaRia
{
	public enum SensorType_t : int
	{
		PRIMARY_ACCELEROMETER = 0,
		PRIMARY_GYROMETER = 1,
		PRIMARY_MAGNETOMETER = 2,
		SECONDARY_ACCELEROMETER = 3,
		BAROMETER = 4,
		LIGHT_SENSOR = 5,
		PROXIMITY_SENSOR = 6,
	}
}
