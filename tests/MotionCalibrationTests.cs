/*
 * Runs the tool's accelerometer, secondary-accelerometer and gyrometer commands: -auto
 * calibration, -get, -set, -clear, -getstatus, -sixd sensitivities and -orientation codes. Each
 * test checks exit codes, printed offsets and the calibration files the tool writes or reads. Some
 * tests empty or delete a file to show that -get rebuilds it from the hub, or that -no_file leaves
 * it absent. Code 9 is expected for an unreadable file and for calibration while the hub is in
 * bootloader mode.
 */
using Xunit;

namespace GalneNor.Tests
{
    public class AccelerometerTests
    {
        [Fact]
        public void AutoCalibrationFlashesAverageLessOneG()
        {
            using (var tool = new Tool())
            {
                // With the default hub, -auto is expected to flash the offsets 14, -22 and 2 and
                // to write them to acc_cal.txt in this format.
                var run = tool.Run("/acc_cal", "-auto");
                Assert.Equal(0, run.Code);
                Assert.Matches(@"X-Offset:\s+14 ", run.Output);
                Assert.Matches(@"Y-Offset:\s+-22 ", run.Output);
                Assert.Matches(@"Z-Offset:\s+2 ", run.Output);
                Assert.Equal("ACCELEROMETER_CALIBRATION_FILE\nACCELEROMETER_X_OFFSET = 14\nACCELEROMETER_Y_OFFSET = -22\nACCELEROMETER_Z_OFFSET = 2\n", tool["acc_cal.txt"]);

                // The file is emptied before -get to show that both the printed values and the
                // file are rebuilt from the hub.
                tool["acc_cal.txt"] = "";
                run = tool.Run("/acc_cal", "-get");
                Assert.Equal(0, run.Code);
                Assert.Matches(@"Y-Offset:\s+-22 ", run.Output);
                Assert.Contains("ACCELEROMETER_Z_OFFSET = 2", tool["acc_cal.txt"]);
            }
        }

        [Fact]
        public void ClearSetGetStatusAndNoFile()
        {
            using (var tool = new Tool())
            {
                // -clear is expected to make -getstatus report False, and -set from the file is
                // expected to make it True.
                Assert.Equal(0, tool.Run("/acc_cal", "-clear").Code);
                Assert.Contains("Calibration Status: False", tool.Run("/acc_cal", "-getstatus").Output);

                tool["acc_cal.txt"] = "ACCELEROMETER_CALIBRATION_FILE\nACCELEROMETER_X_OFFSET = 120\nACCELEROMETER_Y_OFFSET = -7\nACCELEROMETER_Z_OFFSET = 33\n";
                Assert.Equal(0, tool.Run("/acc_cal", "-set").Code);
                Assert.Contains("Calibration Status: True", tool.Run("/acc_cal", "-getstatus").Output);

                System.IO.File.Delete(System.IO.Path.Combine(tool.Dir, "acc_cal.txt"));
                // The file is deleted and -no_file is used, so the offsets 120 and 33 printed here
                // come from the hub and no acc_cal.txt reappears.
                var run = tool.Run("/acc_cal", "-get", "-no_file");
                Assert.Matches(@"X-Offset:\s+120 ", run.Output);
                Assert.Matches(@"Z-Offset:\s+33 ", run.Output);
                Assert.False(tool.Has("acc_cal.txt"));

                // A non-numeric offset makes -set fail with 9.
                tool["acc_cal.txt"] = "ACCELEROMETER_CALIBRATION_FILE\nACCELEROMETER_X_OFFSET = one\n";
                Assert.Equal(9, tool.Run("/acc_cal", "-set").Code);
            }
        }

        [Fact]
        public void DualCalibrationAveragesBothSides()
        {
            // The expected offsets are the means of the two output lines: (10-6)/2=2, (-10+8)/2=-1
            // and (16400-16386)/2=7, where the Z values of opposite sign cancel out the gravity
            // part.
            using (var tool = new Tool(Tool.HubWith("-output 0", "+output 0 10 -10 16400", "+output 0 -6 8 -16386")))
            {
                Assert.Equal(0, tool.Run("/acc_cal", "-auto", "-dual").Code);
                Assert.Equal("ACCELEROMETER_CALIBRATION_FILE\nACCELEROMETER_X_OFFSET = 2\nACCELEROMETER_Y_OFFSET = -1\nACCELEROMETER_Z_OFFSET = 7\n", tool["acc_cal.txt"]);
            }
        }

