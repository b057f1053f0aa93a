/*
 * Turns a list of command-line tokens into a main command, a hardware id, a list of enum
 * parameters and one free-form value. ParseCommandLine drives the process: ParseMainArgument takes
 * out the single main-command token, ParseHardwareId takes out the id option and its value, and
 * then a per-command parser consumes the tokens it recognises from the same list. Each per-command
 * parser appends UnknownParameter when tokens remain that it did not consume. Numeric values and
 * single operands go into the static otherParameter field, which ParseCommandLine then copies to
 * its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalneNor
{
    /// <summary>
    /// Holds only static members and has a private constructor, so it is used through
    /// ParseCommandLine without creating instances.
    /// </summary>
    class CommandLineParser
    {
        /// <summary>
        /// Shared result slot for the one free-form value a command takes, such as the operand of
        /// UpdateFirmware or the number after SetThreshold. Parsers write it only when they accept
        /// such a value, and nothing in this class resets it. After a parse that accepts no value,
        /// it still holds whatever an earlier call stored, or the empty string on the first call.
        /// </summary>
        public static String otherParameter = "";
        /// <summary>
        /// Every token that counts as a main command, held as the Description() text of each
        /// CommandLineMainArgument member. There are 17 entries, matching the 17 cases of the
        /// switch in ParseCommandLine. ParseMainArgument intersects the raw arguments with this
        /// list, so a command added to the switch must also be added here before it can be
        /// selected.
        /// </summary>
        private static List<string> commandLineMainArgumentList = new List<String>() {	CommandLineMainArgument.DisplayHelpMenu.Description(),
																                        CommandLineMainArgument.GetSensorHubInformation.Description(),
																                        CommandLineMainArgument.SetSensorHubMode.Description(),
																                        CommandLineMainArgument.UpdateFirmware.Description(),
																                        CommandLineMainArgument.GetSensorList.Description(),
																                        CommandLineMainArgument.CalibrateAccelerometer.Description(),
                                                                                        CommandLineMainArgument.CalibrateSecondaryAccelerometer.Description(),
                                                                                        CommandLineMainArgument.CalibrateGyrometer.Description(),
                                                                                        CommandLineMainArgument.CalibrateMagnetometer.Description(),
                                                                                        CommandLineMainArgument.CalibrateLightSensor.Description(),
                                                                                        CommandLineMainArgument.CalibrateBarometer.Description(),
                                                                                        CommandLineMainArgument.CalibrateLidAngle.Description(),
                                                                                        CommandLineMainArgument.CalibrateLidDetection.Description(),
                                                                                        CommandLineMainArgument.CalibrateBookMode.Description(),
                                                                                        CommandLineMainArgument.GenerateUefiUpdateFile.Description(),
                                                                                        CommandLineMainArgument.HideSensor.Description(),
                                                                                        CommandLineMainArgument.UnHideSensor.Description()
                                                                                    };
        /// <summary>
        /// Calibration-type tokens that CalibrateAccelerometer accepts. At most one may appear, and
        /// with none the parser falls back to PerformOffsetCalibration. The chosen type decides
        /// which action tokens are looked for afterwards.
        /// </summary>
        private static List<String> calibrateAccelerometerParameterCalibrationTypeList = new List<String>() 	{	CommandLineParameter.PerformOffsetCalibration.Description(),
																													CommandLineParameter.PerformOrientationCalibration.Description(),
																													CommandLineParameter.PerformSixSidedAccelerometerCalibration.Description()
																												};
        /// <summary>
        /// Same role for the secondary accelerometer, with InterruptSettingCalibration in place of
        /// the six-sided type. That type unlocks the threshold, duration and hysteresis actions.
        /// </summary>
        private static List<String> calibrateSecondaryAccelerometerParameterCalibrationTypeList = new List<String>() {	CommandLineParameter.PerformOffsetCalibration.Description(),
																															CommandLineParameter.InterruptSettingCalibration.Description(),
																															CommandLineParameter.PerformOrientationCalibration.Description()
																														};
        /// <summary>
        /// Gyrometer types: offset and orientation as usual, plus the LPF and clamp setting types,
        /// each of which takes an enable, disable or status action.
        /// </summary>
        private static List<String> calibrateGyrometerParameterCalibrationTypeList = new List<String>() {	CommandLineParameter.PerformOffsetCalibration.Description(),
																											CommandLineParameter.PerformOrientationCalibration.Description(),
																											CommandLineParameter.GyrometerLpfSettingCalibration.Description(),
                                                                                                            CommandLineParameter.GyrometerClampSettingCalibration.Description()
																										};
        /// <summary>
        /// Only two magnetometer types; the offset type additionally resolves auto-calibration
        /// steps and a speed.
        /// </summary>
        private static List<String> calibrateMagnetometerParameterCalibrationTypeList = new List<String>() {	CommandLineParameter.PerformOffsetCalibration.Description(),
																												CommandLineParameter.PerformOrientationCalibration.Description()
																											};
        /// <summary>
        /// Auto-calibration steps a user may pick for magnetometer offset calibration. When none is
        /// given, all three are added in the same order as this list.
        /// </summary>
        private static List<String> calibrateMagnetometerParameterOffsetCalibrationStepList = new List<String>() {	CommandLineParameter.PerformMagnetometerNoiseCapture.Description(),
																													CommandLineParameter.PerformMagnetometerXYCalibration.Description(),
																													CommandLineParameter.PerformMagnetometerZCalibration.Description()
																												};
        /// <summary>
        /// Speed tokens for magnetometer offset calibration. At most one is accepted, and Medium is
        /// added when none is given.
        /// </summary>
        private static List<String> calibrateMagnetometerParameterOffsetCalibrationSpeedList = new List<String>() { CommandLineParameter.SetCalibrationSpeedAsSlow.Description(),
																													CommandLineParameter.SetCalibrationSpeedAsMedium.Description(),
																													CommandLineParameter.SetCalibrationSpeedAsFast.Description()
																												};
        /// <summary>
        /// A single entry. Because Intersect yields distinct tokens, the number of matched
        /// barometer types is never more than one.
        /// </summary>
        private static List<String> calibrateBarometerParameterCalibrationTypeList = new List<String>() {	CommandLineParameter.PerformOffsetCalibration.Description()
                                                                                                        };
        /// <summary>
        /// Five light-sensor types. Unlike the other calibrations, the default when none is given
        /// is PerformSensitivityCalibration. SetAlsLuxThreshold and GetAlsLuxThreshold sit here as
        /// types rather than as later actions.
        /// </summary>
        private static List<String> calibrateLightSensorParameterCalibrationTypeList = new List<String>() {	CommandLineParameter.PerformSensitivityCalibration.Description(),
																												CommandLineParameter.InterruptSettingCalibration.Description(),
                                                                                                                CommandLineParameter.SetAlsLuxThreshold.Description(),
																												CommandLineParameter.GetAlsLuxThreshold.Description(),
																												CommandLineParameter.DynamicScaling.Description()
																											};
        /// <summary>
        /// The two group tokens, physical and HID, that ParseHideSensorsParameters also tests one
        /// at a time. Only one group is honoured per call.
        /// </summary>
        private static List<String> hideSensorTypeList = new List<String>() {	CommandLineParameter.PhysicalSensor.Description(),
                                                                                CommandLineParameter.HidSensor.Description()
																													};

        /// <summary>
        /// Physical-sensor tokens, in the same order in which ParseHideSensorsParameters checks and
        /// adds them after the physical group token.
        /// </summary>
        private static List<String> hidePhysicalSensorTypeList = new List<String>() { CommandLineParameter.PrimaryAccelerometer.Description(),
                                                                                        CommandLineParameter.PrimaryGyrometer.Description(),
                                                                                        CommandLineParameter.PrimaryMagnetometer.Description(),
                                                                                        CommandLineParameter.SecondaryAccelerometer.Description(),
                                                                                        CommandLineParameter.Barometer.Description(),
                                                                                        CommandLineParameter.LightSensor.Description(),
                                                                                        CommandLineParameter.ProximitySensor.Description()
                                                                                };

        /// <summary>
        /// HID sensor tokens, in the same order in which ParseHideSensorsParameters checks and adds
        /// them after the HID group token.
        /// </summary>
        private static List<String> hideLogicalSensorTypeList = new List<String>() {	CommandLineParameter.HidAccelerometer.Description(),
                                                                                        CommandLineParameter.HidGyrometer.Description(),
                                                                                        CommandLineParameter.HidCompass.Description(),
                                                                                        CommandLineParameter.HidInclinometer.Description(),
                                                                                        CommandLineParameter.HidOrientationSensor.Description(),
                                                                                        CommandLineParameter.HidBarometer.Description(),
                                                                                        CommandLineParameter.HidLightSensor.Description(),
                                                                                        CommandLineParameter.HidProximitySensor.Description()
                                                                                    };


        /// <summary>
        /// Private, so no instance is ever created; all state lives in static fields.
        /// </summary>
        private CommandLineParser()
        {
        }

        /// <summary>
        /// Entry point. Arguments is changed in place: the main-command token and the hardware-id
        /// pair are removed before the per-command parser sees the rest, and that parser removes
        /// what it consumes too. The returned enum tells the caller which command was found.
        /// StandardParameters and OtherParameter are written only when the command matches a case.
        /// Example: the UpdateFirmware token followed by one value v returns UpdateFirmware, an
        /// empty parameter list and OtherParameter = v.
        /// </summary>
        public static CommandLineMainArgument ParseCommandLine(ref List<CommandLineParameter> StandardParameters, ref string HardwareId, ref String OtherParameter, List<String> Arguments)
        {
            // Must run first. The main token is removed here, so neither ParseHardwareId nor the
            // command parser sees it. With zero or with several different main tokens, nothing is
            // removed.
            CommandLineMainArgument mainCommand = ParseMainArgument(ref Arguments);
            // Runs for every command, help included, so the id option may appear anywhere on the
            // line. When the option is absent, the fixed default id is written back.
            ParseHardwareId(ref Arguments, ref HardwareId);

            // UnknownMainArgument, returned when two different main tokens were given, matches no
            // case. StandardParameters and OtherParameter then keep whatever the caller passed in,
            // and the remaining tokens are left unreported in the list.
            switch (mainCommand)
            {
                // Each case copies otherParameter after its parser runs, because the parsers put
                // the value into that static field rather than returning it.
                case CommandLineMainArgument.GenerateUefiUpdateFile: StandardParameters = ParseGenerateUefiUpdateFileParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.DisplayHelpMenu: StandardParameters = ParseDisplayHelpMenuParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.GetSensorHubInformation: StandardParameters = ParseGetSensorHubInformationParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.GetSensorList: StandardParameters = ParseGetSensorListParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.SetSensorHubMode: StandardParameters = ParseSetSensorHubModeParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.UpdateFirmware: StandardParameters = ParseUpdateFirmwareParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateAccelerometer: StandardParameters = ParseCalibrateAccelerometerParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateSecondaryAccelerometer: StandardParameters = ParseCalibrateSecondaryAccelerometerParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateGyrometer: StandardParameters = ParseCalibrateGyrometerParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateMagnetometer: StandardParameters = ParseCalibrateMagnetometerParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateBarometer: StandardParameters = ParseCalibrateBarometerParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateLightSensor: StandardParameters = ParseCalibrateLightSensorParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateLidDetection: StandardParameters = ParseCalibrateLidDetectionParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateBookMode: StandardParameters = ParseCalibrateBookModeParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.CalibrateLidAngle: StandardParameters = ParseCalibrateLidAngleParameters(Arguments); OtherParameter = otherParameter; break;
                case CommandLineMainArgument.HideSensor: StandardParameters = ParseHideSensorsParameters(Arguments); OtherParameter = otherParameter; break;
                // UnHideSensor reuses the hide parser, so both commands accept exactly the same
                // tokens. Only the returned main command tells them apart.
                case CommandLineMainArgument.UnHideSensor: StandardParameters = ParseHideSensorsParameters(Arguments); OtherParameter = otherParameter; break;

            }

            return mainCommand;
        }

        /// <summary>
        /// Pulls the hardware-id option and the token after it out of the list, or supplies the
        /// fixed default id when the option is missing. Parameters arrives by ref, but only its
        /// contents are changed. Example: [X, option, id, Y] sets HardwareId to id and leaves [X,
        /// Y].
        /// </summary>
        private static void ParseHardwareId(ref List<String> Parameters, ref string HardwareId)
        {
            // The hardware id must directly follow its option. An option with no token after it
            // is left in the list, where the command's parser reports it as unknown.
            if (Parameters.Contains(CommandLineParameter.SpecifyHardwareId.Description())
                && Parameters.IndexOf(CommandLineParameter.SpecifyHardwareId.Description()) + 1 < Parameters.Count)
            {
                // IndexOf finds the first occurrence of the option, so if the option appears twice
                // only the first pair is taken. The second option stays in the list and the
                // command parser reports it as unknown.
                HardwareId = Parameters[Parameters.IndexOf(CommandLineParameter.SpecifyHardwareId.Description()) + 1];

                Parameters.Remove(CommandLineParameter.SpecifyHardwareId.Description());
                Parameters.Remove(HardwareId);
            }
            else
                HardwareId = "SMO91D0";
        }
        /// <summary>
        /// Decides the main command from how many distinct main-command tokens the list holds.
        /// Exactly one selects that command and removes it; none means DisplayHelpMenu; two or more
        /// different ones give UnknownMainArgument. Example: [CalibrateGyrometer token, GetStatus
        /// token] selects CalibrateGyrometer and leaves [GetStatus token]. An empty list selects
        /// help.
        /// </summary>
        private static CommandLineMainArgument ParseMainArgument(ref List<String> Arguments)
        {
            CommandLineMainArgument commandLineMainArgument = CommandLineMainArgument.UnknownMainArgument;
            // Intersect keeps the order of Arguments and drops duplicates, so the same main token
            // typed twice still counts once here.
            List<String> validMainArguments = Arguments.Intersect(commandLineMainArgumentList).ToList();

            // With two different main tokens the initial UnknownMainArgument stays, and every
            // token, main ones included, remains in the list.
            if (validMainArguments.Count == 1)
            {
                // Value<CommandLineMainArgument>() turns the matched token into the enum value
                // that is returned.
                commandLineMainArgument = validMainArguments[0].Value<CommandLineMainArgument>();
                // Remove drops only the first occurrence. A main token typed twice therefore
                // leaves one copy in the list, which the command parser later reports as
                // UnknownParameter.
                Arguments.Remove(commandLineMainArgument.Description());
            }
            else if (validMainArguments.Count == 0)
                commandLineMainArgument = CommandLineMainArgument.DisplayHelpMenu;

            return commandLineMainArgument;
        }
        /// <summary>
        /// Help takes no extra tokens. Any token left after the main-command and hardware-id steps
        /// makes the result a single UnknownParameter; otherwise the list is empty.
        /// </summary>
        private static List<CommandLineParameter> ParseDisplayHelpMenuParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Same rule as help: any extra token yields a single UnknownParameter.
        /// </summary>
        private static List<CommandLineParameter> ParseGetSensorHubInformationParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Accepts at most one mode token. With no mode token and nothing else left, the result is
        /// an empty list.
        /// </summary>
        private static List<CommandLineParameter> ParseSetSensorHubModeParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            // BootloaderMode is tested first. If both mode tokens are given, bootloader wins and
            // the sensor-mode token is left over, so UnknownParameter is appended as well.
            if (Parameters.Contains(CommandLineParameter.BootloaderMode.Description()))
            {
                standardParameters.Add(CommandLineParameter.BootloaderMode);
                Parameters.Remove(CommandLineParameter.BootloaderMode.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.SensorMode.Description()))
            {
                standardParameters.Add(CommandLineParameter.SensorMode);
                Parameters.Remove(CommandLineParameter.SensorMode.Description());
            }

            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Takes an optional ForceCommand token followed by exactly one other token, which becomes
        /// otherParameter. Once ForceCommand is removed, zero or two-plus remaining tokens give
        /// UnknownParameter, and otherParameter is not written.
        /// </summary>
        private static List<CommandLineParameter> ParseGenerateUefiUpdateImageParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            if (Parameters.Contains(CommandLineParameter.ForceCommand.Description()))
            {
                standardParameters.Add(CommandLineParameter.ForceCommand);
                Parameters.Remove(CommandLineParameter.ForceCommand.Description());
            }

            // The operand is whatever single token remains after ForceCommand is removed, so the
            // two may be given in either order.
            if (Parameters.Count == 1)
            {
                otherParameter = Parameters[0];
                Parameters.Remove(otherParameter);
            }
            else
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Same rule as ParseGenerateUefiUpdateImageParameters: an optional ForceCommand token,
        /// then exactly one operand. Example: [ForceCommand token, v] returns [ForceCommand] with
        /// otherParameter = v. [v, w] returns [UnknownParameter] and keeps the previous
        /// otherParameter. The operand's text is not checked here; any single leftover token is
        /// taken.
        /// </summary>
        private static List<CommandLineParameter> ParseUpdateFirmwareParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            if (Parameters.Contains(CommandLineParameter.ForceCommand.Description()))
            {
                standardParameters.Add(CommandLineParameter.ForceCommand);
                Parameters.Remove(CommandLineParameter.ForceCommand.Description());
            }

            // An empty remainder, for example when only ForceCommand was given, also lands in the
            // else branch and adds UnknownParameter.
            if (Parameters.Count == 1)
            {
                otherParameter = Parameters[0];
                Parameters.Remove(otherParameter);
            }
            else
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Same rule as help: the sensor list takes no extra tokens.
        /// </summary>
        private static List<CommandLineParameter> ParseGetSensorListParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Parses a calibration type, then one action for that type. This flow is shared by all the
        /// calibrate parsers: intersect with the type list, reject two or more distinct types,
        /// default to offset when none is given, then try action tokens in a fixed if/else order
        /// and take only the first that matches. Anything not consumed ends as UnknownParameter.
        /// Example: [InterruptSettingCalibration, SetThreshold, 5] yields
        /// [InterruptSettingCalibration, SetThreshold] and otherParameter = 5.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateSecondaryAccelerometerParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();
            // Intersect drops duplicates, so the same type typed twice counts as one type, not
            // two.
            List<string> validCalibrationTypes = Parameters.Intersect(calibrateSecondaryAccelerometerParameterCalibrationTypeList).ToList();

            // Two different type tokens are rejected outright. Clearing the list means the final
            // leftover check adds nothing more, so the result is exactly one UnknownParameter.
            if (validCalibrationTypes.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else
            {
                // No type token means offset calibration. Nothing is removed, because nothing
                // matched.
                if (validCalibrationTypes.Count == 0)
                    standardParameters.Add(CommandLineParameter.PerformOffsetCalibration);
                else
                {
                    standardParameters.Add(validCalibrationTypes[0].Value<CommandLineParameter>());
                    // RemoveAll is used instead of Remove so that a repeated type token is
                    // consumed entirely and does not trip the leftover check.
                    Parameters.RemoveAll(x => calibrateSecondaryAccelerometerParameterCalibrationTypeList.Contains(x));
                }

                // Interrupt-setting actions. The chain stops at the first token it finds, so
                // GetStatus given together with SetThreshold takes GetStatus and leaves
                // SetThreshold to be reported as unknown.
                if (standardParameters.Contains(CommandLineParameter.InterruptSettingCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.EnableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.EnableFeature);
                        Parameters.Remove(CommandLineParameter.EnableFeature.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.DisableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.DisableFeature);
                        Parameters.Remove(CommandLineParameter.DisableFeature.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.SetThreshold.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetThreshold);
                        Parameters.Remove(CommandLineParameter.SetThreshold.Description());

                        int number;
                        // The value is accepted only when it is the sole remaining token and
                        // parses as Int32. [SetThreshold, 5] stores "5". [SetThreshold, x] leaves
                        // x in the list, so UnknownParameter is added. [SetThreshold] alone stores
                        // nothing, and otherParameter keeps its earlier value.
                        if ((Parameters.Count == 1) && Int32.TryParse(Parameters[0], out number))
                        {
                            otherParameter = Parameters[0];
                            Parameters.Remove(otherParameter);
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetThreshold.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetThreshold);
                        Parameters.Remove(CommandLineParameter.GetThreshold.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.SetDuration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetDuration);
                        Parameters.Remove(CommandLineParameter.SetDuration.Description());

                        int number;
                        // The duration value follows the same numeric rule as the threshold: it
                        // must be the only remaining token and an Int32.
                        if ((Parameters.Count == 1) && Int32.TryParse(Parameters[0], out number))
                        {
                            otherParameter = Parameters[0];
                            Parameters.Remove(otherParameter);
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetDuration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetDuration);
                        Parameters.Remove(CommandLineParameter.GetDuration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetHysteresisValue.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetHysteresisValue);
                        Parameters.Remove(CommandLineParameter.GetHysteresisValue.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.SetHysteresisValue.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetHysteresisValue);
                        Parameters.Remove(CommandLineParameter.SetHysteresisValue.Description());

                        int number;
                        // Same numeric rule for the hysteresis value. The Int32 check only
                        // validates; the text itself is stored as typed. A value above
                        // Int32.MaxValue, such as 3000000000, fails to parse and is reported as
                        // unknown.
                        if ((Parameters.Count == 1) && Int32.TryParse(Parameters[0], out number))
                        {
                            otherParameter = Parameters[0];
                            Parameters.Remove(otherParameter);
                        }
                    }
                }

                // Orientation calibration accepts SetCalibration, or GetCalibration with an
                // optional NoFileCreation flag. NoFileCreation is consumed only after
                // GetCalibration, so if it is given with SetCalibration it is left over.
                if (standardParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.PerformOffsetCalibration))
                {
                    // Offset calibration adds ClearCalibration, GetStatus and auto-calibration to
                    // set and get. An action is optional: with none of these tokens, only the type
                    // is returned.
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.ClearCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.ClearCalibration);
                        Parameters.Remove(CommandLineParameter.ClearCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.PerformAutoCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.PerformAutoCalibration);
                        Parameters.Remove(CommandLineParameter.PerformAutoCalibration.Description());

                        // The dual-sided flag may follow auto-calibration or stand alone as the
                        // last action in the chain below. It is consumed in either case.
                        if (Parameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.PerformDualSidedAccelerometerCalibration);
                            Parameters.Remove(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.PerformDualSidedAccelerometerCalibration);
                        Parameters.Remove(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description());

                    }
                }
            }

            // Final check: any token not consumed above, such as a second action or a stray value,
            // appends UnknownParameter once at the end.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Same flow as the secondary accelerometer parser, with the six-sided type instead of
        /// interrupt settings. [PerformSixSidedAccelerometerCalibration, ClearCalibration] returns
        /// both values. [PerformSixSidedAccelerometerCalibration, GetStatus] leaves GetStatus
        /// unconsumed and appends UnknownParameter, because the six-sided branch knows only set,
        /// get and clear.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateAccelerometerParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();
            List<string> validCalibrationTypes = Parameters.Intersect(calibrateAccelerometerParameterCalibrationTypeList).ToList();

            // The type count is checked before anything is consumed, so action tokens given
            // alongside two types are cleared with them.
            if (validCalibrationTypes.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else
            {
                if (validCalibrationTypes.Count == 0)
                    standardParameters.Add(CommandLineParameter.PerformOffsetCalibration);
                else
                {
                    standardParameters.Add(validCalibrationTypes[0].Value<CommandLineParameter>());
                    Parameters.RemoveAll(x => calibrateAccelerometerParameterCalibrationTypeList.Contains(x));
                }

                // Orientation branch: only set, or get with optional NoFileCreation.
                if (standardParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.PerformOffsetCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.ClearCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.ClearCalibration);
                        Parameters.Remove(CommandLineParameter.ClearCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.PerformAutoCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.PerformAutoCalibration);
                        Parameters.Remove(CommandLineParameter.PerformAutoCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.PerformDualSidedAccelerometerCalibration);
                            Parameters.Remove(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.PerformDualSidedAccelerometerCalibration);
                        Parameters.Remove(CommandLineParameter.PerformDualSidedAccelerometerCalibration.Description());
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.PerformSixSidedAccelerometerCalibration))
                {
                    // Six-sided calibration supports set, get with optional NoFileCreation, and
                    // clear, but not status or auto-calibration.
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.ClearCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.ClearCalibration);
                        Parameters.Remove(CommandLineParameter.ClearCalibration.Description());
                    }
                }
            }

            // Leftover tokens from any branch, including action tokens that belong to a different
            // type, end up as a single UnknownParameter.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Same type-then-action flow, with two extra types, LPF and clamp settings, that take an
        /// enable, disable or status action. Only the clamp enable action carries a value. That
        /// value comes from the one remaining integer token, or else from
        /// LocalConstants.DEFAULT_CLAMP_VALUE.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateGyrometerParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();
            List<string> validCalibrationTypes = Parameters.Intersect(calibrateGyrometerParameterCalibrationTypeList).ToList();

            if (validCalibrationTypes.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else
            {
                if (validCalibrationTypes.Count == 0)
                    standardParameters.Add(CommandLineParameter.PerformOffsetCalibration);
                else
                {
                    standardParameters.Add(validCalibrationTypes[0].Value<CommandLineParameter>());
                    // RemoveAll consumes every copy of the chosen type token.
                    Parameters.RemoveAll(x => calibrateGyrometerParameterCalibrationTypeList.Contains(x));
                }

                if (standardParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.PerformOffsetCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.ClearCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.ClearCalibration);
                        Parameters.Remove(CommandLineParameter.ClearCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.PerformAutoCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.PerformAutoCalibration);
                        Parameters.Remove(CommandLineParameter.PerformAutoCalibration.Description());

                        // The extended-gyrometer flag works like the accelerometer's dual-sided
                        // flag: it is optional after auto-calibration, or an action of its own.
                        if (Parameters.Contains(CommandLineParameter.PerformExtendedGyrometerCalibration.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.PerformExtendedGyrometerCalibration);
                            Parameters.Remove(CommandLineParameter.PerformExtendedGyrometerCalibration.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.PerformExtendedGyrometerCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.PerformExtendedGyrometerCalibration);
                        Parameters.Remove(CommandLineParameter.PerformExtendedGyrometerCalibration.Description());
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.GyrometerLpfSettingCalibration))
                {
                    // Status is checked before disable and enable. If several are given, the first
                    // in this order wins and the rest become unknown.
                    if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.DisableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.DisableFeature);
                        Parameters.Remove(CommandLineParameter.DisableFeature.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.EnableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.EnableFeature);
                        Parameters.Remove(CommandLineParameter.EnableFeature.Description());
                    }
                }

                else if (standardParameters.Contains(CommandLineParameter.GyrometerClampSettingCalibration))
                {
                    // Clamp settings use the same action order as the LPF branch, but enabling
                    // also sets a clamp value.
                    if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.DisableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.DisableFeature);
                        Parameters.Remove(CommandLineParameter.DisableFeature.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.EnableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.EnableFeature);
                        Parameters.Remove(CommandLineParameter.EnableFeature.Description());

                        // Exactly one leftover token is treated as the clamp value.
                        // [GyrometerClampSettingCalibration, EnableFeature, 12] stores "12". With
                        // abc in place of 12, the token stays in the list, UnknownParameter is
                        // appended and otherParameter is not written.
                        if (Parameters.Count == 1)
                        {
                            int number;
                            if (Int32.TryParse(Parameters[0], out number))
                            {
                                otherParameter = Parameters[0];
                                Parameters.Remove(otherParameter);
                            }
                        }
                        else
                        {
                            // Reached with zero tokens left, and also with two or more. In the
                            // second case the default is stored, but the leftovers still produce
                            // UnknownParameter. Convert.ToInt32 followed by ToString gives the
                            // default as whole-number text.
                            otherParameter = Convert.ToInt32(LocalConstants.DEFAULT_CLAMP_VALUE).ToString();
                        }

                    }
                }
            }

            // Any token not consumed by the chosen branch, for example a clamp value given with
            // the LPF type, appends UnknownParameter.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Offset magnetometer calibration carries extra choices, the auto-calibration steps and a
        /// speed, which are filled with defaults when absent. Orientation calibration supports only
        /// set and get. Example: [PerformAutoCalibration, PerformMagnetometerZCalibration,
        /// SetCalibrationSpeedAsFast] returns offset, auto, Z and Fast.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateMagnetometerParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();
            List<string> validCalibrationTypes = Parameters.Intersect(calibrateMagnetometerParameterCalibrationTypeList).ToList();

            if (validCalibrationTypes.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else
            {
                if (validCalibrationTypes.Count == 0)
                    standardParameters.Add(CommandLineParameter.PerformOffsetCalibration);
                else
                {
                    standardParameters.Add(validCalibrationTypes[0].Value<CommandLineParameter>());
                    Parameters.RemoveAll(x => calibrateMagnetometerParameterCalibrationTypeList.Contains(x));
                }

                if (standardParameters.Contains(CommandLineParameter.PerformOrientationCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.PerformOffsetCalibration))
                {
                    // With set, get, clear or status, the step and speed tokens are not read, so
                    // giving them alongside these actions produces UnknownParameter.
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.ClearCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.ClearCalibration);
                        Parameters.Remove(CommandLineParameter.ClearCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.PerformAutoCalibration.Description()))
                    {
                        // In auto-calibration, the step and speed tokens follow the same rules as
                        // in the plain branch further down.
                        standardParameters.Add(CommandLineParameter.PerformAutoCalibration);
                        Parameters.Remove(CommandLineParameter.PerformAutoCalibration.Description());

                        // Intersect yields the chosen steps in the order they were typed, without
                        // duplicates.
                        List<string> autoCalibrationSteps = Parameters.Intersect(calibrateMagnetometerParameterOffsetCalibrationStepList).ToList();

                        // No step token selects all three steps: noise capture first, then XY,
                        // then Z.
                        if (autoCalibrationSteps.Count == 0)
                        {
                            standardParameters.Add(CommandLineParameter.PerformMagnetometerNoiseCapture);
                            standardParameters.Add(CommandLineParameter.PerformMagnetometerXYCalibration);
                            standardParameters.Add(CommandLineParameter.PerformMagnetometerZCalibration);
                        }
                        else
                        {
                            foreach (String parameter in autoCalibrationSteps)
                            {
                                standardParameters.Add(parameter.Value<CommandLineParameter>());
                                // Remove drops only the first copy, so a step typed twice leaves
                                // one copy, which becomes UnknownParameter.
                                Parameters.Remove(parameter);
                            }
                        }

                        List<string> autoCalibrationSpeed = Parameters.Intersect(calibrateMagnetometerParameterOffsetCalibrationSpeedList).ToList();

                        // No speed token means Medium. Two or more different speed tokens add no
                        // speed at all; they stay in the list and turn into UnknownParameter.
                        if (autoCalibrationSpeed.Count == 0)
                            standardParameters.Add(CommandLineParameter.SetCalibrationSpeedAsMedium);
                        else if (autoCalibrationSpeed.Count == 1)
                        {
                            standardParameters.Add(autoCalibrationSpeed[0].Value<CommandLineParameter>());
                            Parameters.Remove(autoCalibrationSpeed[0]);
                        }
                    }
                    else
                    {
                        // Reached when offset calibration has none of set, get, clear, status or
                        // auto. Steps and speed are still resolved, so a bare offset calibration
                        // returns the type, all three steps and Medium speed.
                        List<string> autoCalibrationSteps = Parameters.Intersect(calibrateMagnetometerParameterOffsetCalibrationStepList).ToList();

                        if (autoCalibrationSteps.Count == 0)
                        {
                            standardParameters.Add(CommandLineParameter.PerformMagnetometerNoiseCapture);
                            standardParameters.Add(CommandLineParameter.PerformMagnetometerXYCalibration);
                            standardParameters.Add(CommandLineParameter.PerformMagnetometerZCalibration);
                        }
                        else
                        {
                            foreach (String parameter in autoCalibrationSteps)
                            {
                                standardParameters.Add(parameter.Value<CommandLineParameter>());
                                Parameters.Remove(parameter);
                            }
                        }

                        List<string> autoCalibrationSpeed = Parameters.Intersect(calibrateMagnetometerParameterOffsetCalibrationSpeedList).ToList();

                        if (autoCalibrationSpeed.Count == 0)
                            standardParameters.Add(CommandLineParameter.SetCalibrationSpeedAsMedium);
                        else if (autoCalibrationSpeed.Count == 1)
                        {
                            standardParameters.Add(autoCalibrationSpeed[0].Value<CommandLineParameter>());
                            Parameters.Remove(autoCalibrationSpeed[0]);
                        }
                    }
                }

            }

            // Leftovers, including steps or speeds given with an orientation type, append
            // UnknownParameter.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Only offset calibration exists, so the type token is optional, and the real choice is
        /// the action: set, get with optional NoFileCreation, clear or status. Example:
        /// [GetCalibration, NoFileCreation] returns offset, get and NoFileCreation.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateBarometerParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();
            // Because the type list has one entry, this intersection holds at most that one token.
            List<string> validCalibrationTypes = Parameters.Intersect(calibrateBarometerParameterCalibrationTypeList).ToList();

            if (validCalibrationTypes.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else
            {
                if (validCalibrationTypes.Count == 0)
                    standardParameters.Add(CommandLineParameter.PerformOffsetCalibration);
                else
                {
                    standardParameters.Add(validCalibrationTypes[0].Value<CommandLineParameter>());
                    Parameters.RemoveAll(x => calibrateBarometerParameterCalibrationTypeList.Contains(x));
                }

                // Always true here, since the type is either the default offset or the one offset
                // token the list holds.
                if (standardParameters.Contains(CommandLineParameter.PerformOffsetCalibration))
                {
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                    else if (Parameters.Contains(CommandLineParameter.ClearCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.ClearCalibration);
                        Parameters.Remove(CommandLineParameter.ClearCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                }

            }

            // A second action or an unrelated token appends UnknownParameter.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Light-sensor parser. The default type is sensitivity calibration, and the lux-threshold
        /// types act as actions in their own right. Unlike the other calibrate parsers, the
        /// leftover check sits inside the else branch. The two-types case has already added
        /// UnknownParameter and cleared the list, so the outcome is the same.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateLightSensorParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();
            List<string> validCalibrationTypes = Parameters.Intersect(calibrateLightSensorParameterCalibrationTypeList).ToList();

            if (validCalibrationTypes.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else
            {
                // With no type token, sensitivity calibration is assumed, so a bare SetCalibration
                // token sets sensitivity calibration.
                if (validCalibrationTypes.Count == 0)
                    standardParameters.Add(CommandLineParameter.PerformSensitivityCalibration);
                else
                {
                    standardParameters.Add(validCalibrationTypes[0].Value<CommandLineParameter>());
                    Parameters.RemoveAll(x => calibrateLightSensorParameterCalibrationTypeList.Contains(x));
                }

                if (standardParameters.Contains(CommandLineParameter.PerformSensitivityCalibration))
                {
                    // The RGB flag is optional and independent of the action.
                    // [PerformRGBCalibration, GetCalibration, NoFileCreation] yields sensitivity,
                    // RGB, get and NoFileCreation, in that order.
                    if (Parameters.Contains(CommandLineParameter.PerformRGBCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.PerformRGBCalibration);
                        Parameters.Remove(CommandLineParameter.PerformRGBCalibration.Description());
                    }

                    // Set is tested before get. If both are given, get stays in the list and is
                    // reported as unknown.
                    if (Parameters.Contains(CommandLineParameter.SetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.SetCalibration);
                        Parameters.Remove(CommandLineParameter.SetCalibration.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.GetCalibration.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetCalibration);
                        Parameters.Remove(CommandLineParameter.GetCalibration.Description());

                        if (Parameters.Contains(CommandLineParameter.NoFileCreation.Description()))
                        {
                            standardParameters.Add(CommandLineParameter.NoFileCreation);
                            Parameters.Remove(CommandLineParameter.NoFileCreation.Description());
                        }
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.InterruptSettingCalibration))
                {
                    // Interrupt settings accept status, disable or enable, tested in that order;
                    // only the first found is taken.
                    if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.DisableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.DisableFeature);
                        Parameters.Remove(CommandLineParameter.DisableFeature.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.EnableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.EnableFeature);
                        Parameters.Remove(CommandLineParameter.EnableFeature.Description());
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.SetAlsLuxThreshold))
                {
                    standardParameters.Add(CommandLineParameter.SetAlsLuxThreshold);
                    Parameters.Remove(CommandLineParameter.SetAlsLuxThreshold.Description());

                    int number;
                    // The threshold is accepted only as the single remaining Int32 token.
                    // [SetAlsLuxThreshold, 200] stores "200". A non-numeric token, or a second
                    // token, is left in the list and reported as UnknownParameter.
                    if ((Parameters.Count == 1) && Int32.TryParse(Parameters[0], out number))
                    {
                        otherParameter = Parameters[0];
                        Parameters.Remove(otherParameter);
                    }
                }
                else if (standardParameters.Contains(CommandLineParameter.GetAlsLuxThreshold))
                {
                    // Reading the threshold takes no value, so any extra token becomes
                    // UnknownParameter.
                    standardParameters.Add(CommandLineParameter.GetAlsLuxThreshold);
                    Parameters.Remove(CommandLineParameter.GetAlsLuxThreshold.Description());
                }
                

                else if (standardParameters.Contains(CommandLineParameter.DynamicScaling))
                {
                    // Dynamic scaling accepts status, disable or enable, checked in that order.
                    if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.GetStatus);
                        Parameters.Remove(CommandLineParameter.GetStatus.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.DisableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.DisableFeature);
                        Parameters.Remove(CommandLineParameter.DisableFeature.Description());
                    }
                    else if (Parameters.Contains(CommandLineParameter.EnableFeature.Description()))
                    {
                        standardParameters.Add(CommandLineParameter.EnableFeature);
                        Parameters.Remove(CommandLineParameter.EnableFeature.Description());
                    }
                }

                // Runs only on the path where at most one type was found, after that type's branch
                // has consumed what it knows.
                if (Parameters.Count != 0)
                    standardParameters.Add(CommandLineParameter.UnknownParameter);
            }

            return standardParameters;
        }
        /// <summary>
        /// Accepts at most one token: status, disable or enable. More than one token gives a single
        /// UnknownParameter. A single unrecognised token is kept and reported at the end, and no
        /// token yields an empty list.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateBookModeParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            // Checked first, so two tokens such as [GetStatus, EnableFeature] are rejected
            // together rather than one being taken and the other reported.
            if (Parameters.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
            {
                standardParameters.Add(CommandLineParameter.GetStatus);
                Parameters.Remove(CommandLineParameter.GetStatus.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.DisableFeature.Description()))
            {
                standardParameters.Add(CommandLineParameter.DisableFeature);
                Parameters.Remove(CommandLineParameter.DisableFeature.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.EnableFeature.Description()))
            {
                standardParameters.Add(CommandLineParameter.EnableFeature);
                Parameters.Remove(CommandLineParameter.EnableFeature.Description());
            }

            // An unrecognised single token, for example a value, reaches this check and appends
            // UnknownParameter.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Same one-token rule and the same three actions as book mode.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateLidDetectionParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            // More than one token is rejected together, before any action is looked up.
            if (Parameters.Count > 1)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else if (Parameters.Contains(CommandLineParameter.GetStatus.Description()))
            {
                standardParameters.Add(CommandLineParameter.GetStatus);
                Parameters.Remove(CommandLineParameter.GetStatus.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.DisableFeature.Description()))
            {
                standardParameters.Add(CommandLineParameter.DisableFeature);
                Parameters.Remove(CommandLineParameter.DisableFeature.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.EnableFeature.Description()))
            {
                standardParameters.Add(CommandLineParameter.EnableFeature);
                Parameters.Remove(CommandLineParameter.EnableFeature.Description());
            }

            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Accepts one action, plus a numeric value for the two set actions that take one, so up to
        /// two tokens are allowed. [SetTransformationAngle, 90] gives SetTransformationAngle with
        /// otherParameter = "90". [GetTransformationAngle, 90] consumes the action but leaves 90,
        /// which appends UnknownParameter.
        /// </summary>
        private static List<CommandLineParameter> ParseCalibrateLidAngleParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            // The count test runs before any action lookup, so three tokens are rejected even if
            // the first two would form a valid action and value.
            if (Parameters.Count > 2)
            {
                standardParameters.Add(CommandLineParameter.UnknownParameter);
                Parameters.Clear();
            }
            else if (Parameters.Contains(CommandLineParameter.GetMainSensorsReference.Description()))
            {
                standardParameters.Add(CommandLineParameter.GetMainSensorsReference);
                Parameters.Remove(CommandLineParameter.GetMainSensorsReference.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.SetMainSensorsInBase.Description()))
            {
                standardParameters.Add(CommandLineParameter.SetMainSensorsInBase);
                Parameters.Remove(CommandLineParameter.SetMainSensorsInBase.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.SetMainSensorsInScreen.Description()))
            {
                standardParameters.Add(CommandLineParameter.SetMainSensorsInScreen);
                Parameters.Remove(CommandLineParameter.SetMainSensorsInScreen.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.GetTransformationAngle.Description()))
            {
                standardParameters.Add(CommandLineParameter.GetTransformationAngle);
                Parameters.Remove(CommandLineParameter.GetTransformationAngle.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.SetTransformationAngle.Description()))
            {
                standardParameters.Add(CommandLineParameter.SetTransformationAngle);
                Parameters.Remove(CommandLineParameter.SetTransformationAngle.Description());

                int number;
                // The angle must be the only token left and parse as Int32. A negative value such
                // as -15 parses and is stored as typed.
                if ((Parameters.Count == 1) && Int32.TryParse(Parameters[0], out number))
                {
                    otherParameter = Parameters[0];
                    Parameters.Remove(otherParameter);
                }
            }
            else if (Parameters.Contains(CommandLineParameter.GetHysteresisValue.Description()))
            {
                standardParameters.Add(CommandLineParameter.GetHysteresisValue);
                Parameters.Remove(CommandLineParameter.GetHysteresisValue.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.SetHysteresisValue.Description()))
            {
                standardParameters.Add(CommandLineParameter.SetHysteresisValue);
                Parameters.Remove(CommandLineParameter.SetHysteresisValue.Description());

                int number;
                // The hysteresis value follows the same rule as the angle: it must be the single
                // remaining token and an Int32.
                if ((Parameters.Count == 1) && Int32.TryParse(Parameters[0], out number))
                {
                    otherParameter = Parameters[0];
                    Parameters.Remove(otherParameter);
                }
            }
            else if (Parameters.Contains(CommandLineParameter.GetCurrentAxisConvention.Description()))
            {
                standardParameters.Add(CommandLineParameter.GetCurrentAxisConvention);
                Parameters.Remove(CommandLineParameter.GetCurrentAxisConvention.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.SetOriginalAxisConvention.Description()))
            {
                standardParameters.Add(CommandLineParameter.SetOriginalAxisConvention);
                Parameters.Remove(CommandLineParameter.SetOriginalAxisConvention.Description());
            }
            else if (Parameters.Contains(CommandLineParameter.SetNewAxisConvention.Description()))
            {
                standardParameters.Add(CommandLineParameter.SetNewAxisConvention);
                Parameters.Remove(CommandLineParameter.SetNewAxisConvention.Description());
            }

            // Two action tokens, or an action with a value it does not take, leave a token behind
            // and append UnknownParameter.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// No ForceCommand handling here: the single remaining token, whatever it is, becomes
        /// otherParameter. Zero or several tokens give UnknownParameter and leave otherParameter
        /// unchanged.
        /// </summary>
        private static List<CommandLineParameter> ParseGenerateUefiUpdateFileParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            // Example: [v] stores v and returns an empty list. [v, w] returns [UnknownParameter]
            // and leaves both tokens in the list.
            if (Parameters.Count == 1)
            {
                otherParameter = Parameters[0];
                Parameters.Remove(otherParameter);
            }
            else
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
        /// <summary>
        /// Reads a group token, physical or HID, then any number of sensor tokens from that group.
        /// Sensors are added in the fixed order checked below rather than in typed order. Without a
        /// group token no sensor is read, and any tokens become UnknownParameter. Example:
        /// [HidSensor, HidCompass, HidGyrometer] returns HidSensor, HidGyrometer, HidCompass.
        /// </summary>
        private static List<CommandLineParameter> ParseHideSensorsParameters(List<String> Parameters)
        {
            List<CommandLineParameter> standardParameters = new List<CommandLineParameter>();

            // Physical is tested first. If both group tokens appear, the HID token and any HID
            // sensor tokens are left over and reported as unknown.
            if (Parameters.Contains(CommandLineParameter.PhysicalSensor.Description()))
            {
                standardParameters.Add(CommandLineParameter.PhysicalSensor);
                Parameters.Remove(CommandLineParameter.PhysicalSensor.Description());

                // Each sensor is tested once. A sensor token given twice leaves one copy, and a
                // sensor token from the other group is never consumed; both end as
                // UnknownParameter.
                if (Parameters.Contains(CommandLineParameter.PrimaryAccelerometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.PrimaryAccelerometer);
                    Parameters.Remove(CommandLineParameter.PrimaryAccelerometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.PrimaryGyrometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.PrimaryGyrometer);
                    Parameters.Remove(CommandLineParameter.PrimaryGyrometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.PrimaryMagnetometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.PrimaryMagnetometer);
                    Parameters.Remove(CommandLineParameter.PrimaryMagnetometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.SecondaryAccelerometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.SecondaryAccelerometer);
                    Parameters.Remove(CommandLineParameter.SecondaryAccelerometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.Barometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.Barometer);
                    Parameters.Remove(CommandLineParameter.Barometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.LightSensor.Description()))
                {
                    standardParameters.Add(CommandLineParameter.LightSensor);
                    Parameters.Remove(CommandLineParameter.LightSensor.Description());
                }
                if (Parameters.Contains(CommandLineParameter.ProximitySensor.Description()))
                {
                    standardParameters.Add(CommandLineParameter.ProximitySensor);
                    Parameters.Remove(CommandLineParameter.ProximitySensor.Description());
                }
            }
            
            else if (Parameters.Contains(CommandLineParameter.HidSensor.Description()))
            {
                standardParameters.Add(CommandLineParameter.HidSensor);
                Parameters.Remove(CommandLineParameter.HidSensor.Description());

                // The HID group mirrors the physical one, with eight HID sensor tokens checked in
                // list order.
                if (Parameters.Contains(CommandLineParameter.HidAccelerometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidAccelerometer);
                    Parameters.Remove(CommandLineParameter.HidAccelerometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.HidGyrometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidGyrometer);
                    Parameters.Remove(CommandLineParameter.HidGyrometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.HidCompass.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidCompass);
                    Parameters.Remove(CommandLineParameter.HidCompass.Description());
                }
                if (Parameters.Contains(CommandLineParameter.HidInclinometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidInclinometer);
                    Parameters.Remove(CommandLineParameter.HidInclinometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.HidOrientationSensor.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidOrientationSensor);
                    Parameters.Remove(CommandLineParameter.HidOrientationSensor.Description());
                }
                if (Parameters.Contains(CommandLineParameter.HidBarometer.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidBarometer);
                    Parameters.Remove(CommandLineParameter.HidBarometer.Description());
                }
                if (Parameters.Contains(CommandLineParameter.HidLightSensor.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidLightSensor);
                    Parameters.Remove(CommandLineParameter.HidLightSensor.Description());
                }
                if (Parameters.Contains(CommandLineParameter.HidProximitySensor.Description()))
                {
                    standardParameters.Add(CommandLineParameter.HidProximitySensor);
                    Parameters.Remove(CommandLineParameter.HidProximitySensor.Description());
                }
            }

            // A group token with no sensor after it passes this check and returns just the group
            // value.
            if (Parameters.Count != 0)
                standardParameters.Add(CommandLineParameter.UnknownParameter);

            return standardParameters;
        }
    }
}
