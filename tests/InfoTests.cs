/*
 * Checks the tool's help, command-line parsing, hex-to-stm conversion, hub information and sensor
 * listing by running it through Tool and matching exit codes and output text. The stm and no-hub
 * tests use Tool(null). The others start from the default hub or from one changed by Tool.HubWith,
 * and some swap tool.Hub between runs.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace GalneNor.Tests
{
    public class InfoTests
    {
        [Fact]
        public void HelpIsShownForHelpAndForNoCommand()
        {
            using (var tool = new Tool())
            {
                // Both /help and an empty command line must print the usage text with exit code 0.
                foreach (var run in new[] { tool.Run("/help"), tool.Run() })
                {
                    Assert.Equal(0, run.Code);
                    Assert.Contains("/getinfo", run.Output);
                    Assert.Contains("-HID ABCD1234", run.Output);
                }
            }
        }

        [Fact]
        public void UnknownOrDoubledCommandIsInvalid()
        {
            using (var tool = new Tool())
            {
                // Exit code 4 is expected for an unknown command, two different commands, a
                // repeated command, an unknown switch, and -HID with no value.
                Assert.Equal(4, tool.Run("/bogus").Code);
                Assert.Equal(4, tool.Run("/getinfo", "/getsensors").Code);
                Assert.Equal(4, tool.Run("/getinfo", "/getinfo").Code);
                Assert.Equal(4, tool.Run("/getinfo", "-bogus").Code);
                Assert.Equal(4, tool.Run("/getinfo", "-HID").Code);
            }
        }

        [Fact]
        public void StmFileHoldsVersionCrcAndPackets()
        {
            using (var tool = new Tool(null))
            {
                // The file name carries V0132 and the image starts 0x32 0x01, and the first line
                // of the .stm is expected to be 32 01.
                HexImage.Write(Path.Combine(tool.Dir, "STM32F103_HIDoverUSB_V0132.hex"), HexImage.Data(0x32, 0x01, 1502));
                var run = tool.Run("/stm", "STM32F103_HIDoverUSB_V0132.hex");

                Assert.Equal(0, run.Code);
                string[] lines = tool["STM32F103_HIDoverUSB_V0132.stm"].Split('\n').Where(line => line != "").ToArray();
                Assert.Equal("32 01", lines[0]);
                Assert.Matches("^[0-9A-F]{2} [0-9A-F]{2}$", lines[1]);
                // Besides the version line and the two-byte line, 36 more lines are expected for
                // the 1502-byte image.
                Assert.Equal(2 + 2 * 18, lines.Length);
                // The first packet line is expected to hold 01 01 followed by the image's first
                // bytes 32 01 00 07.
                Assert.StartsWith("01 01 32 01 00 07 ", lines[2]);
                Assert.StartsWith("02 12 ", lines.Last());
            }
        }

        [Fact]
        public void StmWithoutVersionInNameOrWithBadImageFails()
        {
            using (var tool = new Tool(null))
            {
                HexImage.Write(Path.Combine(tool.Dir, "STM32F103_HIDoverUSB.hex"), HexImage.Data(0x32, 0x01, 100));
                // A name without _V and a version gives exit code 5, a bad record checksum gives
                // code 2, and neither case writes an .stm file.
                Assert.Equal(5, tool.Run("/stm", "STM32F103_HIDoverUSB.hex").Code);
                Assert.False(tool.Has("STM32F103_HIDoverUSB.stm"));

                HexImage.Write(Path.Combine(tool.Dir, "STM32F103_HIDoverUSB_V0132.hex"), HexImage.Data(0x32, 0x01, 100), badChecksum: true);
                Assert.Equal(2, tool.Run("/stm", "STM32F103_HIDoverUSB_V0132.hex").Code);
                Assert.False(tool.Has("STM32F103_HIDoverUSB_V0132.stm"));
            }
        }

        [Fact]
        public void GetInfoReportsTheHub()
        {
            using (var tool = new Tool())
            {
                var run = tool.Run("/getinfo");
                Assert.Equal(0, run.Code);
                // The default hub is expected to show USB, sensor mode, STM32F103, firmware 130
                // and bootloader 14.
                Assert.Contains("Sensor Hub Type:\tUSB", run.Output);
                Assert.Contains("Current Mode:\t\tSensor", run.Output);
                Assert.Contains("Processor Type: \tSTM32F103", run.Output);
                Assert.Contains("Current Version:\t130", run.Output);
                Assert.Contains("Bootloader Version:\t14", run.Output);
            }
        }

        [Fact]
        public void GetInfoFollowsConnectionModeAndHardwareId()
        {
            using (var tool = new Tool(Tool.HubWith("connection i2c", "processor L151")))
            {
                var run = tool.Run("/getinfo");
                Assert.Contains("Sensor Hub Type:\tI2C", run.Output);
                Assert.Contains("Processor Type: \tSTM32L151", run.Output);
                // With -HID ABCD1234 the hub type is expected to be Unknown.
                Assert.Contains("Sensor Hub Type:\tUnknown", tool.Run("/getinfo", "-HID", "ABCD1234").Output);

                tool.Hub = Tool.HubWith("mode bootloader");
                run = tool.Run("/getinfo");
                // In bootloader mode the bootloader version is still expected to be 14.
                Assert.Contains("Current Mode:\t\tBootloader", run.Output);
                Assert.Contains("Bootloader Version:\t14", run.Output);
            }
        }

        [Fact]
        public void GetInfoWithoutHubPrintsNoInfo()
        {
            using (var tool = new Tool(null))
            {
                var run = tool.Run("/getinfo");
                Assert.Equal(0, run.Code);
                // Without a hub the command still exits with 0 but prints no mode line.
                Assert.DoesNotContain("Current Mode", run.Output);
            }
        }

        [Fact]
        public void GetSensorsListsModelsAndMissingSensors()
        {
            // The hub is edited by these lines. The accelerometer is then expected as Not
            // Detected, and each other sensor is expected by its model, with the hygrometer as
            // HTS221.
            using (var tool = new Tool(Tool.HubWith("-sensor 1 ", "-sensor 0 HTS221 HID Hygrometer", "+sensor 9 OTHER Vendor Tilt", "+sensor 9 OTHER Vendor Orientation", "+sensor 0 HTS221 HID Hygrometer")))
            {
                var run = tool.Run("/getsensors");
                Assert.Equal(0, run.Code);
                Assert.Matches(@"Accelerometer:\s+Not Detected", run.Output);
                Assert.Matches(@"Gyrometer:\s+L3GD20", run.Output);
                Assert.Matches(@"Magnetometer:\s+LSM303D", run.Output);
                Assert.Matches(@"Light Sensor:\s+CM3323", run.Output);
                Assert.Matches(@"Proximity Sensor:\s+VCNL4020", run.Output);
                Assert.Matches(@"Hygrometer Sensor:\s+HTS221", run.Output);
            }
        }
    }
}