        [Fact]
        public void SixDimensionalSensitivitiesAreSetGotAndCleared()
        {
            using (var tool = new Tool())
            {
                // -sixd -set is given both files, and -sixd -get later prints Z-Offset 4 from
                // acc_cal.txt together with the sensitivities.
                tool["acc_cal.txt"] = "ACCELEROMETER_CALIBRATION_FILE\nACCELEROMETER_X_OFFSET = 5\nACCELEROMETER_Y_OFFSET = 2\nACCELEROMETER_Z_OFFSET = 4\n";
                tool["acc_cal_svty.txt"] = "ACCELEROMETER_SENSITIVITY_FILE\nACCELEROMETER_X_SENSITIVTY = 0.061\nACCELEROMETER_Y_SENSITIVTY = 0.062\nACCELEROMETER_Z_SENSITIVTY = 0.06\n";
                Assert.Equal(0, tool.Run("/acc_cal", "-sixd", "-set").Code);

                tool["acc_cal_svty.txt"] = "";
                var run = tool.Run("/acc_cal", "-sixd", "-get");
                Assert.Matches(@"Y-Sensitivity:\s+0.062", run.Output);
                Assert.Matches(@"Z-Offset:\s+4 ", run.Output);
                Assert.Contains("ACCELEROMETER_Z_SENSITIVTY = 0.06", tool["acc_cal_svty.txt"]);

                // After -sixd -clear, the X sensitivity is expected to read 1.
                Assert.Equal(0, tool.Run("/acc_cal", "-sixd", "-clear").Code);
                Assert.Matches(@"X-Sensitivity:\s+1\n", tool.Run("/acc_cal", "-sixd", "-get").Output);

                // A non-numeric sensitivity is refused with 9 and the parse error message.
                tool["acc_cal_svty.txt"] = "ACCELEROMETER_SENSITIVITY_FILE\nACCELEROMETER_X_SENSITIVTY = one\nACCELEROMETER_Y_SENSITIVTY = 0.062\nACCELEROMETER_Z_SENSITIVTY = 0.06\n";
                run = tool.Run("/acc_cal", "-sixd", "-set");
                Assert.Equal(9, run.Code);
                Assert.Contains("There was an error parsing the calibration file.", run.Output);
            }
        }

        [Fact]
        public void OrientationIsKeptAndBadCodeIsRefused()
        {
            using (var tool = new Tool())
            {
                // The orientation code 101 is kept and printed back, and -get rewrites the emptied
                // file exactly, keeping the two spaces after LMN:.
                tool["acc_cal_orientation.txt"] = "ACCELEROMETER_ORIENTATION_CALIBRATION_FILE\nLMN:  101\n";
                Assert.Equal(0, tool.Run("/acc_cal", "-orientation", "-set").Code);

                tool["acc_cal_orientation.txt"] = "";
                var run = tool.Run("/acc_cal", "-orientation", "-get");
                Assert.Contains("LMN:  101", run.Output);
                Assert.Equal("ACCELEROMETER_ORIENTATION_CALIBRATION_FILE\nLMN:  101\n", tool["acc_cal_orientation.txt"]);

                // The code 121 has a digit other than 0 or 1 and is expected to be refused with 9.
                tool["acc_cal_orientation.txt"] = "ACCELEROMETER_ORIENTATION_CALIBRATION_FILE\nLMN:  121\n";
                run = tool.Run("/acc_cal", "-orientation", "-set");
                Assert.Equal(9, run.Code);
                Assert.Contains("There was an error parsing the calibration file.", run.Output);
            }
        }

        [Fact]
        public void CalibrationFailsWithoutTheSensorInterface()
        {
            // In bootloader mode, every get and set, plain or -sixd, and gyrometer -auto are
            // expected to fail with 9, and no gyro_cal.txt is written.
            using (var tool = new Tool(Tool.HubWith("mode bootloader")))
            {
                tool["acc_cal.txt"] = "ACCELEROMETER_CALIBRATION_FILE\nACCELEROMETER_X_OFFSET = 5\nACCELEROMETER_Y_OFFSET = 2\nACCELEROMETER_Z_OFFSET = 4\n";
                tool["acc_cal_svty.txt"] = "ACCELEROMETER_SENSITIVITY_FILE\nACCELEROMETER_X_SENSITIVTY = 0.061\nACCELEROMETER_Y_SENSITIVTY = 0.062\nACCELEROMETER_Z_SENSITIVTY = 0.06\n";
                Assert.Equal(9, tool.Run("/acc_cal", "-get").Code);
                Assert.Equal(9, tool.Run("/acc_cal", "-sixd", "-get").Code);
                Assert.Equal(9, tool.Run("/acc_cal", "-set").Code);
                Assert.Equal(9, tool.Run("/acc_cal", "-sixd", "-set").Code);
                Assert.Equal(9, tool.Run("/gyro_cal", "-auto").Code);
                Assert.False(tool.Has("gyro_cal.txt"));
            }
        }
    }

