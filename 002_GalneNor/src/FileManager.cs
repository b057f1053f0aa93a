/*
 * Reads and writes small text calibration files for motion sensors, a barometer and a light
 * sensor, each built from a template list whose first entry is a header line and whose later
 * entries are "KEY = " prefixes. A Create method copies a template, appends a value to each
 * prefix, copies any existing file to a ".bak" beside it and then overwrites the file. The
 * matching Parse method reads all lines, requires the same line count and an exact header, checks
 * that each line starts with its prefix, strips the prefixes and converts the rest with TryParse.
 * Motion sensor methods pick both file name and template by the numeric value of a SensorType_t,
 * so the name lists and template lists must stay in the same order. All state lives in static
 * readonly tables, and file names are relative paths, so files land in the process's current
 * directory; every method reports its outcome as a bool, and some also print to the console.
 */
using JaltaRia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalneNor
{
    /// <summary>
    /// Holds only static members and keeps no state between calls, so Create and Parse calls can
    /// come in any order as long as the file exists before a Parse.
    /// </summary>
    public class FileManager
    {
        #region Constants

        /// <summary>
        /// Indexed by the numeric value of SensorType_t, so the order must match that enum up to
        /// SECONDARY_ACCELEROMETER. The trailing empty name is never reached, because every caller
        /// stops at SECONDARY_ACCELEROMETER.
        /// </summary>
        static readonly List<string> MotionSensorOffsetCalibrationFileNames = new List<string>() { "acc_cal.txt", "gyro_cal.txt", "mag_cal.txt", "sacc_cal.txt", "" };
        /// <summary>
        /// Same sensor-index order as the offset names, with one entry per sensor and no trailing
        /// entry; the sensitivity methods reach only the indexes their PRIMARY_ACCELEROMETER check
        /// allows.
        /// </summary>
        static readonly List<string> SensitivityCalibrationFileNames = new List<string>() { "acc_cal_svty.txt", "gyro_cal_svty.txt", "mag_cal_svty.txt", "sacc_cal_svty.txt" };

        /// <summary>
        /// One template per sensor index: entry 0 is a header that a parsed file must match
        /// exactly, and entries 1 to 3 are the X, Y and Z prefixes the values are appended to. The
        /// fifth, empty list lines up with the empty trailing file name, keeping both lists five
        /// long.
        /// </summary>
        static readonly List<List<string>> MotionSensorOffsetCalibrationFileContents = new List<List<string>>() 
        { 
            new List<string>() { 
                "ACCELEROMETER_CALIBRATION_FILE", 
                "ACCELEROMETER_X_OFFSET = ", 
                "ACCELEROMETER_Y_OFFSET = ", 
                "ACCELEROMETER_Z_OFFSET = "
            }, 
            new List<string>() { 
                "GYROMETER_CALIBRATION_FILE", 
                "GYROMETER_X_OFFSET = ", 
                "GYROMETER_Y_OFFSET = ", 
                "GYROMETER_Z_OFFSET = "
            },
            new List<string>() {
                "MAGNETOMETER_CALIBRATION_FILE", 
                "MAGNETOMETER_X_OFFSET = ", 
                "MAGNETOMETER_Y_OFFSET = ", 
                "MAGNETOMETER_Z_OFFSET = "
            },
            new List<string>() {
                "SECONDARY_ACCELEROMETER_CALIBRATION_FILE", 
                "SECONDARY_ACCELEROMETER_X_OFFSET = ", 
                "SECONDARY_ACCELEROMETER_Y_OFFSET = ", 
                "SECONDARY_ACCELEROMETER_Z_OFFSET = "
            },
            new List<string>()
        };
        /// <summary>
        /// Same layout as the offset templates. Parsing compares these strings character for
        /// character, so a file must use exactly these header and key spellings, including the
        /// magnetometer header text as it stands here.
        /// </summary>
        static readonly List<List<string>> MotionSensorSensitivityFileContents = new List<List<string>>() 
        { 
            new List<string>() { 
                "ACCELEROMETER_SENSITIVITY_FILE", 
                "ACCELEROMETER_X_SENSITIVTY = ", 
                "ACCELEROMETER_Y_SENSITIVTY = ", 
                "ACCELEROMETER_Z_SENSITIVTY = "
            }, 
            new List<string>() { 
                "GYROMETER_SENSITIVTY_FILE", 
                "GYROMETER_X_SENSITIVTY = ", 
                "GYROMETER_Y_SENSITIVTY = ", 
                "GYROMETER_Z_SENSITIVTY = "
            },
            new List<string>() {
                "MAGNETOMETER_CALIBRATION_FILE", 
                "MAGNETOMETER_X_SENSITIVTY = ", 
                "MAGNETOMETER_Y_SENSITIVTY = ", 
                "MAGNETOMETER_Z_SENSITIVTY = "
            },
            new List<string>() {
                "SECONDARY_ACCELEROMETER_SENSITIVITY_FILE", 
                "SECONDARY_ACCELEROMETER_X_SENSITIVTY = ", 
                "SECONDARY_ACCELEROMETER_Y_SENSITIVTY = ", 
                "SECONDARY_ACCELEROMETER_Z_SENSITIVTY = "
            },
            new List<string>()
        };

        static readonly List<string> MotionSensorOrientationCalibrationFileNames = new List<string>() { "acc_cal_orientation.txt", "gyro_cal_orientation.txt", "mag_cal_orientation.txt", "sacc_cal_orientation.txt" };
        /// <summary>
        /// Each orientation file has two lines: the header, and an "LMN:  " prefix with two spaces
        /// followed by a three-character code such as "101".
        /// </summary>
        static readonly List<List<string>> MotionSensorOrientationCalibrationFileContents = new List<List<string>>() 
        { 
            new List<string>() { 
                "ACCELEROMETER_ORIENTATION_CALIBRATION_FILE", 
                "LMN:  "
            }, 
            new List<string>() { 
                "GYROMETER_ORIENTATION_CALIBRATION_FILE", 
                "LMN:  "
            },
            new List<string>() {
                "MAGNETOMETER_ORIENTATION_CALIBRATION_FILE", 
                "LMN:  "
            },
            new List<string>() {
                "SECONDARY_ACCELEROMETER_ORIENTATION_CALIBRATION_FILE", 
                "LMN:  "
            }
        };
        /// <summary>
        /// Maps the three-character code read from an orientation file back to its enum member;
        /// only these eight exact strings are accepted, so "1 0 1" or "101 " with a trailing space
        /// is rejected.
        /// </summary>
        static readonly Dictionary<string, SensorOrientation_t> OrientationConversionDictionary = new Dictionary<string, SensorOrientation_t>() 
        { 
            { "000", SensorOrientation_t.LMN_000 },
            { "001", SensorOrientation_t.LMN_001 },
            { "010", SensorOrientation_t.LMN_010 },
            { "011", SensorOrientation_t.LMN_011 },
            { "100", SensorOrientation_t.LMN_100 },
            { "101", SensorOrientation_t.LMN_101 },
            { "110", SensorOrientation_t.LMN_110 },
            { "111", SensorOrientation_t.LMN_111 }
        };

        /// <summary>
        /// Two templates for the same file share one header but differ in the key. Entry 0,
        /// "CURRENT_OFFSET = ", is written by CreateBarometerOffsetCalibrationFile and read by
        /// ParseBarometerOffsetCalibrationFileUsingOffset; entry 1, "CURRENT_PRESSURE = ", is what
        /// ParseBarometerOffsetCalibrationFileUsingReference expects. A file that passes one parser
        /// fails the other.
        /// </summary>
        static readonly List<List<string>> BarometerOffsetCalibrationFileContents = new List<List<string>>() 
        { 
            new List<string>() { 
                "BAROMETER_ONE_POINT_CALIBRATION_FILE", 
                "CURRENT_OFFSET = "
            },
            new List<string>() { 
                "BAROMETER_ONE_POINT_CALIBRATION_FILE", 
                "CURRENT_PRESSURE = "
            }
        };
        static readonly List<string> BarometerOffsetCalibrationFileNames = new List<string>() { "baro_cal.txt" };

        /// <summary>
        /// Each template has 23 entries: the header, a value line, the point count, then ten
        /// OFFSET/LUX pairs numbered 0 to 9. Entry 0 carries a coefficient and goes with the first
        /// file name; entry 1 carries a lux reference and goes with the second.
        /// </summary>
        static readonly List<List<string>> LightSensorSensitivityCalibrationFileContents = new List<List<string>>() 
        { 
            new List<string>() { 
                "LIGHT_SENSOR_CALIBRATION_FILE", 
                "LIGHT_SENSOR_COEFFICIENT = ", 
                "NUMBER_OF_ALR_POINTS = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_0 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_0 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_1 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_1 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_2 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_2 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_3 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_3 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_4 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_4 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_5 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_5 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_6 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_6 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_7 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_7 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_8 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_8 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_9 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_9 = "
            },
            new List<string>() { 
                "LIGHT_SENSOR_CALIBRATION_FILE", 
                "LIGHT_SENSOR_LUX = ",
                "NUMBER_OF_ALR_POINTS = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_0 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_0 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_1 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_1 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_2 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_2 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_3 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_3 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_4 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_4 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_5 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_5 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_6 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_6 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_7 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_7 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_8 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_8 = ",
                "LIGHT_SENSOR_ALR_CURVE_OFFSET_9 = ",
                "LIGHT_SENSOR_ALR_CURVE_LUX_9 = "
            }
        };
        /// <summary>
        /// Index 0 is the coefficient file written by both
        /// CreateLightSensorSensitivityCalibrationFile overloads; index 1 is read only by
        /// ParseLightSensorSensitivityCalibrationFileUsingReference.
        /// </summary>
        static readonly List<string> LightSensorSensitivityCalibrationFileNames = new List<string>() { "als_cal_coeff.txt", "als_cal_lux.txt" };

        #endregion

        #region Motion sensor calibration files

        /// <summary>
        /// Creates a new accelerometer, gyrometer, magnetometer, or secondary accelerometer XYZ offset file.
        /// 
        /// If the file already exists, a backup copy (.bak) is made and a new file will be generated.
        /// </summary>
        /// <param name="SensorType">
        /// Accelerometer, Gyrometer, Magnetometer, or Secondary accelerometer.
        /// </param>
        /// <param name="Offset">
        /// The new XYZ offset to generate the file from.
        /// </param>
        /// <returns>
        /// Whether or not the file generation was successful.
        /// </returns>
        public static bool CreateMotionSensorOffsetCalibrationFile(SensorType_t SensorType, int[] Offset)
        {
            bool Success = false;
            // Converting the enum yields its underlying number, which indexes the name and
            // template lists directly.
            int SensorIndex = Convert.ToInt32(SensorType);

            // Only indexes up to SECONDARY_ACCELEROMETER have a file name and a template.
            if (SensorIndex <= Convert.ToInt32(SensorType_t.SECONDARY_ACCELEROMETER)
                && (Offset.Length == 3))
            {
                string FileName = MotionSensorOffsetCalibrationFileNames[SensorIndex];
                if (File.Exists(FileName))
                {
                    // A failed backup is only printed; the method still goes on to overwrite the
                    // original, and the third argument lets an older .bak be replaced.
                    try { File.Copy(FileName, FileName + ".bak", true); }
                    catch (Exception e) { Console.WriteLine(e.Message); }
                }

                // The copy matters: appending to the shared static list itself would leave the
                // values in it, and the next call would append a second set after the first.
                List<string> FileContents = new List<string>(MotionSensorOffsetCalibrationFileContents[SensorIndex]);
                // Integers are appended as text, so Offset {12, -5, 0} for the accelerometer gives
                // lines ending "= 12", "= -5" and "= 0".
                FileContents[1] += Offset[0];
                FileContents[2] += Offset[1];
                FileContents[3] += Offset[2];

                // The path constructor creates the file or truncates an existing one; an exception
                // while opening or writing, such as a locked file, escapes the method instead of
                // returning false.
                using (StreamWriter sw = new StreamWriter(FileName))
                {
                    FileContents.ForEach(sw.WriteLine);
                    Success = true;
                }
            }
            // False only when the sensor index is above SECONDARY_ACCELEROMETER or Offset does not
            // hold exactly three values; a null Offset throws at the Length check.
            return Success;
        }

        /// <summary>
        /// Writes the sensitivity file the same way as the offset file, except that each value is
        /// taken as thousandths and written as a decimal, so Sensitivity {1250, 980, 1000} gives
        /// 1.25, 0.98 and 1. The double becomes text under the current culture, as does the
        /// Double.TryParse in ParseMotionSensorSensitivityCalibrationFile.
        /// </summary>
        public static bool CreateAccelerometerSensitivityCalibrationFile(SensorType_t SensorType, uint[] Sensitivity)
        {
            bool Success = false;
            int SensorIndex = Convert.ToInt32(SensorType);

            // Only indexes up to PRIMARY_ACCELEROMETER are accepted here, even though sensitivity
            // names and templates exist for later sensors.
            if (SensorIndex <= Convert.ToInt32(SensorType_t.PRIMARY_ACCELEROMETER)
                && (Sensitivity.Length == 3))
            {
                string FileName = SensitivityCalibrationFileNames[SensorIndex];
                if (File.Exists(FileName))
                {
                    try { File.Copy(FileName, FileName + ".bak", true); }
                    catch (Exception e) { Console.WriteLine(e.Message); }
                }

                List<string> FileContents = new List<string>(MotionSensorSensitivityFileContents[SensorIndex]);
                // Dividing by 1000.0 rather than 1000 keeps the fraction; integer division would
                // turn 1250 into 1.
                FileContents[1] += Sensitivity[0] / 1000.0;
                FileContents[2] += Sensitivity[1] / 1000.0;
                FileContents[3] += Sensitivity[2] / 1000.0;

                using (StreamWriter sw = new StreamWriter(FileName))
                {
                    FileContents.ForEach(sw.WriteLine);
                    Success = true;
                }
            }
            return Success;
        }

        /// <summary>
        /// Fills the caller's three-element array from the offset file. The file must have exactly
        /// four lines, the exact header, and then three lines starting with the X, Y and Z prefixes
        /// in that order.
        /// </summary>
        public static bool ParseMotionSensorOffsetCalibrationFile(SensorType_t SensorType, ref int[] Offset)
        {
            bool Success = false;
            int SensorIndex = Convert.ToInt32(SensorType);

            // Same index and length guard as the Create method; failing it returns false without
            // any console message.
            if (SensorIndex <= Convert.ToInt32(SensorType_t.SECONDARY_ACCELEROMETER)
                && (Offset.Length == 3))
            {
                string FileName = MotionSensorOffsetCalibrationFileNames[SensorIndex];
                if (File.Exists(FileName))
                {
                    // ReadAllLines drops the line endings, so each entry is exactly the written
                    // text, including any trailing spaces.
                    List<string> FileString = File.ReadAllLines(FileName).ToList();
                    List<string> TemplateFileContents = new List<string>(MotionSensorOffsetCalibrationFileContents[SensorIndex]);
                    // The count check also keeps the indexing below in range: a four-entry
                    // template leaves three value lines after the header.
                    if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                    {
                        // Remove deletes by value, but the header is its own first match, so this
                        // drops index 0; afterwards file line i lines up with template prefix i.
                        FileString.Remove(FileString[0]);
                        TemplateFileContents.Remove(TemplateFileContents[0]);
                        if (FileString[0].StartsWith(TemplateFileContents[0])
                            && FileString[1].StartsWith(TemplateFileContents[1])
                            && FileString[2].StartsWith(TemplateFileContents[2]))
                        {
                            // Each line's position is found with IndexOf and its template prefix
                            // is cut off, so "GYROMETER_Y_OFFSET = -7" becomes "-7".
                            FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();
                            // Int32.TryParse accepts surrounding spaces and a sign. The && chain
                            // stops at the first bad value, so earlier elements of Offset may
                            // already hold new numbers, the failing one is set to 0 and later ones
                            // keep their old values.
                            Success = (Int32.TryParse(FileString[0], out Offset[0]) && Int32.TryParse(FileString[1], out Offset[1]) && Int32.TryParse(FileString[2], out Offset[2]));
                        }
                    }
                    // Printed for any structural or numeric failure once the file exists; a
                    // missing file gets its own message instead.
                    if (!Success) { Console.WriteLine("There was an error parsing the calibration file."); }
                }
                else { Console.WriteLine("The calibration file is not present."); }
            }
            return Success;
        }

        /// <summary>
        /// Reads back the thousandths written by CreateAccelerometerSensitivityCalibrationFile,
        /// using the same structure checks as the offset parser.
        /// </summary>
        public static bool ParseMotionSensorSensitivityCalibrationFile(SensorType_t SensorType, ref uint[] Sensitivity)
        {
            bool Success = false;
            int SensorIndex = Convert.ToInt32(SensorType);

            // Same PRIMARY_ACCELEROMETER limit as the sensitivity Create method, so both reach the
            // same files.
            if (SensorIndex <= Convert.ToInt32(SensorType_t.PRIMARY_ACCELEROMETER)
                && (Sensitivity.Length == 3))
            {
                string FileName = SensitivityCalibrationFileNames[SensorIndex];
                if (File.Exists(FileName))
                {
                    List<string> FileString = File.ReadAllLines(FileName).ToList();
                    List<string> TemplateFileContents = new List<string>(MotionSensorSensitivityFileContents[SensorIndex]);
                    if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                    {
                        FileString.Remove(FileString[0]);
                        TemplateFileContents.Remove(TemplateFileContents[0]);
                        if (FileString[0].StartsWith(TemplateFileContents[0])
                            && FileString[1].StartsWith(TemplateFileContents[1])
                            && FileString[2].StartsWith(TemplateFileContents[2]))
                        {
                            FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();
                            // A value is scaled back to thousandths, so "1.25" becomes "1250" and
                            // then 1250. Text that is no number, a result with a fractional
                            // thousandth, such as "1.2345" giving "1234.5", or a negative result
                            // fails the parse.
                            double SensitivityX, SensitivityY, SensitivityZ;
                            Success = (Double.TryParse(FileString[0], out SensitivityX) && Double.TryParse(FileString[1], out SensitivityY) && Double.TryParse(FileString[2], out SensitivityZ)
                                && UInt32.TryParse(Convert.ToString(SensitivityX*1000), out Sensitivity[0]) && UInt32.TryParse(Convert.ToString(SensitivityY*1000), out Sensitivity[1]) && UInt32.TryParse(Convert.ToString(SensitivityZ*1000), out Sensitivity[2]));
                        }
                    }
                    if (!Success) { Console.WriteLine("There was an error parsing the calibration file."); }
                }
                else { Console.WriteLine("The calibration file is not present."); }
            }
            return Success;
        }

        /// <summary>
        /// Writes a two-line orientation file; there is no array to check here, so only the sensor
        /// index guards the write.
        /// </summary>
        public static bool CreateMotionSensorOrientationCalibrationFile(SensorType_t SensorType, SensorOrientation_t Orientation)
        {
            bool Success = false;
            int SensorIndex = Convert.ToInt32(SensorType);

            if (SensorIndex <= Convert.ToInt32(SensorType_t.SECONDARY_ACCELEROMETER))
            {
                string FileName = MotionSensorOrientationCalibrationFileNames[SensorIndex];
                if (File.Exists(FileName))
                {
                    try { File.Copy(FileName, FileName + ".bak", true); }
                    catch (Exception e) { Console.WriteLine(e.Message); }
                }

                List<string> FileContents = new List<string>(MotionSensorOrientationCalibrationFileContents[SensorIndex]);
                // Writes the last three characters of the enum member's name, so LMN_101 writes
                // "101".
                FileContents[1] += Orientation.ToString().Substring(Orientation.ToString().Length-3);

                // For LMN_101 the file holds the header and then "LMN:  101"; overwrite and
                // exception behaviour match the offset file.
                using (StreamWriter sw = new StreamWriter(FileName))
                {
                    FileContents.ForEach(sw.WriteLine);
                    Success = true;
                }
            }
            return Success;
        }

        /// <summary>
        /// Reads the code after the "LMN:  " prefix and looks it up in
        /// OrientationConversionDictionary; Orientation is left untouched unless the lookup
        /// succeeds.
        /// </summary>
        public static bool ParseMotionSensorOrientationCalibrationFile(SensorType_t SensorType, ref SensorOrientation_t Orientation)
        {
            bool Success = false;
            int SensorIndex = Convert.ToInt32(SensorType);

            if (SensorIndex <= Convert.ToInt32(SensorType_t.SECONDARY_ACCELEROMETER))
            {
                string FileName = MotionSensorOrientationCalibrationFileNames[SensorIndex];
                if (File.Exists(FileName))
                {
                    List<string> FileString = File.ReadAllLines(FileName).ToList();
                    List<string> TemplateFileContents = new List<string>(MotionSensorOrientationCalibrationFileContents[SensorIndex]);
                    // A valid file has exactly two lines, matching the two-entry template.
                    if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                    {
                        FileString.Remove(FileString[0]);
                        TemplateFileContents.Remove(TemplateFileContents[0]);
                        // The prefix includes both spaces, so "LMN: 101" with a single space fails
                        // here.
                        if (FileString[0].StartsWith(TemplateFileContents[0]))
                        {
                            // Strips the prefix, leaving for example "101" for the lookup.
                            FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();
                            Success = OrientationConversionDictionary.ContainsKey(FileString[0]);
                            if (Success) { Orientation = OrientationConversionDictionary[FileString[0]]; }
                        }
                    }
                    if (!Success) { Console.WriteLine("There was an error parsing the calibration file."); }
                }
                else { Console.WriteLine("The calibration file is not present."); }
            }
            return Success;
        }

        #endregion

        #region Barometer calibration files

        /// <summary>
        /// Writes the barometer file with the "CURRENT_OFFSET = " key. There is no input to reject,
        /// so it returns true whenever the write finishes and throws otherwise.
        /// </summary>
        public static bool CreateBarometerOffsetCalibrationFile(int Offset)
        {
            bool Success = false;
            string FileName = BarometerOffsetCalibrationFileNames[0];
            if (File.Exists(FileName))
            {
                try { File.Copy(FileName, FileName + ".bak", true); }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }

            List<string> FileContents = new List<string>(BarometerOffsetCalibrationFileContents[0]);
            // An Offset of -12 gives "CURRENT_OFFSET = -12".
            FileContents[1] += Offset;

            using (StreamWriter sw = new StreamWriter(FileName))
            {
                FileContents.ForEach(sw.WriteLine);
                Success = true;
            }
            return Success;
        }

        /// <summary>
        /// Reads the value written by CreateBarometerOffsetCalibrationFile and, unlike the motion
        /// parsers, prints nothing. Offset keeps its value when the file is missing or malformed,
        /// but becomes 0 when the key line is right and the number fails to parse, because TryParse
        /// always assigns its out argument.
        /// </summary>
        public static bool ParseBarometerOffsetCalibrationFileUsingOffset(ref int Offset)
        {
            bool Success = false;
            string FileName = BarometerOffsetCalibrationFileNames[0];
            if (File.Exists(FileName))
            {
                List<string> FileString = File.ReadAllLines(FileName).ToList();
                List<string> TemplateFileContents = new List<string>(BarometerOffsetCalibrationFileContents[0]);
                if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                {
                    FileString.Remove(FileString[0]);
                    TemplateFileContents.Remove(TemplateFileContents[0]);
                    if (FileString[0].StartsWith(TemplateFileContents[0]))
                    {
                        FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();
                        Success = Int32.TryParse(FileString[0], out Offset);
                    }
                }
            }
            return Success;
        }

        /// <summary>
        /// Checks the same file against the "CURRENT_PRESSURE = " template, so it accepts a file
        /// whose second line carries that key and rejects one written by
        /// CreateBarometerOffsetCalibrationFile. The value is parsed as a double under the current
        /// culture, and Reference becomes 0 if that parse fails.
        /// </summary>
        public static bool ParseBarometerOffsetCalibrationFileUsingReference(ref double Reference)
        {
            bool Success = false;
            string FileName = BarometerOffsetCalibrationFileNames[0];
            if (File.Exists(FileName))
            {
                List<string> FileString = File.ReadAllLines(FileName).ToList();
                List<string> TemplateFileContents = new List<string>(BarometerOffsetCalibrationFileContents[1]);
                if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                {
                    FileString.Remove(FileString[0]);
                    TemplateFileContents.Remove(TemplateFileContents[0]);
                    if (FileString[0].StartsWith(TemplateFileContents[0]))
                    {
                        FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();
                        Success = Double.TryParse(FileString[0], out Reference);
                    }
                }
            }
            return Success;
        }

        #endregion

        #region Light sensor calibration files

        /// <summary>
        /// Writes the coefficient file from one coefficient and a curve of at least ten rows and
        /// two columns; column 0 fills the OFFSET lines and column 1 the LUX lines. A smaller array
        /// throws IndexOutOfRangeException partway through, after any backup but before the file is
        /// opened.
        /// </summary>
        public static bool CreateLightSensorSensitivityCalibrationFile(double Sensitivity, UInt16[,] AlrCurve)
        {
            bool Success = false;
            string FileName = LightSensorSensitivityCalibrationFileNames[0];
            if (File.Exists(FileName))
            {
                try { File.Copy(FileName, FileName + ".bak", true); }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }

            List<string> FileContents = new List<string>(LightSensorSensitivityCalibrationFileContents[0]);
            // Rounded to three decimals, so 1.23456 is written as 1.235.
            FileContents[1] += Math.Round(Sensitivity, 3);
            // The point count is always written as 10, so the parsers read all ten pairs back and
            // pad none.
            FileContents[2] += 10;
            FileContents[3] += AlrCurve[0, 0];
            FileContents[4] += AlrCurve[0, 1];
            FileContents[5] += AlrCurve[1, 0];
            FileContents[6] += AlrCurve[1, 1];
            FileContents[7] += AlrCurve[2, 0];
            FileContents[8] += AlrCurve[2, 1];
            FileContents[9] += AlrCurve[3, 0];
            FileContents[10] += AlrCurve[3, 1];
            FileContents[11] += AlrCurve[4, 0];
            FileContents[12] += AlrCurve[4, 1];
            FileContents[13] += AlrCurve[5, 0];
            FileContents[14] += AlrCurve[5, 1];
            FileContents[15] += AlrCurve[6, 0];
            FileContents[16] += AlrCurve[6, 1];
            FileContents[17] += AlrCurve[7, 0];
            FileContents[18] += AlrCurve[7, 1];
            FileContents[19] += AlrCurve[8, 0];
            FileContents[20] += AlrCurve[8, 1];
            FileContents[21] += AlrCurve[9, 0];
            FileContents[22] += AlrCurve[9, 1];

            using (StreamWriter sw = new StreamWriter(FileName))
            {
                FileContents.ForEach(sw.WriteLine);
                Success = true;
            }
            return Success;
        }

        /// <summary>
        /// Writes the same file as the single-coefficient overload, but Sensitivity must hold at
        /// least two values; the second goes onto the coefficient line after a comma.
        /// </summary>
        public static bool CreateLightSensorSensitivityCalibrationFile(double[] Sensitivity, UInt16[,] AlrCurve)
        {
            bool Success = false;
            string FileName = LightSensorSensitivityCalibrationFileNames[0];
            if (File.Exists(FileName))
            {
                try { File.Copy(FileName, FileName + ".bak", true); }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }

            List<string> FileContents = new List<string>(LightSensorSensitivityCalibrationFileContents[0]);
            FileContents[1] += Math.Round(Sensitivity[0], 3);
            // For {1.23456, 0.5} the line becomes "LIGHT_SENSOR_COEFFICIENT = 1.235,
            // LIGHT_SENSOR_CURRENT_COEFFICIENT = 0.5", which the double[] parse overload splits
            // apart again; the overload taking one double cannot read it.
            FileContents[1] += ", LIGHT_SENSOR_CURRENT_COEFFICIENT = " + Math.Round(Sensitivity[1], 3);
            FileContents[2] += 10;
            FileContents[3] += AlrCurve[0, 0];
            FileContents[4] += AlrCurve[0, 1];
            FileContents[5] += AlrCurve[1, 0];
            FileContents[6] += AlrCurve[1, 1];
            FileContents[7] += AlrCurve[2, 0];
            FileContents[8] += AlrCurve[2, 1];
            FileContents[9] += AlrCurve[3, 0];
            FileContents[10] += AlrCurve[3, 1];
            FileContents[11] += AlrCurve[4, 0];
            FileContents[12] += AlrCurve[4, 1];
            FileContents[13] += AlrCurve[5, 0];
            FileContents[14] += AlrCurve[5, 1];
            FileContents[15] += AlrCurve[6, 0];
            FileContents[16] += AlrCurve[6, 1];
            FileContents[17] += AlrCurve[7, 0];
            FileContents[18] += AlrCurve[7, 1];
            FileContents[19] += AlrCurve[8, 0];
            FileContents[20] += AlrCurve[8, 1];
            FileContents[21] += AlrCurve[9, 0];
            FileContents[22] += AlrCurve[9, 1];

            using (StreamWriter sw = new StreamWriter(FileName))
            {
                FileContents.ForEach(sw.WriteLine);
                Success = true;
            }
            return Success;
        }

        /// <summary>
        /// Reads the coefficient file into Sensitivity and into AlrCurve, which needs at least ten
        /// rows and two columns. It accepts both the one-coefficient line and the two-coefficient
        /// form, and Sensitivity needs two elements only for the latter.
        /// </summary>
        public static bool ParseLightSensorSensitivityCalibrationFileUsingSensitivity(ref double[] Sensitivity, ref UInt16[,] AlrCurve)
        {
            bool Success = false;
            string FileName = LightSensorSensitivityCalibrationFileNames[0];
            if (File.Exists(FileName))
            {
                List<string> FileString = File.ReadAllLines(FileName).ToList();
                List<string> TemplateFileContents = new List<string>(LightSensorSensitivityCalibrationFileContents[0]);
                if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                {
                    FileString.Remove(FileString[0]);
                    TemplateFileContents.Remove(TemplateFileContents[0]);
                    // Every line after the header must start with the key at its position,
                    // including curve lines beyond the stated point count.
                    if (FileString.All(x => x.StartsWith(TemplateFileContents[FileString.IndexOf(x)])))
                    {
                        FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();

                        string CalibrationType = null;
                        char[] Spliters = new char[] { '=', ',', '\t' };
                        // Splitting on '=', ',' and tab turns "1.235,
                        // LIGHT_SENSOR_CURRENT_COEFFICIENT = 0.5" into "1.235", "
                        // LIGHT_SENSOR_CURRENT_COEFFICIENT " and " 0.5"; parts 0 and 2 hold the
                        // two coefficients.
                        string[] SplitFileString = FileString[0].Split(Spliters);
                        if (FileString[0].ToUpper().Contains("LIGHT_SENSOR_CURRENT_COEFFICIENT"))
                        {
                            // With that line the final character "5" parses, Sensitivity[1]
                            // briefly holds 5 and the text is cut to "1", which lets the check
                            // below pass; both coefficients are then replaced from the split
                            // parts.
                            CalibrationType = FileString[0].Substring(FileString[0].Length - 1);
                            if (Double.TryParse(CalibrationType, out Sensitivity[1]))
                            { FileString[0] = FileString[0].Substring(0, 1); }
                        }
                        if (Double.TryParse(FileString[0], out Sensitivity[0]))
                        {
                            // The value from the split replaces the one just parsed; for a plain
                            // "1.235" both are the same.
                            Sensitivity[0] = Convert.ToDouble(SplitFileString[0]);
                            // A line with one coefficient splits into one part and leaves the
                            // second coefficient as it was.
                            if (SplitFileString.Length > 2)
                            {
                                Sensitivity[1] = Convert.ToDouble(SplitFileString[2]);
                            }
                            // The 10 is always replaced, since TryParse assigns its out argument
                            // whether or not it succeeds.
                            int NumberOfAlrPoints = 10;
                            if (Int32.TryParse(FileString[1], out NumberOfAlrPoints))
                            {
                                Success = true;
                                // Dropping the coefficient and count lines leaves the twenty curve
                                // values, so pair k sits at indexes 2k and 2k+1.
                                FileString.RemoveAt(0); FileString.RemoveAt(0);
                                // Reads the first NumberOfAlrPoints pairs into rows 0 onward. A
                                // bad pair clears Success, but the loop keeps going, so later rows
                                // are still overwritten. Counts from 1 to 10 keep every index in
                                // range, and each value must lie from 0 to 65535 to parse as
                                // UInt16.
                                for (int i = 0; i < (NumberOfAlrPoints * 2); i += 2)
                                {
                                    if (!(UInt16.TryParse(FileString[i], out AlrCurve[i / 2, 0])
                                        && UInt16.TryParse(FileString[i + 1], out AlrCurve[i / 2, 1])))
                                    { Success = false; }
                                }
                                if (Success)
                                {
                                    // Pads the unused rows with the last parsed row: for a count
                                    // of 7, rows 7, 8 and 9 become copies of row 6. Values in the
                                    // file beyond the count are never parsed.
                                    for (int i = (NumberOfAlrPoints * 2); i < (10 * 2); i += 2)
                                    {
                                        AlrCurve[i / 2, 0] = AlrCurve[NumberOfAlrPoints - 1, 0];
                                        AlrCurve[i / 2, 1] = AlrCurve[NumberOfAlrPoints - 1, 1];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Success;
        }

        /// <summary>
        /// Same as the double[] overload for a file with a single coefficient. A two-coefficient
        /// line fails the Double.TryParse, so this overload returns false for files written by the
        /// double[] Create overload.
        /// </summary>
        public static bool ParseLightSensorSensitivityCalibrationFileUsingSensitivity(ref double Sensitivity, ref UInt16[,] AlrCurve)
        {
            bool Success = false;
            string FileName = LightSensorSensitivityCalibrationFileNames[0];
            if (File.Exists(FileName))
            {
                List<string> FileString = File.ReadAllLines(FileName).ToList();
                List<string> TemplateFileContents = new List<string>(LightSensorSensitivityCalibrationFileContents[0]);
                if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                {
                    FileString.Remove(FileString[0]);
                    TemplateFileContents.Remove(TemplateFileContents[0]);
                    if (FileString.All(x => x.StartsWith(TemplateFileContents[FileString.IndexOf(x)])))
                    {
                        FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();
                        // Sensitivity is set to 0 if this parse fails, even though the method then
                        // returns false.
                        if (Double.TryParse(FileString[0], out Sensitivity))
                        {
                            int NumberOfAlrPoints = 10;
                            // Point count, curve reading and padding work exactly as in the
                            // double[] overload.
                            if (Int32.TryParse(FileString[1], out NumberOfAlrPoints))
                            {
                                Success = true;
                                FileString.RemoveAt(0); FileString.RemoveAt(0);
                                for (int i = 0; i < (NumberOfAlrPoints * 2); i += 2)
                                {
                                    if (!(UInt16.TryParse(FileString[i], out AlrCurve[i / 2, 0])
                                        && UInt16.TryParse(FileString[i + 1], out AlrCurve[i / 2, 1])))
                                    { Success = false; }
                                }
                                if (Success)
                                {
                                    for (int i = (NumberOfAlrPoints * 2); i < (10 * 2); i += 2)
                                    {
                                        AlrCurve[i / 2, 0] = AlrCurve[NumberOfAlrPoints - 1, 0];
                                        AlrCurve[i / 2, 1] = AlrCurve[NumberOfAlrPoints - 1, 1];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Success;
        }

        /// <summary>
        /// Reads the second light sensor file, whose value line is "LIGHT_SENSOR_LUX = " followed
        /// by an integer; no Create method in this class writes that file. Curve handling matches
        /// the two coefficient parsers.
        /// </summary>
        public static bool ParseLightSensorSensitivityCalibrationFileUsingReference(ref int Reference, ref UInt16[,] AlrCurve)
        {
            bool Success = false;
            string FileName = LightSensorSensitivityCalibrationFileNames[1]; // Notice FileName is different from parsing by Sensitivity function
            if (File.Exists(FileName))
            {
                List<string> FileString = File.ReadAllLines(FileName).ToList();
                List<string> TemplateFileContents = new List<string>(LightSensorSensitivityCalibrationFileContents[1]);
                if ((FileString.Count == TemplateFileContents.Count) && FileString[0].Equals(TemplateFileContents[0]))
                {
                    FileString.Remove(FileString[0]);
                    TemplateFileContents.Remove(TemplateFileContents[0]);
                    if (FileString.All(x => x.StartsWith(TemplateFileContents[FileString.IndexOf(x)])))
                    {
                        FileString = FileString.Select(s => s.Substring(TemplateFileContents[FileString.IndexOf(s)].Length)).ToList();
                        // Reference must be a whole number; "250.5" fails and sets Reference to 0.
                        if (Int32.TryParse(FileString[0], out Reference))
                        {
                            int NumberOfAlrPoints = 10;
                            if (Int32.TryParse(FileString[1], out NumberOfAlrPoints))
                            {
                                Success = true;
                                FileString.RemoveAt(0); FileString.RemoveAt(0);
                                for (int i = 0; i < (NumberOfAlrPoints * 2); i += 2)
                                {
                                    if (!(UInt16.TryParse(FileString[i], out AlrCurve[i / 2, 0])
                                        && UInt16.TryParse(FileString[i + 1], out AlrCurve[i / 2, 1])))
                                    { Success = false; }
                                }
                                if (Success)
                                {
                                    // The row at NumberOfAlrPoints - 1 fills every row after it up
                                    // to row 9, as in the other parsers.
                                    for (int i = (NumberOfAlrPoints * 2); i < (10 * 2); i += 2)
                                    {
                                        AlrCurve[i / 2, 0] = AlrCurve[NumberOfAlrPoints - 1, 0];
                                        AlrCurve[i / 2, 1] = AlrCurve[NumberOfAlrPoints - 1, 1];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Success;
        }

        #endregion
    }
}
