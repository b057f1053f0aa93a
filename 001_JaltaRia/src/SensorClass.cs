/*
 * Drives a sensor hub through a HID control channel. Each public method opens a handle with
 * SensorHubObject.GetSensorHandle, writes a request into the shared
 * SensorHubObject.SensorHidObject.OutputReportBuffer and sends it with
 * NativeHidClass.HidD_SetOutputReport, retrying a fixed number of times. A request holds the
 * report ID in byte 0, a command byte in byte 1, a target or sub-command in bytes 2 and 3, and an
 * optional payload from byte 4. Query methods then call RetrieveInputReport, which reads
 * InputReportBuffer until a reply echoes the first four request bytes, and they decode their
 * result from byte 4 onward into a return value or ref parameter. Every method fills and reads the
 * same two buffers, so calls must be made one at a time, and each call sets only the bytes it
 * needs. Switching to bootloader mode falls back to writing the report interval of
 * SensorApiClass.STCustomSensor when the HID path does not succeed.
 */
using System;
using Microsoft.Win32.SafeHandles;
using Microsoft.WindowsAPICodePack.Sensors;
using Microsoft.Win32;

namespace JaltaRia
{
    /// <summary>
    /// Holds no fields of its own; all shared state lives in SensorHubObject's report buffers.
    /// Every method except ExitDebugModeNew and the constructor is static.
    /// </summary>
    public class SensorClass
    {
        #region Enumerations

        /// <summary>
	    /// Control node commands enumeration.
	    /// </summary>
	    private enum ControlNodeCommand_t : int
	    {
		    /// <summary>
		    /// Command codes are written into single report bytes with Convert.ToByte, so each
		    /// member must stay within 0–255; a larger value would make Convert.ToByte throw
		    /// OverflowException at the call site.
		    /// </summary>
		    GetVersion = 0x20,
		    /// <summary>
		    /// Command byte used by most configuration requests in this class; for those, byte 2
		    /// names the target and byte 3 the action, as the methods below show.
		    /// </summary>
		    CalibrationStatus = 0x30,
		    /// <summary>
		    /// SwitchMode followed by Bootloader0 and Bootloader1 in bytes 2 and 3 forms the
		    /// bootloader request; GetBootloaderVersion reuses the same two trailing bytes after
		    /// GetVersion.
		    /// </summary>
		    SwitchMode = 0x63,
		    Bootloader0 = 0x62,
		    Bootloader1 = 0x61,
		    Debug0 = 0x64,
		    Debug1 = 0x65,
		    /// <summary>
		    /// The three GetProcessorType values are sent together in bytes 1, 2 and 3 by
		    /// GetProcessorType.
		    /// </summary>
		    GetProcessorType0 = 0x1F,
		    GetProcessorType1 = 0xFF,
		    GetProcessorType2 = 0xF1,
		    GetSensors = 0x88,
		    GetLightSensor0 = 0x04,
		    GetLightSensor1 = 0x04,        
	    }

        #endregion

        #region Constants

        /// <summary>
        /// Placed in byte 0 of every output report, and preset in byte 0 of the input buffer before
        /// reads so HidD_GetInputReport asks for this report; CheckInputReport then requires the
        /// reply to carry the same byte.
        /// </summary>
        private const byte ControlNodeReportId = 0x0E;
        /// <summary>
        /// Retry limit for most requests. Both loop shapes below give exactly 25 tries: counting up
        /// from 0 with ++n &lt; 25 stops after the try made at n = 24, and counting down from 25
        /// with --n != 0 stops after the try made when n was 1.
        /// </summary>
        private const int MaximumNumberOfAttempts = 25;

        #endregion

        #region Constructors

	    /// <summary>
	    /// Empty; the static methods need no instance, and only ExitDebugModeNew is called through
	    /// an object.
	    /// </summary>
	    public SensorClass()
	    {
		    
	    }

	    #endregion

	    #region Methods (Static)

	    /// <summary>
	    /// Dispatches on the requested mode; only Bootloader leads to a device request.
	    /// </summary>
	    public static bool SwitchModes(SensorHubObject.Mode SensorHubMode)
	    {
		    bool RequestSuccessFul = false;
    		
		    switch (SensorHubMode)
		    {
			    case SensorHubObject.Mode.Bootloader:
				    RequestSuccessFul = SwitchToBootloaderMode();
				    break;
    			
			    // Any mode other than Bootloader lands here, so the method returns false without
			    // opening a handle.
			    default:
				    break;
		    }
		    return RequestSuccessFul;
	    }

