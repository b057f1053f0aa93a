/*
 * Runs the tool's magnetometer, barometer and light-sensor calibration commands against hubs made
 * by Tool, and checks exit codes, printed values and the calibration files written or read in the
 * tool's directory. Each test opens a Tool in a using block, edits files through its indexer and
 * sometimes replaces tool.Hub between runs. Exit code 0 is expected on success and 9 when a
 * calibration file is refused.
 */
using System.Linq;
using Xunit;

namespace GalneNor.Tests
{
    public class MagnetometerTests
    {
        [Fact]
        public void NoiseThenXyThenZCalibration()
        {
            // The ranges and offsets expected below hold only for the hub built from this line.
            using (var tool = new Tool(Tool.HubWith("+set 67-22 05 00 00 00 06 00 00 00 37 00 00 00 00 00 00 00")))
            {
                var run = tool.Run("/mag_cal", "-auto", "-fast");
                Assert.Equal(0, run.Code);
                Assert.Matches(@"X_RANGE:\s+220\n", run.Output);
                Assert.Matches(@"Y_RANGE:\s+220\n", run.Output);
                Assert.Matches(@"Z_RANGE:\s+40\n", run.Output);

                // The output is cut at "Calibrating XY" and then at "Calibrating Z", so the Z
                // offset 55 checked here comes from the XY step, not the final 280 that is written
                // to mag_cal.txt and read back with -no_file.
                string xy = run.Output.Substring(run.Output.IndexOf("Calibrating XY"));
                Assert.Matches(@"X-Offset:\s+10 ", xy);
                Assert.Matches(@"Y-Offset:\s+30 ", xy);
                Assert.Matches(@"Z-Offset:\s+55 ", xy.Substring(0, xy.IndexOf("Calibrating Z")));
                Assert.Equal("MAGNETOMETER_CALIBRATION_FILE\nMAGNETOMETER_X_OFFSET = 10\nMAGNETOMETER_Y_OFFSET = 30\nMAGNETOMETER_Z_OFFSET = 280\n", tool["mag_cal.txt"]);
                Assert.Matches(@"Z-Offset:\s+280 ", tool.Run("/mag_cal", "-get", "-no_file").Output);
            }
        }

        [Fact]
        public void ClearSetAndStatus()
        {
            using (var tool = new Tool())
            {
                // Clearing is expected to make -getstatus report False, and -set from the file is
                // expected to make it True again.
                Assert.Equal(0, tool.Run("/mag_cal", "-clear").Code);
                Assert.Contains("Calibration Status: False", tool.Run("/mag_cal", "-getstatus").Output);
                tool["mag_cal.txt"] = "MAGNETOMETER_CALIBRATION_FILE\nMAGNETOMETER_X_OFFSET = -40\nMAGNETOMETER_Y_OFFSET = 0\nMAGNETOMETER_Z_OFFSET = 0\n";
                Assert.Equal(0, tool.Run("/mag_cal", "-set").Code);
                Assert.Contains("Calibration Status: True", tool.Run("/mag_cal", "-getstatus").Output);
            }
        }
    }

    public class BarometerTests
    {
        [Fact]
        public void OffsetIsSetFromOffsetOrReferenceAndGot()
        {
            using (var tool = new Tool())
            {
                // The file's offset 2048000 is expected to print as 0.5uBar.
                tool["baro_cal.txt"] = "BAROMETER_ONE_POINT_CALIBRATION_FILE\nCURRENT_OFFSET = 2048000\n";
                var run = tool.Run("/baro_cal", "-set");
                Assert.Equal(0, run.Code);
                Assert.Contains("Current Offset = 0.5uBar", run.Output);

                // The file is emptied before -get to show that -get rewrites it from the hub, both
                // the header and the offset line.
                tool["baro_cal.txt"] = "";
                Assert.Contains("Current Offset = 0.5uBar", tool.Run("/baro_cal", "-get").Output);
                Assert.Equal("BAROMETER_ONE_POINT_CALIBRATION_FILE\nCURRENT_OFFSET = 2048000\n", tool["baro_cal.txt"]);

                // With this hub, a CURRENT_PRESSURE reference of 1 is expected to give the offset
                // 55460, which -get then writes to the file.
                tool.Hub = Tool.HubWith("-output 4", "+output 4 4151456 2500", "+output 4 4151466 2500");
                tool["baro_cal.txt"] = "BAROMETER_ONE_POINT_CALIBRATION_FILE\nCURRENT_PRESSURE = 1\n";
                Assert.Equal(0, tool.Run("/baro_cal", "-set").Code);
                Assert.Equal(0, tool.Run("/baro_cal", "-get").Code);
                Assert.Contains("CURRENT_OFFSET = 55460", tool["baro_cal.txt"]);

                // A file with only the header, with neither an offset nor a pressure line, is
                // refused with 9.
                tool["baro_cal.txt"] = "BAROMETER_ONE_POINT_CALIBRATION_FILE\n";
                Assert.Equal(9, tool.Run("/baro_cal", "-set").Code);
            }
        }
    }

