/*
 * Gives each calibration or settings command its int code; the first group is for every sensor and
 * the rest are for light, tilt, proximity, shake, magnetometer calibration data and goodness
 * settings.
 */
namespace JaltaRia
{
	public enum CalibrationType_t : int
	{
		// all sensors
		Disable = 0,
		Enable = 1,
		GetStatus = 2,
		DisableDynamicScaling = 3,
		EnableDynamicScaling = 4,
		GetDynamicScaling = 5,
		GetZeroLevelCalibration = 1,
		LidDetection = 58,
		BookMode = 59,

		//Light
		SetLux = 189,
		GetLux = 219,

		//Tilt
		SetAngle = 186,
		GetAngle = 171,

		//Proximity
		SetHysteresis = 202,
		GetHysteresis = 172,
		SetBase = 218,
		SetScreen = 173,
		GetReference = 221,

		//Shake
		SetThreshold = 32,
		GetThreshold = 33,
		SetDuration = 16,
		GetDuration = 17,

		//Calibration
		GetMagnetometerCalibrationDataString = 20,

		//goodness
		SetMinimumGoodnessMask = 128,
		SetMinimumGoodnessForRecovery = 148
	}
}