	    /// <summary>
	    /// Sends the bootloader switch request over HID. When no handle could be opened or all 25
	    /// sends failed, it tries the custom sensor path instead. True means one of the two paths
	    /// succeeded; no reply is read, so on the HID path success reflects only
	    /// HidD_SetOutputReport's result.
	    /// </summary>
	    private static bool SwitchToBootloaderMode()
	    {
		    bool RequestSuccessFul = false;

		    // The using block disposes the handle when the block ends, whether or not a send
		    // succeeded.
		    using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
		    {
			    // A null handle skips the HID attempt entirely; RequestSuccessFul stays false,
			    // which sends control to the fallback below.
			    if (SensorHandle != null)
			    {
				    // Bytes 0–3 carry the whole request; no payload bytes from 4 on are written
				    // here.
				    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
				    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.SwitchMode);
				    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(ControlNodeCommand_t.Bootloader0);
				    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(ControlNodeCommand_t.Bootloader1);

				    // Tries the send up to MaximumNumberOfAttempts times and leaves at the first
				    // success; after 25 failures RequestSuccessFul is false.
				    ushort NumberOfAttempts = 0;
				    do
				    {
					    RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
					    if (RequestSuccessFul)
					    {
                            break;
					    }
			        } while (++NumberOfAttempts < MaximumNumberOfAttempts);
			    }
		    }
		    // Reached with false both when no handle was available and when every send failed; in
		    // either case the fallback's result becomes the method's result.
		    if (!RequestSuccessFul)
		    {
			    RequestSuccessFul = SwitchToBootloaderModeViaCustomSensor();
		    }
		    return RequestSuccessFul;
	    }

	    /// <summary>
	    /// Returns true when STCustomSensor is not null and both writes succeed; an exception
	    /// swallowed by the catch gives false.
	    /// </summary>
	    private static bool SwitchToBootloaderModeViaCustomSensor()
	    {
		    bool OperationStatus = false;
		    try
		    {
                if (SensorApiClass.STCustomSensor != null)
			    {
				    OperationStatus = true;
                    SensorApiClass.STCustomSensor.ReportInterval = 99;
                    SensorApiClass.STCustomSensor.ReportInterval = 98;
			    }
		    }
		    catch
		    {
			    OperationStatus = false;
		    }
		    return OperationStatus;
	    }