    public class LightSensorTests
    {
        /// <summary>
        /// Builds a light-sensor file: the header, one value line, NUMBER_OF_ALR_POINTS = 10, then
        /// ten offset/lux pairs with offset 10+i and lux 100*i+5. Point 9 is therefore 19 and 905.
        /// </summary>
        private static string CalibrationFile(string header, string value)
        {
            return string.Join("\n", new[] { header, value, "NUMBER_OF_ALR_POINTS = 10" }
                .Concat(Enumerable.Range(0, 10).SelectMany(i => new[] { "LIGHT_SENSOR_ALR_CURVE_OFFSET_" + i + " = " + (10 + i), "LIGHT_SENSOR_ALR_CURVE_LUX_" + i + " = " + (100 * i + 5) }))) + "\n";
        }

        [Fact]
        public void SensitivityAndCurveAreSetAndGot()
        {
            using (var tool = new Tool())
            {
                tool["als_cal_coeff.txt"] = CalibrationFile("LIGHT_SENSOR_CALIBRATION_FILE", "LIGHT_SENSOR_COEFFICIENT = 1.25");
                Assert.Equal(0, tool.Run("/als_cal", "-sensitivity", "-set").Code);

                // The file is emptied, so the -get output and the rewritten file must both come
                // from the hub and equal what was set.
                tool["als_cal_coeff.txt"] = "";
                var run = tool.Run("/als_cal", "-sensitivity", "-get");
                Assert.Equal(0, run.Code);
                Assert.Contains("LIGHT_SENSOR_COEFFICIENT = 1.25", run.Output);
                Assert.Contains("LIGHT_SENSOR_ALR_CURVE_LUX_9 = 905", run.Output);
                Assert.Equal(CalibrationFile("LIGHT_SENSOR_CALIBRATION_FILE", "LIGHT_SENSOR_COEFFICIENT = 1.25"), tool["als_cal_coeff.txt"]);
            }
        }

        [Fact]
        public void SensitivityFromReferenceLuxAndBadHeader()
        {
            // With this hub, a reference of 500 lux is expected to give the coefficient 2.083.
            using (var tool = new Tool(Tool.HubWith("-output 5", "+output 5 200 300 150 700", "+output 5 300 300 150 700")))
            {
                tool["als_cal_lux.txt"] = CalibrationFile("LIGHT_SENSOR_CALIBRATION_FILE", "LIGHT_SENSOR_LUX = 500");
                var run = tool.Run("/als_cal", "-sensitivity", "-set");
                Assert.Equal(0, run.Code);
                Assert.Contains("LIGHT_SENSOR_COEFFICIENT = 2.083", run.Output);

                string hub = tool.Hub;
                // Deleting als_cal_lux.txt leaves only the coefficient file, whose header lacks
                // _FILE. The run must fail with 9 and leave the hub exactly as it was.
                System.IO.File.Delete(System.IO.Path.Combine(tool.Dir, "als_cal_lux.txt"));
                tool["als_cal_coeff.txt"] = CalibrationFile("LIGHT_SENSOR_CALIBRATION", "LIGHT_SENSOR_COEFFICIENT = 3");
                run = tool.Run("/als_cal", "-sensitivity", "-set");
                Assert.Equal(9, run.Code);
                Assert.Contains("The command was not executed successfully", run.Output);
                Assert.Equal(hub, tool.Hub);
            }
        }
    }

    public class LightSensorRgbTests
    {
        [Fact]
        public void RgbReadingsAndCoefficientsFromFile()
        {
            using (var tool = new Tool())
            {
                tool["cm3323_calibration.txt"] = "MINIMUM_JUDGEMENT = 0.5\nMAXIMUM_JUDGEMENT = 2.5\nCOEFFICIENT_0 = 1.25\nCOEFFICIENT_1 = 0.75\nEXPONENT_0 = 1.5\nEXPONENT_1 = -0.5\n";
                var run = tool.Run("/als_cal", "-rgb");
                Assert.Equal(0, run.Code);
                // Reading number 9 with R 200, G 300, B 150 and W 700 is expected from the default
                // hub.
                Assert.Contains("Reading Number 9\nR: 200\nG: 300\nB: 150\nW: 700", run.Output);

                // With the file deleted, the second run is still expected to print the judgement
                // and exponent values that the first run read from it.
                System.IO.File.Delete(System.IO.Path.Combine(tool.Dir, "cm3323_calibration.txt"));
                run = tool.Run("/als_cal", "-rgb");
                Assert.Contains("Maximum judgement = 2.5", run.Output);
                Assert.Contains("Exponent 1 = -0.5", run.Output);
            }
        }
    }
}
