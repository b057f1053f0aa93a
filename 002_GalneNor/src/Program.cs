/*
 * Command-line tool that parses one main argument with its switches, finds the sensor hub, and
 * then runs one hub operation. The operations are a mode switch, a firmware update, a calibration
 * get/set/clear or capture, a feature toggle, or hiding sensors. Parsing leaves its results in
 * static fields that the handlers read later, so ParseCommandLineArguments must run before any
 * handler. Detection, sensor listing and the command dispatch run only while exitCode.NoError
 * holds, and Main returns exitCode.ProcessExitCode(). The interactive calibrations write computed
 * values to a calibration file first and then flash them by reading that file back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Principal;
using System.Globalization;
using System.Timers;
using JaltaRia;
using System.Management;

namespace GalneNor
{
    /// <summary>
    /// Static-only class. The parsed command, the switch list, the open image stream and the
    /// detected sensor models all live in static fields, so handlers take few parameters and depend
    /// on Main having parsed arguments and detected the hub first.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Version parsed from the firmware image's file name by ValidateFileName. After a
        /// successful update, Main compares the re-read hub version against it and records a
        /// version-match error when they differ.
        /// </summary>
        private static ushort UpdateFirmwareVersion = 0;
        static public UpdateStep_t UpdateStep = UpdateStep_t.None;

        /// <summary>
        /// Loop flag for AcquireRawMagnetometerData. timer_Elapsed clears it from the timer's
        /// thread, which ends the sampling loop running on the main thread.
        /// </summary>
        private static bool running = true;
        
        private static string OS_name = "null";

        /// <summary>
        /// Maps sensor names to model strings as reported by the hub object. Main fills it once,
        /// then it is used both to print /getsensors and to fill the *_model fields through
        /// PopulateSensors.
        /// </summary>
        private static Dictionary<string, string> SensorList = new Dictionary<string, string>();
        /// <summary>
        /// Accumulates the error state for the whole run. Each Set...Error call marks a failure
        /// that later NoError checks see, and Main returns the value produced by ProcessExitCode.
        /// </summary>
        private static ExitCode exitCode = new ExitCode();
        /// <summary>
        /// Main command chosen by CommandLineParser. Main compares it with CommandLineMainArgument
        /// values to pick exactly one handler, and it is still read when parsing reported an error.
        /// </summary>
        private static CommandLineMainArgument mainArgument;
        /// <summary>
        /// Filled from the extra argument for -set_angle, or overwritten with the hub's value by
        /// -get_angle. int.TryParse leaves 0 when the text is missing or not a number.
        /// </summary>
        private static int TransformationAngle = 0;
        /// <summary>
        /// Set from the extra argument for -set_lux during parsing, or overwritten with the hub's
        /// value by -get_lux before it is printed.
        /// </summary>
        private static UInt32 AlsLuxThreshold = 0;
        private static int HysteresisValue = 0;
        /// <summary>
        /// Parsed from the extra argument on every /gyro_cal call. Only EnableGyrometerClamp reads
        /// it, and a missing or non-numeric value leaves 0.
        /// </summary>
        private static int ClampValue = 0;
        /// <summary>
        /// Free-fall threshold and duration are clamped during parsing, so 128 or more becomes 127.
        /// Smaller values, negatives included, pass through unchanged to SensorClass.
        /// </summary>
        private static int FreeFallThresholdLSB = 0;
        private static int FreeFallDurationLSB = 0;
        /// <summary>
        /// Switch list from the parser. Handlers test membership with Contains, so switch order on
        /// the command line does not matter. The status handlers add NoFileCreation to it at run
        /// time, and it stays there for the rest of the run.
        /// </summary>
        private static List<CommandLineParameter> commandLineParameters = new List<CommandLineParameter>();
        /// <summary>
        /// Default hardware ID. It is passed by ref to the parser, and whatever value it holds
        /// afterwards is used to build the hub object and to reenumerate the device.
        /// </summary>
        private static string HardwareId = "SMO91D0";
        /// <summary>
        /// Free-form extra argument whose meaning depends on the main argument. It is a file name
        /// for /update and UEFI generation, and a number for the clamp, angle, hysteresis, lux and
        /// free-fall commands.
        /// </summary>
        private static string otherParameter = "";
        /// <summary>
        /// Firmware image opened by ValidateFileName during parsing. Each failing check closes it
        /// and resets it to null, and Main closes it after the update attempts.
        /// </summary>
        private static FileStream ImageFile = null;
        /// <summary>
        /// Model strings filled by PopulateSensors. Each stays null when no matching sensor was
        /// listed, and in that case the .Equals calls on it in CalibrateAccelerometer throw and
        /// fall into their catch paths.
        /// </summary>
        private static string accelerometer_model = null;
        private static string gyrometer_model = null;
        private static string compass_model = null;
        private static string barometer_model = null;
        private static string als_model = null;
        private static string proximity_model = null;
        private static string temperature_model = null;
        private static string hygrometer_model = null;

        /// <summary>
        /// Selects the branch in MagnetometerCalibration. get, set and clear reuse the shared
        /// offset helpers, while getnoise, xy_cal and z_cal sample the magnetometer live. The
        /// numbers are explicit, so reordering the names does not change any value.
        /// </summary>
        private enum CalibrationParameters_t
        {
            none = -1, auto = 0, set = 1, get = 2, clear = 3, getnoise = 5, xy_cal = 7, z_cal = 9, rgb = 10
        };

        /// <summary>
        /// Unit label used by PrintOffsets, indexed by the integer value of the SensorType_t passed
        /// in, so entry order must follow that enum's values.
        /// </summary>
        private static List<string> SensorUnitList = new List<string>()
        {
            "mg", "mdps", "mG", "mg"
        };
        /// <summary>
        /// Per-axis factors, one row per SensorType_t value in the same order as SensorUnitList.
        /// PrintOffsets multiplies raw offsets by them, so a raw gyrometer offset of 10 prints as
        /// 700 with the factor of 70. Rows 0 and 2 are overwritten at print time for some models,
        /// and the change lasts for the rest of the run.
        /// </summary>
        private static double[,] SensorUnitModifier = new double[,] 
        {
            {1, 1, 1}, 
            {70, 70, 70}, 
            {1000.0/230.0, 1000.0/230.0, 1000.0/205.0}, 
            {16.0, 16.0, 16.0} 
        };

        #region help...
        #region Usage Information
        /// <summary>
        /// Options available for commandline tool
        /// </summary>
        private static void PrintHelpMenu()
        {
            #region help text

            // Reads the executing assembly's version, so the banner shows the build that is
            // actually running.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Version version = assembly.GetName().Version;
            Console.WriteLine("GalneNor " + version.ToString() + " Help:");
            Console.WriteLine("This tool must be run in an elevated (administrator) command prompt");
            Console.WriteLine();
            // The usage text is fixed strings and is not produced by the parser, so a new command
            // or switch needs its own lines here.
            Console.WriteLine("JaltaRia <arg> <parameters>");
            Console.WriteLine("  /help");
            Console.WriteLine("    - Displays the current help menu");
            Console.WriteLine("  /getinfo");
            Console.WriteLine("    - Returns the connection type, current mode of the sensor hub,");
            Console.WriteLine("      and current version");
            Console.WriteLine("    - In Sensor Hub Mode, also returns the bootloader version");
            Console.WriteLine("  /setmode");
            Console.WriteLine("    - Sets the current mode of the sensor hub");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -bootloader: Set sensor hub to update mode");
            Console.WriteLine("        -debug: Set sensor hub to debug mode");
            Console.WriteLine("        -sensor: Set sensor hub to sensor mode");
            // For /update the file name is upper-cased and checked by ValidateFileName while the
            // arguments are parsed, before Main switches the hub to bootloader mode.
            Console.WriteLine("  /update <filename>");
            Console.WriteLine("    - Updates the STM32 firmware to the specified file");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -force: Force update regardless of Version Information");
            Console.WriteLine("  /getsensors");
            Console.WriteLine("    - returns a list of detected sensors");
            // Handled by CalibrateAccelerometer, or by CalibrateSensorOrientation when
            // -orientation is present.
            Console.WriteLine("  /acc_cal");
            Console.WriteLine("    - Calibrates the zero-level accelerometer values");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -offset:           Performs offset calibration");
            Console.WriteLine("          (none):          Performs zero-level calibration and flash offset");
            Console.WriteLine("                           values with user intervention");
            Console.WriteLine("          -auto:           Perform zero-level calibration and flash offset");
            Console.WriteLine("                           values without user intervention");
            Console.WriteLine("          -set:            Set stored zero-level calibration offsets present in");
            Console.WriteLine("                           acc_cal.txt");
            Console.WriteLine("          -get:            Retrieve previously stored zero-level calibration");
            Console.WriteLine("                           offsets to display and acc_cal.txt");
            Console.WriteLine("                           -no_file switch does not create file");
            Console.WriteLine("          -clear:          Clear previously stored zero-level calibration");
            Console.WriteLine("                           offsets");
            Console.WriteLine("          -getstatus:      Returns Calibrated/Uncalibrated based of zero-level");
            Console.WriteLine("                           calibration state");
            Console.WriteLine("          -dual:           Performs zero-level calibration, averaging both");
            Console.WriteLine("                           sides, and flash offset values with user");
            Console.WriteLine("                           intervention");
            Console.WriteLine("          -sixd:           Performs 6D zero-level calibration and sensitivities calibration on X/Y/Z axis pointing Sky-UP and Down");
            Console.WriteLine("                           sides, and flash thier values with user");
            Console.WriteLine("                           intervention");
            Console.WriteLine("            -set:          Set stored 6D calibrated zero-level offset and X/Y/Z sensitivities present in");
            Console.WriteLine("                           acc_cal.txt and acc_cal_svty.txt respectively");
            Console.WriteLine("            -get:          Retrieve previously stored 6D calibrated zero-level offset and X/Y/Z sensitivities ");
            Console.WriteLine("                           and store in acc_cal.txt and acc_cal_svty.txt ");
            Console.WriteLine("            -clear:        Clear previously stored 6D calibrated zero-level offset and X/Y/Z ");
            Console.WriteLine("                           sensitivities");
            Console.WriteLine("        -orientation:      Performs orientation calibration");
            Console.WriteLine("          -set:            Set stored sensor orientations present in");
            Console.WriteLine("                           acc_cal_orientation.txt");
            Console.WriteLine("          -get:            Retrieve previously stored sensor orientation");
            Console.WriteLine("                           -no_file switch does not create file");
            // Handled by CalibrateSecondaryAccelerometer, or by CalibrateSensorOrientation with
            // -orientation, or by the free-fall interrupt handler with -interrupt.
            Console.WriteLine("  /sacc_cal");
            Console.WriteLine("    - Calibrates the zero-level secondary accelerometer values");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -offset:           Performs offset calibration");
            Console.WriteLine("          (none):          Performs zero-level calibration and flash offset");
            Console.WriteLine("                           values with user intervention");
            Console.WriteLine("          -auto:           Perform zero-level calibration and flash offset");
            Console.WriteLine("                           values without user intervention");
            Console.WriteLine("          -set:            Set stored zero-level calibration offsets present in");
            Console.WriteLine("                           acc_cal.txt");
            Console.WriteLine("          -get:            Retrieve previously stored zero-level calibration");
            Console.WriteLine("                           offsets to display and acc_cal.txt");
            Console.WriteLine("                           -no_file switch does not create file");
            Console.WriteLine("          -clear:          Clear previously stored zero-level calibration");
            Console.WriteLine("                           offsets");
            Console.WriteLine("          -getstatus:      Returns Calibrated/Uncalibrated based of zero-level");
            Console.WriteLine("                           calibration state");
            Console.WriteLine("        -orientation:      Performs orientation calibration");
            Console.WriteLine("          -set:            Set stored sensor orientations present in");
            Console.WriteLine("                           sacc_cal_orientation.txt");
            Console.WriteLine("          -get:            Retrieve previously stored sensor orientation");
            Console.WriteLine("                           -no_file switch does not create file");
            // Handled by CalibrateGyrometer. Main routes -orientation, -lpf and -clamp to their
            // own handlers first, checking them in that order.
            Console.WriteLine("  /gyro_cal");
            Console.WriteLine("    - Calibrates the zero-level gyrometer values");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -offset:           Performs offset calibration");
            Console.WriteLine("          (none):          Performs zero-level calibration and flash offset");
            Console.WriteLine("                           values with user intervention");
            Console.WriteLine("          -auto:           Perform zero-level calibration and flash offset");
            Console.WriteLine("                           values without user intervention");
            Console.WriteLine("          -set:            Set stored zero-level calibration offsets present in");
            Console.WriteLine("                           gyro_cal.txt");
            Console.WriteLine("          -get:            Retrieve previously stored zero-level calibration");
            Console.WriteLine("                           offsets to display and gyro_cal.txt");
            Console.WriteLine("                           -no_file switch does not create file");
            Console.WriteLine("          -clear:          Clear previously stored zero-level calibration");
            Console.WriteLine("                           offsets");
            Console.WriteLine("          -getstatus:      Returns Calibrated/Uncalibrated based of zero-level");
            Console.WriteLine("                           calibration state");
            Console.WriteLine("          -extended:       Performs extended zero-level calibration and flash");
            Console.WriteLine("                           offset values with user intervention");
            Console.WriteLine("                           Note: The -auto switch is also valid for extended");
            Console.WriteLine("                           calibration");
            Console.WriteLine("        -orientation:      Performs orientation calibration");
            Console.WriteLine("          -set:            Set stored sensor orientations present in");
            Console.WriteLine("                           gyro_cal_orientation.txt");
            Console.WriteLine("          -get:            Retrieve previously stored sensor orientation");
            Console.WriteLine("                           -no_file switch does not create file");
            Console.WriteLine("        -lpf:              Allows modification of the gyrometer low pass filter");
            Console.WriteLine("          -enable:         Enable the gyrometer low pass filter");
            Console.WriteLine("          -disable:        Disable the gyrometer low pass filter");
            Console.WriteLine("          -getstatus:      Returns the status of the gyrometer low pass filter");
            Console.WriteLine("        -clamp:            Allows modification of the gyrometer output clamp");
            Console.WriteLine("          -enable:         Enable the gyrometer output clamp");
            Console.WriteLine("                           The default clamp value is 5000 mdps");
            Console.WriteLine("                           This can be modified by inputting a value after");
            Console.WriteLine("                           enable");
            Console.WriteLine("                           e.g. /gyro_cal -clamp -enable 6000");
            Console.WriteLine("          -disable:        Disable the gyrometer output clamp");
            Console.WriteLine("          -getstatus:      Returns the status of the gyrometer output clamp");
            // Handled through MagnetometerCalibration for the capture switches and through
            // MotionSensorOffsetCalibration for -get, -set, -clear and -getstatus.
            Console.WriteLine("  /mag_cal");
            Console.WriteLine("    - Calibrates the hard-iron magnetometer values");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -offset:           Performs offset calibration");
            Console.WriteLine("          (none):          Performs zero-level calibration and flash offset");
            Console.WriteLine("                           values with user intervention");
            Console.WriteLine("          -auto:           Perform zero-level calibration and flash offset");
            Console.WriteLine("                           values without user intervention");
            Console.WriteLine("          -set:            Set stored zero-level calibration offsets present in");
            Console.WriteLine("                           mag_cal.txt");
            Console.WriteLine("          -get:            Retrieve previously stored zero-level calibration");
            Console.WriteLine("                           offsets to display and mag_cal.txt");
            Console.WriteLine("                           -no_file switch does not create file");
            Console.WriteLine("          -clear:          Clear previously stored zero-level calibration");
            Console.WriteLine("                           offsets");
            Console.WriteLine("          -getstatus:      Returns Calibrated/Uncalibrated based of zero-level");
            Console.WriteLine("                           calibration state");
            Console.WriteLine("          -getnoise:       Returns the noise (max - min) on all three axes");
            Console.WriteLine("                           -auto can be set for this switch");
            Console.WriteLine("          -xy_cal:         Calibrates only the x and y hard-iron offsets");
            Console.WriteLine("                           -auto can be set for this switch");
            Console.WriteLine("          -z_cal:          Calibrates only the z hard-iron offsets");
            Console.WriteLine("                           -auto can be set for this switch");
            Console.WriteLine("          - Calibration speeds (valid for (none), -auto, -xy_cal, and z_cal)");
            Console.WriteLine("            (none):        Calibration will last approximately 10 seconds");
            Console.WriteLine("            -slow:         Calibration will last approximately 5 seconds");
            Console.WriteLine("            -medium:       Calibration will last approximately 10 seconds");
            Console.WriteLine("            -fast:         Calibration will last approximately 15 seconds");
            Console.WriteLine("        -orientation:      Performs orientation calibration");
            Console.WriteLine("          -set:            Set stored sensor orientations present in");
            Console.WriteLine("                           mag_cal_orientation.txt");
            Console.WriteLine("          -get:            Retrieve previously stored sensor orientation");
            Console.WriteLine("                           -no_file switch does not create file");
            // A second /sacc_cal block that lists the -interrupt switches, which Main sends to
            // ConfigureSecondaryAccelerometerFreeFallInterrupt.
            Console.WriteLine("  /sacc_cal");
            Console.WriteLine("    - Configures the Secondary Accelerometer Free-Fall Interrupt");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -interrupt:        Configures Free-Fall Interrupt");
            Console.WriteLine("          -enable:         Enables Free-Fall Interrupt On INT1/INT2");
            Console.WriteLine("          -disable:        Disable Free-Fall Interrupt On INT1/INT2");
            Console.WriteLine("          -getstatus:      Retrieve Free-Fall Interrupt Status on INT1/INT2");
            Console.WriteLine("          -setth:          Sets the Threshold Value for X/Y/Z axes for Free-Fall Interrupt");
            Console.WriteLine("          -setd:           Sets the duration Value for X/Y/Z axes for Free-Fall Interrupt");
            Console.WriteLine("          -getth:          Retrieves Free-Fall Thershold stored in terms of LSB Value");
            Console.WriteLine("          -getd:           Retrieves Free-Fall duration stored in terms of LSB Value");
            // Routed by Main to the interrupt, lux-threshold, dynamic-scaling or calibration
            // handlers, checked in that order.
            Console.WriteLine("  /als_cal");
            Console.WriteLine("    - Calibrates the light sensor");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -sensitivity:      Performs sensitivity calibration");
            Console.WriteLine("          -set:            Stored calibration values present in");
            Console.WriteLine("                           als_cal_coeff.txt or als_cal_lux.txt");
            Console.WriteLine("                           -als_cal_coeff.txt takes precedence over");
            Console.WriteLine("                           als_cal_lux.txt, so if als_cal_lux.txt is desired,");
            Console.WriteLine("                           please remove als_cal_coeff.txt");
            Console.WriteLine("          -get:            Retrieve previously stored calibration values to");
            Console.WriteLine("                           display and to als_cal_coeff.txt");
            Console.WriteLine("                           -no_file switch does not create als_cal_coeff.txt");
            Console.WriteLine("        -interrupt:        Allows modification of light sensor interrupt wake");
            Console.WriteLine("                           from selective suspend");
            Console.WriteLine("          -enable:         Enable the light sensor interrupt");
            Console.WriteLine("          -disable:        Disable the light sensor interrupt");
            Console.WriteLine("          -getstatus:      Returns the status of the light sensor interrupt");
            Console.WriteLine("          -get_lux:        Returns ALS Threshold");
            Console.WriteLine("          -set_lux:        Configures the ALS Threshold value");
            Console.WriteLine("                           Usage: /als_cal -set_lux <lux>");
            Console.WriteLine("                                      (without brackets)");
            Console.WriteLine("        -ds:               Allows modification of light sensor dynamic scaling feature");
            Console.WriteLine("          -enable:         Enable dynamic scaling");
            Console.WriteLine("          -disable:        disable dynamic scaling");
            Console.WriteLine("          -getstatus:      Returns the dynamic Scaling feature enable/disable getstatus");
            // Each switch here maps to one branch of CalibrateLidAngle, and only the first
            // matching branch in that method's order runs.
            Console.WriteLine("  /angle_cal");
            Console.WriteLine("    - Calibrates angle for dual accelerometer threshold detection");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -set_reference_base:   Sets the main sensors (acc/gyro/mag) as being in");
            Console.WriteLine("                               the base");
            Console.WriteLine("        -set_reference_screen: Sets the main sensors (acc/gyro/mag) as being in");
            Console.WriteLine("                               the screen");
            Console.WriteLine("        -get_reference:        Sets the main sensors (acc/gyro/mag) as being in");
            Console.WriteLine("                               the screen");
            Console.WriteLine("        -set_angle:            Sets the angle threshold for notification to");
            Console.WriteLine("                               host");
            Console.WriteLine("                               Usage: /angle_cal -set_angle <angle>");
            Console.WriteLine("                                      (without brackets)");
            Console.WriteLine("        -get_angle:            Gets the angle threshold for notification to");
            Console.WriteLine("                               host");
            Console.WriteLine("        -set_hysteresis:       Sets the hysteresis angle threshold for");
            Console.WriteLine("                               notification to host");
            Console.WriteLine("                               Usage: /angle_cal -set_hysteresis <angle>");
            Console.WriteLine("                                      (without brackets)");
            Console.WriteLine("        -get_hysteresis:       Gets the hysteresis angle threshold for");
            Console.WriteLine("                               notification to host");
            Console.WriteLine("        -original_convention:  Sets the axes convention according to white");
            Console.WriteLine("                               paper released on 09/28/2012");
            Console.WriteLine("        -new_convention:       Sets the axes convention according to white");
            Console.WriteLine("                               paper released on 06/10/2013");
            Console.WriteLine("        -get_convention:       Returns the current convention");
            Console.WriteLine("  /lid_detect");
            Console.WriteLine("    - Enables/disables lid detection on generic firmware");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -enable:               Enables lid detection");
            Console.WriteLine("        -disable:              Disables lid detection");
            Console.WriteLine("        -getstatus:            Returns the status of the lid detect");
            Console.WriteLine("  /bookmode");
            Console.WriteLine("    - Enables/disables Bookmode on generic firmware");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -enable:               Enables Book Mode");
            Console.WriteLine("        -disable:              Disables Book Mode");
            Console.WriteLine("        -getstatus:            Returns the status of the Book Mode");
            // Handled by HideSensors. The -physical_sensor group takes precedence over -hid_sensor
            // when both are given.
            Console.WriteLine("  /hide");
            Console.WriteLine("    - Hides selected sensor(s)");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -physical_sensor:            Select among physical sensors");
            Console.WriteLine("          -primary_accelerometer:    Primary accelerometer");
            Console.WriteLine("          -primary_gyrometer:        Primary gyrometer");
            Console.WriteLine("          -primary_magnetometer:     Primary magnetometer");
            Console.WriteLine("          -secondary_accelerometer:  Secondary accelerometer");
            Console.WriteLine("          -barometer:                Barometer");
            Console.WriteLine("          -light_sensor:             Light sensor");
            Console.WriteLine("          -proximity_sensor:         Proximity sensor");
            Console.WriteLine("        -hid_sensor:                 Select among logical sensors");
            Console.WriteLine("          -hid_accelerometer:        Hid accelerometer");
            Console.WriteLine("          -hid_gyrometer:            Hid gyrometer");
            Console.WriteLine("          -hid_compass:              Hid compass");
            Console.WriteLine("          -hid_inclinometer:         Hid inclinometer");
            Console.WriteLine("          -hid_orientation_sensor:   Hid orientation sensor");
            Console.WriteLine("          -hid_barometer:            Hid barometer");
            Console.WriteLine("          -hid_light_sensor:         Hid light sensor");
            Console.WriteLine("          -hid_proximity_sensor:     Hid proximity sensor");
            Console.WriteLine("  /unhide");
            Console.WriteLine("    - Unhides the selected sensor(s), if previously hidden");
            Console.WriteLine("      - Parameters:");
            Console.WriteLine("        -physical_sensor:            Select among physical sensors");
            Console.WriteLine("          -primary_accelerometer:    Primary accelerometer");
            Console.WriteLine("          -primary_gyrometer:        Primary gyrometer");
            Console.WriteLine("          -primary_magnetometer:     Primary magnetometer");
            Console.WriteLine("          -secondary_accelerometer:  Secondary accelerometer");
            Console.WriteLine("          -barometer:                Barometer");
            Console.WriteLine("          -light_sensor:             Light sensor");
            Console.WriteLine("          -proximity_sensor:         Proximity sensor");
            Console.WriteLine("        -hid_sensor:                 Select among logical sensors");
            Console.WriteLine("          -hid_accelerometer:        Hid accelerometer");
            Console.WriteLine("          -hid_gyrometer:            Hid gyrometer");
            Console.WriteLine("          -hid_compass:              Hid compass");
            Console.WriteLine("          -hid_inclinometer:         Hid inclinometer");
            Console.WriteLine("          -hid_orientation_sensor:   Hid orientation sensor");
            Console.WriteLine("          -hid_barometer:            Hid barometer");
            Console.WriteLine("          -hid_light_sensor:         Hid light sensor");
            Console.WriteLine("          -hid_proximity_sensor:     Hid proximity sensor");
            // The ID given here replaces the default HardwareId and is used both for the hub
            // object and for device reenumeration.
            Console.WriteLine("  -HID ABCD1234");
            Console.WriteLine("    - Specifies the hardware ID of the sensor hub, where ABCD1234 is the new");
            Console.WriteLine("      hardware id");
            #endregion
        }
        #endregion
        #endregion

        #region firmwareUpdate
        /// <summary>
        /// Runs one update attempt on the already-open image stream. Each call builds a new
        /// UpdateClass and wires its progress events to a new handler object, and Main calls this
        /// repeatedly with the same stream.
        /// </summary>
        private static bool AttemptFirmareUpdate(FileStream ImageFile)
        {
            UpdateEventHandlingClass UEHC = new UpdateEventHandlingClass();
            UpdateClass UC = new UpdateClass();
            UC.UpdateEvent += new UpdateEventHandler(UEHC.UpdateOccurred);
            
            return UC.UpdateFirmware(ImageFile);
        }
        #endregion

        #region parameterParsing
        #region ParseCommandLineArguments
        /// <summary>
        /// Parses the command line arguments for options
        /// </summary>
        /// <param name="SensorHub">Reference to the new sensor hub</param>
        /// <param name="args">Command line arguments to parse for options</param>
        /// <returns>true if successful; false if there is a parsing error</returns>
        private static bool ParseCommandLineArguments(ref SensorHubObject SensorHub, ref string[] args)
        {
            // Starts true; only an unknown switch or an unknown main argument makes it false.
            // Errors in the per-command parsing below go into exitCode instead.
            var retVal = true;

            // -override_bounds_checking is stripped before the list reaches the parser.
            // List.Remove drops only its first occurrence.
            List<string> argList = args.ToList();
            if (argList.Contains("-override_bounds_checking"))
            {
                argList.Remove("-override_bounds_checking");
            }

            // Parse the command line into separate variables
            mainArgument = CommandLineParser.ParseCommandLine(ref commandLineParameters, ref HardwareId, ref otherParameter, argList);

            // On a parse error the hub object is not rebuilt, so Main keeps the one it created
            // with the default ID.
            if (commandLineParameters.Contains(CommandLineParameter.UnknownParameter) || mainArgument.Equals(CommandLineMainArgument.UnknownMainArgument))
            {
                retVal = false;
            }
            else
            {
                // Rebuilds the hub object with the parsed HardwareId, replacing the default-ID
                // object from Main, so a -HID value applies before detection.
                SensorHub = new SensorHubObject(HardwareId);
                if (mainArgument.Equals(CommandLineMainArgument.UpdateFirmware))
                {
                    // The file name is upper-cased before validation. ValidateFileName reports
                    // back through exitCode and ImageFile, so its bool result is not needed here.
                    ValidateFileName(SensorHub, otherParameter.ToUpper(), ref ImageFile);
                }
                else if (mainArgument.Equals(CommandLineMainArgument.GenerateUefiUpdateFile))
                {
                }
                else if (mainArgument.Equals(CommandLineMainArgument.CalibrateGyrometer))
                {
                    // Whatever follows /gyro_cal is read as the clamp value. Without a number
                    // ClampValue is 0, because TryParse writes 0 on failure.
                    int.TryParse(otherParameter, out ClampValue);
                }
                else if (mainArgument.Equals(CommandLineMainArgument.CalibrateLidAngle))
                {
                    // Only one value is parsed: -set_angle is checked before -set_hysteresis, so
                    // the angle wins when both switches are present.
                    if (commandLineParameters.Contains(CommandLineParameter.SetTransformationAngle))
                    {
                        int.TryParse(otherParameter, out TransformationAngle);
                    }
                    else if (commandLineParameters.Contains(CommandLineParameter.SetHysteresisValue))
                    {
                        int.TryParse(otherParameter, out HysteresisValue);
                    }
                }
                else if (mainArgument.Equals(CommandLineMainArgument.CalibrateLightSensor))
                {
                    if (commandLineParameters.Contains(CommandLineParameter.SetAlsLuxThreshold))
                    {
                        int s;

                        // Non-numeric text leaves 0. A negative number such as -5 makes
                        // Convert.ToUInt32 throw OverflowException.
                        int.TryParse(otherParameter, out s);

                        AlsLuxThreshold = Convert.ToUInt32(s);
                    }
                }
                else if (mainArgument.Equals(CommandLineMainArgument.CalibrateSecondaryAccelerometer))
                {
                    // Threshold and duration share the extra argument, and threshold is checked
                    // first. The value is clamped to 127, so 200 becomes 127, while 100 or -3
                    // stays as given.
                    if (commandLineParameters.Contains(CommandLineParameter.SetThreshold))
                    {
                        int.TryParse(otherParameter, out FreeFallThresholdLSB);

                        if (FreeFallThresholdLSB >= 128)
                        {
                            FreeFallThresholdLSB = 127;
                        }
                    }
                    else if (commandLineParameters.Contains(CommandLineParameter.SetDuration))
                    {
                        int.TryParse(otherParameter, out FreeFallDurationLSB);

                        if (FreeFallDurationLSB >= 128)
                        {
                            FreeFallDurationLSB = 127;
                        }
                    }
                }
            }

            return retVal;
        }
        #endregion
        #endregion

        #region UefiImageGenerator
        /// <summary>
        /// Converts a firmware image into a second file next to it. The version comes from the file
        /// name, the output name replaces the input's last three characters, and every failure is
        /// recorded in exitCode.
        /// </summary>
        private static void GenerateUefiImage(string FileName)
        {
            ushort Version = 0;
            // A missing file is reported as an invalid command rather than as an image file error.
            if (File.Exists(FileName))
            {
                if (GetVersionFromFileName(FileName, ref Version))
                {
                    var UC = new UpdateClass();
                    // The using block closes the input stream even if the conversion throws.
                    using (FileStream ImageFileStream = new FileStream(FileName, FileMode.Open))
                    {
                        // For "FW_V0132.hex" the output is "FW_V0132.stm". Cutting three
                        // characters assumes a three-letter extension.
                        string OutFileName = FileName.Substring(0, FileName.Length - 3) + "stm";
                        if (!UC.ConvertImageToStm(ImageFileStream, OutFileName, Version))
                        {
                            exitCode.SetImageValidationError();
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Version information could not be parsed from the file name.");
                    exitCode.SetImageVersionParseError();
                }
            }
            else
            {
                Console.WriteLine("Invalid command!");
                exitCode.SetInvalidCommandError();
            }
        }
        #endregion

        private static void DebugGetCommandlineArguments(out string[] args)
        {
            char[] delimiterChars = { ' ' };
            var inputString = Console.ReadLine();
            var count = 0;
            string[] words = inputString.Split(delimiterChars);

            args = new string[words.Length];

            foreach (string s in words)
            {
                Console.WriteLine(s);
                args[count] = s;
                count++;
            }
        }

        /// <summary>
        /// Queries WMI for Win32_OperatingSystem and returns the Caption of the first result, or
        /// "Unknown" when the query yields nothing.
        /// </summary>
        private static string getOSName()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            // The query is deferred; FirstOrDefault runs it and stops at the first object.
            var os_names = from os in searcher.Get().OfType<ManagementObject>()
                         select os.GetPropertyValue("Caption");
            var name = os_names.FirstOrDefault();
            if (name == null)
            {
                return "Unknown";
            }
            else
            {
                return name.ToString();
            }
        }

        #region Main
        /// <summary>
        /// Main entry point
        /// </summary>
        /// <param name="args">Command line arguments specifying the tool's function</param>
        /// <returns>0 if successful; nonzero if unsuccessful</returns>
        static int Main(string[] args)
        {
            // A hub object is created before parsing because ParseCommandLineArguments takes it by
            // ref and replaces it only when parsing succeeds.
            SensorHubObject sensorHubObject = new SensorHubObject("SMO91D0");
            OS_name = getOSName();


            // inBootloaderMode is filled by the reenumeration and SetMode calls. After a failed
            // mode switch, Main reads it to add the devcon error.
            var retVal = false;
            var inBootloaderMode = false;

            // A parse failure only marks the exit code. Execution continues, but every step
            // guarded by NoError is skipped.
            if (!ParseCommandLineArguments(ref sensorHubObject, ref args))
            {
                exitCode.SetInvalidCommandError();
            }

            // Detection is attempted only when parsing succeeded.
            if (exitCode.NoError)
            {
                // Mode Unknown means the hub was not found. On an I2C connection the device is
                // re-enumerated once and looked up again before detection is treated as failed.
                if (sensorHubObject.DeviceMode.Equals(SensorHubObject.Mode.Unknown))
                {
                    // Only the I2C connection gets the reenumerate-and-retry step. For other
                    // connections an Unknown mode records no error at this point.
                    if (SensorHubObject.DeviceConnection.Equals(SensorHubObject.Connection.I2C))
                    {
                        // Reenumeration uses the parsed HardwareId. The hub object is then rebuilt
                        // so that its DeviceMode is read again.
                        if (NativeDevconClass.ReenumerateDevice(HardwareId, 0, ref inBootloaderMode))
                        {
                            sensorHubObject = new SensorHubObject(HardwareId);
                            if(sensorHubObject.DeviceMode.Equals(SensorHubObject.Mode.Unknown))
                                exitCode.SetDetectionError();

                        }
                        else
                        {
                            exitCode.SetDetectionError();
                        }
                    }
                }
            }
            if (exitCode.NoError)
            {
                // The sensor list is fetched once. It is reused both for /getsensors and for the
                // model fields that PrintOffsets and CalibrateAccelerometer consult.
                SensorList = sensorHubObject.GetSensorsWin10FromWindows7dll();
                PopulateSensors(SensorList);
            }
            // UEFI image generation sits outside the NoError checks, so it runs even after a
            // detection failure. It uses otherParameter as the file name.
            if (mainArgument.Equals(CommandLineMainArgument.GenerateUefiUpdateFile))
            {
                GenerateUefiImage(otherParameter);
            }
            else
            {
                if (exitCode.NoError)
                {
                    if (mainArgument.Equals(CommandLineMainArgument.DisplayHelpMenu)) 
                    {
                        PrintHelpMenu();
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.GetSensorHubInformation))
                    {
                        sensorHubObject.PrintInfo();
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.GetSensorList))
                    {
                        PrintSensorList(SensorList);
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.SetSensorHubMode))
                    {
                        // Mode changes require administrator membership. Without it only the
                        // privilege error is set and the hub is not touched.
                        if (!CheckAdministratorRights())
                        {
                            exitCode.SetInsufficientPriviledgeError();
                        }
                        else
                        {
                            // Any mode other than -sensor is sent as Bootloader.
                            SensorHubObject.Mode RequestedMode = SensorHubObject.Mode.Bootloader;
                            if (commandLineParameters.Contains(CommandLineParameter.SensorMode))
                            {
                                RequestedMode = SensorHubObject.Mode.Sensor;
                            }

                            if (sensorHubObject.SetMode(RequestedMode, 0, ref inBootloaderMode))
                            {
                                sensorHubObject.PrintInfo();
                            }
                            else
                            {
                                Console.WriteLine("Error switching modes!");
                                exitCode.SetModeSwitchError();
                                // When a failed switch leaves inBootloaderMode true, the devcon
                                // error is recorded on top of the mode-switch error.
                                if (inBootloaderMode)
                                {
                                    exitCode.SetDevconError();
                                }
                            }
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.UpdateFirmware))
                    {
                        // Updates also require administrator membership. ImageFile was already
                        // opened during parsing, and the close further down is skipped on this
                        // path.
                        if (!CheckAdministratorRights())
                        {
                            exitCode.SetInsufficientPriviledgeError();
                        }
                        else
                        {
                            // The hub must reach bootloader mode before the image is sent. A
                            // failure skips the update, but the image is still closed below.
                            if (!sensorHubObject.SetMode(SensorHubObject.Mode.Bootloader, 0, ref inBootloaderMode))
                            {
                                Console.WriteLine("Error switching modes!");
                                exitCode.SetModeSwitchError();
                                if (inBootloaderMode)
                                {
                                    exitCode.SetDevconError();
                                }
                            }

                            if (exitCode.NoError)
                            {
                                try
                                {
                                    // i runs from 0 to 5, so there are at most six attempts,
                                    // stopping at the first that returns true. Every attempt reads
                                    // from the same ImageFile stream.
                                    for (var i = 0; i <= 5; i++)
                                    {
                                        retVal = AttemptFirmareUpdate(ImageFile);
                                        if (retVal == true)
                                        {
                                            break;
                                        }
                                    }
                                    // After all attempts fail, a new UpdateEventHandlingClass is
                                    // created and its CurrentStep picks an erase, transfer or
                                    // verification error, with the generic update error as
                                    // fallback.
                                    if (retVal == false)
                                    {
                                        UpdateEventHandlingClass UEHC = new UpdateEventHandlingClass();
                                        if (UEHC.CurrentStep.Equals(UpdateStep_t.Erase))
                                        { 
                                            exitCode.SetFirmwareEraseError(); 
                                        }
                                        else if (UEHC.CurrentStep.Equals(UpdateStep_t.Transfer)) 
                                        { 
                                            exitCode.SetFirmwareTransferError(); 
                                        }
                                        else if (UEHC.CurrentStep.Equals(UpdateStep_t.Verify))
                                        { 
                                            exitCode.SetFirmwareVerificationError(); 
                                        }
                                        else 
                                        { 
                                            exitCode.SetUpdateError(); 
                                        }
                                    }
                                }
                                catch
                                {
                                    // An exception from any attempt ends the retries at once and
                                    // goes through the same step-to-error mapping.
                                    UpdateEventHandlingClass UEHC = new UpdateEventHandlingClass();
                                    if (UEHC.CurrentStep.Equals(UpdateStep_t.Erase)) 
                                    { 
                                        exitCode.SetFirmwareEraseError(); 
                                    }
                                    else if (UEHC.CurrentStep.Equals(UpdateStep_t.Transfer)) 
                                    { 
                                        exitCode.SetFirmwareTransferError(); 
                                    }
                                    else if (UEHC.CurrentStep.Equals(UpdateStep_t.Verify)) 
                                    { 
                                        exitCode.SetFirmwareVerificationError(); 
                                    }
                                    else 
                                    { 
                                        exitCode.SetUpdateError(); 
                                    }
                                }
                            }

                            // Close is wrapped because ImageFile is null when validation failed.
                            // Any exception from Close is ignored.
                            try 
                            { 
                                ImageFile.Close(); 
                            }
                            catch 
                            { 
                            }

                            if (exitCode.NoError)
                            {
                                // After a successful update the hub is switched back to sensor
                                // mode, passing 30000, and the code then waits 5 s before reading
                                // the version.
                                retVal = sensorHubObject.SetMode(SensorHubObject.Mode.Sensor, 30000, ref inBootloaderMode);

                                System.Threading.Thread.Sleep(5000);

                                if (!retVal)
                                {
                                    exitCode.SetModeSwitchError(); 
                                    if (inBootloaderMode) 
                                    { 
                                        exitCode.SetDevconError(); 
                                    }
                                }
                                // A new hub object reads the version the new firmware reports. The
                                // version is compared with the one parsed from the image name, so
                                // an image named with V0132 expects SensorVersion 0x0132, which is
                                // 306.
                                sensorHubObject = new SensorHubObject(HardwareId);
                                if (sensorHubObject.SensorVersion != UpdateFirmwareVersion)
                                {
                                    exitCode.SetVersionMatchError();
                                }
                            }
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateAccelerometer))
                    {
                        // With -orientation only the orientation handler runs and the sensors are
                        // not powered off. The other accelerometer commands power all sensors off
                        // afterwards, even when they fail.
                        if (commandLineParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                        {
                            if (!CalibrateSensorOrientation(SensorType_t.PRIMARY_ACCELEROMETER))
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else
                        {
                            if (!CalibrateAccelerometer())
                            {
                                exitCode.SetCommandFailureError();
                            }
                            ManufacturingClass.PowerOffAllSensors();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateGyrometer))
                    {
                        // -orientation, -lpf and -clamp are checked in that order. Only the offset
                        // path at the end powers the sensors off.
                        if (commandLineParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                        {
                            if (!CalibrateSensorOrientation(SensorType_t.PRIMARY_GYROMETER))
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else if (commandLineParameters.Contains(CommandLineParameter.GyrometerLpfSettingCalibration))
                        {
                            if (!ConfigureGyrometerLpf())
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else if (commandLineParameters.Contains(CommandLineParameter.GyrometerClampSettingCalibration))
                        {
                            if (!ConfigureGyrometerClamp())
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else
                        {
                            if (!CalibrateGyrometer())
                            {
                                exitCode.SetCommandFailureError();
                            }
                            ManufacturingClass.PowerOffAllSensors();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateMagnetometer))
                    {
                        // -orientation goes to the orientation handler, and -get, -set, -clear and
                        // -getstatus go to the shared file-based helper. Everything else falls to
                        // the live captures.
                        if (commandLineParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                        {
                            if (!CalibrateSensorOrientation(SensorType_t.PRIMARY_MAGNETOMETER))
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else if (commandLineParameters.Contains(CommandLineParameter.GetCalibration) ||
                                 commandLineParameters.Contains(CommandLineParameter.SetCalibration) ||
                                 commandLineParameters.Contains(CommandLineParameter.ClearCalibration) ||
                                 commandLineParameters.Contains(CommandLineParameter.GetStatus))
                        {
                            if (!MotionSensorOffsetCalibration(SensorType_t.PRIMARY_MAGNETOMETER))
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else
                        {
                            
                            // Noise, XY and Z captures can be combined and run in that order. Each
                            // later one runs only if nothing has recorded an error yet, and with
                            // none of these switches the branch does nothing.
                            if (commandLineParameters.Contains(CommandLineParameter.PerformMagnetometerNoiseCapture))
                            {
                                if (!MagnetometerCalibration(CalibrationParameters_t.getnoise))
                                {
                                    exitCode.SetCommandFailureError();
                                }
                            }
                            if (commandLineParameters.Contains(CommandLineParameter.PerformMagnetometerXYCalibration))
                            {
                                if (exitCode.NoError)
                                {
                                    if (!MagnetometerCalibration(CalibrationParameters_t.xy_cal))
                                    {
                                        exitCode.SetCommandFailureError();
                                    }
                                }
                            }
                            if (commandLineParameters.Contains(CommandLineParameter.PerformMagnetometerZCalibration))
                            {
                                if (exitCode.NoError)
                                {
                                    if (!MagnetometerCalibration(CalibrationParameters_t.z_cal))
                                    {
                                        exitCode.SetCommandFailureError();
                                    }
                                }
                            }
                        }
                        // Power-off runs after every magnetometer command, including the
                        // orientation and file-only ones.
                        ManufacturingClass.PowerOffAllSensors();
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateSecondaryAccelerometer))
                    {
                        // -interrupt is checked before -orientation. Only the offset path at the
                        // end powers the sensors off.
                        if (commandLineParameters.Contains(CommandLineParameter.InterruptSettingCalibration))
                        {
                            if (!ConfigureSecondaryAccelerometerFreeFallInterrupt(SensorType_t.SECONDARY_ACCELEROMETER))
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else if (commandLineParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                        {
                            if (!CalibrateSensorOrientation(SensorType_t.SECONDARY_ACCELEROMETER))
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else
                        {
                            if (!CalibrateSecondaryAccelerometer())
                            {
                                exitCode.SetCommandFailureError();
                            }
                            ManufacturingClass.PowerOffAllSensors();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateLightSensor))
                    {
                        if (commandLineParameters.Contains(CommandLineParameter.InterruptSettingCalibration))
                        {
                            if (!ConfigureLightSensorInterrupt())
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else if (commandLineParameters.Contains(CommandLineParameter.GetAlsLuxThreshold) ||
                            commandLineParameters.Contains(CommandLineParameter.SetAlsLuxThreshold))
                        {
                            if (!ConfigureAlsLuxThreshold())
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else if (commandLineParameters.Contains(CommandLineParameter.DynamicScaling))
                        {
                            if (!ConfigureDynamicScaling())
                            {
                                exitCode.SetCommandFailureError();
                            }
                        }
                        else
                        {
                            // Sensors are powered on and given 500 ms before the light-sensor
                            // calibration reads or writes values, and they are powered off
                            // afterwards whatever the result.
                            ManufacturingClass.PowerOnAllSensors();
                            System.Threading.Thread.Sleep(500);
                            if (!LightSensorCalibration())
                            {
                                exitCode.SetCommandFailureError();
                            }
                            ManufacturingClass.PowerOffAllSensors();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateBarometer))
                    {
                        // The barometer path uses the same power-on, 500 ms wait, and power-off
                        // framing as the light sensor.
                        ManufacturingClass.PowerOnAllSensors();
                        System.Threading.Thread.Sleep(500);
                        if (!BarometerCalibration())
                        {
                            exitCode.SetCommandFailureError();
                        }
                        ManufacturingClass.PowerOffAllSensors();
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateLidAngle))
                    {
                        if (!CalibrateLidAngle())
                        {
                            exitCode.SetCommandFailureError();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateLidDetection))
                    {
                        if (!ConfigureLidDetection())
                        {
                            exitCode.SetCommandFailureError();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.CalibrateBookMode))
                    {
                        if (!ConfigureBookModeDetection())
                        {
                            exitCode.SetCommandFailureError();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.HideSensor))
                    {
                        if (!HideSensors())
                        {
                            exitCode.SetCommandFailureError();
                        }
                    }
                    else if (mainArgument.Equals(CommandLineMainArgument.UnHideSensor))
                    {
                        if (!UnHideSensors())
                        {
                            exitCode.SetCommandFailureError();
                        }
                    }
                    else 
                    { 
                        // Any other main argument, including a recognized one that has no branch
                        // above, prints help and records no error.
                        PrintHelpMenu();
                    }
                }
            }
            // The process exit code is whatever ProcessExitCode derives from the accumulated error
            // state.
            return exitCode.ProcessExitCode();
        }
        #endregion

        #region ListingSensors
        /// <summary>
        /// Assigns each model field by substring match on the entry's key. A later matching key
        /// overwrites an earlier one, so with two keys containing "Accelerometer" the one
        /// enumerated last wins.
        /// </summary>
        static void PopulateSensors(Dictionary<string, string> sensorList)
        {
            foreach (KeyValuePair<string, string> entry in sensorList)
            {
                if (entry.Key.Contains("Accelerometer")){ accelerometer_model = entry.Value.ToString(); }
                if (entry.Key.Contains("Gyrometer")) { gyrometer_model = entry.Value.ToString(); }
                if (entry.Key.Contains("Magnetometer")) { compass_model = entry.Value.ToString(); }
                if (entry.Key.Contains("Barometer")) { barometer_model = entry.Value.ToString(); }
                if (entry.Key.Contains("Light Sensor")) { als_model = entry.Value.ToString(); }
                if (entry.Key.Contains("Proximity Sensor")) { proximity_model = entry.Value.ToString(); }
                if (entry.Key.Contains("Temperature Sensor")) { temperature_model = entry.Value.ToString(); }
                if (entry.Key.Contains("Hygrometer Sensor")) { hygrometer_model = entry.Value.ToString(); }
            }
        }
        /// <summary>
        /// Prints "Name:" left-aligned in 20 columns and the model right-aligned in 12. Longer text
        /// is not truncated, so the columns shift for long names.
        /// </summary>
        static void PrintSensorList(Dictionary<string, string> sensorList)
        {
            foreach (KeyValuePair<string, string> entry in sensorList)
            {
                Console.WriteLine((entry.Key+ ":").PadRight(20) + (entry.Value).PadLeft(12));
            }
        }
        #endregion
        #region administratorRights
        /// <summary>
        /// Checks if the current command prompt is running as an administrator
        /// </summary>
        /// <returns>true if running with elevated permissions; false otherwise</returns>
        private static bool CheckAdministratorRights()
        {
            // Checks the current process token for the built-in Administrators role. With UAC
            // enabled this is true only in an elevated process.
            bool retVal = false;
            
            WindowsIdentity identity = WindowsIdentity.GetCurrent();

            WindowsPrincipal principal = new WindowsPrincipal(identity);

            retVal = principal.IsInRole(WindowsBuiltInRole.Administrator);

            return retVal;
        }
        #endregion

        #region FirmwareFiles
        /// <summary>
        /// Checks if the firmware image exists and matches the sensor hub, and opens it
        /// </summary>
        /// <param name="SensorHub">Reference to the new sensor hub</param>
        /// <param name="FileName">Name of the firmware image</param>
        /// <param name="ImageFile">Filestream that will be used to contain the opened image</param>
        /// <returns>true if the image passed the checks; false otherwise</returns>
        private static bool ValidateFileName(SensorHubObject SensorHub, string FileName, ref FileStream ImageFile)
        {
            // Checks run in sequence, each only while ImageFile is still open. A failing check
            // closes the stream, sets ImageFile to null and records its own error, so every later
            // check is skipped.
            bool retval = false;

            #region Remove using FileName not path
            try
            {
                // Leading '-' characters are trimmed, so "-FW_V0132.HEX" becomes "FW_V0132.HEX".
                // If FileName is null, TrimStart throws, retval stays false and nothing is opened.
                FileName = FileName.TrimStart(new Char[] { '-' });
                retval = true;
            }
            catch
            {
            }

            if (retval)
            {
                retval = CheckFileExists(FileName);
                if (retval)
                {
                    // The stream is opened before the name-based checks and stays open on success,
                    // so Main can pass it to the update.
                    ImageFile = new FileStream(FileName, FileMode.Open);
                }
                else
                {
                    exitCode.SetFirmwareImageFileError();
                }
            }
            #endregion
            #region file type checking
            // The type check only tests the ".hex" ending of the name, ignoring case; the file
            // content is not inspected.
            if (ImageFile != null)
            {
                retval = CheckFileType(ImageFile);
                if (!retval)
                {
                    ImageFile.Close();
                    ImageFile = null;
                    exitCode.SetImageValidationError();
                }
            }
            #endregion
            #region connection checking
            // The connection check compares a fixed slice of the file name with the hub's
            // connection type.
            if (ImageFile != null)
            {
                retval = CheckConnection(ImageFile);
                if (!retval)
                {
                    ImageFile.Close();
                    ImageFile = null;
                    exitCode.SetConnectionProtocolError();
                }
            }
            #endregion
            #region Processor
            // The processor check is skipped when the hub reports an Unknown processor, so any
            // processor prefix is then accepted.
            if ((ImageFile != null) && (!SensorHub.DeviceProcessor.Equals(SensorHubObject.Processor.Unknown)))
            {
                var ProcessorType = SensorHub.DeviceProcessor.ToString();

                retval = CheckProcessor(ProcessorType, ImageFile);
                if (!retval)
                {
                    ImageFile.Close();
                    ImageFile = null;
                    exitCode.SetProcessorError();
                }
            }
            #endregion
            #region Version
            // A name without a parsable version closes the image. An image older than the hub's
            // version only records an error unless -force is given; the stream stays open, but the
            // NoError check in Main then stops the update.
            if (ImageFile != null)
            {
                if (!GetVersionFromFileName(ImageFile.Name, ref UpdateFirmwareVersion))
                {
                    ImageFile.Close();
                    ImageFile = null;
                    exitCode.SetImageVersionParseError();
                }
                else if (!commandLineParameters.Contains(CommandLineParameter.ForceCommand) && (UpdateFirmwareVersion < SensorHub.SensorVersion))
                {
                    exitCode.SetImageVersionUpdateError();
                }
            }
            #endregion
            // retval reflects the last check that changed it. The version checks never assign it.
            return retval;
        }
        #endregion

        #region fileChecks
        /// <summary>
        /// Checks to see if the file exists
        /// </summary>
        /// <param name="FileName">Full Path and Name of file</param>
        /// <returns>true if the file exists; false otherwise</returns>
        private static bool CheckFileExists(string FileName) { return ((FileName != null) && (File.Exists(FileName))); }

        /// <summary>
        /// Checks to see if the file image is the correct file type
        /// </summary>
        /// <param name="ImageFile">Opened Firmware Image file</param>
        /// <returns>true if the file is a .hex file; false otherwise</returns>
        private static bool CheckFileType(FileStream ImageFile) { return ImageFile.Name.EndsWith(".hex", StringComparison.OrdinalIgnoreCase); }

        /// <summary>
        /// Checks to see if the image connection matches
        /// </summary>
        /// <param name="ImageFile">Opened file image</param>
        /// <returns>true if the file connection matches the sensor hub connection</returns>
        private static bool CheckConnection(FileStream ImageFile)
        {
            // Takes characters 10 to 19 of the bare file name and compares them, ignoring case,
            // with "HIDover" plus the connection name. For I2C the expected "HIDoverI2C" is
            // exactly those 10 characters, and a name shorter than 20 characters makes Substring
            // throw.
            return Path.GetFileName(ImageFile.Name).Substring(10, 10).Equals("HIDover" + SensorHubObject.DeviceConnection.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks to see if the image processor matches
        /// </summary>
        /// <param name="ProcessorType">Processor of the sensor hub</param>
        /// <param name="ImageFile">Opened file image</param>
        /// <returns>true if the file processor matches the sensor hub processor</returns>
        private static bool CheckProcessor(string ProcessorType, FileStream ImageFile)
        {
            // The bare file name must begin with the processor enum's name, compared without
            // regard to case.
            return Path.GetFileName(ImageFile.Name).StartsWith(ProcessorType, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region getVersion
        /// <summary>
        /// Gets the version from the file name
        /// </summary>
        /// <param name="FileName">Full Path and Name of file</param>
        /// <param name="Version">Outgoing Version</param>
        /// <returns>true if version found; false otherwise</returns>
        private static bool GetVersionFromFileName(string FileName, ref ushort Version)
        {
            var retVal = false;
            // Version is reset first, so every failing path leaves 0 in the caller's variable.
            Version = 0;

            // Works on the bare name. The next step drops the last four characters, assuming an
            // extension such as ".hex".
            FileName = Path.GetFileName(FileName);
            FileName = FileName.Remove(FileName.Length - 4, 4);
            // Everything from the first "_EB" onward is cut, so "FW_V0132_EB" becomes "FW_V0132".
            if (FileName.ToUpper().Contains("_EB"))
            {
                FileName = FileName.Substring(0, FileName.ToUpper().IndexOf("_EB"));
            }
            // "_V" must appear within the last six characters, which fits a name ending in "_V"
            // plus four digits. A name shorter than six characters makes Substring throw.
            retVal = FileName.ToUpper().Substring(FileName.Length - 6).Contains("_V");

            // The last four characters are parsed as hexadecimal, so "0132" gives 0x0132, which is
            // 306. Non-hex characters make TryParse fail, leaving Version at 0.
            if (retVal)
            {
                //SSMF20L0_EB_V0132.hex
                retVal = ushort.TryParse(FileName.Substring(FileName.Length - 4, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out Version);
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Values above 2 are treated as scaled by 1000, so 998 prints as 0.998. Values 0, 1 and 2
        /// print unchanged, which shows the cleared value 1 as 1. The array needs at least three
        /// elements.
        /// </summary>
        private static void PrintSensitivity(SensorType_t sensor_type, int[] Sensitivity)
        {
            double[] Sens = { 0, 0, 0 };
            Sens[0] = (Sensitivity[0] > 2) ? Convert.ToDouble(Sensitivity[0]) / 1000 : Sensitivity[0];
            Sens[1] = (Sensitivity[1] > 2) ? Convert.ToDouble(Sensitivity[1]) / 1000 : Sensitivity[1];
            Sens[2] = (Sensitivity[2] > 2) ? Convert.ToDouble(Sensitivity[2]) / 1000 : Sensitivity[2];

            Console.WriteLine("Sensor Sensitivity:");
            Console.WriteLine();
            Console.WriteLine("\tX-Sensitivity:           " + Sens[0]);
            Console.WriteLine("\tY-Sensitivity:           " + Sens[1]);
            Console.WriteLine("\tZ-Sensitivity:           " + Sens[2]);
            Console.WriteLine();
        }

        /// <summary>
        /// Unsigned overload with the same formatting, used for the sensitivities read from the hub
        /// or the calibration file.
        /// </summary>
        private static void PrintSensitivity(SensorType_t sensor_type, uint[] Sensitivity)
        {
            double[] Sens = { 0, 0, 0 };
            Sens[0] = (Sensitivity[0] > 2) ? Convert.ToDouble(Sensitivity[0]) / 1000 : Sensitivity[0];
            Sens[1] = (Sensitivity[1] > 2) ? Convert.ToDouble(Sensitivity[1]) / 1000 : Sensitivity[1];
            Sens[2] = (Sensitivity[2] > 2) ? Convert.ToDouble(Sensitivity[2]) / 1000 : Sensitivity[2];

            Console.WriteLine("Sensor Sensitivity:");
            Console.WriteLine();
            Console.WriteLine("\tX-Sensitivity:           " + Sens[0]);
            Console.WriteLine("\tY-Sensitivity:           " + Sens[1]);
            Console.WriteLine("\tZ-Sensitivity:           " + Sens[2]);
            Console.WriteLine();
        }

        /// <summary>
        /// May first replace the scale row for the sensor according to the detected model. Each raw
        /// offset is then printed next to the offset multiplied by that row's factor, with the
        /// sensor's unit label.
        /// </summary>
        private static void PrintOffsets(SensorType_t sensor_type, int[] SensorOffsets)
        {
            if (sensor_type.Equals(SensorType_t.PRIMARY_ACCELEROMETER))
            {
                try
                {
                    // The null check keeps Equals from throwing when no model was detected. In
                    // that case the row keeps its default factors.
                    if (accelerometer_model != null && !accelerometer_model.Equals(null))
                    {
                        // For the listed models the accelerometer row becomes 0.061, so a raw
                        // offset of 1000 prints as 61.
                        if (accelerometer_model.Equals("LSM303D") || accelerometer_model.Equals("LSM9DS0") || accelerometer_model.Equals("LSM9DS1") || accelerometer_model.Equals("LSM303C"))
                        {
                            SensorUnitModifier[0, 0] = 0.061;
                            SensorUnitModifier[0, 1] = 0.061;
                            SensorUnitModifier[0, 2] = 0.061;
                        }
                    }
                }
                catch
                {}
            }
            else if (sensor_type.Equals(SensorType_t.PRIMARY_MAGNETOMETER))
            {
                try
                {
                    if (compass_model != null && !compass_model.Equals(null))
                    {
                        // Magnetometer factors depend on the model pair: 0.32 for one pair and
                        // 0.58 for the other, so raw 100 prints as 32 or 58. Other models keep the
                        // default 1000/230 and 1000/205 factors.
                        if (compass_model.Equals("LSM303D") || compass_model.Equals("LSM9DS0"))
                        {
                            SensorUnitModifier[2, 0] = 0.32;
                            SensorUnitModifier[2, 1] = 0.32;
                            SensorUnitModifier[2, 2] = 0.32;
                        }
                        else if (compass_model.Equals("LSM303C") || compass_model.Equals("LSM9DS1"))
                        {
                            SensorUnitModifier[2, 0] = 0.58;
                            SensorUnitModifier[2, 1] = 0.58;
                            SensorUnitModifier[2, 2] = 0.58;
                        }
                    }
                }
                catch
                {}
            }

            Console.WriteLine("Sensor Offsets:");
            Console.WriteLine();
            // Row and unit are picked by the enum's integer value. ToString("0") rounds, so 7 ×
            // (1000/230) = 30.43 prints as 30.
            Console.WriteLine("\tX-Offset:" + (SensorOffsets[0]).ToString("0").PadLeft(15) + " (=" + (SensorOffsets[0] * SensorUnitModifier[Convert.ToInt32(sensor_type), 0]).ToString("0").PadLeft(15) + " " + SensorUnitList[Convert.ToInt32(sensor_type)] + ")");
            Console.WriteLine("\tY-Offset:" + (SensorOffsets[1]).ToString("0").PadLeft(15) + " (=" + (SensorOffsets[1] * SensorUnitModifier[Convert.ToInt32(sensor_type), 1]).ToString("0").PadLeft(15) + " " + SensorUnitList[Convert.ToInt32(sensor_type)] + ")");
            Console.WriteLine("\tZ-Offset:" + (SensorOffsets[2]).ToString("0").PadLeft(15) + " (=" + (SensorOffsets[2] * SensorUnitModifier[Convert.ToInt32(sensor_type), 2]).ToString("0").PadLeft(15) + " " + SensorUnitList[Convert.ToInt32(sensor_type)] + ")");
            Console.WriteLine();
        }

        #region orientationParameters
        private static void PrintOrientation(SensorType_t SensorType, SensorOrientation_t SensorOrientation)
        {
            Console.WriteLine("Sensor Orientation:");
            Console.WriteLine();
            // Enum names use '_' as a separator, which is printed as ":  ", so LMN_000 prints as
            // "LMN:  000".
            Console.WriteLine(SensorOrientation.ToString().Replace("_", ":  "));
            Console.WriteLine();
        }
        private static bool GetSensorOrientation(SensorType_t SensorType, ref SensorOrientation_t SensorOrientation)
        {
            // Reads the orientation from the hub and writes it to the orientation file unless
            // -no_file is given. It prints only when both succeed, so a failed file write fails
            // the call even though the read worked.
            var retVal = false;
            if (retVal = ManufacturingClass.GetSensorOrientation(SensorType, ref SensorOrientation))
            {
                if (!commandLineParameters.Contains(CommandLineParameter.NoFileCreation))
                {
                    retVal = FileManager.CreateMotionSensorOrientationCalibrationFile(SensorType, SensorOrientation);
                }
                if (retVal)
                { 
                    PrintOrientation(SensorType, SensorOrientation);
                }
            }
            else
            {
                Console.WriteLine("Error getting calibration data.");
            }
            return retVal;
        }
        private static bool SetSensorOrientation(SensorType_t SensorType)
        {
            // Reads the orientation from the file, writes it to the hub, pauses 1 s, reads it
            // back, and succeeds only if the read-back equals what was written.
            var retVal = false;
            SensorOrientation_t SensorOrientation = SensorOrientation_t.LMN_000;

            if (FileManager.ParseMotionSensorOrientationCalibrationFile(SensorType, ref SensorOrientation))
            {
                if (ManufacturingClass.SetSensorOrientation(SensorType, SensorOrientation))
                {
                    System.Threading.Thread.Sleep(1000);
                    SensorOrientation_t OrientationFlash = SensorOrientation_t.LMN_000;
                    if (ManufacturingClass.GetSensorOrientation(SensorType, ref OrientationFlash))
                    {
                        retVal = ((SensorOrientation).Equals(OrientationFlash));
                        if (retVal)
                        {
                            PrintOrientation(SensorType, SensorOrientation);
                        }
                        else
                        {
                            Console.WriteLine("Error validating calibration data.");
                        }
                    }
                    else
                    {
                        Console.WriteLine("Error re-reading calibration data.");
                    }
                }
                else
                {
                    Console.WriteLine("Error setting calibration data.");
                }
            }
            else
            {
                Console.WriteLine("Error parsing orientation file.");
            }
            return retVal;
        }
        private static bool CalibrateSensorOrientation(SensorType_t SensorType)
        {
            // Only -get and -set are handled. Any other switch, or none, returns false, which Main
            // records as a command failure.
            var retVal = false;
            SensorOrientation_t SensorOrientation = SensorOrientation_t.LMN_000;

            if (commandLineParameters.Contains(CommandLineParameter.GetCalibration))
            {
                retVal = GetSensorOrientation(SensorType, ref SensorOrientation);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibration))
            {
                retVal = SetSensorOrientation(SensorType);
            }

            return retVal;
        } 
        #endregion

        #region InterruptManagement
        private static bool ConfigureSecondaryAccelerometerFreeFallInterrupt(SensorType_t SensorType)
        {
            // Two independent chains run here: enable, disable or status first, then threshold or
            // duration. When both match, the second chain's result replaces retVal, so a failed
            // enable followed by a successful threshold read returns true.
            var retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.EnableFeature))
            {
                retVal = EnableSecondaryAccelerometerFreeFallInterrupt();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.DisableFeature))
            {
                retVal = DisableSecondaryAccelerometerFreeFallInterrupt();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                bool IsFreeFallEnabled = false;
                retVal = GetFreeFallInterrupt(ref IsFreeFallEnabled);
                if (retVal)
                {
                    string s = "Secondary Accelerometer sensor freefall interrupt status: ";
                    s += (IsFreeFallEnabled ? "enabled" : "disabled");
                    Console.WriteLine(s);
                }
            }

            // The threshold and duration chain runs even after the enable, disable or status
            // branch, so one call can both toggle the interrupt and read or set a value.
            if (commandLineParameters.Contains(CommandLineParameter.GetThreshold))
            {
                UInt32 threshold = 0;
                retVal = ConfigureFreeFallGetThreshold(SensorType, ref threshold);
                if (retVal)
                {
                    string s = "Secondary Accelerometer sensor freefall interrupt Threshold: ";
                    s += threshold;
                    s += " LSB";
                    Console.WriteLine(s);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetThreshold))
            {
                // The value sent was clamped to at most 127 during parsing.
                var threshold = FreeFallThresholdLSB;
                retVal = ConfigureFreeFallSetThreshold(SensorType, threshold);
                if (retVal)
                {
                    string s = "Secondary Accelerometer sensor freefall interrupt Threshold: ";
                    s += threshold;
                    s += " LSB";
                    Console.WriteLine(s);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetDuration))
            {
                UInt32 duration = 0;
                retVal = ConfigureFreeFallGetDuration(SensorType, ref duration);
                if (retVal)
                {
                    string s = "Secondary Accelerometer sensor freefall interrupt Duration: ";
                    s += duration;
                    s += " LSB";
                    Console.WriteLine(s);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetDuration))
            {
                var duration = FreeFallDurationLSB;
                retVal = ConfigureFreeFallSetDuration(SensorType, duration);
                if (retVal)
                {
                    string s = "Secondary Accelerometer Sensor freefall interrupt Duration: ";
                    s += duration;
                    s += " LSB";
                    Console.WriteLine(s);
                }
            }
            return retVal;
        }

        /// <summary>
        /// These wrappers pass their arguments straight to SensorClass. The set variants take int,
        /// while the get variants fill a UInt32.
        /// </summary>
        private static bool EnableSecondaryAccelerometerFreeFallInterrupt()
        {
            return SensorClass.EnableSecondaryAccelerometerFreeFallInterrupt();
        }

        private static bool DisableSecondaryAccelerometerFreeFallInterrupt()
        {
            return SensorClass.DisableSecondaryAccelerometerFreeFallInterrupt();
        }

        private static bool GetFreeFallInterrupt(ref bool IsFreeFallInterruptEnabled)
        {
            return SensorClass.SecondaryAccelerometerFreeFallInterruptStatus(ref IsFreeFallInterruptEnabled);
        }

        private static bool ConfigureFreeFallSetThreshold(SensorType_t SensorType, int threshold)
        {
            return SensorClass.SecondaryAccelerometerSetFreeFallThreshold(SensorType, threshold);
        }

        private static bool ConfigureFreeFallGetThreshold(SensorType_t SensorType, ref UInt32 threshold)
        {
            return SensorClass.SecondaryAccelerometerGetFreeFallThreshold(SensorType, ref threshold);
        }

        private static bool ConfigureFreeFallSetDuration(SensorType_t SensorType, int duration)
        {
            return SensorClass.SecondaryAccelerometerSetFreeFallDuration(SensorType, duration);
        }

        private static bool ConfigureFreeFallGetDuration(SensorType_t SensorType, ref UInt32 duration)
        {
            return SensorClass.SecondaryAccelerometerGetFreeFallDuration(SensorType, ref duration);
        }
        #endregion

        #region MagSecCalibration
        /// <summary>
        /// Reads the offsets from the hub and, unless NoFileCreation is set, saves them to the
        /// calibration file. It prints only when both steps succeed; the status handlers add
        /// NoFileCreation first so a query leaves the file untouched.
        /// </summary>
        private static bool GetSensorOffsets(SensorType_t SensorType, ref int[] SensorOffsets)
        {
            var retVal = false;
            if (retVal = ManufacturingClass.GetSensorOffset(SensorType, ref SensorOffsets))
            {
                if (!commandLineParameters.Contains(CommandLineParameter.NoFileCreation))
                {
                    retVal = FileManager.CreateMotionSensorOffsetCalibrationFile(SensorType, SensorOffsets);
                }
                if (retVal)
                {
                    PrintOffsets(SensorType, SensorOffsets);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Always flashes the values from the calibration file, not from memory, so callers that
        /// computed offsets must write the file first. No read-back check follows the write.
        /// </summary>
        private static bool SetSensorOffsets(SensorType_t SensorType)
        {
            var retVal = false;
            int[] SensorOffsets = { 0, 0, 0 };

            if (FileManager.ParseMotionSensorOffsetCalibrationFile(SensorType, ref SensorOffsets))
            {
                retVal = ManufacturingClass.SetSensorOffset(SensorType, SensorOffsets);
                if (retVal)
                {
                    PrintOffsets(SensorType, SensorOffsets);
                }
                else
                {
                    Console.WriteLine("Error setting calibration data.");
                }
            }
            else
            {
                Console.WriteLine("Error parsing Offset-Calibration file.");
            }
            return retVal;
        }

        /// <summary>
        /// Sensitivity counterpart of GetSensorOffsets: a hub read, an optional file write, then
        /// printing when both succeed.
        /// </summary>
        private static bool GetSensorSensitivity(SensorType_t SensorType, ref uint[] SensorSensitivities)
        {
            var retVal = false;
            if (retVal = ManufacturingClass.GetSensorSensitivity(SensorType, ref SensorSensitivities))
            {
                if (!commandLineParameters.Contains(CommandLineParameter.NoFileCreation))
                {
                    retVal = FileManager.CreateAccelerometerSensitivityCalibrationFile(SensorType, SensorSensitivities);
                }
                if (retVal)
                {
                    PrintSensitivity(SensorType, SensorSensitivities);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Flashes sensitivities parsed from the sensitivity file. Callers that computed new values
        /// write that file first.
        /// </summary>
        private static bool SetSensorSensitivities(SensorType_t SensorType)
        {
            var retVal = false;
            uint[] SensorSensitivity = { 0, 0, 0 };

            if (FileManager.ParseMotionSensorSensitivityCalibrationFile(SensorType, ref SensorSensitivity))
            {
                retVal = ManufacturingClass.SetSensorSensitivity(SensorType, SensorSensitivity);
                if (retVal)
                {
                    PrintSensitivity(SensorType, SensorSensitivity);
                }
                else
                {
                    Console.WriteLine("Error setting calibration data.");
                }
            }
            else
            {
                Console.WriteLine("Error parsing Offset-Calibration file.");
            }
            return retVal;
        }
        #endregion

        #region GyrometerCalibration
        /// <summary>
        /// Handles -get, -set, -clear and -getstatus, in that order of precedence, through the
        /// shared offset helpers. With none of them it averages live samples and flashes them as
        /// the new offsets.
        /// </summary>
        private static bool CalibrateGyrometer()
        {
            var retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.GetCalibration))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                retVal = GetSensorOffsets(SensorType_t.PRIMARY_GYROMETER, ref SensorOffsets);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibration))
            {
                retVal = SetSensorOffsets(SensorType_t.PRIMARY_GYROMETER);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.ClearCalibration))
            {
                // Clearing writes zeros to the file and then flashes from it, so the file on disk
                // also ends up holding zeros.
                SensorType_t Sensor = SensorType_t.PRIMARY_GYROMETER;
                int[] SensorOffsets = { 0, 0, 0 };

                if (FileManager.CreateMotionSensorOffsetCalibrationFile(Sensor, SensorOffsets))
                {
                    retVal = SetSensorOffsets(SensorType_t.PRIMARY_GYROMETER);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                // NoFileCreation is added so GetSensorOffsets does not overwrite the calibration
                // file. The shared list keeps it for the rest of the run.
                commandLineParameters.Add(CommandLineParameter.NoFileCreation);
                retVal = GetSensorOffsets(SensorType_t.PRIMARY_GYROMETER, ref SensorOffsets);
                if (retVal)
                {
                    // Status is True when any axis is nonzero, so offsets {0,0,3} count as
                    // calibrated and {0,0,0} as uncalibrated.
                    var Status = SensorOffsets.Any(x => !x.Equals(0));
                    Console.WriteLine("Calibration Status: " + Status);
                }
            }
            else
            {
                int[] SensorOffsets = { 0, 0, 0 };
                double[] Average = { 0, 0, 0 };

                Console.WriteLine("Place the system flat horizonftally with the screen face up.");
                if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                {
                    Console.WriteLine("Press any key when ready...");
                    Console.ReadKey(false);
                }
                Console.WriteLine();
                Console.WriteLine("Calibrating...");
                SensorData GyrometerData = new SensorData(); 
                // Extended calibration averages 1000 samples instead of 500.
                if (commandLineParameters.Contains(CommandLineParameter.PerformExtendedGyrometerCalibration))
                {
                    retVal = AcquireRawGyrometerData(GyrometerData, 1000);
                }
                else
                {
                    retVal = AcquireRawGyrometerData(GyrometerData, 500);
                }
                if (retVal)
                {
                    // A single sample beyond ±256 on any axis prints a warning, but the
                    // calibration still continues.
                    if (GyrometerData.sensorDataList.Any(point => Math.Abs(point.X) > 256) || 
                        GyrometerData.sensorDataList.Any(point => Math.Abs(point.Y) > 256) || 
                        GyrometerData.sensorDataList.Any(point => Math.Abs(point.Z) > 256))
                    { 
                        Console.WriteLine("The gyrometer offset exceeded the specified bounds");
                    }
                }
                if (retVal)
                {
                    // Convert.ToInt32 on a double rounds to the nearest integer with ties to even,
                    // so an average of 2.5 becomes 2 and 3.5 becomes 4.
                    Average = GyrometerData.Average;
                    SensorOffsets[0] = Convert.ToInt32(Average[0]);
                    SensorOffsets[1] = Convert.ToInt32(Average[1]);
                    SensorOffsets[2] = Convert.ToInt32(Average[2]);
                }
                if (retVal)
                {
                    PrintOffsets(SensorType_t.PRIMARY_GYROMETER, SensorOffsets);
                    // Without -auto the user must confirm with y or Y. Any other key returns false
                    // before anything is written to the file or to flash.
                    if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                    {
                        Console.WriteLine("Write offset values to FLASH? (Y/N)");
                        ConsoleKeyInfo Response = Console.ReadKey();
                        if (!Response.KeyChar.ToString().ToUpper().Equals("Y"))
                        {
                            Console.WriteLine();
                            Console.WriteLine("Write aborted!");
                            return false;
                        }
                    }
                    Console.WriteLine();
                    Console.WriteLine("Writing offset values to FLASH...");
                    // The file is written first because SetSensorOffsets flashes from the file.
                    retVal = FileManager.CreateMotionSensorOffsetCalibrationFile(SensorType_t.PRIMARY_GYROMETER, SensorOffsets);
                    if (retVal)
                    {
                        retVal = SetSensorOffsets(SensorType_t.PRIMARY_GYROMETER);
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region SecondaryAccelerometerCalibration
        /// <summary>
        /// File-based operations for any sensor type: get, set, clear and status, in that order of
        /// precedence. With none of these switches it returns false.
        /// </summary>
        private static bool MotionSensorOffsetCalibration(SensorType_t SensorType)
        {
            var retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.GetCalibration))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                retVal = GetSensorOffsets(SensorType, ref SensorOffsets);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibration))
            {
                retVal = SetSensorOffsets(SensorType);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.ClearCalibration))
            {
                SensorType_t Sensor = SensorType;
                int[] SensorOffsets = { 0, 0, 0 };

                if (FileManager.CreateMotionSensorOffsetCalibrationFile(Sensor, SensorOffsets))
                {
                    retVal = SetSensorOffsets(SensorType);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                commandLineParameters.Add(CommandLineParameter.NoFileCreation);
                retVal = GetSensorOffsets(SensorType, ref SensorOffsets);
                if (retVal)
                {
                    var Status = SensorOffsets.Any(x => !x.Equals(0));
                    Console.WriteLine("Calibration Status: " + Status);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same structure as CalibrateAccelerometer for the secondary sensor. With -sixd, the get,
        /// set and clear branches also handle sensitivities, and the sensitivity result replaces
        /// the offset result.
        /// </summary>
        private static bool CalibrateSecondaryAccelerometer()
        {
            var retVal = false;
            var screenDown = false;
            if (commandLineParameters.Contains(CommandLineParameter.GetCalibration))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                retVal = GetSensorOffsets(SensorType_t.SECONDARY_ACCELEROMETER, ref SensorOffsets);
                if (commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    uint[] SensorSensitivities = { 0, 0, 0 };
                    retVal = GetSensorSensitivity(SensorType_t.SECONDARY_ACCELEROMETER, ref SensorSensitivities);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibration))
            {
                retVal = SetSensorOffsets(SensorType_t.SECONDARY_ACCELEROMETER);
                if (commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    retVal = SetSensorSensitivities(SensorType_t.SECONDARY_ACCELEROMETER);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.ClearCalibration))
            {
                SensorType_t Sensor = SensorType_t.SECONDARY_ACCELEROMETER;
                int[] SensorOffsets = { 0, 0, 0 };

                if (FileManager.CreateMotionSensorOffsetCalibrationFile(Sensor, SensorOffsets))
                {
                    retVal = SetSensorOffsets(SensorType_t.SECONDARY_ACCELEROMETER);
                }
                if (commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    // Clearing the six-sided data writes sensitivities of 1, which
                    // PrintSensitivity shows as 1 because values up to 2 are printed unscaled.
                    uint[] SensorSensitivity = { 1, 1, 1 };
                    if (FileManager.CreateAccelerometerSensitivityCalibrationFile(Sensor, SensorSensitivity))
                    {
                        retVal = SetSensorSensitivities(SensorType_t.SECONDARY_ACCELEROMETER);
                    }
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                commandLineParameters.Add(CommandLineParameter.NoFileCreation);
                retVal = GetSensorOffsets(SensorType_t.SECONDARY_ACCELEROMETER, ref SensorOffsets);
                if (retVal)
                {
                    var Status = SensorOffsets.Any(x => !x.Equals(0));
                    Console.WriteLine("Calibration Status: " + Status);
                }
            }
            else
            {
                int[] SensorOffsets = { 0, 0, 0 };

                Console.WriteLine("Place the system containing secondary accelerometer flat horizontally with the screen face UP.");
                if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                {
                    Console.WriteLine("Press any key when ready...");
                    Console.ReadKey(false);
                }
                Console.WriteLine();
                Console.WriteLine("Calibrating...");
                SensorData AccelerometerData = new SensorData(); 
                // Takes 500 samples after powering the sensors on.
                retVal = AcquireRawSecondaryAccelerometerData(AccelerometerData, 500);
                if (retVal)
                {
                    SensorOffsets[0] = Convert.ToInt32(AccelerometerData.Average[0]);
                    SensorOffsets[1] = Convert.ToInt32(AccelerometerData.Average[1]);
                    SensorOffsets[2] = Convert.ToInt32(AccelerometerData.Average[2]);
                }

                // Single-sided mode moves Z 63 toward zero, so +70 becomes 7 and -70 becomes -7.
                // An average of exactly 0 fails the calibration.
                if (!commandLineParameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration) && !commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    if (SensorOffsets[2] > 0)
                    {
                        SensorOffsets[2] -= 63;
                    }
                    else if (SensorOffsets[2] < 0)
                    {
                        SensorOffsets[2] += 63;
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                // Dual and six-sided modes take a second 500-sample pass face down. No new
                // SensorData is created, so these samples go into the object that already holds
                // the face-up ones, and the offsets are taken from its Average afterwards.
                if (commandLineParameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration) || commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    if (retVal)
                    {
                        Console.WriteLine("Place the system flat horizontally with the screen face DOWN.");
                        Console.WriteLine("This process will take up to 10 seconds.");
                        Console.WriteLine("Do not turn the tablet over until 10 seconds have elapsed.");
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Press any key when ready...");
                            Console.ReadKey(false);
                        }
                        Console.WriteLine();
                        Console.WriteLine("Calibrating...");
                        retVal = AcquireRawSecondaryAccelerometerData(AccelerometerData, 500);
                        if (retVal)
                        {
                            SensorOffsets[0] = Convert.ToInt32(AccelerometerData.Average[0]);
                            SensorOffsets[1] = Convert.ToInt32(AccelerometerData.Average[1]);
                            SensorOffsets[2] = Convert.ToInt32(AccelerometerData.Average[2]);
                        }
                    }
                }
                if (retVal)
                {
                    PrintOffsets(SensorType_t.SECONDARY_ACCELEROMETER, SensorOffsets);
                    if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                    {
                        Console.WriteLine("Write offset values to FLASH? (Y/N)");
                        ConsoleKeyInfo Response = Console.ReadKey();
                        if (!Response.KeyChar.ToString().ToUpper().Equals("Y"))
                        {
                            Console.WriteLine();
                            Console.WriteLine("Write aborted!");
                            return false;
                        }
                    }
                    Console.WriteLine();
                    Console.WriteLine("Writing offset values to FLASH...");
                    retVal = FileManager.CreateMotionSensorOffsetCalibrationFile(SensorType_t.SECONDARY_ACCELEROMETER, SensorOffsets);
                    if (retVal && !screenDown)
                    {
                        retVal = SetSensorOffsets(SensorType_t.SECONDARY_ACCELEROMETER);
                    }
                    else
                    {
                        Console.WriteLine("Skipped Writing offset values to FLASH as the accelerometer offset exceeded the specified bounds...Re-calibrate the system by placing it on a Flat Surface");
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region PrimaryAccelerometerCalibration
        /// <summary>
        /// Handles -get, -set, -clear and -getstatus like the gyrometer, adding sensitivities when
        /// -sixd is given. Otherwise it samples face up, optionally face down and in four vertical
        /// poses, and then flashes sensitivities and offsets.
        /// </summary>
        private static bool CalibrateAccelerometer()
        {
            var retVal = false;
            // screenDown is set when face-up samples fall outside the bounds. It blocks only the
            // final flash; the offset file is still written first.
            var screenDown = false;
            if (commandLineParameters.Contains(CommandLineParameter.GetCalibration))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                retVal = GetSensorOffsets(SensorType_t.PRIMARY_ACCELEROMETER, ref SensorOffsets);
                if (commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    uint[] SensorSensitivities = { 0, 0, 0 };
                    retVal = GetSensorSensitivity(SensorType_t.PRIMARY_ACCELEROMETER, ref SensorSensitivities);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibration))
            {
                retVal = SetSensorOffsets(SensorType_t.PRIMARY_ACCELEROMETER);
                if (commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    retVal = SetSensorSensitivities(SensorType_t.PRIMARY_ACCELEROMETER);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.ClearCalibration))
            {
                SensorType_t Sensor = SensorType_t.PRIMARY_ACCELEROMETER;
                int[] SensorOffsets = { 0, 0, 0 };

                if (FileManager.CreateMotionSensorOffsetCalibrationFile(Sensor, SensorOffsets))
                {
                    retVal = SetSensorOffsets(SensorType_t.PRIMARY_ACCELEROMETER);
                }
                if (commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    uint[] SensorSensitivity = { 1, 1, 1 };
                    if (FileManager.CreateAccelerometerSensitivityCalibrationFile(Sensor, SensorSensitivity))
                    {
                        retVal = SetSensorSensitivities(SensorType_t.PRIMARY_ACCELEROMETER);
                    }
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                int[] SensorOffsets = { 0, 0, 0 };
                commandLineParameters.Add(CommandLineParameter.NoFileCreation);
                retVal = GetSensorOffsets(SensorType_t.PRIMARY_ACCELEROMETER, ref SensorOffsets);
                if (retVal)
                {
                    var Status = SensorOffsets.Any(x => !x.Equals(0));
                    Console.WriteLine("Calibration Status: " + Status);
                }
            }
            else
            {
                int[] SensorOffsets = { 0, 0, 0 };

                Console.WriteLine("Place the system containing primary accelerometer flat horizontally with the screen face UP.");
                if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                {
                    Console.WriteLine("Press any key when ready...");
                    Console.ReadKey(false);
                }
                Console.WriteLine();
                Console.WriteLine("Calibrating...");
                SensorData AccelerometerData = new SensorData();
                retVal = AcquireRawAccelerometerData(AccelerometerData, 500);
                if (retVal)
                {
                    try
                    {
                        // Bounds depend on the model: the first branch expects Z near ±1000 raw
                        // units, and the others expect Z near ±16393, with X and Y near 0. A model
                        // string that matches no branch gets no bound check.
                        if (accelerometer_model.Equals("LSM303DLHC"))
                        {
                            int Boundary = Convert.ToInt32(Boundary_t.LSM303DLHC_ACCELEROMETER_BOUND);
                            if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                            AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                            AccelerometerData.sensorDataList.Any(point => Math.Abs(1000 - Math.Abs(point.Z)) > Boundary))
                            {
                                Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                                screenDown = true;
                            }
                        }
                        else if (accelerometer_model.Equals("LSM303D") || accelerometer_model.Equals("LSM9DS0") || accelerometer_model.Equals("LSM9DS1"))
                        {
                            int Boundary = Convert.ToInt32(Boundary_t.LSM303D_ACCELEROMETER_BOUND);
                            if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                            AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                            AccelerometerData.sensorDataList.Any(point => Math.Abs(16393 - Math.Abs(point.Z)) > Boundary))
                            {
                                Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                                screenDown = true;
                            }
                        }
                        else if (accelerometer_model.Equals("LSM303C"))
                        {
                            int Boundary = Convert.ToInt32(Boundary_t.LSM303D_ACCELEROMETER_BOUND);
                            if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                            AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                            AccelerometerData.sensorDataList.Any(point => Math.Abs(16393 - Math.Abs(point.Z)) > Boundary))
                            {
                                Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                                screenDown = true;
                            }
                        }
                    }
                    catch
                    {
                        // When accelerometer_model is null, Equals throws a NullReferenceException
                        // and this fallback applies the ±1000 check.
                        int Boundary = Convert.ToInt32(Boundary_t.LSM303DLHC_ACCELEROMETER_BOUND);
                        if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                        AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                        AccelerometerData.sensorDataList.Any(point => Math.Abs(1000 - Math.Abs(point.Z)) > Boundary))
                        {
                            Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                            screenDown = true;
                        }
                    }
                }
                if (retVal)
                {
                    SensorOffsets[0] = Convert.ToInt32(AccelerometerData.Average[0]);
                    SensorOffsets[1] = Convert.ToInt32(AccelerometerData.Average[1]);
                    SensorOffsets[2] = Convert.ToInt32(AccelerometerData.Average[2]);
                }

                // Single-sided mode moves Z toward zero by 1000 or 16393 depending on the model,
                // so 16400 becomes 7 and -16380 becomes 13. A Z average of exactly 0 fails the
                // calibration.
                if (!commandLineParameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration) && !commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    if (SensorOffsets[2] > 0)
                    {
                        try
                        {
                            if (accelerometer_model.Equals("LSM303DLHC"))
                            {
                                SensorOffsets[2] -= 1000;
                            }
                            else
                            {
                                SensorOffsets[2] -= 16393;
                            }
                        }
                        catch 
                        {
                            // A null model also lands here through the exception and uses the 1000
                            // correction.
                            SensorOffsets[2] -= 1000;
                        }
                    }
                    else if (SensorOffsets[2] < 0)
                    {
                        try
                        {
                            if (accelerometer_model.Equals("LSM303DLHC"))
                            {
                                SensorOffsets[2] += 1000;
                            }
                            else
                            {
                                SensorOffsets[2] += 16393;
                            }
                        }
                        catch 
                        {
                            SensorOffsets[2] += 1000;
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                // The face-down pass is added to the same SensorData. Bound violations in this
                // pass only print a warning and do not set screenDown.
                if (commandLineParameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration) || commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    if (retVal)
                    {
                        Console.WriteLine("Place the system flat horizontally with the screen face DOWN.");
                        Console.WriteLine("This process will take up to 10 seconds.");
                        Console.WriteLine("Do not turn the tablet over until 10 seconds have elapsed.");
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Press any key when ready...");
                            Console.ReadKey(false);
                        }
                        Console.WriteLine();
                        Console.WriteLine("Calibrating...");
                        retVal = AcquireRawAccelerometerData(AccelerometerData, 500);
                        if (retVal)
                        {
                            try
                            {
                                if (accelerometer_model.Equals("LSM303DLHC"))
                                {
                                    int Boundary = Convert.ToInt32(Boundary_t.LSM303DLHC_ACCELEROMETER_BOUND);
                                    if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                                    AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                                    AccelerometerData.sensorDataList.Any(point => Math.Abs(1000 - Math.Abs(point.Z)) > Boundary))
                                    {
                                        Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                                    }
                                }
                                else if (accelerometer_model.Equals("LSM303D") || accelerometer_model.Equals("LSM9DS0") || accelerometer_model.Equals("LSM9DS1"))
                                {
                                    int Boundary = Convert.ToInt32(Boundary_t.LSM303D_ACCELEROMETER_BOUND);
                                    if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                                    AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                                    AccelerometerData.sensorDataList.Any(point => Math.Abs(16393 - Math.Abs(point.Z)) > Boundary))
                                    {
                                        Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                                    }
                                }
                                else if (accelerometer_model.Equals("LSM303C"))
                                {
                                    int Boundary = Convert.ToInt32(Boundary_t.LSM303D_ACCELEROMETER_BOUND);
                                    if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                                    AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                                    AccelerometerData.sensorDataList.Any(point => Math.Abs(16393 - Math.Abs(point.Z)) > Boundary))
                                    {
                                        Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                                    }
                                }
                            }
                            catch
                            {
                                int Boundary = Convert.ToInt32(Boundary_t.LSM303DLHC_ACCELEROMETER_BOUND);
                                if (AccelerometerData.sensorDataList.Any(point => Math.Abs(point.X) > Boundary) ||
                                AccelerometerData.sensorDataList.Any(point => Math.Abs(point.Y) > Boundary) ||
                                AccelerometerData.sensorDataList.Any(point => Math.Abs(1000 - Math.Abs(point.Z)) > Boundary))
                                {
                                    Console.WriteLine("The accelerometer offset exceeded the specified bounds");
                                }
                            }
                        }
                        if (retVal)
                        {
                            SensorOffsets[0] = Convert.ToInt32(AccelerometerData.Average[0]);
                            SensorOffsets[1] = Convert.ToInt32(AccelerometerData.Average[1]);
                            SensorOffsets[2] = Convert.ToInt32(AccelerometerData.Average[2]);
                        }
                    }
                }
                // Six-sided mode adds four vertical 500-sample passes to the same object. Offsets
                // then come from the overall Average, and each axis sensitivity comes from half
                // its Max–Min spread.
                if (commandLineParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    double[] SensorRange = { 0, 0, 0 };
                    uint[] SensorSensitivities = { 0, 0, 0 };

                    if (retVal)
                    {
                        Console.WriteLine("Place the system flat VERTICALLY with the y-axis pointed UP.");
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Press any key when ready...");
                            Console.ReadKey(false);
                        }
                        Console.WriteLine();
                        Console.WriteLine("Calibrating...");
                        retVal = AcquireRawAccelerometerData(AccelerometerData, 500);
                    }
                    if (retVal)
                    {
                        Console.WriteLine("Place the system flat VERTICALLY with the y-axis pointed DOWN.");
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Press any key when ready...");
                            Console.ReadKey(false);
                        }
                        Console.WriteLine();
                        Console.WriteLine("Calibrating...");
                        retVal = AcquireRawAccelerometerData(AccelerometerData, 500);
                    }
                    if (retVal)
                    {
                        Console.WriteLine("Place the system flat VERTICALLY with the x-axis pointed UP.");
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Press any key when ready...");
                            Console.ReadKey(false);
                        }
                        Console.WriteLine();
                        Console.WriteLine("Calibrating...");
                        retVal = AcquireRawAccelerometerData(AccelerometerData, 500);
                    }
                    if (retVal)
                    {
                        Console.WriteLine("Place the system flat VERTICALLY with the x-axis pointed DOWN.");
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Press any key when ready...");
                            Console.ReadKey(false);
                        }
                        Console.WriteLine();
                        Console.WriteLine("Calibrating...");
                        retVal = AcquireRawAccelerometerData(AccelerometerData, 500);
                    }
                    if (retVal)
                    {
                        Console.WriteLine();
                        Console.WriteLine("Calculating sensitivity...");
                        // These offsets replace the earlier ones and are the values flashed in the
                        // offset step below.
                        SensorOffsets[0] = Convert.ToInt32(AccelerometerData.Average[0]);
                        SensorOffsets[1] = Convert.ToInt32(AccelerometerData.Average[1]);
                        SensorOffsets[2] = Convert.ToInt32(AccelerometerData.Average[2]);
                        SensorRange[0] = ((AccelerometerData.Max[0] - AccelerometerData.Min[0]) / 2);
                        SensorRange[1] = ((AccelerometerData.Max[1] - AccelerometerData.Min[1]) / 2);
                        SensorRange[2] = ((AccelerometerData.Max[2] - AccelerometerData.Min[2]) / 2);
                        // Sensitivity is 1,000,000 divided by the half-range, using integer
                        // division: with Max 16400 and Min -16380 the half-range is 16390, giving
                        // 61, which prints as 0.061. A half-range under 0.5 rounds to 0, and the
                        // division then throws DivideByZeroException.
                        SensorSensitivities[0] = 1000000 / Convert.ToUInt32((SensorRange[0]));
                        SensorSensitivities[1] = 1000000 / Convert.ToUInt32((SensorRange[1]));
                        SensorSensitivities[2] = 1000000 / Convert.ToUInt32((SensorRange[2]));
                        PrintSensitivity(SensorType_t.PRIMARY_ACCELEROMETER, SensorSensitivities);
                        // Declining here returns false at once, so the offset step below never
                        // runs either.
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Write sensitivity values to FLASH? (Y/N)");
                            ConsoleKeyInfo Response = Console.ReadKey();
                            if (!Response.KeyChar.ToString().ToUpper().Equals("Y"))
                            {
                                Console.WriteLine();
                                Console.WriteLine("Write aborted!");
                                return false;
                            }
                        }
                        Console.WriteLine();
                        Console.WriteLine("Writing sensitivity values to FLASH...");
                        // The sensitivity file is written first because SetSensorSensitivities
                        // flashes from the file.
                        retVal = FileManager.CreateAccelerometerSensitivityCalibrationFile(SensorType_t.PRIMARY_ACCELEROMETER, SensorSensitivities);
                        if (retVal)
                        {
                            retVal = SetSensorSensitivities(SensorType_t.PRIMARY_ACCELEROMETER);
                        }
                    }
                }
                // The offset flash comes after any sensitivity flash and needs its own
                // confirmation when not in -auto mode.
                if (retVal)
                {
                    PrintOffsets(SensorType_t.PRIMARY_ACCELEROMETER, SensorOffsets);
                    if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                    {
                        Console.WriteLine("Write offset values to FLASH? (Y/N)");
                        ConsoleKeyInfo Response = Console.ReadKey();
                        if (!Response.KeyChar.ToString().ToUpper().Equals("Y"))
                        {
                            Console.WriteLine();
                            Console.WriteLine("Write aborted!");
                            return false;
                        }
                    }
                    Console.WriteLine();
                    Console.WriteLine("Writing offset values to FLASH...");
                    retVal = FileManager.CreateMotionSensorOffsetCalibrationFile(SensorType_t.PRIMARY_ACCELEROMETER, SensorOffsets);
                    if (retVal && !screenDown)
                    {
                        retVal = SetSensorOffsets(SensorType_t.PRIMARY_ACCELEROMETER);
                    }
                    else
                    {
                        Console.WriteLine("Skipped Writing offset values to FLASH as the accelerometer offset exceeded the specified bounds...Re-calibrate the system by placing it on a Flat Surface");
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Powers all sensors on, waits 1 s, then attempts NumberOfSamples reads. Failed reads are
        /// skipped and the result is the last read's outcome, so a good last read makes the batch
        /// succeed, and 0 samples returns false.
        /// </summary>
        private static bool AcquireRawAccelerometerData(SensorData AccelerometerData, int NumberOfSamples)
        {
            var retVal = false;

            ManufacturingClass.PowerOnAllSensors();
            System.Threading.Thread.Sleep(1000);
            for (uint i = 0; i < NumberOfSamples; i++)
            {
                var AxisData = new int[3];
                if (retVal = ManufacturingClass.GetSensorOutput(SensorType_t.PRIMARY_ACCELEROMETER, ref AxisData))
                {
                    AccelerometerData.Add(AxisData);
                }
            }
            return retVal;
        }
        #endregion

        #region SecondaryAccelerometerCalibration
        /// <summary>
        /// Same sampling loop as the primary accelerometer, reading the secondary sensor.
        /// </summary>
        private static bool AcquireRawSecondaryAccelerometerData(SensorData AccelerometerData, int NumberOfSamples)
        {
            var retVal = false;

            ManufacturingClass.PowerOnAllSensors();
            System.Threading.Thread.Sleep(1000);
            for (uint i = 0; i < NumberOfSamples; i++)
            {
                var AxisData = new int[3];
                if (retVal = ManufacturingClass.GetSensorOutput(SensorType_t.SECONDARY_ACCELEROMETER, ref AxisData))
                {
                    AccelerometerData.Add(AxisData);
                }
            }
            return retVal;
        }
        #endregion

        #region GyrometerDataAcquisition
        /// <summary>
        /// Same sampling loop, reading the primary gyrometer.
        /// </summary>
        private static bool AcquireRawGyrometerData(SensorData GyrometerData, int NumberOfSamples)
        {
            var retVal = false;

            ManufacturingClass.PowerOnAllSensors();
            System.Threading.Thread.Sleep(1000);
            for (uint i = 0; i < NumberOfSamples; i++)
            {
                var AxisData = new int[3];
                if (retVal = ManufacturingClass.GetSensorOutput(SensorType_t.PRIMARY_GYROMETER, ref AxisData))
                {
                    GyrometerData.Add(AxisData);
                }
            }
            return retVal;
        }
        #endregion

        #region MagnetometerDataAcquisition
        /// <summary>
        /// Samples for a fixed time rather than a fixed count, so the number of samples depends on
        /// how fast the reads return. The result is the outcome of the last read before the timer
        /// fired.
        /// </summary>
        private static bool AcquireRawMagnetometerData(SensorData magnetometer_data, int NumberOfSecondsToSample)
        {
            var retVal = false;
            ManufacturingClass.PowerOnAllSensors();
            System.Threading.Thread.Sleep(500);
            // The interval is seconds × 1000 ms; with the default of 10 the timer fires after
            // 10000 ms and clears running.
            System.Timers.Timer timer = new System.Timers.Timer(NumberOfSecondsToSample * 1000);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Enabled = true;
            // running is set again here because the previous call left it false.
            running = true;
            while (running)
            {
                var magnetometer_vector = new int[3];

                if (retVal = ManufacturingClass.GetSensorOutput(SensorType_t.PRIMARY_MAGNETOMETER, ref magnetometer_vector))  
                { 
                    magnetometer_data.Add(magnetometer_vector); 
                }
            }
            timer.Enabled = false;
            // Printing the count shows how many reads succeeded within the time window.
            Console.WriteLine("Number Of Sample = " + magnetometer_data.Count);
            return retVal;
        }

        /// <summary>
        /// Runs on a timer thread; clearing running lets the sampling loop in
        /// AcquireRawMagnetometerData finish its current read and exit.
        /// </summary>
        static void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            running = false;
        }

        #endregion

        #region MagnetometerCalibration
        private static bool MagnetometerCalibration(CalibrationParameters_t CalibrationParameter)
        {
            var retVal = false;

            int[] _magnetometer_offset = { 0, 0, 0 };
            int[] _magnetometer_offset_old = { 0, 0, 0 };

            // The default is 10 s. -slow raises it to 15 and -fast lowers it to 5; the XY and Z
            // captures use this value, while the noise capture always samples for 10 s.
            int time_delay_in_seconds = 10;
            SensorType_t sensor_type = SensorType_t.PRIMARY_MAGNETOMETER;
            // Counts reads of the stored offsets; the do-while allows up to five reads before
            // giving up.
            uint time_delay = 0;
            if (commandLineParameters.Contains(CommandLineParameter.SetCalibrationSpeedAsSlow)) { time_delay_in_seconds = 15; }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibrationSpeedAsFast)) { time_delay_in_seconds = 5; }

            switch (CalibrationParameter)
            {
                case CalibrationParameters_t.get:
                    retVal = GetSensorOffsets(sensor_type, ref _magnetometer_offset);
                    break;
                
                case CalibrationParameters_t.set:
                    retVal = SetSensorOffsets(sensor_type);
                    break;

                case CalibrationParameters_t.clear:
                    SensorType_t Sensor = sensor_type;
                    int[] SensorOffsets = { 0, 0, 0 };

                    if (FileManager.CreateMotionSensorOffsetCalibrationFile(Sensor, SensorOffsets))
                    {
                        retVal = SetSensorOffsets(sensor_type);
                    }
                    break;

                case CalibrationParameters_t.getnoise:
                    // Noise is the per-axis Range of samples taken over 10 s while the system is
                    // kept still.
                    SensorData MagnetometerData = new SensorData();
                    Console.WriteLine("Measuring magnetometer noise.");
                    Console.WriteLine("Please do not move the system during this test.");
                    if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                    {
                        Console.WriteLine("Press any key when ready...");
                        Console.ReadKey(false);
                    }
                    Console.WriteLine();
                    Console.WriteLine("Please wait...");
                    retVal = AcquireRawMagnetometerData(MagnetometerData, 10);
                    double[] AverageNoise = MagnetometerData.Range;
                    Console.WriteLine();
                    Console.WriteLine("Magnetometer Noise:");
                    Console.WriteLine();
                    Console.WriteLine("\tX_RANGE:" + AverageNoise[0].ToString().PadLeft(10));
                    Console.WriteLine("\tY_RANGE:" + AverageNoise[1].ToString().PadLeft(10));
                    Console.WriteLine("\tZ_RANGE:" + AverageNoise[2].ToString().PadLeft(10));
                    Console.WriteLine();
                    break;

                case CalibrationParameters_t.xy_cal:
                    Console.WriteLine("Calibrating XY Hard-Iron Offset ");
                    Console.WriteLine("Place the system flat horizontally with the screen face up.");
                    if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                    {
                        Console.WriteLine("Press any key when ready to rotate system along the Z-axis...");
                        Console.ReadKey(false);
                    }
                    Console.WriteLine();
                    Console.WriteLine("Rotate the platform along the Z-axis...");
                    SensorData MagnetometerDataXYCalibration = new SensorData();
                    retVal = AcquireRawMagnetometerData(MagnetometerDataXYCalibration, time_delay_in_seconds);
                    double[] MaxXY = MagnetometerDataXYCalibration.Max;
                    double[] MinXY = MagnetometerDataXYCalibration.Min;
                    
                    if (retVal)
                    {    // Readjust the points, so now it is relative to 0
                        int x_offset = Convert.ToInt32((MaxXY[0] + MinXY[0]) / 2.0);
                        int y_offset = Convert.ToInt32((MaxXY[1] + MinXY[1]) / 2.0);
                        for (int i = 0; i < MagnetometerDataXYCalibration.Count; i++)
                        {
                            MagnetometerDataXYCalibration.sensorDataList[i].X = MagnetometerDataXYCalibration.sensorDataList[i].X - x_offset;
                            MagnetometerDataXYCalibration.sensorDataList[i].Y = MagnetometerDataXYCalibration.sensorDataList[i].Y - y_offset;
                        }
                    }
                    if (retVal)
                    {
                        // The stored offsets are read because the axis this capture does not
                        // measure keeps its current value.
                        do
                        {
                            retVal = ManufacturingClass.GetSensorOffset(sensor_type, ref _magnetometer_offset_old);
                            
                            if (retVal)
                            {
                                break;
                            }
                        } while (++time_delay < 5);
                    }
                    if (retVal)
                    {
                        // The new X and Y are the midpoints of each axis's extremes, so X max 300
                        // and min -100 give 100. Z keeps the value already stored in the hub.
                        _magnetometer_offset[0] = Convert.ToInt32((MaxXY[0] + MinXY[0]) / 2.0);
                        _magnetometer_offset[1] = Convert.ToInt32((MaxXY[1] + MinXY[1]) / 2.0);
                        _magnetometer_offset[2] = _magnetometer_offset_old[2];
                    }
                    if (retVal)
                    {
                        PrintOffsets(sensor_type, _magnetometer_offset);
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Write offset values to FLASH? (Y/N)");
                            ConsoleKeyInfo Response = Console.ReadKey();
                            if (!Response.KeyChar.ToString().ToUpper().Equals("Y"))
                            {
                                Console.WriteLine();
                                Console.WriteLine("Write aborted!");
                                // Declining sets false and breaks out of the switch, which skips
                                // both the file write and the flash.
                                retVal = false;
                                break;
                            }
                        }
                        Console.WriteLine();
                        Console.WriteLine("Writing offset values to FLASH...");
                        // SetSensorOffsets flashes from the file just written, not from the array.
                        FileManager.CreateMotionSensorOffsetCalibrationFile(sensor_type, _magnetometer_offset);
                        retVal = SetSensorOffsets(sensor_type);
                    }
                    break;
                case CalibrationParameters_t.z_cal:

                    // Mirrors the XY case for the vertical pose. X and Y keep their stored values,
                    // and only Z takes the midpoint of the captured Z extremes.
                    Console.WriteLine("Calibrating Z Hard-Iron Offset ");
                    Console.WriteLine("Place the system flat vertically.");
                    if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                    {
                        Console.WriteLine("Press any key when ready to rotate system along the Y-axis...");
                        Console.ReadKey(false);
                    }
                    Console.WriteLine();
                    Console.WriteLine("Rotate the platform along the Y-axis...");
                    SensorData MagnetometerDataZCalibration = new SensorData();
                    retVal = AcquireRawMagnetometerData(MagnetometerDataZCalibration, time_delay_in_seconds);
                    double[] MaxZ = MagnetometerDataZCalibration.Max;
                    double[] MinZ = MagnetometerDataZCalibration.Min;
                    if (retVal)
                    {    // Readjust the points, so now it is relative to 0
                        int x_offset = Convert.ToInt32((MaxZ[0] + MinZ[0]) / 2.0);
                        int z_offset = Convert.ToInt32((MaxZ[2] + MinZ[2]) / 2.0);
                        for (int i = 0; i < MagnetometerDataZCalibration.Count; i++)
                        {
                            MagnetometerDataZCalibration.sensorDataList[i].X = MagnetometerDataZCalibration.sensorDataList[i].X - x_offset;
                            MagnetometerDataZCalibration.sensorDataList[i].Z = MagnetometerDataZCalibration.sensorDataList[i].Z - z_offset;
                        }
                    }
                    if (retVal)
                    {
                        do
                        {
                            retVal = ManufacturingClass.GetSensorOffset(sensor_type, ref _magnetometer_offset_old);
                            
                            if (retVal)
                            {
                                break;
                            }
                        } while (++time_delay < 5);
                    }
                    if (retVal)
                    {
                        _magnetometer_offset[0] = _magnetometer_offset_old[0];
                        _magnetometer_offset[1] = _magnetometer_offset_old[1];
                        _magnetometer_offset[2] = Convert.ToInt32((MaxZ[2] + MinZ[2]) / 2.0);
                    }
                    if (retVal)
                    {
                        PrintOffsets(sensor_type, _magnetometer_offset);
                        if (!commandLineParameters.Contains(CommandLineParameter.PerformAutoCalibration))
                        {
                            Console.WriteLine("Write offset values to FLASH? (Y/N)");
                            ConsoleKeyInfo Response = Console.ReadKey();
                            if (!Response.KeyChar.ToString().ToUpper().Equals("Y"))
                            {
                                Console.WriteLine();
                                Console.WriteLine("Write aborted!");
                                retVal = false;
                                break;
                            }
                        }
                        Console.WriteLine();
                        Console.WriteLine("Writing offset values to FLASH...");
                        FileManager.CreateMotionSensorOffsetCalibrationFile(sensor_type, _magnetometer_offset);
                        retVal = SetSensorOffsets(sensor_type);
                    }
                    break;
                default:
                    break;
            }
            return retVal;
        }

        #endregion

        #region BarometerCalibration
        /// <summary>
        /// Divides the raw offset by 4096000 for display, so an offset of 4096000 prints as 1.
        /// </summary>
        private static void PrintBarometerOffset(int Offset)
        {
            Console.WriteLine("Stored Barometer Offset Calibration Value:");
            Console.WriteLine("Current Offset = " + ((Convert.ToDouble(Offset) / 4096000).ToString()) + "uBar");
        }
        /// <summary>
        /// Two-coefficient overload. The curve must have ten rows, with column 0 printed as the
        /// offset and column 1 as the lux value.
        /// </summary>
        private static void PrintLightSensorCalibrationParameters(double[] Sensitivity, ushort[,] AlrCurve)
        {
            Console.WriteLine("Stored Light Sensor Calibration Values:");
            Console.WriteLine("LIGHT_SENSOR_BASE_COEFFICIENT = " + Math.Round(Sensitivity[0], 3).ToString() + ", LIGHT_SENSOR_CURRENT_COEFFICIENT = " + Math.Round(Sensitivity[1], 3).ToString());
            Console.WriteLine("NUMBER_OF_ALR_POINTS = 10");
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_0 = " + AlrCurve[0, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_0 = " + AlrCurve[0, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_1 = " + AlrCurve[1, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_1 = " + AlrCurve[1, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_2 = " + AlrCurve[2, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_2 = " + AlrCurve[2, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_3 = " + AlrCurve[3, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_3 = " + AlrCurve[3, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_4 = " + AlrCurve[4, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_4 = " + AlrCurve[4, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_5 = " + AlrCurve[5, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_5 = " + AlrCurve[5, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_6 = " + AlrCurve[6, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_6 = " + AlrCurve[6, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_7 = " + AlrCurve[7, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_7 = " + AlrCurve[7, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_8 = " + AlrCurve[8, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_8 = " + AlrCurve[8, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_9 = " + AlrCurve[9, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_9 = " + AlrCurve[9, 1].ToString());
            Console.WriteLine();
        }
        /// <summary>
        /// Single-coefficient overload, used by LightSensorCalibration after dividing the stored
        /// value by 1000.
        /// </summary>
        private static void PrintLightSensorCalibrationParameters(double Sensitivity, ushort[,] AlrCurve)
        {
            Console.WriteLine("Stored Light Sensor Calibration Values:");
            Console.WriteLine("LIGHT_SENSOR_COEFFICIENT = " + Math.Round(Sensitivity, 3).ToString());
            Console.WriteLine("NUMBER_OF_ALR_POINTS = 10");
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_0 = " + AlrCurve[0, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_0 = " + AlrCurve[0, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_1 = " + AlrCurve[1, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_1 = " + AlrCurve[1, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_2 = " + AlrCurve[2, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_2 = " + AlrCurve[2, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_3 = " + AlrCurve[3, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_3 = " + AlrCurve[3, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_4 = " + AlrCurve[4, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_4 = " + AlrCurve[4, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_5 = " + AlrCurve[5, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_5 = " + AlrCurve[5, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_6 = " + AlrCurve[6, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_6 = " + AlrCurve[6, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_7 = " + AlrCurve[7, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_7 = " + AlrCurve[7, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_8 = " + AlrCurve[8, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_8 = " + AlrCurve[8, 1].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_OFFSET_9 = " + AlrCurve[9, 0].ToString());
            Console.WriteLine("LIGHT_SENSOR_ALR_CURVE_LUX_9 = " + AlrCurve[9, 1].ToString());
            Console.WriteLine();
        }

        /// <summary>
        /// Uses only Offset[0]. The file is written unless -no_file is given, and the offset is
        /// printed only when every step succeeded.
        /// </summary>
        private static bool GetBarometerCalibration(ref int[] Offset)
        {
            var retVal = false;
            if (retVal = ManufacturingClass.GetSensorOffset(SensorType_t.BAROMETER, ref Offset))
            {
                if (!commandLineParameters.Contains(CommandLineParameter.NoFileCreation))
                {
                    retVal = FileManager.CreateBarometerOffsetCalibrationFile(Offset[0]);
                }
                if (retVal)
                {
                    PrintBarometerOffset(Offset[0]);
                }
            }
            else
            {
                Console.WriteLine("Error getting calibration data.");
            }
            return retVal;
        }

        /// <summary>
        /// First tries a file holding a direct offset. If that parse fails, it uses a reference
        /// value instead, reads five pressure samples and derives the offset from their mean. Both
        /// paths write the offset, wait 1 s and verify it by reading it back.
        /// </summary>
        private static bool SetBarometerCalibration()
        {
            var retVal = false;
            int[] Offset = {0};

            if (FileManager.ParseBarometerOffsetCalibrationFileUsingOffset(ref Offset[0]))
            {
                if (ManufacturingClass.SetSensorOffset(SensorType_t.BAROMETER, Offset))
                {
                    System.Threading.Thread.Sleep(1000);
                    int[] OffsetFlash = { 0 };
                    if (ManufacturingClass.GetSensorOffset(SensorType_t.BAROMETER, ref OffsetFlash))
                    {
                        retVal = (Offset[0]).Equals(OffsetFlash[0]);
                        if (retVal)
                        {
                            PrintBarometerOffset(Offset[0]);
                        }
                        else
                        {
                            Console.WriteLine("Error validating calibration data.");
                        }
                    }
                    else
                    {
                        Console.WriteLine("Error re-reading calibration data.");
                    }
                }
                else
                {
                    Console.WriteLine("Error setting calibration data.");
                }
            }
            else
            {
                Double Reference = 0;
                if (FileManager.ParseBarometerOffsetCalibrationFileUsingReference(ref Reference))
                {
                    // Scales the file's reference into raw units with 4096 × 1000, so 1.0 becomes
                    // 4096000, the same divisor PrintBarometerOffset uses.
                    int Reference_Int = Convert.ToInt32(Reference * 4096 * 1000);
                    int[][] Pressure = { new int[2], new int[2], new int[2], new int[2], new int[2] };
                    for (int i = 0; i < 5; i++)
                    {
                        if (!(retVal = ManufacturingClass.GetSensorOutput(SensorType_t.BAROMETER, ref Pressure[i])))
                        {
                            break;
                        }
                    }
                    if (retVal)
                    {
                        // Only element 0 of each sample is summed. Integer division truncates
                        // toward zero, so a sum of 12 gives 2.
                        int Sum = Pressure[0][0] + Pressure[1][0] + Pressure[2][0] + Pressure[3][0] + Pressure[4][0];
                        int Average = Sum / 5;
                        // The offset is the mean minus the scaled reference, so a mean of 4100000
                        // with a reference of 1.0 gives 3904.
                        Offset[0] = Average - Reference_Int;
                        if (ManufacturingClass.SetSensorOffset(SensorType_t.BAROMETER, Offset))
                        {
                            System.Threading.Thread.Sleep(1000);
                            int[] OffsetFlash = { 0 };
                            if (ManufacturingClass.GetSensorOffset(SensorType_t.BAROMETER, ref OffsetFlash))
                            {
                                retVal = (Offset[0]).Equals(OffsetFlash[0]);
                                if (retVal)
                                {
                                    PrintBarometerOffset(Offset[0]);
                                }
                                else
                                {
                                    Console.WriteLine("Error validating calibration data.");
                                }
                            }
                            else
                            {
                                Console.WriteLine("Error re-reading calibration data.");
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error setting calibration data.");
                        }
                    }
                    else
                    {
                        Console.WriteLine("Error parsing orientation file.");
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only -get and -set are handled; any other switch leaves false.
        /// </summary>
        private static bool BarometerCalibration()
        {
            var retval = false;
            
            if (commandLineParameters.Contains(CommandLineParameter.GetCalibration))
            {
                int[] Offset = { 0 };
                retval = GetBarometerCalibration(ref Offset);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibration))
            {
                retval = SetBarometerCalibration();
            }
            
            return retval;
        }

        #endregion

        #region LightSensorCalibration
        private static bool LightSensorCalibration()
        {
            var retVal = false;
            // Default ten-point curve. The same array is passed to GetAlrCurve and to the file
            // parsers, and it is printed from there.
            ushort[,] AlrCurve = { { 12, 0 }, { 24, 0 }, { 35, 1 }, { 47, 4 }, { 59, 10 }, { 71, 28 }, { 82, 75 }, { 94, 206 }, { 106, 565 }, { 118, 1547 } };
            if (commandLineParameters.Contains(CommandLineParameter.GetCalibration))
            {
                uint[] Sensitivity = { 0 };
                if (ManufacturingClass.GetSensorSensitivity(SensorType_t.LIGHT_SENSOR, ref Sensitivity))
                {
                    retVal = ManufacturingClass.GetAlrCurve(AlrCurve);
                    if (retVal)
                    {
                        // The stored sensitivity is scaled by 1000, so 1250 prints as 1.25.
                        double Sens = Convert.ToDouble(Sensitivity[0]) / 1000;
                        if (!commandLineParameters.Contains(CommandLineParameter.NoFileCreation))
                        {
                            FileManager.CreateLightSensorSensitivityCalibrationFile(Sens, AlrCurve);
                        }
                        PrintLightSensorCalibrationParameters(Sens, AlrCurve);
                    }
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetCalibration))
            {
                Double Sensitivity = 0;
                if (FileManager.ParseLightSensorSensitivityCalibrationFileUsingSensitivity(ref Sensitivity, ref AlrCurve))
                {
                    // The file coefficient is scaled by 1000 before flashing, so 1.25 becomes
                    // 1250. Convert.ToUInt32 rounds, and it throws on a negative value.
                    uint[] Sensitivity_UInt32 = { Convert.ToUInt32(Sensitivity * 1000) };
                    if (ManufacturingClass.SetSensorSensitivity(SensorType_t.LIGHT_SENSOR, Sensitivity_UInt32))
                    {
                        System.Threading.Thread.Sleep(1000);
                        // After a 1 s pause the curve is written. The result of this method comes
                        // from the curve write, because the sensitivity write only gates whether
                        // it happens.
                        if (retVal = ManufacturingClass.SetAlrCurve(AlrCurve))
                        {
                            PrintLightSensorCalibrationParameters(Convert.ToDouble(Sensitivity_UInt32[0]) / 1000, AlrCurve);
                        }
                    }
                }
                else
                {
                    int Reference = 0;
                    if (FileManager.ParseLightSensorSensitivityCalibrationFileUsingReference(ref Reference, ref AlrCurve))
                    {
                        // Five reads of four elements each; only element 0 of each read goes into
                        // the average.
                        int[][] LightSensorData = { new int[4], new int[4], new int[4], new int[4], new int[4] };
                        for (int i = 0; i < 5; i++)
                        {
                            if (!(retVal = ManufacturingClass.GetSensorOutput(SensorType_t.LIGHT_SENSOR, ref LightSensorData[i])))
                            {
                                break;
                            }
                        }
                        if (retVal)
                        {
                            int Sum = LightSensorData[0][0] + LightSensorData[1][0] + LightSensorData[2][0] + LightSensorData[3][0] + LightSensorData[4][0];
                            int Average = Sum / 5;
                            // Sensitivity is reference ÷ mean × 1000, so reference 500 and mean
                            // 400 give 1250. A mean of 0 gives infinity, and Convert.ToUInt32 then
                            // throws OverflowException.
                            uint[] Sensitivity_UInt32 = { Convert.ToUInt32((Convert.ToDouble(Reference) / Convert.ToDouble(Average)) * 1000) };
                            if (ManufacturingClass.SetSensorSensitivity(SensorType_t.LIGHT_SENSOR, Sensitivity_UInt32))
                            {
                                System.Threading.Thread.Sleep(1000);
                                if (ManufacturingClass.SetAlrCurve(AlrCurve))
                                {
                                    PrintLightSensorCalibrationParameters(Convert.ToDouble(Sensitivity_UInt32[0]) / 1000, AlrCurve);
                                }
                            }
                        }
                    }
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.PerformRGBCalibration))
            {
                // -rgb runs the four-channel readout and coefficient routine instead of the
                // single-coefficient calibration.
                retVal = CM3323_Calibration();
            }
            return retVal;
        }
        #endregion

        #region LidAngleCalibration
        /// <summary>
        /// Runs only the first matching switch, in the order shown. The get branches overwrite the
        /// static fields with the hub values before printing them.
        /// </summary>
        private static bool CalibrateLidAngle()
        {
            var retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.SetTransformationAngle))
            {
                retVal = SensorClass.SetTransformationAngle(TransformationAngle);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetTransformationAngle))
            {
                if (retVal = SensorClass.GetTransformationAngle(ref TransformationAngle))
                {
                    Console.WriteLine("Current angle for detection is: " + TransformationAngle.ToString());
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetHysteresisValue))
            {
                retVal = SensorClass.SetHysteresis(HysteresisValue);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetHysteresisValue))
            {
                if (retVal = SensorClass.GetHysteresis(ref HysteresisValue))
                {
                    Console.WriteLine("Current hysteresis for detection is: " + HysteresisValue.ToString());
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetMainSensorsInBase))
            {
                retVal = SensorClass.SetMainSensorsInBase();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetMainSensorsInScreen))
            {
                retVal = SensorClass.SetMainSensorsInScreen();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetMainSensorsReference))
            {
                bool MainSensorsInScreen = false;

                if (retVal = SensorClass.GetMainSensorsReference(ref MainSensorsInScreen))
                {
                    string s = "The reference sensors are present in the ";
                    s += (MainSensorsInScreen ? "screen" : "base");
                    Console.WriteLine(s);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetOriginalAxisConvention))
            {
                retVal = SensorClass.SetOriginalAxisConvention();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetNewAxisConvention))
            {
                retVal = SensorClass.SetNewAxisConvention();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetCurrentAxisConvention))
            {
                bool OriginalConvention = false;

                if (retVal = SensorClass.GetCurrentAxisConvention(ref OriginalConvention))
                {
                    string s = "The current axis convention is according to the ";
                    // OriginalConvention false prints "new", and true prints "original white
                    // paper.".
                    s += (!OriginalConvention ? "new" : "original white paper.");
                    Console.WriteLine(s);
                }
            }
            return retVal;
        } 
        #endregion

        /// <summary>
        /// Disable is checked before enable, so a command that contains both switches disables the
        /// filter.
        /// </summary>
        private static bool ConfigureGyrometerLpf()
        {
            var retVal = false;
            if (commandLineParameters.Contains(CommandLineParameter.DisableFeature))
            {
                retVal = SensorClass.DisableGyrometerLpf();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.EnableFeature))
            {
                retVal = SensorClass.EnableGyrometerLpf();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                bool IsLpfEnabled = false;
                retVal = SensorClass.GetGyrometerLpfStatus(ref IsLpfEnabled);
                if (retVal)
                {
                    string s = "Gyrometer LPF status: ";
                    s += (IsLpfEnabled ? "enabled" : "disabled");
                    Console.WriteLine(s);
                }
            }
            return retVal;
        }

        private static bool ConfigureGyrometerClamp()
        {
            var retVal = false;
            if (commandLineParameters.Contains(CommandLineParameter.DisableFeature))
            {
                retVal = SensorClass.DisableGyrometerClamp();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.EnableFeature))
            {
                // Sends the value parsed from the argument after /gyro_cal, which is 0 when no
                // number was given.
                retVal = SensorClass.EnableGyrometerClamp(ClampValue);
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                bool IsClampEnabled = false;
                int Clamp = 0;
                retVal = SensorClass.GetGyrometerClampStatus(ref IsClampEnabled, ref Clamp);
                if (retVal)
                {
                    string s = "Gyrometer clamp status: ";
                    s += (IsClampEnabled ? "enabled" : "disabled");
                    Console.WriteLine(s);
                    // The clamp value is printed only while the clamp is enabled.
                    if (IsClampEnabled)
                    {
                        Console.WriteLine("Gyrometer clamp value:  " + Clamp.ToString());
                    }
                }
            }
            return retVal;
        }

        #region InterruptConfiguration
        /// <summary>
        /// Same disable, enable, status precedence as the other feature toggles.
        /// </summary>
        private static bool ConfigureLightSensorInterrupt()
        {
            var retVal = false;
            if (commandLineParameters.Contains(CommandLineParameter.DisableFeature))
            {
                retVal = SensorClass.DisableLightSensorInterrupt();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.EnableFeature))
            {
                retVal = SensorClass.EnableLightSensorInterrupt();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                bool IsInterruptEnabled = false;
                retVal = SensorClass.GetLightSensorInterrupt(ref IsInterruptEnabled);
                if (retVal)
                {
                    string s = "Light sensor interrupt status: ";
                    s += (IsInterruptEnabled ? "enabled" : "disabled");
                    Console.WriteLine(s);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Dynamic scaling follows the same disable-first precedence.
        /// </summary>
        private static bool ConfigureDynamicScaling()
        {
            var retVal = false;
            if (commandLineParameters.Contains(CommandLineParameter.DisableFeature))
            {
                retVal = SensorClass.DisableDynamicScaling();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.EnableFeature))
            {
                retVal = SensorClass.EnableDynamicScaling();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                bool ds_status = false;
                retVal = SensorClass.GetDynamicScalingFeatureStatus(ref ds_status);
                if (retVal)
                {
                    string s = "Light sensor Dynamic Scaling status: ";
                    s += (ds_status ? "enabled" : "disabled");
                    Console.WriteLine(s);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Book mode follows the same disable-first precedence.
        /// </summary>
        private static bool ConfigureBookModeDetection()
        {
            var retVal = false;
            if (commandLineParameters.Contains(CommandLineParameter.DisableFeature))
            {
                retVal = SensorClass.DisableBookMode();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.EnableFeature))
            {
                retVal = SensorClass.EnableBookMode();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                bool IsBookModeEnabled = false;
                retVal = SensorClass.GetBookModeStatus(ref IsBookModeEnabled);
                if (retVal)
                {
                    string s = "BookMode status: ";
                    s += (IsBookModeEnabled ? "enabled" : "disabled");
                    Console.WriteLine(s);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Get is checked before set. On get, the hub value replaces the parsed threshold in the
        /// static field.
        /// </summary>
        private static bool ConfigureAlsLuxThreshold()
        {
            var retVal = false;
            if (commandLineParameters.Contains(CommandLineParameter.GetAlsLuxThreshold))
            {
                retVal = SensorClass.GetALSThreshold(ref AlsLuxThreshold);

                if (retVal)
                {
                    Console.WriteLine("Current Als Lux Threshold Value is: " + AlsLuxThreshold.ToString());
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.SetAlsLuxThreshold))
            {
                retVal = SensorClass.SetALSThreshold(AlsLuxThreshold);
            }

            return retVal;
        }

        /// <summary>
        /// Lid detection follows the same disable-first precedence.
        /// </summary>
        private static bool ConfigureLidDetection()
        {
            var retVal = false;
            if (commandLineParameters.Contains(CommandLineParameter.DisableFeature))
            {
                retVal = SensorClass.DisableLidDetection();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.EnableFeature))
            {
                retVal = SensorClass.EnableLidDetection();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.GetStatus))
            {
                bool IsLidDetectionEnabled = false;
                retVal = SensorClass.GetLidDetectionStatus(ref IsLidDetectionEnabled);
                if (retVal)
                {
                    string s = "Lid detection status: ";
                    s += (IsLidDetectionEnabled ? "enabled" : "disabled");
                    Console.WriteLine(s);
                }
            }
            return retVal;
        }
        #endregion

        #region SensorHiding
        /// <summary>
        /// -physical_sensor takes precedence over -hid_sensor. With neither switch the method
        /// returns false.
        /// </summary>
        private static bool HideSensors()
        {
            bool retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.PhysicalSensor))
            {
                retVal = HidePhysicalSensors();
            }
            else if (commandLineParameters.Contains(CommandLineParameter.HidSensor))
            {
                retVal = HideHidSensors();
            }
            return retVal;
        }

        /// <summary>
        /// Each selected sensor is hidden in a fixed order, with a 500 ms pause after each call.
        /// retVal keeps only the last call's result, so an early failure followed by a success
        /// returns true, and no selection returns false.
        /// </summary>
        private static bool HidePhysicalSensors()
        {
            bool retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.PrimaryAccelerometer))
            {
                retVal = SensorClass.HidePhysicalSensor(SensorType_t.PRIMARY_ACCELEROMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.PrimaryGyrometer))
            {
                retVal = SensorClass.HidePhysicalSensor(SensorType_t.PRIMARY_GYROMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.PrimaryMagnetometer))
            {
                retVal = SensorClass.HidePhysicalSensor(SensorType_t.PRIMARY_MAGNETOMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.SecondaryAccelerometer))
            {
                retVal = SensorClass.HidePhysicalSensor(SensorType_t.SECONDARY_ACCELEROMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.Barometer))
            {
                retVal = SensorClass.HidePhysicalSensor(SensorType_t.BAROMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.LightSensor))
            {
                retVal = SensorClass.HidePhysicalSensor(SensorType_t.LIGHT_SENSOR);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.ProximitySensor))
            {
                retVal = SensorClass.HidePhysicalSensor(SensorType_t.PROXIMITY_SENSOR);
                System.Threading.Thread.Sleep(500);
            }

            return retVal;
        }      
                                                                        
        /// <summary>
        /// Logical-sensor version of the same loop. It has the same fixed order, the same 500 ms
        /// pauses and the same last-result return value.
        /// </summary>
        private static bool HideHidSensors()
        {
            bool retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.HidAccelerometer))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_ACCELEROMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.HidGyrometer))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_GYROMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.HidCompass))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_COMPASS);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.HidInclinometer))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_INCLINOMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.HidOrientationSensor))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_ORIENTATION_SENSOR);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.HidBarometer))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_BAROMETER);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.HidLightSensor))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_LIGHT_SENSOR);
                System.Threading.Thread.Sleep(500);
            }

            if (commandLineParameters.Contains(CommandLineParameter.HidProximitySensor))
            {
                retVal = SensorClass.HideLogicalSensor(HidSensorType_t.HID_PROXIMITY_SENSOR);
                System.Threading.Thread.Sleep(500);
            }

            return retVal;
        }                                                              
        #endregion

        #region SensorUnHiding
        /// <summary>
        /// Mirrors HideSensors and its two helpers in a single method. It uses the same group
        /// precedence, fixed order and pauses, and the last call decides the result.
        /// </summary>
        private static bool UnHideSensors()
        {
            bool retVal = false;

            if (commandLineParameters.Contains(CommandLineParameter.PhysicalSensor))
            {
                if (commandLineParameters.Contains(CommandLineParameter.PrimaryAccelerometer))
                {
                    retVal = SensorClass.UnHidePhysicalSensor(SensorType_t.PRIMARY_ACCELEROMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.PrimaryGyrometer))
                {
                    retVal = SensorClass.UnHidePhysicalSensor(SensorType_t.PRIMARY_GYROMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.PrimaryMagnetometer))
                {
                    retVal = SensorClass.UnHidePhysicalSensor(SensorType_t.PRIMARY_MAGNETOMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.SecondaryAccelerometer))
                {
                    retVal = SensorClass.UnHidePhysicalSensor(SensorType_t.SECONDARY_ACCELEROMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.Barometer))
                {
                    retVal = SensorClass.UnHidePhysicalSensor(SensorType_t.BAROMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.LightSensor))
                {
                    retVal = SensorClass.UnHidePhysicalSensor(SensorType_t.LIGHT_SENSOR);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.ProximitySensor))
                {
                    retVal = SensorClass.UnHidePhysicalSensor(SensorType_t.PROXIMITY_SENSOR);
                    System.Threading.Thread.Sleep(500);
                }
            }
            else if (commandLineParameters.Contains(CommandLineParameter.HidSensor))
            {
                if (commandLineParameters.Contains(CommandLineParameter.HidAccelerometer))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_ACCELEROMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.HidGyrometer))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_GYROMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.HidCompass))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_COMPASS);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.HidInclinometer))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_INCLINOMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.HidOrientationSensor))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_ORIENTATION_SENSOR);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.HidBarometer))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_BAROMETER);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.HidLightSensor))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_LIGHT_SENSOR);
                    System.Threading.Thread.Sleep(500);
                }

                if (commandLineParameters.Contains(CommandLineParameter.HidProximitySensor))
                {
                    retVal = SensorClass.UnHideLogicalSensor(HidSensorType_t.HID_PROXIMITY_SENSOR);
                    System.Threading.Thread.Sleep(500);
                }
            }

            return retVal;
        }                                                              
        #endregion

       
        #region CM3323 Calibration
        private static bool CM3323_Calibration()
        {
            // Starts true. Only the final coefficient write can make it false, because the
            // readings and the coefficient read are only printed.
            bool retVal = true;
            int[] RGBW = { 0, 0, 0, 0 };

            // Prints up to ten readings one second apart, so this takes about 10 s. A failed read
            // prints nothing for that step.
            for (int i = 0; i < 10; i++)
            {
                if (ManufacturingClass.GetSensorOutput(SensorType_t.LIGHT_SENSOR, ref RGBW))
                {
                    Console.WriteLine("Reading Number " + i.ToString());
                    Console.WriteLine("R: " + RGBW[0].ToString());
                    Console.WriteLine("G: " + RGBW[1].ToString());
                    Console.WriteLine("B: " + RGBW[2].ToString());
                    Console.WriteLine("W: " + RGBW[3].ToString());
                }
                System.Threading.Thread.Sleep(1000);
            }
            
            // Coefficient starts as zeros, and its contents become the defaults for the file
            // override below.
            float[] Coefficient = { 0, 0, 0, 0, 0, 0 };

            if (ManufacturingClass.GetCoefficient(Coefficient))
            {
                Console.WriteLine("Minimum judgement = " + Coefficient[0].ToString());
                Console.WriteLine("Maximum judgement = " + Coefficient[1].ToString());
                Console.WriteLine("Coefficient 0 = " + Coefficient[2].ToString());
                Console.WriteLine("Coefficient 1 = " + Coefficient[3].ToString());
                Console.WriteLine("Exponent 0 = " + Coefficient[4].ToString());
                Console.WriteLine("Exponent 1 = " + Coefficient[5].ToString());
                Console.WriteLine();
            }

            // The file is looked up in the current directory. Each matching line overrides one
            // default, so keys missing from the file keep the values read from the hub.
            if (System.IO.File.Exists("cm3323_calibration.txt"))
            {
                float[] Defaults = { 0, 0, 0, 0, 0, 0 };
                Defaults[0] = Coefficient[0];
                Defaults[1] = Coefficient[1];
                Defaults[2] = Coefficient[2];
                Defaults[3] = Coefficient[3];
                Defaults[4] = Coefficient[4];
                Defaults[5] = Coefficient[5];

                using (System.IO.StreamReader FileStream = new System.IO.StreamReader("cm3323_calibration.txt"))
                {
                    String line = null;
                    while (!FileStream.EndOfStream)
                    {
                        line = FileStream.ReadLine();
                        // Each Substring index equals the key length including " = ", for example
                        // 20 for "MINIMUM_JUDGEMENT = ". The key may match anywhere in the line,
                        // but the value is cut at a fixed position, so the key must start the
                        // line; float.Parse uses the current culture and throws on bad text.
                        if (line.Contains("MINIMUM_JUDGEMENT = ")) { string s = line.Substring(20); Defaults[0] = float.Parse(s); }
                        if (line.Contains("MAXIMUM_JUDGEMENT = ")) { string s = line.Substring(20); Defaults[1] = float.Parse(s); }
                        if (line.Contains("COEFFICIENT_0 = ")) { string s = line.Substring(16); Defaults[2] = float.Parse(s); }
                        if (line.Contains("COEFFICIENT_1 = ")) { string s = line.Substring(16); Defaults[3] = float.Parse(s); }
                        if (line.Contains("EXPONENT_0 = ")) { string s = line.Substring(13); Defaults[4] = float.Parse(s); }
                        if (line.Contains("EXPONENT_1 = ")) { string s = line.Substring(13); Defaults[5] = float.Parse(s); }
                    }
                }

                // All six values are written together, whether they came from the file or from the
                // hub.
                retVal = ManufacturingClass.SetCoefficient(Defaults);
            }
            return retVal;
        }
        #endregion

    }
}