	    //During the development phase, the system will jump to APP automatically after few seconds if no command is received. 
        //This APIs allows to cancel such timeout and stay in APP mode unless the next Reset
        public bool ExitDebugModeNew()
        {
            // Unlike its neighbours this is an instance method; it returns false when no handle is
            // available or all sends fail.
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    // Only bytes 0 and 1 are written here; bytes 2 and 3 are sent with whatever
                    // the shared buffer already holds.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x6E;//Keep in APP mode

                    // Same 25-try send loop as the other requests; no reply is read, so true
                    // reflects only the send.
                    ushort NumberOfAttempts = 0;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (++NumberOfAttempts < MaximumNumberOfAttempts);
                }
            }
            return RequestSuccessFul;
        }

	    /// <summary>
	    /// Accepts a reply only when its first four bytes equal the four request bytes still in
	    /// OutputReportBuffer, so the output buffer must not change between sending and reading.
	    /// For example, after sending the report ID, GetVersion, Bootloader0 and Bootloader1, a
	    /// reply starting with those same four bytes passes, and any difference in bytes 0–3 fails.
	    /// </summary>
	    private static bool CheckInputReport()
	    {
		    bool IsInputReportValid = true;
    		
		    for (int Index = 0; Index < 0x04; Index++ )
		    {
			    // Once a byte differs, the flag stays false and the remaining comparisons are
			    // skipped, so any mismatch in bytes 0–3 makes the result false.
			    if (IsInputReportValid)
			    {
				    IsInputReportValid = SensorHubObject.SensorHidObject.InputReportBuffer[Index].Equals(SensorHubObject.SensorHidObject.OutputReportBuffer[Index]);
			    }
		    }
		    return IsInputReportValid;
	    }
	
	    /// <summary>
	    /// Reads input reports until one echoes the request, giving up after
	    /// MaximumNumberOfAttempts reads. It returns false if every read failed or every reply had
	    /// a different header; a failed read and a mismatching reply each use up one attempt.
	    /// </summary>
	    private static bool RetrieveInputReport(SafeFileHandle SensorHandle)
	    {
		    bool RequestSuccessFul = false;
    		
		    // Byte 0 tells HidD_GetInputReport which report to fetch; it is set once, before the
		    // loop.
		    SensorHubObject.SensorHidObject.InputReportBuffer[0] = ControlNodeReportId;
		    int NumberOfAttempts = 0;
		    do
		    {
			    // CheckInputReport runs only after a successful read. After a failed read,
			    // RequestSuccessFul is still false, because it only becomes true just before the
			    // loop breaks.
			    if(NativeHidClass.HidD_GetInputReport(SensorHandle, SensorHubObject.SensorHidObject.InputReportBuffer, SensorHubObject.SensorHidObject.InputReportBuffer.Length))
			    {
				    RequestSuccessFul = CheckInputReport();
			    }
			    if (RequestSuccessFul)
			    {
                    break;
			    }
		    } while (++NumberOfAttempts < MaximumNumberOfAttempts);
		    return RequestSuccessFul;
	    }

        /// <summary>
        /// Returns the bootloader version decoded from reply bytes 4 (low) and 5 (high). It returns
        /// 0 when there is no handle, no successful send, no matching reply or an out-of-range
        /// value, so 0 also stands for every failure.
        /// </summary>
        public static short GetBootloaderVersion()
	    {
		    bool RequestSuccessFul = false;
		    short NodeVersion = 0;

		    using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
		    {
			    if (SensorHandle != null)
			    {
				    // Request bytes 0–3; the version query carries no payload.
				    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
				    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.GetVersion);
				    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(ControlNodeCommand_t.Bootloader0);
				    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(ControlNodeCommand_t.Bootloader1);

				    ushort NumberOfAttempts = 0;
				    do
				    {
					    RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
					    if (RequestSuccessFul)
					    {
						    break;
					    }
				    } while (++NumberOfAttempts < MaximumNumberOfAttempts);

				    if (RequestSuccessFul)
				    {
					    // The reply is compared against bytes 0–3 still in OutputReportBuffer, so
					    // nothing may rewrite them between the send loop and this call.
					    RequestSuccessFul = RetrieveInputReport(SensorHandle);

					    if (RequestSuccessFul)
					    {
						    try
						    {
							    // Combines the two bytes little-endian: 0x05 and 0x01 give 0x0105
							    // = 261. Results from 0x8000 up exceed short.MaxValue, so
							    // Convert.ToInt16 throws OverflowException, the empty catch
							    // swallows it, and the method returns 0. For example, a high byte
							    // of 0x80 gives 32768 and therefore 0.
							    NodeVersion = Convert.ToInt16(SensorHubObject.SensorHidObject.InputReportBuffer[0x04] | (SensorHubObject.SensorHidObject.InputReportBuffer[0x05] << 0x08));
						    }
						    catch
						    {
						    }
					    }
				    }
			    }
		    }
		    return NodeVersion;
	    }

        /// <summary>
        /// Identifies the processor from reply byte 4: 0x46 maps to STM32F103 and 0x4C to
        /// STM32L151. Any other byte, or a failure at any step, leaves Processor.Unknown.
        /// </summary>
        public static SensorHubObject.Processor GetProcessorType()
        {
            bool RequestSuccessFul = false;
            SensorHubObject.Processor ProcessorType = SensorHubObject.Processor.Unknown;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    // Bytes 1–3 carry the three GetProcessorType codes as one request.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.GetProcessorType0);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(ControlNodeCommand_t.GetProcessorType1);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(ControlNodeCommand_t.GetProcessorType2);

                    ushort NumberOfAttempts = 0;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (++NumberOfAttempts < MaximumNumberOfAttempts);

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);

                        if (RequestSuccessFul)
                        {
                            // Only these two byte values are recognised; supporting another
                            // processor means adding a branch here and a matching Processor
                            // member.
                            if (SensorHubObject.SensorHidObject.InputReportBuffer[4] == 0x46)
                            {
                                ProcessorType = SensorHubObject.Processor.STM32F103;
                            }
                            else if (SensorHubObject.SensorHidObject.InputReportBuffer[4] == 0x4C)
                            {
                                ProcessorType = SensorHubObject.Processor.STM32L151;
                            }
                        }
                    }
                }
            }
            return ProcessorType;
        }

        /// <summary>
        /// Reads the light sensor model as text from reply byte 4 up to a zero byte. It returns
        /// "Not Detected" when that text is empty, which covers both a reply whose byte 4 is zero
        /// and any failure before the read.
        /// </summary>
        public static string GetLightSensorModel()
        {
            bool RequestSuccessFul = false;
            string LightSensorModel = "";

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    // Byte 1 is GetSensors, and bytes 2 and 3 both hold the value of
                    // GetLightSensor0.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.GetSensors);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(ControlNodeCommand_t.GetLightSensor0);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(ControlNodeCommand_t.GetLightSensor0);

                    ushort NumberOfAttempts = 0;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (++NumberOfAttempts < MaximumNumberOfAttempts);

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);

                        if (RequestSuccessFul)
                        {
                            // Each byte becomes one character with the same numeric code, so two
                            // nonzero bytes at 4 and 5 followed by 0x00 at 6 yield a two-character
                            // string.
                            int Index = 0x04;
                            while (SensorHubObject.SensorHidObject.InputReportBuffer[Index] != 0x00)
                            {
                                LightSensorModel += Convert.ToChar(SensorHubObject.SensorHidObject.InputReportBuffer[Index]);
                                Index++;
                            }
                        }
                    }
                }
            }

            // An empty string here means nothing was collected, whether from a failure or from a
            // zero at byte 4; callers cannot tell these cases apart from the returned text.
            if (LightSensorModel.Equals(""))
            {
                LightSensorModel = "Not Detected";
            }
            return LightSensorModel;
        }

        /// <summary>
        /// Sends the transformation angle under byte 2 value 0x39 and the SetAngle action, with the
        /// angle's bytes at 4 and 5; no reply is read.
        /// </summary>
        public static bool SetTransformationAngle(int TransformationAngle)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.SetAngle);

                    // Only the first two bytes of the array from ByteConverter.SmartGetBytes are
                    // copied into bytes 4 and 5; any further bytes it returns are not sent.
                    byte[] TransformationAngleBytes = ByteConverter.SmartGetBytes(TransformationAngle);
                    Array.Copy(TransformationAngleBytes, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 4, 2);
                    // Counts down from 25 and stops when the counter reaches 0 after 25 tries, or
                    // earlier on the first success.
                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Requests the stored angle with the GetAngle action and, on a matching reply, decodes the
        /// two bytes at reply offset 4 with ByteConverter.SmartToUInt16. On any failure,
        /// TransformationAngle keeps the caller's value.
        /// </summary>
        public static bool GetTransformationAngle(ref int TransformationAngle)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetAngle);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    // The read is attempted only after a successful send, because the reply check
                    // compares against the request still in OutputReportBuffer.
                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            TransformationAngle = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 4);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Writes the hysteresis as two bytes, low byte at 4 and high byte at 5, with only 5 send
        /// tries instead of 25. For example, 300 = 0x012C is sent as 0x2C and 0x01. Bits above 16
        /// are dropped, so 70000 = 0x11170 goes out as 0x1170 = 4464, and -1 goes out as 0xFF,
        /// 0xFF.
        /// </summary>
        public static bool SetHysteresis(int hysteresis)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.SetHysteresis);
                    // Masking with 0xFF keeps each value in 0–255, so Convert.ToByte cannot
                    // overflow whatever int is passed.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[4] = Convert.ToByte(hysteresis & 0xFF);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[5] = Convert.ToByte((hysteresis >> 0x08) & 0xFF);
                    // Counts from 0 while below 5, giving at most 5 tries.
                    ushort NumberOfAttempts = 0;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (++NumberOfAttempts < 0x05);
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Reads the hysteresis back from reply bytes 4 (low) and 5 (high), giving a value in
        /// 0–65535; the caller's value is kept when the handle, send or reply fails. A value from
        /// SetHysteresis reads back unchanged only if it was within 0–65535; -1, for instance,
        /// reads back as 65535.
        /// </summary>
        public static bool GetHysteresis(ref int hysteresis)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetHysteresis);
                    ushort NumberOfAttempts = 0;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (++NumberOfAttempts < 0x05);

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            // Same byte order as SetHysteresis: 0x2C at byte 4 and 0x01 at byte 5
                            // give 300.
                            hysteresis = SensorHubObject.SensorHidObject.InputReportBuffer[4] | (SensorHubObject.SensorHidObject.InputReportBuffer[5] << 0x08);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the SetScreen action with byte 2 value 0x39; GetMainSensorsReference queries the
        /// same byte 2 value with the GetReference action.
        /// </summary>
        public static bool SetMainSensorsInScreen()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.SetScreen);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Same request as SetMainSensorsInScreen with SetBase in byte 3; only the send is checked,
        /// and no reply is read.
        /// </summary>
        public static bool SetMainSensorsInBase()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.SetBase);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sets AreMainSensorsInScreen from reply byte 4, where any nonzero byte gives true and 0
        /// gives false; the flag is left unchanged when any step fails.
        /// </summary>
        public static bool GetMainSensorsReference(ref bool AreMainSensorsInScreen)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetReference);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            // Convert.ToBoolean on a byte is true for every nonzero value, so 0x01
                            // and 0xFF both read as true.
                            AreMainSensorsInScreen = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[4]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Lid detection requests put CalibrationType_t.LidDetection in byte 2 and the action in
        /// byte 3: Disable here, GetZeroLevelCalibration in EnableLidDetection and GetStatus in
        /// GetLidDetectionStatus.
        /// </summary>
        public static bool DisableLidDetection()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(CalibrationType_t.LidDetection);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.Disable);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the GetZeroLevelCalibration value as the action byte. The same value is the enable
        /// action for book mode, the gyrometer low-pass filter, the light sensor interrupt and the
        /// secondary accelerometer interrupt.
        /// </summary>
        public static bool EnableLidDetection()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(CalibrationType_t.LidDetection);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetZeroLevelCalibration);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Reports whether lid detection is on from reply byte 4, nonzero meaning true;
        /// IsLidDetectionEnabled keeps its value if no matching reply arrives.
        /// </summary>
        public static bool GetLidDetectionStatus(ref bool IsLidDetectionEnabled)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(CalibrationType_t.LidDetection);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetStatus);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            IsLidDetectionEnabled = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Book mode uses the same three-request pattern as lid detection, with
        /// CalibrationType_t.BookMode in byte 2.
        /// </summary>
        public static bool DisableBookMode()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(CalibrationType_t.BookMode);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.Disable);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the GetZeroLevelCalibration action byte for book mode; success means the report
        /// was sent, since no reply is read.
        /// </summary>
        public static bool EnableBookMode()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(CalibrationType_t.BookMode);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetZeroLevelCalibration);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Reads the book mode state from reply byte 4. Like the other status queries, it returns
        /// true only after a send and a reply whose first four bytes echo the request.
        /// </summary>
        public static bool GetBookModeStatus(ref bool IsBookModeEnabled)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(CalibrationType_t.BookMode);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetStatus);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            IsBookModeEnabled = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Low-pass filter requests put SensorType_t.PRIMARY_GYROMETER in byte 2 with a plain
        /// action byte. The clamp requests below use the same target with 0x10 OR-ed into the
        /// action, which is what keeps the two features apart.
        /// </summary>
        public static bool DisableGyrometerLpf()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.PRIMARY_GYROMETER);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.Disable);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the GetZeroLevelCalibration action to the gyrometer target with no payload.
        /// </summary>
        public static bool EnableGyrometerLpf()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.PRIMARY_GYROMETER);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetZeroLevelCalibration);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Reads the filter state from reply byte 4; the clamp status query sends a different
        /// action byte and so gets its own reply.
        /// </summary>
        public static bool GetGyrometerLpfStatus(ref bool IsGyrometerLpfEnabled)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.PRIMARY_GYROMETER);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetStatus);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            IsGyrometerLpfEnabled = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the Disable action with bit 0x10 set; without that bit this would be the same
        /// request as DisableGyrometerLpf.
        /// </summary>
        public static bool DisableGyrometerClamp()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.PRIMARY_GYROMETER);
                    // The OR of 0x10 and a byte is at most 0xFF, so the outer Convert.ToByte
                    // cannot overflow.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(0x10 | Convert.ToByte(CalibrationType_t.Disable));

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the enable action and the threshold in one report: four bytes from
        /// ByteConverter.SmartGetBytes(GyrometerClampThreshold) go to bytes 4–7.
        /// </summary>
        public static bool EnableGyrometerClamp(int GyrometerClampThreshold)
        {
	        bool RequestSuccessFul = false;
    		
	        using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
	        {
		        if (SensorHandle != null)
		        {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
			        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.PRIMARY_GYROMETER);
			        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(0x10 | Convert.ToByte(CalibrationType_t.GetZeroLevelCalibration));

                    byte[] bGyrometerClampThreshold = ByteConverter.SmartGetBytes(GyrometerClampThreshold);
			        // Four bytes are copied here, unlike the two-byte copies used for the angle
			        // and free-fall values.
			        Array.Copy(bGyrometerClampThreshold, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 4, 4);

			        ushort NumberOfAttempts = MaximumNumberOfAttempts;
			        do
			        {
				        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
				        if (RequestSuccessFul)
				        {
					        break;
				        }
			        } while (!(--NumberOfAttempts).Equals(0));
		        }
	        }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Fills both ref values from one reply. Byte 4 gives the enabled flag, and only when that
        /// flag is true does ByteConverter.SmartToInt32 at offset 5 give the threshold. When the
        /// clamp reads as disabled, GyrometerClampThreshold keeps whatever the caller passed in.
        /// </summary>
        public static bool GetGyrometerClampStatus(ref bool IsGyrometerClampEnabled, ref int GyrometerClampThreshold)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.PRIMARY_GYROMETER);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(0x10 | Convert.ToByte(CalibrationType_t.GetStatus));

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            IsGyrometerClampEnabled = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                            if (IsGyrometerClampEnabled)
                            {
                                // The reply threshold starts at byte 5, one byte later than the
                                // byte 4 at which EnableGyrometerClamp writes it, because byte 4
                                // of the reply holds the flag.
                                GyrometerClampThreshold = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 0x05);
                            }
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the ambient light threshold with the SetLux action to the LIGHT_SENSOR target; no
        /// reply is read.
        /// </summary>
        public static bool SetALSThreshold(uint ALSThreshold)
        {
	        bool RequestSuccessFul = false;
    		
	        using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
	        {
                if (SensorHandle != null)
		        {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
			        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
			        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.SetLux);

                    byte[] bALSThreshold = ByteConverter.SmartGetBytes(ALSThreshold);
			        // Only three bytes of the converted value are copied, into bytes 4–6; nothing
			        // in this method writes byte 7 or later.
			        Array.Copy(bALSThreshold, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 4, 3);

			        ushort NumberOfAttempts = MaximumNumberOfAttempts;
			        do
			        {
				        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
				        if (RequestSuccessFul)
				        {
					        break;
				        }
			        } while (!(--NumberOfAttempts).Equals(0));
		        }
	        }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Requests the threshold with GetLux and decodes it from reply offset 4 with
        /// ByteConverter.SmartToUInt32; ALSThreshold keeps the caller's value when any step fails.
        /// </summary>
        public static bool GetALSThreshold(ref uint ALSThreshold)
        {
	        bool RequestSuccessFul = false;
    		
	        using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
	        {
                if (SensorHandle != null)
		        {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
			        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
			        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetLux);

                    // Byte 4 of the request gets a random value from 0 to 254, since Random.Next
                    // excludes its upper bound. CheckInputReport compares only bytes 0–3, so this
                    // byte takes no part in matching the reply.
                    Random rand = new Random();
                    SensorHubObject.SensorHidObject.OutputReportBuffer[4] = Convert.ToByte(rand.Next(0, 0xFF));

			        ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    // This loop counts a separate Index up from 0 against the 25 held in
                    // NumberOfAttempts, which again gives 25 tries.
                    ushort Index = 0;
			        do
			        {
				        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
				        if (RequestSuccessFul)
				        {
					        break;
				        }
			        } while (++Index < NumberOfAttempts);

			        if (RequestSuccessFul)
			        {
				        RequestSuccessFul = RetrieveInputReport(SensorHandle);
				        if (RequestSuccessFul)
				        {
					        ALSThreshold = ByteConverter.SmartToUInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 0x04);
				        }
			        }
		        }
	        }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Dynamic scaling has its own action values, DisableDynamicScaling, EnableDynamicScaling
        /// and GetDynamicScaling, all sent to the LIGHT_SENSOR target.
        /// </summary>
        public static bool DisableDynamicScaling()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.DisableDynamicScaling);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Counterpart of DisableDynamicScaling; both only send the request and report whether
        /// HidD_SetOutputReport succeeded.
        /// </summary>
        public static bool EnableDynamicScaling()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.EnableDynamicScaling);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// The ref flag receives reply byte 4 of the GetDynamicScaling request, nonzero meaning
        /// true; it is left unchanged on failure.
        /// </summary>
        public static bool GetDynamicScalingFeatureStatus(ref bool IsLightSensorInterruptEnabled)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetDynamicScaling);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            IsLightSensorInterruptEnabled = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Light sensor interrupt requests target LIGHT_SENSOR with the shared Disable,
        /// GetZeroLevelCalibration and GetStatus actions, unlike dynamic scaling on the same
        /// target.
        /// </summary>
        public static bool DisableLightSensorInterrupt()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.Disable);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the GetZeroLevelCalibration action byte to the light sensor target.
        /// </summary>
        public static bool EnableLightSensorInterrupt()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetZeroLevelCalibration);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Reads the interrupt state from reply byte 4; the caller's flag is left unchanged on
        /// failure.
        /// </summary>
        public static bool GetLightSensorInterrupt(ref bool IsLightSensorInterruptEnabled)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.LIGHT_SENSOR);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetStatus);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            IsLightSensorInterruptEnabled = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// The three axis convention requests use byte 2 value 0x39 with action 0x01 here, 0x00 in
        /// SetNewAxisConvention and 0x02 in GetCurrentAxisConvention. These raw bytes are written
        /// directly rather than through CalibrationType_t.
        /// </summary>
        public static bool SetOriginalAxisConvention()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(0x01);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends action byte 0x00; like SetOriginalAxisConvention, it reads no reply.
        /// </summary>
        public static bool SetNewAxisConvention()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(0x00);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// CurrentAxisConvention becomes true for any nonzero reply byte 4 and false for 0; it is
        /// left unchanged on failure.
        /// </summary>
        public static bool GetCurrentAxisConvention(ref bool CurrentAxisConvention)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x39);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(0x02);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            CurrentAxisConvention = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Hide and unhide requests use command byte 0x0F instead of CalibrationStatus; byte 2
        /// selects the operation and byte 3 the sensor. Physical sensors use 0x80 to hide and 0x00
        /// to unhide, logical sensors 0x81 and 0x01, so each hide value differs from its unhide
        /// value only by bit 0x80.
        /// </summary>
        public static bool HidePhysicalSensor(SensorType_t SensorType)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(0x0F);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x80);
                    // Convert.ToByte on an enum converts its underlying value and throws
                    // OverflowException when that value is outside 0–255. The exception is not
                    // caught here, so it leaves the method after the using block disposes the
                    // handle.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(SensorType);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends byte 2 value 0x00 for the given physical sensor; no reply is read.
        /// </summary>
        public static bool UnHidePhysicalSensor(SensorType_t SensorType)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(0x0F);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x00);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(SensorType);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Same layout as HidePhysicalSensor, but takes a HidSensorType_t and puts 0x81 in byte 2.
        /// </summary>
        public static bool HideLogicalSensor(HidSensorType_t HidSensorType)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(0x0F);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x81);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(HidSensorType);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {

                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends 0x01 in byte 2 for the given logical sensor type, the unhide counterpart of
        /// HideLogicalSensor.
        /// </summary>
        public static bool UnHideLogicalSensor(HidSensorType_t HidSensorType)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(0x0F);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(0x01);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(HidSensorType);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Free-fall interrupt requests target SECONDARY_ACCELEROMETER; this one sends the
        /// GetZeroLevelCalibration action.
        /// </summary>
        public static bool EnableSecondaryAccelerometerFreeFallInterrupt()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.SECONDARY_ACCELEROMETER);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetZeroLevelCalibration);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the Disable action to the same secondary accelerometer target.
        /// </summary>
        public static bool DisableSecondaryAccelerometerFreeFallInterrupt()
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.SECONDARY_ACCELEROMETER);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.Disable);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Reads the interrupt state from reply byte 4 into the ref flag, nonzero meaning true, and
        /// leaves it unchanged on failure.
        /// </summary>
        public static bool SecondaryAccelerometerFreeFallInterruptStatus(ref bool IsSecondaryAccelerometerSensorInterruptEnabled)
        {
            bool RequestSuccessFul = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.SECONDARY_ACCELEROMETER);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetStatus);

                    ushort NumberOfAttempts = MaximumNumberOfAttempts;
                    do
                    {
                        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (RequestSuccessFul)
                        {
                            break;
                        }
                    } while (!(--NumberOfAttempts).Equals(0));

                    if (RequestSuccessFul)
                    {
                        RequestSuccessFul = RetrieveInputReport(SensorHandle);
                        if (RequestSuccessFul)
                        {
                            IsSecondaryAccelerometerSensorInterruptEnabled = Convert.ToBoolean(SensorHubObject.SensorHidObject.InputReportBuffer[0x04]);
                        }
                    }
                }
            }
            return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the free-fall threshold under the SetThreshold action, with the first two bytes of
        /// ByteConverter.SmartGetBytes(thresholdLSB) at bytes 4 and 5; no reply is read.
        /// </summary>
        public static bool SecondaryAccelerometerSetFreeFallThreshold(SensorType_t SensorType, int thresholdLSB)
        {
	        bool RequestSuccessFul = false;
    		
	        using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
	        {
                if (SensorHandle != null)
		        {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
			        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.SECONDARY_ACCELEROMETER);
			        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.SetThreshold);

			        byte[] bthresholdLSB = ByteConverter.SmartGetBytes(thresholdLSB);
			        // Two bytes are copied; bytes from 6 on are not written by this method.
			        Array.Copy(bthresholdLSB, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 4, 2);

			        ushort NumberOfAttempts = MaximumNumberOfAttempts;
			        do
			        {
				        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
				        if (RequestSuccessFul)
				        {
					        break;
				        }
			        } while (!(--NumberOfAttempts).Equals(0));
		        }
	        }
	        return RequestSuccessFul;
        }

        /// <summary>
        /// Requests the threshold with GetThreshold plus a random byte 4, then decodes two bytes at
        /// reply offset 4 with ByteConverter.SmartToUInt16. The value is stored only when
        /// SensorType equals SECONDARY_ACCELEROMETER; for any other SensorType the method can
        /// return true and leave thresholdLSB unchanged.
        /// </summary>
        public static bool SecondaryAccelerometerGetFreeFallThreshold(SensorType_t SensorType, ref uint thresholdLSB)
        {
	        bool RequestSuccessFul = false;
    		
	        using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
	        {
                if (SensorHandle != null)
		        {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
			        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.SECONDARY_ACCELEROMETER);
			        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetThreshold);

                    Random rand = new Random();
                    // As in GetALSThreshold, byte 4 is random in 0–254 and takes no part in the
                    // reply check, which covers bytes 0–3 only.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[4] = Convert.ToByte(rand.Next(0, 0xFF));

			        ushort NumberOfAttempts = MaximumNumberOfAttempts;
			        do
			        {
				        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
				        if (RequestSuccessFul)
				        {
					        break;
				        }
			        } while (!(--NumberOfAttempts).Equals(0));

			        if (RequestSuccessFul)
			        {
				        RequestSuccessFul = RetrieveInputReport(SensorHandle);
				        // Both conditions must hold before the value is written; a matching reply
				        // alone is not enough.
				        if (RequestSuccessFul && SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
				        {
					        thresholdLSB = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 0x04);
				        }
			        }
		        }
	        }
	        return RequestSuccessFul;
        }

        /// <summary>
        /// Sends the free-fall duration the same way as the threshold, with the SetDuration action
        /// and two bytes at 4 and 5.
        /// </summary>
        public static bool SecondaryAccelerometerSetFreeFallDuration(SensorType_t SensorType, int durationLSB)
        {
	        bool RequestSuccessFul = false;
    		
	        using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
	        {
                if (SensorHandle != null)
		        {
			        SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.	
			        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.SECONDARY_ACCELEROMETER);
			        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.SetDuration);

			        byte[] bdurationLSB = ByteConverter.SmartGetBytes(durationLSB);
			        Array.Copy(bdurationLSB, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 4, 2);

			        ushort NumberOfAttempts = MaximumNumberOfAttempts;
			        do
			        {
				        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
				        if(RequestSuccessFul)
				        {
					        break;
				        }
			        } while(!(--NumberOfAttempts).Equals(0));
		        }
	        }
	        return RequestSuccessFul;
        }

        /// <summary>
        /// Works like SecondaryAccelerometerGetFreeFallThreshold but sends the GetDuration action,
        /// and it resets durationLSB to 0 before anything else.
        /// </summary>
        public static bool SecondaryAccelerometerGetFreeFallDuration(SensorType_t SensorType, ref uint durationLSB)
        {
	        bool RequestSuccessFul = false;
	        // Because of this reset, every failure, and every SensorType other than
	        // SECONDARY_ACCELEROMETER, leaves durationLSB at 0 rather than at the caller's value.
	        durationLSB = 0;
    		
	        using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
	        {
                if (SensorHandle != null)
		        {
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = ControlNodeReportId; //Report ID.
			        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(ControlNodeCommand_t.CalibrationStatus);
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(SensorType_t.SECONDARY_ACCELEROMETER);
			        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(CalibrationType_t.GetDuration);

                    Random rand = new Random();
                    SensorHubObject.SensorHidObject.OutputReportBuffer[4] = Convert.ToByte(rand.Next(0, 0xFF));

			        ushort NumberOfAttempts = MaximumNumberOfAttempts;
			        do
			        {
				        RequestSuccessFul = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
				        if (RequestSuccessFul)
				        {
					        break;
				        }
			        } while (!(--NumberOfAttempts).Equals(0));

			        if (RequestSuccessFul)
			        {
				        RequestSuccessFul = RetrieveInputReport(SensorHandle);
				        if (RequestSuccessFul && SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
				        {
					        durationLSB = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 0x04);
				        }
			        }
		        }
	        }
	        return RequestSuccessFul;
        }

	    #endregion
    }
}
