/*
 * Tests call Data for the bytes of an image and Write to save them. Record formats each line as a
 * colon followed by count, address, type, data and checksum as hex pairs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalneNor.Tests
{
    /// <summary>Writes Intel hex firmware images: a record below 0x2400 (left out of the image), then the image from 0x2400.</summary>
    public static class HexImage
    {
        public static byte[] Data(byte low, byte high, int length)
        {
            // After the first two bytes come i*7 cut to a byte, so an image begins low, high, 00,
            // 07, 0E.
            return new byte[] { low, high }.Concat(Enumerable.Range(0, length - 2).Select(i => (byte)(i * 7))).ToArray();
        }

        public static void Write(string path, byte[] data, bool badChecksum = false)
        {
            var lines = new List<string> { Record(0, 4, new byte[] { 0, 0 }), Record(0x2000, 0, Enumerable.Repeat((byte)0xAA, 16).ToArray()) };
            for (int i = 0; i < data.Length; i += 16)
                lines.Add(Record(0x2400 + i, 0, data.Skip(i).Take(16).ToArray()));
            // lines[3] is the record at 0x2410, so badChecksum needs more than 16 data bytes.
            if (badChecksum) lines[3] = lines[3].Substring(0, lines[3].Length - 2) + "00";
            lines.Add(Record(0, 1, new byte[0]));
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
        }

        private static string Record(int address, byte type, byte[] data)
        {
            byte[] bytes = new byte[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
            // As a checksum example, the end record's bytes 00 00 00 01 sum to 1, which gives FF.
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2"))) + ((byte)-bytes.Sum(b => b)).ToString("X2");
        }
    }
}
