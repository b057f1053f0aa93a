/*
 * Drives a sensor hub's manufacturing and calibration commands over HID. Each command is packed
 * into the static output report buffer of SensorHubObject.SensorHidObject and sent with
 * NativeHidClass.HidD_SetOutputReport. Every public method opens its own handle through
 * SensorHubObject.GetSensorHandle, disposes it on return, and returns a bool that is true only
 * when every send succeeded and, for reads, every reply passed its check. Get methods follow each
 * send by polling the static input report buffer until a reply echoes the first four request bytes
 * and carries 1 in byte 4, then decode payload fields from byte 5 onward. Tables too large for one
 * report, the ALR curve and the coefficients, travel in pages numbered in the low bits of the
 * command byte, and a failed page stops the rest. Both buffers are shared static state, so two
 * calls running at once would overwrite each other's bytes.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32.SafeHandles;
using System.Management;
using System.Threading;

namespace JaltaRia
{
    /// <summary>
    /// Has no instance state: the constructor is empty and every method is static, so an instance
    /// adds nothing to calling the methods through the class name.
    /// </summary>
    public class ManufacturingClass
    {
        //************************************************************
        //* Command
        //************************************************************
        private enum option : int
        {
            /// <summary>
            /// Group values for the upper nibble of the command byte. The low nibble selects the
            /// sensor, so OFFSET 0x20 plus sensor index 3 gives 0x23, which is
            /// SET_OFFSET_SECONDARY_ACCELEROMETER in the command enum below.
            /// </summary>
            OUTPUT = 0x10,
            OFFSET = 0x20,
            SENSITIVITY = 0x30,
            ORIENTATION = 0x40,
            ALR_CURVE = 0x50,
            COEFFICIENT = 0x60,
            THRESHOLD = 0x70
        }
        /// <summary>
        /// Bit 7 of the command byte separates reads from writes. ORing GET 0x80 onto a set code
        /// gives the matching get code; for example, 0x20 | 0x80 = 0xA0,
        /// GET_OFFSET_PRIMARY_ACCELEROMETER.
        /// </summary>
        private enum get_set : int 
        {
            SET = 0x00,
            GET = 0x80
        }
        /// <summary>
        /// Command byte values that go into byte 2 of the output report. Each value is an option
        /// group nibble, plus 0x80 for reads, plus a sensor index in the low nibble. The sensor
        /// indexes are primary accelerometer 0, primary gyrometer 1, primary magnetometer 2,
        /// secondary accelerometer 3, barometer 4 and light sensor 5.
        /// </summary>
        private enum command : int
        {
            /// <summary>
            /// Output group 0x10 to 0x15, one code per sensor in the index order above; the read
            /// forms are 0x90 to 0x95.
            /// </summary>
            SET_OUTPUT_PRIMARY_ACCELEROMETER = 0x10,
            SET_OUTPUT_PRIMARY_GYROMETER = 0x11,
            SET_OUTPUT_PRIMARY_MAGNETOMETER = 0x12,
            SET_OUTPUT_SECONDARY_ACCELEROMETER = 0x13,
            SET_OUTPUT_BAROMETER = 0x14,
            SET_OUTPUT_LIGHT_SENSOR = 0x15,

            /// <summary>
            /// Offset group 0x20 to 0x25. SetSensorOffset sends 0x20 to 0x24 for the four triaxial
            /// sensors and the barometer.
            /// </summary>
            SET_OFFSET_PRIMARY_ACCELEROMETER = 0x20,
            SET_OFFSET_PRIMARY_GYROMETER = 0x21,
            SET_OFFSET_PRIMARY_MAGNETOMETER = 0x22,
            SET_OFFSET_SECONDARY_ACCELEROMETER = 0x23,
            SET_OFFSET_BAROMETER = 0x24,
            SET_OFFSET_LIGHT_SENSOR = 0x25,

            /// <summary>
            /// Sensitivity group 0x30 to 0x35. SetSensorSensitivity sends only 0x30 for the primary
            /// accelerometer and 0x35 for the light sensor.
            /// </summary>
            SET_SENSITIVITY_PRIMARY_ACCELEROMETER = 0x30,
            SET_SENSITIVITY_PRIMARY_GYROMETER = 0x31,
            SET_SENSITIVITY_PRIMARY_MAGNETOMETER = 0x32,
            SET_SENSITIVITY_SECONDARY_ACCELEROMETER = 0x33,
            SET_SENSITIVITY_BAROMETER = 0x34,
            SET_SENSITIVITY_LIGHT_SENSOR = 0x35,

            /// <summary>
            /// Threshold group 0x70 with light sensor index 5, giving 0x75; its read form further
            /// down is 0x75 | 0x80 = 0xF5.
            /// </summary>
            SET_THESHOLD_LIGHT_SENSOR = 0x75,

            /// <summary>
            /// Orientation group 0x40 to 0x45. SetSensorOrientation sends the first four, for the
            /// triaxial sensors.
            /// </summary>
            SET_ORIENTATION_PRIMARY_ACCELEROMETER = 0x40,
            SET_ORIENTATION_PRIMARY_GYROMETER = 0x41,
            SET_ORIENTATION_PRIMARY_MAGNETOMETER = 0x42,
            SET_ORIENTATION_SECONDARY_ACCELEROMETER = 0x43,
            SET_ORIENTATION_BAROMETER = 0x44,
            SET_ORIENTATION_LIGHT_SENSOR = 0x45,

            /// <summary>
            /// Base code for the ALR curve. SetAlrCurve sends it as is for page 0 and ORs 1, 2 and
            /// 3 into it for the later pages, giving 0x51, 0x52 and 0x53.
            /// </summary>
            SET_ALR_CURVE = 0x50,

            /// <summary>
            /// Base code for the coefficients. SetCoefficient sends pages 0x60, 0x61 and 0x62.
            /// </summary>
            SET_COEFFICIENT = 0x60,

            /// <summary>
            /// Read codes mirror the set codes with 0x80 added: 0x10 | 0x80 = 0x90 for the primary
            /// accelerometer output, up to 0x95 for the light sensor.
            /// </summary>
            GET_OUTPUT_PRIMARY_ACCELEROMETER = 0x90,
            GET_OUTPUT_PRIMARY_GYROMETER = 0x91,
            GET_OUTPUT_PRIMARY_MAGNETOMETER = 0x92,
            GET_OUTPUT_SECONDARY_ACCELEROMETER = 0x93,
            GET_OUTPUT_BAROMETER = 0x94,
            GET_OUTPUT_LIGHT_SENSOR = 0x95,

            /// <summary>
            /// GetSensorOffset sends 0xA0 to 0xA4 from this group, one per supported sensor.
            /// </summary>
            GET_OFFSET_PRIMARY_ACCELEROMETER = 0xA0,
            GET_OFFSET_PRIMARY_GYROMETER = 0xA1,
            GET_OFFSET_PRIMARY_MAGNETOMETER = 0xA2,
            GET_OFFSET_SECONDARY_ACCELEROMETER = 0xA3,
            GET_OFFSET_BAROMETER = 0xA4,
            GET_OFFSET_LIGHT_SENSOR = 0xA5,

            /// <summary>
            /// GetSensorSensitivity sends only 0xB0 and 0xB5 from this group, for the two sensors
            /// it accepts.
            /// </summary>
            GET_SENSITIVITY_PRIMARY_ACCELEROMETER = 0xB0,
            GET_SENSITIVITY_PRIMARY_GYROMETER = 0xB1,
            GET_SENSITIVITY_PRIMARY_MAGNETOMETER = 0xB2,
            GET_SENSITIVITY_SECONDARY_ACCELEROMETER = 0xB3,
            GET_SENSITIVITY_BAROMETER = 0xB4,
            GET_SENSITIVITY_LIGHT_SENSOR = 0xB5,

            GET_THRESHOLD_LIGHT_SENSOR = 0xF5,

            /// <summary>
            /// GetSensorOrientation sends 0xC0 to 0xC3 for the four triaxial sensors.
            /// </summary>
            GET_ORIENTATION_PRIMARY_ACCELEROMETER = 0xC0,
            GET_ORIENTATION_PRIMARY_GYROMETER = 0xC1,
            GET_ORIENTATION_PRIMARY_MAGNETOMETER = 0xC2,
            GET_ORIENTATION_SECONDARY_ACCELEROMETER = 0xC3,
            GET_ORIENTATION_BAROMETER = 0xC4,
            GET_ORIENTATION_LIGHT_SENSOR = 0xC5,

            /// <summary>
            /// Page 0 of the ALR curve read; GetAlrCurve derives 0xD1, 0xD2 and 0xD3 for pages 1 to
            /// 3 by ORing the page number into this value.
            /// </summary>
            GET_ALR_CURVE = 0xD0,

            /// <summary>
            /// Page 0 of the coefficient read; GetCoefficient derives 0xE1 and 0xE2 for the next
            /// two pages.
            /// </summary>
            GET_COEFFICIENT = 0xE0,

            /// <summary>
            /// 0xFF and 0xFE fill the whole byte and do not follow the group, read bit and sensor
            /// index layout above.
            /// </summary>
            POWER_ON_MOTION_SENSORS = 0xFF,
            POWER_OFF_MOTION_SENSORS = 0xFE
        }
        /// <summary>
        /// Codes written directly into byte 1 of the report, where get and set commands put 0x67.
        /// PowerOffAllSensors sends ExitDebugMode, 0x6E, from this set.
        /// </summary>
        public enum SensorSelfTestCommand_t : int
        {
            ExitDebugMode = 0x6E,
            ExitToSensorMode = 0x6F,
            ExitToBootloader = 0x6D
        }

        //************************************************************
        //* Attribute
        //************************************************************
        private const byte REPORT_ID = 0x0E;
        /// <summary>
        /// Each send or receive is tried at most 25 times, back to back with no pause, before the
        /// method gives up and returns false.
        /// </summary>
        private const int TotalNumberOfAttempts = 25;

        //************************************************************
        //* Constructor
        //************************************************************
        public ManufacturingClass()
        {
        }

        //************************************************************
        //* Function
        //************************************************************

        //
        // Description: Power On all sensors
        //
        public static bool PowerOnAllSensors()
        {
            // Stays false when no handle can be opened, so a missing device reports failure
            // without touching the shared buffer.
            bool Result = false;

            // The handle lives only for this call. A using block on a null handle skips Dispose,
            // so the null check below is the only guard needed.
            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID = 14
                    // Byte 1 carries the code 0x65 itself, not the 0x67 marker that get and set
                    // commands use. Only bytes 0 and 1 are written, so bytes from index 2 on keep
                    // whatever an earlier call left in the shared buffer.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(0x65);

                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        // Sends the whole buffer every time and leaves the loop at the first call
                        // that returns true. Result is true after at most 25 tries, or false after
                        // all 25 fail.
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                }
            }

            // No input report is read here, so true only means one send call succeeded.
            return Result;
        }

        //
        // Description: Power Off all sensors
        //
        public static bool PowerOffAllSensors()
        {
            // Follows the same path as PowerOnAllSensors, with ExitDebugMode 0x6E in byte 1 in
            // place of 0x65.
            bool Result = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID = 14
                    // Convert.ToByte turns the enum into 0x6E. As in PowerOnAllSensors, only bytes
                    // 0 and 1 are written for this report.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = Convert.ToByte(SensorSelfTestCommand_t.ExitDebugMode);

                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        // Up to 25 tries, stopping at the first send that returns true; a false
                        // Result means every try failed.
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                }
            }

            return Result;
        }

        //
        // Description: Check calibration input report
        //
        private static bool CheckCalibrationInputReport()
        {
            // Starts true and turns false at the first mismatch. A reply passes only if it echoes
            // the report ID, the 0x67 marker, the command byte and the operation ID, and then
            // carries a status of 1.
            bool Result = true;

            //
            // Validate all bytes in the input report received from the HID Utility.
            //
            for (byte ByteIndex = 0; ByteIndex < 4; ByteIndex++)
            {
                // Compares reply bytes 0 to 3 with the request still held in the output buffer, so
                // nothing may change the output buffer between send and receive. For example, a
                // request starting 0E 67 90 2A needs a reply starting 0E 67 90 2A; a reply
                // carrying operation ID 2B fails here.
                if (SensorHubObject.SensorHidObject.InputReportBuffer[ByteIndex] != SensorHubObject.SensorHidObject.OutputReportBuffer[ByteIndex])
                {
                    Result = false;
                    break;
                }
            }

            if (Result)
            {
                // Byte 4 acts as a status byte: only the value 1 passes, and 0 or any other value
                // fails the check even when all four echo bytes matched.
                Result = SensorHubObject.SensorHidObject.InputReportBuffer[4] == 1;
            }
            
            // The caller decodes the payload from byte 5 onward only when this returns true.
            return Result;
        }

        //
        // Description: Retrieve calibration input report
        //
        private static bool RetrieveCalibrationInputReport(SafeFileHandle SensorHandle, byte ReportId)
        {
            // Uses the handle its caller already opened, so it must run inside that caller's using
            // block, after the send that filled the output buffer.
            bool Result = false;

            //
            // Set the first byte of the buffer to the report ID
            //
            SensorHubObject.SensorHidObject.InputReportBuffer[0] = ReportId;

            //
            // Request an input report from the device until a valid one
            // is received or all attempts fail.
            //
            for (int Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
            {
                // Each attempt reads into the same shared input buffer. A read that fails and a
                // reply that fails CheckCalibrationInputReport both use up one of the 25 attempts,
                // so non-matching replies are dropped until a matching one arrives or the attempts
                // run out.
                Result = NativeHidClass.HidD_GetInputReport(SensorHandle, SensorHubObject.SensorHidObject.InputReportBuffer, SensorHubObject.SensorHidObject.InputReportBuffer.Length);
                if (Result)
                {
                    // Only a read that succeeded is checked; the check compares against the
                    // request the caller left in the output buffer.
                    Result = CheckCalibrationInputReport();
                }
                if (Result)
                {
                    break;
                }
            }

            // On false, the input buffer still holds the last reply read, and none of the callers
            // decode it in that case.
            return Result;
        }

        //
        // Description: Get sensor output
        //
        public static bool GetSensorOutput(SensorType_t SensorType, ref int[] Output)
        {
            // Output is zeroed before any check, so on every failure path the caller sees zeros. A
            // null array throws here, before the device is opened.
            bool Result = false;

            //
            // Clear output
            //
            Array.Clear(Output, 0, Output.Length);

            // The array length must match the sensor: 3 for the four triaxial sensors, 2 for the
            // barometer and 4 for the light sensor. Any other sensor type, or a wrong length,
            // leaves Result false and returns without opening the device.
            if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER) || SensorType.Equals(SensorType_t.PRIMARY_GYROMETER) ||
                SensorType.Equals(SensorType_t.PRIMARY_MAGNETOMETER) || SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
            {
                Result = Output.Length == 3;
            }
            else if (SensorType.Equals(SensorType_t.BAROMETER))
            {
                Result = Output.Length == 2;
            }
            else if (SensorType.Equals(SensorType_t.LIGHT_SENSOR))
            {
                Result = Output.Length == 4;
            }

            if (Result)
            {
                // Opened only after the length check has passed; the handle is disposed when this
                // block ends, whatever the outcome.
                using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
                {
                    if (SensorHandle != null)
                    {
                        //
                        // Prepare the output report
                        //
                        SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                        // 0x67 in byte 1 marks a get or set command, and the command code goes in
                        // byte 2.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                        // Every sensor type that passed the length check has a case here, so byte
                        // 2 always holds a GET_OUTPUT code (0x90 to 0x95) for this request.
                        switch (SensorType)
                        {
                            case SensorType_t.PRIMARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OUTPUT_PRIMARY_ACCELEROMETER); break;
                            case SensorType_t.PRIMARY_GYROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OUTPUT_PRIMARY_GYROMETER); break;
                            case SensorType_t.PRIMARY_MAGNETOMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OUTPUT_PRIMARY_MAGNETOMETER); break;
                            case SensorType_t.SECONDARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OUTPUT_SECONDARY_ACCELEROMETER); break;
                            case SensorType_t.BAROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OUTPUT_BAROMETER); break;
                            case SensorType_t.LIGHT_SENSOR:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OUTPUT_LIGHT_SENSOR); break;
                        }

                        // Byte 3 is a random operation ID from 0 to 254, because Next excludes its
                        // upper bound. The reply must echo this ID, which lets
                        // CheckCalibrationInputReport match the answer to this request.
                        Random OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            // Up to 25 send tries, stopping at the first one that returns true.
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        // Waits for a reply only after a successful send. Byte 4 of the request is
                        // not written by this method, and the payload is read from byte 5 of the
                        // reply.
                        if (Result)
                        {
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                // Triaxial readings arrive as three 32-bit signed values at bytes
                                // 5, 9 and 13, which go to Output[0], Output[1] and Output[2] in
                                // that order.
                                if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER) || SensorType.Equals(SensorType_t.PRIMARY_GYROMETER) ||
                                    SensorType.Equals(SensorType_t.PRIMARY_MAGNETOMETER) || SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
                                {
                                    Output[0] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                    Output[1] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                                    Output[2] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 13);
                                }
                                else if (SensorType.Equals(SensorType_t.BAROMETER))
                                {
                                    // The barometer reply holds a 32-bit signed value at byte 5
                                    // and a 16-bit unsigned value at byte 9. Both are widened into
                                    // the int array, so the second element stays within 0 to
                                    // 65535.
                                    Output[0] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                    Output[1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                                }
                                else if (SensorType.Equals(SensorType_t.LIGHT_SENSOR))
                                {
                                    // Light sensor readings are four 16-bit unsigned values packed
                                    // back to back at bytes 5, 7, 9 and 11, ending at byte 12.
                                    Output[0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                    Output[1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 7);
                                    Output[2] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                                    Output[3] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 11);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Overwrites the true left by the length check, so a device that cannot be
                        // opened reports failure with the array still zeroed.
                        Result = false;
                    }
                }
            }

            return Result;
        }

        //
        // Description: Get sensor offset
        //
        public static bool GetSensorOffset(SensorType_t SensorType, ref int[] Offset)
        {
            // Uses the same clear, check, send, reply and decode path as GetSensorOutput, with
            // GET_OFFSET codes and its own length rules.
            bool Result = false;

            //
            // Clear offset
            //
            Array.Clear(Offset, 0, Offset.Length);

            // Needs 3 values for the triaxial sensors and 1 for the barometer. The light sensor
            // has no branch here, so it returns false with the array cleared, as does a wrong
            // length.
            if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER) || SensorType.Equals(SensorType_t.PRIMARY_GYROMETER) ||
                SensorType.Equals(SensorType_t.PRIMARY_MAGNETOMETER) || SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
            {
                Result = Offset.Length == 3;
            }
            else if (SensorType.Equals(SensorType_t.BAROMETER))
            {
                Result = Offset.Length == 1;
            }

            if (Result)
            {
                using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
                {
                    if (SensorHandle != null)
                    {
                        //
                        // Prepare the output report
                        //
                        SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                        // Covers exactly the five types the length check accepts, so byte 2 always
                        // gets a code from 0xA0 to 0xA4.
                        switch (SensorType)
                        {
                            case SensorType_t.PRIMARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OFFSET_PRIMARY_ACCELEROMETER); ; break;
                            case SensorType_t.PRIMARY_GYROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OFFSET_PRIMARY_GYROMETER); break;
                            case SensorType_t.PRIMARY_MAGNETOMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OFFSET_PRIMARY_MAGNETOMETER); break;
                            case SensorType_t.SECONDARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OFFSET_SECONDARY_ACCELEROMETER); break;
                            case SensorType_t.BAROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_OFFSET_BAROMETER); break;
                        }

                        Random OperationId = new Random();
                        // A fresh random ID from 0 to 254, which the reply must echo.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        if (Result)
                        {
                            // The reply is decoded only when it echoes this request and carries
                            // status 1.
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER) || SensorType.Equals(SensorType_t.PRIMARY_GYROMETER) ||
                                    SensorType.Equals(SensorType_t.PRIMARY_MAGNETOMETER) || SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
                                {
                                    // Each triaxial offset is a 32-bit signed value at bytes 5, 9
                                    // and 13. These are the same positions SetSensorOffset writes
                                    // to.
                                    Offset[0] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                    Offset[1] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                                    Offset[2] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 13);
                                }
                                else if (SensorType.Equals(SensorType_t.BAROMETER))
                                {
                                    // Only the 32-bit value at byte 5 is decoded for the
                                    // barometer, which fills the single-element array.
                                    Offset[0] = ByteConverter.SmartToInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                } 
                            }
                        }
                    }
                    else
                    {
                        // Overwrites the true from the length check when the device cannot be
                        // opened.
                        Result = false;
                    }
                }
            }

            return Result;
        }

        //
        // Description: Get sensitivity
        //
        public static bool GetSensorSensitivity(SensorType_t SensorType, ref uint[] Sensitivity)
        {
            // Sensitivities are unsigned 32-bit values, and only two sensor types are handled: the
            // light sensor with one value and the primary accelerometer with three. Any other type
            // returns false after the array is cleared.
            bool Result = false;

            //
            // Clear sensitivity
            //
            Array.Clear(Sensitivity, 0, Sensitivity.Length);

            // The length must be exactly 1 or 3 to match the sensor; otherwise no report is sent.
            if (SensorType.Equals(SensorType_t.LIGHT_SENSOR))
            {
                Result = Sensitivity.Length == 1;
            }
            else if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER))
            {
                Result = Sensitivity.Length == 3;
            }
            if (Result)
            {
                using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
                {
                    if (SensorHandle != null)
                    {
                        //
                        // Prepare the output report
                        //
                        SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                        // Only the two accepted types have cases, giving 0xB0 or 0xB5 in byte 2.
                        switch (SensorType)
                        {
                            case SensorType_t.PRIMARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_SENSITIVITY_PRIMARY_ACCELEROMETER); break;
                            case SensorType_t.LIGHT_SENSOR:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_SENSITIVITY_LIGHT_SENSOR); break;
                        }

                        Random OperationId = new Random();
                        // Byte 3 gets a random ID from 0 to 254, which the reply must echo back.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        if (Result)
                        {
                            // Polls for a reply with the matching echo and status 1 before any
                            // value is decoded.
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                if (SensorType.Equals(SensorType_t.LIGHT_SENSOR))
                                {
                                    // The light sensor's single sensitivity is the 32-bit value at
                                    // byte 5.
                                    Sensitivity[0] = ByteConverter.SmartToUInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                }
                                else if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER))
                                {
                                    // Three unsigned 32-bit values at bytes 5, 9 and 13, one per
                                    // axis.
                                    Sensitivity[0] = ByteConverter.SmartToUInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                    Sensitivity[1] = ByteConverter.SmartToUInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                                    Sensitivity[2] = ByteConverter.SmartToUInt32(SensorHubObject.SensorHidObject.InputReportBuffer, 13);
                                }
                            }
                        }

                    }
                    else
                    {
                        // Overwrites the true from the length check when no handle is available.
                        Result = false;
                    }
                }
            }

            return Result;
        }

        //
        // Description: Get sensor orientation
        //
        public static bool GetSensorOrientation(SensorType_t SensorType, ref SensorOrientation_t Orientation)
        {
            // Unlike the other reads, no sensor type is checked before the device is opened.
            // Orientation is set to LMN_000 first, so every failure returns that value.
            bool Result = false;

            //
            // Set default orientation
            //
            Orientation = SensorOrientation_t.LMN_000;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                    // Only the four triaxial sensors have orientation codes in this switch, 0xC0
                    // to 0xC3.
                    switch (SensorType)
                    {
                        case SensorType_t.PRIMARY_ACCELEROMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_ORIENTATION_PRIMARY_ACCELEROMETER); break;
                        case SensorType_t.PRIMARY_GYROMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_ORIENTATION_PRIMARY_GYROMETER); break;
                        case SensorType_t.PRIMARY_MAGNETOMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_ORIENTATION_PRIMARY_MAGNETOMETER); break;
                        case SensorType_t.SECONDARY_ACCELEROMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_ORIENTATION_SECONDARY_ACCELEROMETER); break;
                    }

                        Random OperationId = new Random();
                    // A random operation ID from 0 to 254 that the reply must echo.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                    if (Result)
                    {
                        // The value is decoded only after a matching reply with status 1 arrives.
                        Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                        if (Result)
                        {
                            // The orientation arrives as a 16-bit unsigned value at byte 5 and is
                            // cast straight to SensorOrientation_t. An enum cast does no range
                            // check, so a number with no named member still comes back as an enum
                            // value.
                            Orientation = (SensorOrientation_t)ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                        }
                    }
                }
            }

            // True only when the send and a matching reply both succeeded; otherwise Orientation
            // stays LMN_000.
            return Result;
        }

        //
        // Description: Get ALR Curve
        //
        public static bool GetAlrCurve(ushort[,] AlrCurve)
        {
            // Reads a table of 20 16-bit values in four pages into rows 0 to 9, two columns each.
            // The caller must pass an array with at least 10 rows and 2 columns, or the indexing
            // throws. The array is not cleared first.
            bool Result = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                    // Page 0 uses the bare code 0xD0.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_ALR_CURVE);

                    Random OperationId = new Random();
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                    if (Result)
                    {
                        Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                        if (Result)
                        {
                            // Each full page carries six 16-bit values at bytes 5 to 16 and fills
                            // three rows. Page 0 fills rows 0 to 2, with column 0 read before
                            // column 1 in each row.
                            AlrCurve[0, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                            AlrCurve[0, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 7);
                            AlrCurve[1, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                            AlrCurve[1, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 11);
                            AlrCurve[2, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 13);
                            AlrCurve[2, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 15);
                        }
                    }
                    // Each later page runs only if everything before it succeeded. Rows already
                    // filled stay in the array when a later page fails, so a false result can
                    // leave the table partly updated.
                    if (Result)
                    {
                        // The page number goes into the low bits of the command byte: 0xD0 | 0x01
                        // = 0xD1. Byte 3 also gets a new random ID for this page.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.GET_ALR_CURVE) | 0x01);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        if (Result)
                        {
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                // Page 1 fills rows 3 to 5 from the same six byte positions that
                                // page 0 used.
                                AlrCurve[3, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                AlrCurve[3, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 7);
                                AlrCurve[4, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                                AlrCurve[4, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 11);
                                AlrCurve[5, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 13);
                                AlrCurve[5, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 15);
                            }
                        }
                    }
                    if (Result)
                    {
                        // 0xD0 | 0x02 = 0xD2 requests page 2.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.GET_ALR_CURVE) | 0x02);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        if (Result)
                        {
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                // Page 2 fills rows 6 to 8.
                                AlrCurve[6, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                AlrCurve[6, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 7);
                                AlrCurve[7, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                                AlrCurve[7, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 11);
                                AlrCurve[8, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 13);
                                AlrCurve[8, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 15);
                            }
                        }
                    }
                    if (Result)
                    {
                        // Page 3, code 0xD3, is the last page and carries only row 9.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.GET_ALR_CURVE) | 0x03);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        if (Result)
                        {
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                // Only bytes 5 to 8 are read on this page, which gives 6 + 6 + 6 +
                                // 2 = 20 values for the 10-by-2 table.
                                AlrCurve[9, 0] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                AlrCurve[9, 1] = ByteConverter.SmartToUInt16(SensorHubObject.SensorHidObject.InputReportBuffer, 7);
                            }
                        }
                    }
                }
            }

            // True only when all four pages were sent and answered; any failure returns false with
            // earlier rows already written.
            return Result;
        }

        //
        // Description: Get coefficient
        //
        public static bool GetCoefficient(float[] coefficient)
        {
            // Reads six floats in three pages of two, so the caller's array needs at least six
            // elements. Nothing is cleared first, and a failed page leaves earlier elements
            // already set.
            bool Result = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;
                    // Page 0 uses 0xE0; the later pages use 0xE1 and 0xE2.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.GET_COEFFICIENT);

                    Random OperationId = new Random();
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                    if (Result)
                    {
                        Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                        if (Result)
                        {
                            // BitConverter.ToSingle reads each float from four bytes in the
                            // machine's byte order, while the integer reads in this class go
                            // through ByteConverter. Page 0 fills elements 0 and 1 from bytes 5
                            // and 9.
                            coefficient[0] = BitConverter.ToSingle(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                            coefficient[1] = BitConverter.ToSingle(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                        }
                    }
                    // Moves to the next page only after the previous page was sent and answered.
                    if (Result)
                    {
                        // 0xE0 | 0x01 = 0xE1 requests page 1, with a new random operation ID.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.GET_COEFFICIENT) | 0x01);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        if (Result)
                        {
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                // Page 1 fills elements 2 and 3 from the same byte positions as
                                // page 0.
                                coefficient[2] = BitConverter.ToSingle(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                coefficient[3] = BitConverter.ToSingle(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                            }
                        }
                    }
                    if (Result)
                    {
                        // 0xE0 | 0x02 = 0xE2 requests the last page.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.GET_COEFFICIENT) | 0x02);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));
                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                        if (Result)
                        {
                            Result = RetrieveCalibrationInputReport(SensorHandle, REPORT_ID);
                            if (Result)
                            {
                                // Page 2 fills elements 4 and 5, completing the six-value set.
                                coefficient[4] = BitConverter.ToSingle(SensorHubObject.SensorHidObject.InputReportBuffer, 5);
                                coefficient[5] = BitConverter.ToSingle(SensorHubObject.SensorHidObject.InputReportBuffer, 9);
                            }
                        }
                    }
                }
            }

            // False if the handle could not be opened or any page failed to send or get a matching
            // reply.
            return Result;
        }

        //
        // Description: Set sensor offset
        //
        public static bool SetSensorOffset(SensorType_t SensorType, int[] Offset)
        {
            // Writes an offset without reading any reply, so true means a send call succeeded, not
            // that the device confirmed the value.
            bool Result = false;

            // Accepts 3 values for the triaxial sensors and 1 for the barometer. Any other type or
            // length returns false without opening the device.
            if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER) || SensorType.Equals(SensorType_t.PRIMARY_GYROMETER) ||
                SensorType.Equals(SensorType_t.PRIMARY_MAGNETOMETER) || SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
            {
                Result = Offset.Length == 3;
            }
            else if (SensorType.Equals(SensorType_t.BAROMETER))
            {
                Result = Offset.Length == 1;
            }

            if (Result)
            {
                using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
                {
                    if (SensorHandle != null)
                    {
                        //
                        // Prepare the output report
                        //
                        SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                        // Picks 0x20 to 0x24 in byte 2; every type the length check accepts has a
                        // case.
                        switch (SensorType)
                        {
                            case SensorType_t.PRIMARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_OFFSET_PRIMARY_ACCELEROMETER); break;
                            case SensorType_t.PRIMARY_GYROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_OFFSET_PRIMARY_GYROMETER); break;
                            case SensorType_t.PRIMARY_MAGNETOMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_OFFSET_PRIMARY_MAGNETOMETER); break;
                            case SensorType_t.SECONDARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_OFFSET_SECONDARY_ACCELEROMETER); break;
                            case SensorType_t.BAROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_OFFSET_BAROMETER); break;
                        }

                        Random OperationId = new Random();
                        // Byte 3 gets a random operation ID from 0 to 254. No reply is read, so
                        // this ID is never checked.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        // Each int is converted by ByteConverter.SmartGetBytes and four bytes are
                        // copied to bytes 5, 9 and 13. These are the same positions
                        // GetSensorOffset decodes from.
                        if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER) || SensorType.Equals(SensorType_t.PRIMARY_GYROMETER) ||
                                    SensorType.Equals(SensorType_t.PRIMARY_MAGNETOMETER) || SensorType.Equals(SensorType_t.SECONDARY_ACCELEROMETER))
                        {
                            byte[] Offset_x = ByteConverter.SmartGetBytes(Offset[0]);
                            Array.Copy(Offset_x, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);
                            byte[] Offset_y = ByteConverter.SmartGetBytes(Offset[1]);
                            Array.Copy(Offset_y, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 4);
                            byte[] Offset_z = ByteConverter.SmartGetBytes(Offset[2]);
                            Array.Copy(Offset_z, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 13, 4);
                        }
                        else if (SensorType.Equals(SensorType_t.BAROMETER))
                        {
                            // The barometer offset goes only into bytes 5 to 8, so bytes 9 onward
                            // keep whatever an earlier call left in the shared buffer.
                            byte[] Offset_x = ByteConverter.SmartGetBytes(Offset[0]);
                            Array.Copy(Offset_x, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);
                        }

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            // Up to 25 send tries, stopping at the first success; no reply is
                            // polled afterwards.
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Overwrites the true from the length check when the device cannot be
                        // opened.
                        Result = false;
                    }
                }
            }

            return Result;
        }

        //
        // Description: Set sensor sensitivity
        //
        public static bool SetSensorSensitivity(SensorType_t SensorType, uint[] Sensitivity)
        {
            // Mirrors SetSensorOffset for unsigned sensitivities. Only the light sensor with one
            // value and the primary accelerometer with three are accepted.
            bool Result = false;

            // Any other sensor type, or a length other than 1 or 3, leaves Result false and
            // nothing is sent.
            if (SensorType.Equals(SensorType_t.LIGHT_SENSOR))
            {
                Result = Sensitivity.Length == 1;
            }
            else if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER))
            {
                Result = Sensitivity.Length == 3;
            }
            if (Result)
            {
                using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
                {
                    if (SensorHandle != null)
                    {
                        //
                        // Prepare the output report
                        //
                        SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                        SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                        // Byte 2 gets 0x30 for the primary accelerometer or 0x35 for the light
                        // sensor.
                        switch (SensorType)
                        {
                            case SensorType_t.PRIMARY_ACCELEROMETER:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_SENSITIVITY_PRIMARY_ACCELEROMETER); break;
                            case SensorType_t.LIGHT_SENSOR:
                                SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_SENSITIVITY_LIGHT_SENSOR); break;
                        }

                        Random OperationId = new Random();
                        // A random ID from 0 to 254 in byte 3, as in every get and set report.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        // The layout matches what GetSensorSensitivity reads back: one value at
                        // byte 5 for the light sensor, and three at bytes 5, 9 and 13 for the
                        // primary accelerometer.
                        if (SensorType.Equals(SensorType_t.LIGHT_SENSOR))
                        {
                            byte[] Sensitivity_x = ByteConverter.SmartGetBytes(Sensitivity[0]);
                            Array.Copy(Sensitivity_x, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);
                        }
                        else if (SensorType.Equals(SensorType_t.PRIMARY_ACCELEROMETER))
                        {
                            byte[] Sensitivity_x = ByteConverter.SmartGetBytes(Sensitivity[0]);
                            Array.Copy(Sensitivity_x, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);
                            byte[] Sensitivity_y = ByteConverter.SmartGetBytes(Sensitivity[1]);
                            Array.Copy(Sensitivity_y, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 4);
                            byte[] Sensitivity_z = ByteConverter.SmartGetBytes(Sensitivity[2]);
                            Array.Copy(Sensitivity_z, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 13, 4);
                        }

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            // A single send loop of up to 25 tries; the result is not confirmed by
                            // any reply.
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Overwrites the true from the length check when no handle is available.
                        Result = false;
                    }
                }
            }

            return Result;
        }

        //
        // Description: Set sensor orientation
        //
        public static bool SetSensorOrientation(SensorType_t SensorType, SensorOrientation_t Orientation)
        {
            // Checks neither the sensor type nor the orientation value; a handle that cannot be
            // opened returns false.
            bool Result = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                    // Only the four triaxial sensors have cases here, 0x40 to 0x43.
                    switch (SensorType)
                    {
                        case SensorType_t.PRIMARY_ACCELEROMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_ORIENTATION_PRIMARY_ACCELEROMETER); break;
                        case SensorType_t.PRIMARY_GYROMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_ORIENTATION_PRIMARY_GYROMETER); break;
                        case SensorType_t.PRIMARY_MAGNETOMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_ORIENTATION_PRIMARY_MAGNETOMETER); break;
                        case SensorType_t.SECONDARY_ACCELEROMETER:
                            SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_ORIENTATION_SECONDARY_ACCELEROMETER); break;
                    }

                    Random OperationId = new Random();
                    // Byte 3 gets a random operation ID from 0 to 254.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                    // The enum is widened to uint and sent as four bytes at byte 5.
                    // GetSensorOrientation reads a 16-bit value back from the same position.
                    byte[] Output_Array = ByteConverter.SmartGetBytes((uint)Orientation);
                    Array.Copy(Output_Array, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);

                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        // Up to 25 tries, stopping at the first successful send.
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                }
            }

            return Result;
        }

        //
        // Description: Set ALR curve
        //
        public static bool SetAlrCurve(ushort[,] AlrCurve)
        {
            // Writes the 10-by-2 table in four pages that mirror GetAlrCurve, at two bytes per
            // value. No reply is read after any page.
            bool Result = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;

                    // Page 0 goes out with the bare code 0x50.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_ALR_CURVE);

                    Random OperationId = new Random();
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                    // Each 16-bit value is converted and two bytes are copied, so rows 0 to 2 fill
                    // bytes 5 to 16 in row order: [0,0] at 5, [0,1] at 7, and on to [2,1] at 15.
                    byte[] AlrCurveIndex_0 = ByteConverter.SmartGetBytes(AlrCurve[0, 0]);
                    Array.Copy(AlrCurveIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 2);
                    AlrCurveIndex_0 = ByteConverter.SmartGetBytes(AlrCurve[0, 1]);
                    Array.Copy(AlrCurveIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 7, 2);
                    AlrCurveIndex_0 = ByteConverter.SmartGetBytes(AlrCurve[1, 0]);
                    Array.Copy(AlrCurveIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 2);
                    AlrCurveIndex_0 = ByteConverter.SmartGetBytes(AlrCurve[1, 1]);
                    Array.Copy(AlrCurveIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 11, 2);
                    AlrCurveIndex_0 = ByteConverter.SmartGetBytes(AlrCurve[2, 0]);
                    Array.Copy(AlrCurveIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 13, 2);
                    AlrCurveIndex_0 = ByteConverter.SmartGetBytes(AlrCurve[2, 1]);
                    Array.Copy(AlrCurveIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 15, 2);

                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                    // Later pages go out only when the previous send succeeded. If one fails, the
                    // pages already sent are not undone, and the method returns false.
                    if (Result)
                    {
                        // 0x50 | 0x01 = 0x51 marks page 1, and byte 3 gets a new random ID.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.SET_ALR_CURVE) | 0x01);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        // Rows 3 to 5 take the same six two-byte positions that page 0 used.
                        byte[] AlrCurveIndex_3 = ByteConverter.SmartGetBytes(AlrCurve[3, 0]);
                        Array.Copy(AlrCurveIndex_3, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 2);
                        AlrCurveIndex_3 = ByteConverter.SmartGetBytes(AlrCurve[3, 1]);
                        Array.Copy(AlrCurveIndex_3, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 7, 2);
                        AlrCurveIndex_3 = ByteConverter.SmartGetBytes(AlrCurve[4, 0]);
                        Array.Copy(AlrCurveIndex_3, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 2);
                        AlrCurveIndex_3 = ByteConverter.SmartGetBytes(AlrCurve[4, 1]);
                        Array.Copy(AlrCurveIndex_3, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 11, 2);
                        AlrCurveIndex_3 = ByteConverter.SmartGetBytes(AlrCurve[5, 0]);
                        Array.Copy(AlrCurveIndex_3, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 13, 2);
                        AlrCurveIndex_3 = ByteConverter.SmartGetBytes(AlrCurve[5, 1]);
                        Array.Copy(AlrCurveIndex_3, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 15, 2);

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                    }
                    if (Result)
                    {
                        // 0x50 | 0x02 = 0x52 marks page 2.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.SET_ALR_CURVE) | 0x02);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        // Rows 6 to 8 go into bytes 5 to 16.
                        byte[] AlrCurveIndex_6 = ByteConverter.SmartGetBytes(AlrCurve[6, 0]);
                        Array.Copy(AlrCurveIndex_6, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 2);
                        AlrCurveIndex_6 = ByteConverter.SmartGetBytes(AlrCurve[6, 1]);
                        Array.Copy(AlrCurveIndex_6, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 7, 2);
                        AlrCurveIndex_6 = ByteConverter.SmartGetBytes(AlrCurve[7, 0]);
                        Array.Copy(AlrCurveIndex_6, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 2);
                        AlrCurveIndex_6 = ByteConverter.SmartGetBytes(AlrCurve[7, 1]);
                        Array.Copy(AlrCurveIndex_6, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 11, 2);
                        AlrCurveIndex_6 = ByteConverter.SmartGetBytes(AlrCurve[8, 0]);
                        Array.Copy(AlrCurveIndex_6, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 13, 2);
                        AlrCurveIndex_6 = ByteConverter.SmartGetBytes(AlrCurve[8, 1]);
                        Array.Copy(AlrCurveIndex_6, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 15, 2);

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                    }
                    if (Result)
                    {
                        // Page 3, code 0x53, is the last page and carries only row 9.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.SET_ALR_CURVE) | 0x03);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        // Row 9 fills bytes 5 to 8, while bytes 9 to 16 still hold the row 7 and
                        // row 8 values copied for page 2.
                        byte[] AlrCurveIndex_9 = ByteConverter.SmartGetBytes(AlrCurve[9, 0]);
                        Array.Copy(AlrCurveIndex_9, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 2);
                        AlrCurveIndex_9 = ByteConverter.SmartGetBytes(AlrCurve[9, 1]);
                        Array.Copy(AlrCurveIndex_9, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 7, 2);

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // True only when all four pages were sent.
            return Result;
        }

        //
        // Description: Set coefficient
        //
        public static bool SetCoefficient(float[] coefficient)
        {
            // Sends six floats in three pages of two and pauses 500 ms before each later page. No
            // reply is read, and the caller's array needs at least six elements.
            bool Result = false;

            using (SafeFileHandle SensorHandle = SensorHubObject.GetSensorHandle())
            {
                if (SensorHandle != null)
                {
                    //
                    // Prepare the output report
                    //
                    SensorHubObject.SensorHidObject.OutputReportBuffer[0] = REPORT_ID; // Report ID
                    SensorHubObject.SensorHidObject.OutputReportBuffer[1] = 0x67;
                    // Page 0 uses 0x60.
                    SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(command.SET_COEFFICIENT);

                    Random OperationId = new Random();
                    SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                    // BitConverter.GetBytes writes each float as four bytes in the machine's byte
                    // order, matching BitConverter.ToSingle in GetCoefficient. Elements 0 and 1 go
                    // to bytes 5 and 9.
                    byte[] coefficientIndex_0 = BitConverter.GetBytes(coefficient[0]);
                    Array.Copy(coefficientIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);
                    coefficientIndex_0 = BitConverter.GetBytes(coefficient[1]);
                    Array.Copy(coefficientIndex_0, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 4);

                    //
                    // Send the output report
                    //
                    for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                    {
                        Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                        if (Result)
                        {
                            break;
                        }
                    }
                    if (Result)
                    {
                        // Waits half a second after a successful send before the buffer is reused
                        // for the next page; the ALR curve pages are sent without such a pause.
                        Thread.Sleep(500);

                        // 0x60 | 0x01 = 0x61 marks page 1, with a new random operation ID.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.SET_COEFFICIENT) | 0x01);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        // Elements 2 and 3 take bytes 5 and 9.
                        byte[] coefficientIndex_1 = BitConverter.GetBytes(coefficient[2]);
                        Array.Copy(coefficientIndex_1, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);
                        coefficientIndex_1 = BitConverter.GetBytes(coefficient[3]);
                        Array.Copy(coefficientIndex_1, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 4);

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                    }
                    if (Result)
                    {
                        // The same 500 ms pause comes before the last page.
                        Thread.Sleep(500);

                        // 0x60 | 0x02 = 0x62 marks page 2.
                        SensorHubObject.SensorHidObject.OutputReportBuffer[2] = Convert.ToByte(Convert.ToByte(command.SET_COEFFICIENT) | 0x02);

                        OperationId = new Random();
                        SensorHubObject.SensorHidObject.OutputReportBuffer[3] = Convert.ToByte(OperationId.Next(0, 255));

                        // Elements 4 and 5 complete the six values.
                        byte[] coefficientIndex_2 = BitConverter.GetBytes(coefficient[4]);
                        Array.Copy(coefficientIndex_2, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 5, 4);
                        coefficientIndex_2 = BitConverter.GetBytes(coefficient[5]);
                        Array.Copy(coefficientIndex_2, 0, SensorHubObject.SensorHidObject.OutputReportBuffer, 9, 4);

                        //
                        // Send the output report
                        //
                        for (ushort Attempt = 0; Attempt < TotalNumberOfAttempts; Attempt++)
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(SensorHandle, SensorHubObject.SensorHidObject.OutputReportBuffer, SensorHubObject.SensorHidObject.OutputReportBuffer.Length);
                            if (Result)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // False if the handle could not be opened or every try on any page failed; pages sent
            // before a failure are not undone.
            return Result;
        }
    }
}
