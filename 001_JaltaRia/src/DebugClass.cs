/*
 * Drives a sensor hub's debug interface through HID reports: it switches the hub out of debug
 * mode, reads raw and offset motion values, writes offsets, and reads or writes light-sensor
 * calibration. Each public operation opens its own handle through SensorHubClass.GetDeviceHandle.
 * It puts a report ID in byte 0 and a command in byte 1 of the shared output buffer, then sends it
 * with up to five HidD_SetOutputReport tries. Read commands then fetch a reply with
 * RetrieveInputReport, which accepts it only when the reply's first two bytes echo the command,
 * and decode fields from byte 3 onward. The report buffers and version are static, so every
 * instance shares them.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using Microsoft.Win32.SafeHandles;
using static JaltaRia.ByteConverter;

namespace JaltaRia
{
	public class DebugClass
	{
		#region Private Constants

		private const SensorHubHandleType_t SensorHubHandleType = SensorHubHandleType_t.DebugMode;

		/// <summary>
		/// Slot indexes into ReportBuffers: slot 0 holds the received input report and slot 1 the
		/// outgoing output report. FeatureReport's value 2 also serves as the byte count that
		/// CheckInputReport compares.
		/// </summary>
		private const int InputReport = 0;
		private const int OutputReport = 1;
		private const int FeatureReport = 2;

		/// <summary>
		/// Report IDs written to byte 0 of each output report and expected back in byte 0 of the
		/// reply. They select the command family: mode exit, motion calibration or light
		/// calibration.
		/// </summary>
		private const byte SensorSelfTestReportId = 0x03;
		private const byte MotionSensorCalibrationReportId = 0x04;
		private const byte LightSensorCalibrationReportId = 0x05;

		/// <summary>
		/// Upper bound on send and receive tries. Each loop stops at its first success, so the
		/// result reflects the last try made.
		/// </summary>
		private const int TotalNumberOfAttempts = 5;

		#endregion

		#region Private Types

		/// <summary>
		/// Both switch methods put ExitDebugMode in byte 1 and the target (ExitToSensorMode or
		/// ExitToBootloader) in byte 2.
		/// </summary>
		public enum SensorSelfTestCommand_t : int
		{
			ExitDebugMode = 0x6E,		// 110
			ExitToSensorMode = 0x6F,	// 111
			ExitToBootloader = 0x6D,	// 109
		}

		/// <summary>
		/// The high nibble groups these commands: 0x0_ sets offsets, 0x1_ sets orientation, 0x8_
		/// gets offsets, 0x9_ gets orientation and 0xC_ reads raw values. The low nibble 1–3 picks
		/// accelerometer, gyrometer or magnetometer. Every value fits in a byte, which
		/// Convert.ToByte needs.
		/// </summary>
		public enum MotionSensorCalibrationCommand_t : int
		{
			SetAccelerometerOffsetValues = 0x01,
			SetGyrometerOffsetValues = 0x02,
			SetMagnetometerOffsetValues = 0x03,
			SetAccelerometerOrientation = 0x11,
			SetGyrometerOrientation = 0x12,
			SetMagnetometerOrientation = 0x13,
			GetAccelerometerOffsetValues = 0x81,
			GetGyrometerOffsetValues = 0x82,
			GetMagnetometerOffsetValues = 0x83,
			GetAccelerometerOrientation = 0x91,
			GetGyrometerOrientation = 0x92,
			GetMagnetometerOrientation = 0x93,
			GetRawAccelerometerValues = 0xC1,
			GetRawGyrometerValues = 0xC2,
			GetRawMagnetometerValues = 0xC3
		}

		/// <summary>
		/// Command bytes for report 0x05, following the same high-nibble grouping as the motion
		/// commands.
		/// </summary>
		public enum LightSensorCalibrationCommand_t : int
		{
			SetLightSensorCalibrationValuesViaCoefficient = 0x01,
			SetLightSensorCalibrationValuesViaRawData = 0x41,
			GetLightSensorCalibrationValues = 0x81,
			GetRawLightSensorValue = 0xC1
		}

		#endregion

		#region Private Variables

		/// <summary>
		/// Per-instance helper; every public call asks it for a fresh debug-mode handle.
		/// </summary>
		private SensorHubClass sensorhubclass = new SensorHubClass();

		/// <summary>
		/// Static and passed by ref to every GetDeviceHandle call, so that call can update it for
		/// all instances.
		/// </summary>
		private static UInt16 CurrentVersion = 0;

		/// <summary>
		/// Static, so all instances share it. The inner arrays start null, and every access here
		/// comes after the array has been passed to GetDeviceHandle. Each command writes only the
		/// output bytes it needs.
		/// </summary>
		private static byte[][] ReportBuffers = new byte[3][];

		#endregion

		#region Class Constructors

		public DebugClass()
		{
		}

		#endregion

		#region Class Methods

		/// <summary>
		/// Only BootloaderMode and SensorMode are acted on. Any other value, including the legacy
		/// and updated variants, returns false without touching the device.
		/// </summary>
		public bool SwitchModes (SensorHubMode_t SensorHubMode)
		{
			Boolean Result = false;
			switch (SensorHubMode) {
			case SensorHubMode_t.BootloaderMode:
				Result = SwitchToBootloaderMode();
				break;
			case SensorHubMode_t.SensorMode:
				Result = SwitchToSensorMode();
				break;
			}

			return Result;
		}
		
		/// <summary>
		/// Sends one output report with ExitDebugMode in byte 1 and ExitToSensorMode in byte 2.
		/// Success means only that HidD_SetOutputReport accepted the report; no reply is read to
		/// confirm the switch.
		/// </summary>
		private bool SwitchToSensorMode()
		{
			bool ReturnCode = false;

			// The handle lives only for this call, and the using block disposes it. A null, closed
			// or invalid handle skips all I/O, and the method returns false.
			using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
				if ((SensorDebugHandle != null) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
					ReportBuffers[OutputReport][0] = SensorSelfTestReportId;
					ReportBuffers[OutputReport][1] = Convert.ToByte(SensorSelfTestCommand_t.ExitDebugMode);
					ReportBuffers[OutputReport][2] = Convert.ToByte(SensorSelfTestCommand_t.ExitToSensorMode);

					// Up to five tries. ReturnCode holds the last try's result, so five failures
					// give false.
					for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
						ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers[OutputReport], ReportBuffers[OutputReport].Length);

						if (ReturnCode == true)
							break;
					}
				}
			}

			return ReturnCode;
		}

		/// <summary>
		/// Same sequence as SwitchToSensorMode, with ExitToBootloader in byte 2.
		/// </summary>
		private bool SwitchToBootloaderMode()
		{
			bool ReturnCode = false;

			using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
				if ((SensorDebugHandle != null) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
					ReportBuffers[OutputReport][0] = SensorSelfTestReportId;
					ReportBuffers[OutputReport][1] = Convert.ToByte(SensorSelfTestCommand_t.ExitDebugMode);
					ReportBuffers[OutputReport][2] = Convert.ToByte(SensorSelfTestCommand_t.ExitToBootloader);

					for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
						ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers[OutputReport], ReportBuffers[OutputReport].Length);

						if (ReturnCode == true)
							break;
					}
				}
			}
			return ReturnCode;
		}

		/// <summary>
		/// A successful raw accelerometer read with at least one non-zero axis counts as debug
		/// mode. A successful read of (0, 0, 0) still returns false, as does any failed read.
		/// </summary>
		public bool VerifyDebugMode()
		{
			bool ReturnCode = false;

			Int32[] Data = new Int32[3];
			ReturnCode = GetRawMotionSensorValues(PhysicalSensorType_t.Accelerometer, Data);
			if (ReturnCode == true) {
				ReturnCode = ((Data[0] != 0) || (Data[1] != 0) || (Data[2] != 0));
			}

			return ReturnCode;
		}

		/// <summary>
		/// Compares bytes 0 and 1 (report ID and command) of the reply with the output report just
		/// sent. It reads the current output buffer, so it must run after that buffer is filled.
		/// </summary>
		private bool CheckInputReport()
		{
			bool Result = true;

			for (int i = 0; i < FeatureReport; i++) {
				if (ReportBuffers[InputReport][i] != ReportBuffers[OutputReport][i]) {
					Result = false;
					break;
				}
			}

			return Result;
		}

		/// <summary>
		/// A try counts only if HidD_GetInputReport succeeds and the reply echoes the sent report
		/// ID and command. A reply to a different command is therefore retried rather than decoded.
		/// </summary>
		private bool RetrieveInputReport(SafeFileHandle DebugHandle, byte ReportId)
		{
			bool ReturnCode = false;

			// Cleared first so that a failed read cannot leave bytes from an earlier reply. Byte 0
			// must then carry the report ID the read asks for.
			Array.Clear (ReportBuffers[InputReport], 0, ReportBuffers[InputReport].Length);

			ReportBuffers[InputReport][0] = ReportId;

			//		[0]			ReportID																(byte)
			//		[1]			Command																	(byte)
			for (int Attempts = 0; Attempts < TotalNumberOfAttempts; Attempts++) {
				ReturnCode = Native.HidD_GetInputReport (DebugHandle, ReportBuffers[InputReport], ReportBuffers[InputReport].Length);
				if (ReturnCode == true) {
					ReturnCode = CheckInputReport ();
				}

				if (ReturnCode == true) {
					break;
				}
			}

			return ReturnCode;
		}

		/// <summary>
		/// If the array does not have exactly three elements, the method returns false at once and
		/// leaves the array untouched. Otherwise the array is zeroed first, so any later failure
		/// leaves the caller with (0, 0, 0).
		/// </summary>
		public bool GetRawMotionSensorValues(PhysicalSensorType_t SensorType, Int32[] RawSensorValues)
		{
			bool ReturnCode = false;

			if (RawSensorValues.Length == 3) {
				Array.Clear (RawSensorValues, 0, RawSensorValues.Length);

				using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
					if (((SensorDebugHandle != null)) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
						ReportBuffers [OutputReport] [0] = MotionSensorCalibrationReportId;

						// No case writes byte 1 for None or LightSensor, so byte 1 keeps whatever
						// the buffer already held.
						switch (SensorType) {
						case PhysicalSensorType_t.Accelerometer:
							ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.GetRawAccelerometerValues);
							break;
						case PhysicalSensorType_t.Gyrometer:
							ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.GetRawGyrometerValues);
							break;
						case PhysicalSensorType_t.Magnetometer:
							ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.GetRawMagnetometerValues);
							break;
						}

						for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
							ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers [OutputReport], ReportBuffers [OutputReport].Length);

							if (ReturnCode == true)
								break;
						}

						// The reply is read only after the command was accepted. X, Y and Z are
						// 4-byte fields at bytes 3–6, 7–10 and 11–14.
						if (ReturnCode == true) {
							ReturnCode = RetrieveInputReport (SensorDebugHandle, MotionSensorCalibrationReportId);
							if (ReturnCode == true) {
								RawSensorValues [0] = SmartToInt32 (ReportBuffers [InputReport], 3);
								RawSensorValues [1] = SmartToInt32 (ReportBuffers [InputReport], 7);
								RawSensorValues [2] = SmartToInt32 (ReportBuffers [InputReport], 11);
							}
						}
					}
				}
			}

			return ReturnCode;
		}

		/// <summary>
		/// Same flow, length check and zeroing as GetRawMotionSensorValues, using the get-offset
		/// commands 0x81–0x83.
		/// </summary>
		public bool GetMotionSensorOffsetValues(PhysicalSensorType_t SensorType, Int32[] SensorOffsetValues)
		{
			bool ReturnCode = false;

			if (SensorOffsetValues.Length == 3) {
				Array.Clear (SensorOffsetValues, 0, SensorOffsetValues.Length);

				using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
					if (((SensorDebugHandle != null)) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
						ReportBuffers [OutputReport] [0] = MotionSensorCalibrationReportId;

						switch (SensorType) {
						case PhysicalSensorType_t.Accelerometer:
							ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.GetAccelerometerOffsetValues);
							break;
						case PhysicalSensorType_t.Gyrometer:
							ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.GetGyrometerOffsetValues);
							break;
						case PhysicalSensorType_t.Magnetometer:
							ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.GetMagnetometerOffsetValues);
							break;
						}

						for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
							ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers [OutputReport], ReportBuffers [OutputReport].Length);

							if (ReturnCode == true)
								break;
						}

						if (ReturnCode == true) {
							ReturnCode = RetrieveInputReport (SensorDebugHandle, MotionSensorCalibrationReportId);
							if (ReturnCode == true) {
								SensorOffsetValues [0] = SmartToInt32 (ReportBuffers [InputReport], 3);
								SensorOffsetValues [1] = SmartToInt32 (ReportBuffers [InputReport], 7);
								SensorOffsetValues [2] = SmartToInt32 (ReportBuffers [InputReport], 11);
							}
						}
					}
				}
			}

			return ReturnCode;
		}

		/// <summary>
		/// Writes X, Y and Z as 4-byte fields at offsets 3, 7 and 11, the layout that
		/// GetMotionSensorOffsetValues decodes. There is no length check, so fewer than three
		/// elements makes the indexing throw. Nothing is read back to confirm the write.
		/// </summary>
		public bool SetMotionSensorOffsetValues(PhysicalSensorType_t SensorType, Int32[] SensorOffsetValues)
		{
			bool ReturnCode = false;

			using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
				if (((SensorDebugHandle != null)) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
					ReportBuffers [OutputReport] [0] = MotionSensorCalibrationReportId;

					switch (SensorType) {
					case PhysicalSensorType_t.Accelerometer:
						ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.SetAccelerometerOffsetValues);
						break;
					case PhysicalSensorType_t.Gyrometer:
						ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.SetGyrometerOffsetValues);
						break;
					case PhysicalSensorType_t.Magnetometer:
						ReportBuffers [OutputReport] [1] = Convert.ToByte (MotionSensorCalibrationCommand_t.SetMagnetometerOffsetValues);
						break;
					}

					// Write the X offset
					byte[] ValueBytes = SmartGetBytes (SensorOffsetValues [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 3, 4);

					// Write the Y offset
					ValueBytes = SmartGetBytes (SensorOffsetValues [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 7, 4);

					// Write the Z offset
					ValueBytes = SmartGetBytes (SensorOffsetValues [2]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 11, 4);

					for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
						ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers [OutputReport], ReportBuffers [OutputReport].Length);

						if (ReturnCode == true)
							break;
					}
				}
			}

			return ReturnCode;
		}

		/// <summary>
		/// AlrCurve needs at least ten rows with at least two entries each. The coefficient fills
		/// bytes 3–6, and entry [r][c] takes two bytes at 7 + 4r + 2c. For example, [3][1] lands at
		/// 7 + 12 + 2 = 21, and [9][1] at 45, so the last byte written is 46.
		/// </summary>
		public bool SetLightSensorCalibrationValues(UInt32 LightSensorCoefficient, UInt16[][] AlrCurve)
		{
			bool ReturnCode = false;

			using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
				if (((SensorDebugHandle != null)) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
					ReportBuffers [OutputReport] [0] = LightSensorCalibrationReportId;
					ReportBuffers [OutputReport] [1] = Convert.ToByte (LightSensorCalibrationCommand_t.SetLightSensorCalibrationValuesViaCoefficient);

					// Write the Coefficient
					byte[] ValueBytes = SmartGetBytes (LightSensorCoefficient);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 3, 4);

					// Write the ALR Curve
					ValueBytes = SmartGetBytes (AlrCurve [0] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 7, 2);
					ValueBytes = SmartGetBytes (AlrCurve [0] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 9, 2);
					ValueBytes = SmartGetBytes (AlrCurve [1] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 11, 2);
					ValueBytes = SmartGetBytes (AlrCurve [1] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 13, 2);
					ValueBytes = SmartGetBytes (AlrCurve [2] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 15, 2);
					ValueBytes = SmartGetBytes (AlrCurve [2] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 17, 2);
					ValueBytes = SmartGetBytes (AlrCurve [3] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 19, 2);
					ValueBytes = SmartGetBytes (AlrCurve [3] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 21, 2);
					ValueBytes = SmartGetBytes (AlrCurve [4] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 23, 2);
					ValueBytes = SmartGetBytes (AlrCurve [4] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 25, 2);
					ValueBytes = SmartGetBytes (AlrCurve [5] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 27, 2);
					ValueBytes = SmartGetBytes (AlrCurve [5] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 29, 2);
					ValueBytes = SmartGetBytes (AlrCurve [6] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 31, 2);
					ValueBytes = SmartGetBytes (AlrCurve [6] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 33, 2);
					ValueBytes = SmartGetBytes (AlrCurve [7] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 35, 2);
					ValueBytes = SmartGetBytes (AlrCurve [7] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 37, 2);
					ValueBytes = SmartGetBytes (AlrCurve [8] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 39, 2);
					ValueBytes = SmartGetBytes (AlrCurve [8] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 41, 2);
					ValueBytes = SmartGetBytes (AlrCurve [9] [0]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 43, 2);
					ValueBytes = SmartGetBytes (AlrCurve [9] [1]);
					Array.Copy (ValueBytes, 0, ReportBuffers [OutputReport], 45, 2);

					// Every try, including a successful one, is followed by a 500 ms sleep, so
					// this loop waits between 0.5 s and 2.5 s.
					for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
						ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers [OutputReport], ReportBuffers [OutputReport].Length);

						Thread.Sleep (500);

						if (ReturnCode == true)
							break;
					}
				}
			}

			return ReturnCode;
		}

		/// <summary>
		/// The coefficient is zeroed first, so it reads 0 after any failure; AlrCurve is not
		/// cleared and keeps the caller's values on failure. On success the method decodes the
		/// layout that SetLightSensorCalibrationValues writes: coefficient at byte 3 and entry
		/// [r][c] at 7 + 4r + 2c.
		/// </summary>
		public bool GetLightSensorCalibrationValues(ref UInt32 LightSensorCoefficient, UInt16[][] AlrCurve)
		{
			bool ReturnCode = false;

			LightSensorCoefficient = 0;

			using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
				if (((SensorDebugHandle != null)) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
					ReportBuffers [OutputReport] [0] = LightSensorCalibrationReportId;
					ReportBuffers [OutputReport] [1] = Convert.ToByte (LightSensorCalibrationCommand_t.GetLightSensorCalibrationValues);

					for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
						ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers [OutputReport], ReportBuffers [OutputReport].Length);

						if (ReturnCode == true)
							break;
					}

					if (ReturnCode == true) {
						ReturnCode = RetrieveInputReport (SensorDebugHandle, LightSensorCalibrationReportId);
						if (ReturnCode == true) {
							LightSensorCoefficient = SmartToUInt32 (ReportBuffers [InputReport], 3);
							AlrCurve [0] [0] = SmartToUInt16 (ReportBuffers [InputReport], 7);
							AlrCurve [0] [1] = SmartToUInt16 (ReportBuffers [InputReport], 9);
							AlrCurve [1] [0] = SmartToUInt16 (ReportBuffers [InputReport], 11);
							AlrCurve [1] [1] = SmartToUInt16 (ReportBuffers [InputReport], 13);
							AlrCurve [2] [0] = SmartToUInt16 (ReportBuffers [InputReport], 15);
							AlrCurve [2] [1] = SmartToUInt16 (ReportBuffers [InputReport], 17);
							AlrCurve [3] [0] = SmartToUInt16 (ReportBuffers [InputReport], 19);
							AlrCurve [3] [1] = SmartToUInt16 (ReportBuffers [InputReport], 21);
							AlrCurve [4] [0] = SmartToUInt16 (ReportBuffers [InputReport], 23);
							AlrCurve [4] [1] = SmartToUInt16 (ReportBuffers [InputReport], 25);
							AlrCurve [5] [0] = SmartToUInt16 (ReportBuffers [InputReport], 27);
							AlrCurve [5] [1] = SmartToUInt16 (ReportBuffers [InputReport], 29);
							AlrCurve [6] [0] = SmartToUInt16 (ReportBuffers [InputReport], 31);
							AlrCurve [6] [1] = SmartToUInt16 (ReportBuffers [InputReport], 33);
							AlrCurve [7] [0] = SmartToUInt16 (ReportBuffers [InputReport], 35);
							AlrCurve [7] [1] = SmartToUInt16 (ReportBuffers [InputReport], 37);
							AlrCurve [8] [0] = SmartToUInt16 (ReportBuffers [InputReport], 39);
							AlrCurve [8] [1] = SmartToUInt16 (ReportBuffers [InputReport], 41);
							AlrCurve [9] [0] = SmartToUInt16 (ReportBuffers [InputReport], 43);
							AlrCurve [9] [1] = SmartToUInt16 (ReportBuffers [InputReport], 45);
						}
					}
				}
			}

			return ReturnCode;
		}

		/// <summary>
		/// Zeroes the out value first, then decodes a 4-byte signed value at byte 3 of the matched
		/// reply; any failure leaves 0.
		/// </summary>
		public bool GetRawLightSensorValue(ref Int32 RawLightSensorValue)
		{
			bool ReturnCode = false;

			RawLightSensorValue = 0;

			using (SafeFileHandle SensorDebugHandle = sensorhubclass.GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion)) {
				if (((SensorDebugHandle != null)) && (!SensorDebugHandle.IsClosed) && (!SensorDebugHandle.IsInvalid)) {
					ReportBuffers [OutputReport] [0] = LightSensorCalibrationReportId;
					ReportBuffers [OutputReport] [1] = Convert.ToByte (LightSensorCalibrationCommand_t.GetRawLightSensorValue);

					for (UInt16 Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++) {
						ReturnCode = Native.HidD_SetOutputReport (SensorDebugHandle, ReportBuffers [OutputReport], ReportBuffers [OutputReport].Length);

						if (ReturnCode == true)
							break;
					}

					if (ReturnCode == true) {
						ReturnCode = RetrieveInputReport (SensorDebugHandle, LightSensorCalibrationReportId);
						if (ReturnCode == true) {
							RawLightSensorValue = SmartToInt32 (ReportBuffers [InputReport], 3);
						}
					}
				}
			}

			return ReturnCode;
		}

		#endregion
	}
}
