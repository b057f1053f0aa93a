/*
 * Shared enums for the sensor hub code: device modes, handle kinds, connection and processor
 * kinds, device-tool exit states and physical sensor kinds. They hold no logic; callers use their
 * numeric values.
 */
using Microsoft.Win32.SafeHandles;


namespace JaltaRia
{
	#region Public Types

	public enum SensorHubMode_t : int
	{
		None						= -1,

		// Bootloader Modes
		BootloaderMode				= 0x00,
		LegacyBootloader			= BootloaderMode + 1,
		UpdatedBootloader			= BootloaderMode + 2,
		DfuBootloader				= BootloaderMode + 3,
		IncompatibleDfuBootloader	= BootloaderMode + 4,

		// Sensor Modes
		DebugMode					= 0x10,
		LegacyDebugMode				= DebugMode + 1,
		SensorMode					= 0x20,
		LegacySensorMode			= SensorMode + 1,
		UpdatedSensorMode			= SensorMode + 2,

		/// <summary>
		/// The high nibble names the family: bootloader 0x0_, debug 0x1_ and sensor 0x2_. For
		/// example, LegacySensorMode 0x21 &amp; 0xF0 = 0x20 = SensorMode.
		/// </summary>
		ModeMask					= 0xF0
	}

	public enum SensorHubHandleType_t : int
	{
		Bootloader					= 0x91D0,
		SensorMode					= 0x91D1,
		DebugMode					= 0x91D2
	}

	public enum ConnectionProtocol_t : int
	{
		Unknown		= 0,
		I2C			= 1,
		USB			= 2,
	}

	public enum ProcessorType_t : int
	{
		Unknown		= 0,
		STM32F103	= 1,
		STM32L151	= 2
	}

	/// <summary>
	/// st_devcon's exit codes (Success, RestartToOperateRequired) and the states its status
	/// output is mapped to. Every failure sorts below DriverRunning.
	/// </summary>
	public enum STDevConReturnCodes : int
	{
		Success						= 0,
		RestartToOperateRequired	= 1,
		GenFailure					= 2,
		GenWinFailure				= 3,
		NoMatchingDevices			= 4,
		DriverRunning				= 5,
		DeviceDisabled				= 6,
		DriverFailedLoad			= 7,
		CouldNotEnable				= 8,
		DriverInstalledOk			= 9
	}

	public enum PhysicalSensorType_t : int
	{
		/// <summary>
		/// The members after None take implicit values: Accelerometer 1, Gyrometer 2, Magnetometer
		/// 3, LightSensor 4.
		/// </summary>
		None		= 0,
		Accelerometer,
		Gyrometer,
		Magnetometer,
		LightSensor
	}

	#endregion
}