    public class SecondaryAccelerometerTests
    {
        [Fact]
        public void AutoCalibrationUsesItsOwnReadingsAndFiles()
        {
            using (var tool = new Tool())
            {
                // The secondary accelerometer gives its own offsets -2, 3 and 1, written to
                // sacc_cal.txt under SECONDARY_ keys.
                var run = tool.Run("/sacc_cal", "-auto");
                Assert.Equal(0, run.Code);
                Assert.Equal("SECONDARY_ACCELEROMETER_CALIBRATION_FILE\nSECONDARY_ACCELEROMETER_X_OFFSET = -2\nSECONDARY_ACCELEROMETER_Y_OFFSET = 3\nSECONDARY_ACCELEROMETER_Z_OFFSET = 1\n", tool["sacc_cal.txt"]);
                Assert.Matches(@"Y-Offset:\s+3 ", tool.Run("/sacc_cal", "-get", "-no_file").Output);

                Assert.Equal(0, tool.Run("/sacc_cal", "-clear").Code);
                Assert.Contains("Calibration Status: False", tool.Run("/sacc_cal", "-getstatus").Output);
                tool["sacc_cal.txt"] = "SECONDARY_ACCELEROMETER_CALIBRATION_FILE\nSECONDARY_ACCELEROMETER_X_OFFSET = 9\nSECONDARY_ACCELEROMETER_Y_OFFSET = 0\nSECONDARY_ACCELEROMETER_Z_OFFSET = 0\n";
                Assert.Equal(0, tool.Run("/sacc_cal", "-set").Code);
                Assert.Contains("Calibration Status: True", tool.Run("/sacc_cal", "-getstatus").Output);

                // Setting the secondary orientation to 011 leaves the primary one at 000, so the
                // two are stored separately.
                tool["sacc_cal_orientation.txt"] = "SECONDARY_ACCELEROMETER_ORIENTATION_CALIBRATION_FILE\nLMN:  011\n";
                Assert.Equal(0, tool.Run("/sacc_cal", "-orientation", "-set").Code);
                Assert.Contains("LMN:  011", tool.Run("/sacc_cal", "-orientation", "-get").Output);
                Assert.Contains("LMN:  000", tool.Run("/acc_cal", "-orientation", "-get").Output);
            }
        }
    }

    public class GyrometerTests
    {
        [Fact]
        public void AutoCalibrationFlashesTheAverage()
        {
            using (var tool = new Tool())
            {
                var run = tool.Run("/gyro_cal", "-auto");
                Assert.Equal(0, run.Code);
                // The printed mdps value is 70 times the count, so 4 gives 280 and -3 gives -210.
                // No bound warning is expected for these defaults.
                Assert.Matches(@"X-Offset:\s+4 \(=\s+280 mdps\)", run.Output);
                Assert.Matches(@"Y-Offset:\s+-3 \(=\s+-210 mdps\)", run.Output);
                Assert.DoesNotContain("exceeded", run.Output);
                Assert.Equal("GYROMETER_CALIBRATION_FILE\nGYROMETER_X_OFFSET = 4\nGYROMETER_Y_OFFSET = -3\nGYROMETER_Z_OFFSET = 4\n", tool["gyro_cal.txt"]);
                Assert.Matches(@"Z-Offset:\s+4 ", tool.Run("/gyro_cal", "-get", "-no_file").Output);
            }
        }

        [Fact]
        public void ExtendedCalibrationWarnsAboveBounds()
        {
            // The X outputs 300 and 100 average to 200, which is expected to trigger the bounds
            // warning of -extended. The run still exits with 0 and writes 200.
            using (var tool = new Tool(Tool.HubWith("-output 1", "+output 1 300 0 0", "+output 1 100 2 -2")))
            {
                var run = tool.Run("/gyro_cal", "-extended", "-auto");
                Assert.Equal(0, run.Code);
                Assert.Contains("The gyrometer offset exceeded the specified bounds", run.Output);
                Assert.Contains("GYROMETER_X_OFFSET = 200", tool["gyro_cal.txt"]);
            }
        }

        [Fact]
        public void ClearSetStatusAndOrientation()
        {
            using (var tool = new Tool())
            {
                // Gyrometer clear, set and status are expected to behave as they do for the
                // accelerometer.
                Assert.Equal(0, tool.Run("/gyro_cal", "-clear").Code);
                Assert.Contains("Calibration Status: False", tool.Run("/gyro_cal", "-getstatus").Output);
                tool["gyro_cal.txt"] = "GYROMETER_CALIBRATION_FILE\nGYROMETER_X_OFFSET = 0\nGYROMETER_Y_OFFSET = 0\nGYROMETER_Z_OFFSET = -12\n";
                Assert.Equal(0, tool.Run("/gyro_cal", "-set").Code);
                Assert.Contains("Calibration Status: True", tool.Run("/gyro_cal", "-getstatus").Output);

                // The gyrometer orientation code 110 is set and then read back.
                tool["gyro_cal_orientation.txt"] = "GYROMETER_ORIENTATION_CALIBRATION_FILE\nLMN:  110\n";
                Assert.Equal(0, tool.Run("/gyro_cal", "-orientation", "-set").Code);
                Assert.Contains("LMN:  110", tool.Run("/gyro_cal", "-orientation", "-get").Output);
            }
        }
    }
}
