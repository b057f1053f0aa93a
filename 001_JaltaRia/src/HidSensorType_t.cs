/*
 * Numbers the HID sensor kinds from 0 to 8, with the custom sensor at 0.
 */
namespace JaltaRia
{
	public enum HidSensorType_t : int
	{
		HID_CUSTOM_SENSOR = 0,
		HID_ACCELEROMETER = 1,
		HID_GYROMETER = 2,
		HID_COMPASS = 3,
		HID_INCLINOMETER = 4,
		HID_ORIENTATION_SENSOR = 5,
		HID_BAROMETER = 6,
		HID_LIGHT_SENSOR = 7,
		HID_PROXIMITY_SENSOR = 8,
	}
}
