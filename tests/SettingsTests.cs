/*
 * Drives the built program through Tool, with one fresh temporary directory and example hub per
 * test, setting a value with one command and reading it back with another. Each Run starts a new
 * process, so a value that reads back correctly must have been kept between runs in the hub file
 * or the working directory. The helper Say fails the test on any nonzero exit code before the
 * output is checked. Only the last test calls Run directly, so that it can see a failure code.
 */
using Xunit;

namespace GalneNor.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Asserts exit code 0 before returning standard output, so a test built on it cannot pass
        /// on a run that printed the right text but failed.
        /// </summary>
        private static string Say(Tool tool, params string[] args)
        {
            var run = tool.Run(args);
            Assert.Equal(0, run.Code);
            return run.Output;
        }

        [Fact]
        public void AngleCalibrationKeepsReferenceAngleHysteresisAndConvention()
        {
            using (var tool = new Tool())
            {
                // The screen and base references are set in turn, so the second read proves that
                // the first setting was overwritten rather than left in place.
                Say(tool, "/angle_cal", "-set_reference_screen");
                Assert.Contains("present in the screen", Say(tool, "/angle_cal", "-get_reference"));
                Say(tool, "/angle_cal", "-set_reference_base");
                Assert.Contains("present in the base", Say(tool, "/angle_cal", "-get_reference"));

                Say(tool, "/angle_cal", "-set_angle", "30");
                Assert.Contains("Current angle for detection is: 30", Say(tool, "/angle_cal", "-get_angle"));
                Say(tool, "/angle_cal", "-set_hysteresis", "5");
                Assert.Contains("Current hysteresis for detection is: 5", Say(tool, "/angle_cal", "-get_hysteresis"));

                Say(tool, "/angle_cal", "-original_convention");
                Assert.Contains("according to the original white paper", Say(tool, "/angle_cal", "-get_convention"));
                Say(tool, "/angle_cal", "-new_convention");
                Assert.Contains("according to the new", Say(tool, "/angle_cal", "-get_convention"));
            }
        }

        [Fact]
        public void LidDetectionAndBookModeAreEnabledAndDisabled()
        {
            using (var tool = new Tool())
            {
                // The two switches are set to opposite states and then swapped, so each status
                // check would catch one command's state leaking into the other's.
                Say(tool, "/lid_detect", "-enable");
                Say(tool, "/bookmode", "-disable");
                Assert.Contains("Lid detection status: enabled", Say(tool, "/lid_detect", "-getstatus"));
                Assert.Contains("BookMode status: disabled", Say(tool, "/bookmode", "-getstatus"));

                Say(tool, "/lid_detect", "-disable");
                Say(tool, "/bookmode", "-enable");
                Assert.Contains("Lid detection status: disabled", Say(tool, "/lid_detect", "-getstatus"));
                Assert.Contains("BookMode status: enabled", Say(tool, "/bookmode", "-getstatus"));
            }
        }

        [Fact]
        public void GyrometerFilterAndClamp()
        {
            using (var tool = new Tool())
            {
                Say(tool, "/gyro_cal", "-lpf", "-enable");
                Assert.Contains("Gyrometer LPF status: enabled", Say(tool, "/gyro_cal", "-lpf", "-getstatus"));
                Say(tool, "/gyro_cal", "-lpf", "-disable");
                Assert.Contains("Gyrometer LPF status: disabled", Say(tool, "/gyro_cal", "-lpf", "-getstatus"));

                // The clamp value is the optional word after -enable, and 6000 is expected to read
                // back exactly as given.
                Say(tool, "/gyro_cal", "-clamp", "-enable", "6000");
                string status = Say(tool, "/gyro_cal", "-clamp", "-getstatus");
                Assert.Contains("Gyrometer clamp status: enabled", status);
                Assert.Contains("Gyrometer clamp value:  6000", status);
                // With no value after -enable, the clamp is expected to read back 5000 rather than
                // the 6000 set just before. The expected text has two spaces after the colon.
                Say(tool, "/gyro_cal", "-clamp", "-enable");
                Assert.Contains("Gyrometer clamp value:  5000", Say(tool, "/gyro_cal", "-clamp", "-getstatus"));
                Say(tool, "/gyro_cal", "-clamp", "-disable");
                Assert.Contains("Gyrometer clamp status: disabled", Say(tool, "/gyro_cal", "-clamp", "-getstatus"));
            }
        }

        [Fact]
        public void LightSensorInterruptThresholdAndScaling()
        {
            using (var tool = new Tool())
            {
                // As with lid detection and book mode, interrupt and dynamic scaling are set
                // opposite to each other and then swapped, so neither status can pass by copying
                // the other.
                Say(tool, "/als_cal", "-interrupt", "-enable");
                Say(tool, "/als_cal", "-ds", "-disable");
                Assert.Contains("Light sensor interrupt status: enabled", Say(tool, "/als_cal", "-interrupt", "-getstatus"));
                Assert.Contains("Dynamic Scaling status: disabled", Say(tool, "/als_cal", "-ds", "-getstatus"));
                Say(tool, "/als_cal", "-interrupt", "-disable");
                Say(tool, "/als_cal", "-ds", "-enable");
                Assert.Contains("Light sensor interrupt status: disabled", Say(tool, "/als_cal", "-interrupt", "-getstatus"));
                Assert.Contains("Dynamic Scaling status: enabled", Say(tool, "/als_cal", "-ds", "-getstatus"));

                // The lux threshold is read back by a separate -get_lux run in the same tool
                // directory.
                Say(tool, "/als_cal", "-set_lux", "250");
                Assert.Contains("Current Als Lux Threshold Value is: 250", Say(tool, "/als_cal", "-get_lux"));
            }
        }

        [Fact]
        public void SecondaryAccelerometerFreeFallInterrupt()
        {
            using (var tool = new Tool())
            {
                Say(tool, "/sacc_cal", "-interrupt", "-enable");
                Assert.Contains("interrupt status: enabled", Say(tool, "/sacc_cal", "-interrupt", "-getstatus"));
                Say(tool, "/sacc_cal", "-interrupt", "-disable");
                Assert.Contains("interrupt status: disabled", Say(tool, "/sacc_cal", "-interrupt", "-getstatus"));

                // Threshold and duration are set by separate runs, and each is read back by its
                // own getter.
                Say(tool, "/sacc_cal", "-interrupt", "-setth", "20");
                Say(tool, "/sacc_cal", "-interrupt", "-setd", "9");
                Assert.Contains("Threshold: 20 LSB", Say(tool, "/sacc_cal", "-interrupt", "-getth"));
                Assert.Contains("Duration: 9 LSB", Say(tool, "/sacc_cal", "-interrupt", "-getd"));
                // 200 is expected to read back as 127, so a value above 127 is limited rather than
                // refused. Say still requires exit code 0 for this run.
                Say(tool, "/sacc_cal", "-interrupt", "-setth", "200");
                Assert.Contains("Threshold: 127 LSB", Say(tool, "/sacc_cal", "-interrupt", "-getth"));
            }
        }

        [Fact]
        public void HiddenSensorsAreLeftOutUntilUnhidden()
        {
            using (var tool = new Tool())
            {
                // Hiding the HID accelerometer is expected to write the line hidden hid 1 to the
                // hub, and /getsensors then reports Accelerometer as Not Detected until the sensor
                // is unhidden.
                Say(tool, "/hide", "-hid_sensor", "-hid_accelerometer");
                Assert.Contains("hidden hid 1", tool.Hub);
                Assert.Matches(@"Accelerometer:\s+Not Detected", Say(tool, "/getsensors"));
                Say(tool, "/unhide", "-hid_sensor", "-hid_accelerometer");
                Assert.Matches(@"Accelerometer:\s+LSM303D", Say(tool, "/getsensors"));

                Say(tool, "/hide", "-physical_sensor", "-barometer");
                Assert.Contains("hidden physical 4", tool.Hub);
                Say(tool, "/unhide", "-physical_sensor", "-barometer");
                // This passes only if the example hub holds no hidden text of its own, and it
                // proves that unhiding removes the barometer line rather than changing it.
                Assert.DoesNotContain("hidden", tool.Hub);
            }
        }

        [Fact]
        public void SettingWithoutHubFails()
        {
            // A null hub leaves hub.txt unwritten while SENSORHUB still names it, so the program
            // runs with no hub file. Run is called directly because Say would fail on the expected
            // exit code 9.
            using (var tool = new Tool(null))
            {
                var run = tool.Run("/lid_detect", "-enable");
                Assert.Equal(9, run.Code);
                Assert.Contains("The command was not executed successfully", run.Output);
            }
        }
    }
}
