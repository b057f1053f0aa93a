/*
 * Runs /setmode and /update against a fresh Tool per test and checks exit codes, printed progress
 * and the lines the program leaves in the hub file. Before each /update, HexImage writes a
 * firmware image into the tool directory. Tool.HubWith changes the hub text to give a different
 * connection or firmware line. Image file names vary in chip, interface and version parts to reach
 * different refusal codes.
 */
using System.IO;
using Xunit;

namespace GalneNor.Tests
{
    public class SetModeTests
    {
        [Fact]
        public void SetModeSwitchesUsbHubBothWays()
        {
            using (var tool = new Tool())
            {
                // The exit code, the printed mode and the hub's mode line are all checked, so a
                // run that prints the new mode without storing it fails.
                var run = tool.Run("/setmode", "-bootloader");
                Assert.Equal(0, run.Code);
                Assert.Contains("Current Mode:\t\tBootloader", run.Output);
                Assert.Contains("mode bootloader", tool.Hub);

                run = tool.Run("/setmode", "-sensor");
                Assert.Equal(0, run.Code);
                Assert.Contains("Current Mode:\t\tSensor", run.Output);
                Assert.Contains("mode sensor", tool.Hub);
            }
        }

        [Fact]
        public void SetModeReenumeratesI2cHub()
        {
            // Changing only the connection line to i2c makes the same mode switch also print
            // device disable and enable steps, which the USB test does not check for.
            using (var tool = new Tool(Tool.HubWith("connection i2c")))
            {
                var run = tool.Run("/setmode", "-bootloader");
                Assert.Equal(0, run.Code);
                Assert.Contains("Disabling device", run.Output);
                Assert.Contains("Enabling device", run.Output);
                Assert.Contains("Current Mode:\t\tBootloader", run.Output);

                // The exit code of the return to sensor mode is not asserted here; only the enable
                // step and the stored mode are.
                run = tool.Run("/setmode", "-sensor");
                Assert.Contains("Enabling device", run.Output);
                Assert.Contains("mode sensor", tool.Hub);
            }
        }
    }

    public class UpdateTests
    {
        private const string Image = "STM32F103_HIDOVERUSB_V0132.HEX";

        [Fact]
        public void UpdateFlashesVerifiesAndReturnsToSensorMode()
        {
            using (var tool = new Tool())
            {
                // The image is written into the tool directory and passed by bare name, so the
                // program finds it relative to its working directory.
                HexImage.Write(Path.Combine(tool.Dir, Image), HexImage.Data(0x32, 0x01, 2100));
                var run = tool.Run("/update", Image);

                Assert.Equal(0, run.Code);
                Assert.Contains("Erasing Flash", run.Output);
                Assert.Contains("Flashing Firmware", run.Output);
                Assert.Contains("Verifying Image", run.Output);
                // After a successful update, the hub's firmware line reads 0132, matching the
                // version in the file name, and the hub is back in sensor mode.
                Assert.Contains("firmware 0132", tool.Hub);
                Assert.Contains("mode sensor", tool.Hub);
            }
        }

        [Fact]
        public void OlderImageNeedsForce()
        {
            // The hub is changed to report firmware 0140. An image named V0132 is then refused
            // with 17 and the hub keeps 0140, while adding -force lets the same image through.
            using (var tool = new Tool(Tool.HubWith("firmware 0140")))
            {
                HexImage.Write(Path.Combine(tool.Dir, Image), HexImage.Data(0x32, 0x01, 1000));
                Assert.Equal(17, tool.Run("/update", Image).Code);
                Assert.Contains("firmware 0140", tool.Hub);

                Assert.Equal(0, tool.Run("/update", Image, "-force").Code);
                Assert.Contains("firmware 0132", tool.Hub);
            }
        }

        [Fact]
        public void ImageThatDoesNotFitTheHubIsRefused()
        {
            using (var tool = new Tool())
            {
                // Each of these three names differs from Image in one part: the chip, the
                // interface, or the missing V before the version.
                foreach (string name in new[] { "STM32L151_HIDOVERUSB_V0132.HEX", "STM32F103_HIDOVERI2C_V0132.HEX", "STM32F103_HIDOVERUSB_0132.HEX" })
                    HexImage.Write(Path.Combine(tool.Dir, name), HexImage.Data(0x32, 0x01, 1000));

                Assert.Equal(10, tool.Run("/update", "STM32L151_HIDOVERUSB_V0132.HEX").Code);
                Assert.Equal(7, tool.Run("/update", "STM32F103_HIDOVERI2C_V0132.HEX").Code);
                Assert.Equal(5, tool.Run("/update", "STM32F103_HIDOVERUSB_0132.HEX").Code);
                // The default name, with data built from 1000 instead of the 2100 used in the
                // successful update, gives 16. After all four refusals the hub is still in sensor
                // mode.
                Assert.Equal(16, tool.Run("/update", Image).Code);
                Assert.Contains("mode sensor", tool.Hub);
            }
        }

        [Fact]
        public void ImageWithBadChecksumFailsTheUpdate()
        {
            using (var tool = new Tool())
            {
                // Exit code 3 and the unchanged firmware line rely on the example hub reporting
                // 0130 before the update.
                HexImage.Write(Path.Combine(tool.Dir, Image), HexImage.Data(0x32, 0x01, 1000), badChecksum: true);
                Assert.Equal(3, tool.Run("/update", Image).Code);
                Assert.Contains("firmware 0130", tool.Hub);
            }
        }
    }
}
