/*
 * Every method tests BitConverter.IsLittleEndian. On a little-endian host it calls BitConverter
 * unchanged. On a big-endian host the readers reverse the whole array and move the start index to
 * the mirrored place, and the writers reverse the bytes that BitConverter gives, so the array is
 * little-endian on both kinds of host.
 */
using System;
using System.Linq;

namespace JaltaRia
{
	/// <summary>
	/// Reads and writes the little-endian values of the hub's reports whatever the host's byte
	/// order.
	/// </summary>
	public static class ByteConverter
	{
		/// <summary>
		/// StartIndex plus four must not pass the end of the array, or BitConverter throws
		/// ArgumentException.
		/// </summary>
		public static Int32 SmartToInt32(byte[] ByteArray, int StartIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.ToInt32 (ByteArray, StartIndex);
			} else {
				// In the reversed copy, the four bytes from StartIndex end at Length-1-StartIndex.
				// For a 6-byte array and StartIndex 1 they sit at 1..4 in reverse order, and
				// reading them big-endian makes the byte at the original StartIndex the lowest.
				return BitConverter.ToInt32 (ByteArray.Reverse ().ToArray (), ByteArray.Length - 4 - StartIndex);
			}
		}

		public static UInt16 SmartToUInt16(byte[] ByteArray, int StartIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.ToUInt16 (ByteArray, StartIndex);
			} else {
				return BitConverter.ToUInt16 (ByteArray.Reverse ().ToArray (), ByteArray.Length - 4 - StartIndex);
			}
		}

		public static UInt32 SmartToUInt32(byte[] ByteArray, int StartIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.ToUInt32 (ByteArray, StartIndex);
			} else {
				return BitConverter.ToUInt32 (ByteArray.Reverse ().ToArray (), ByteArray.Length - 4 - StartIndex);
			}
		} 

		public static byte[] SmartGetBytes(Int32 Value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (Value);
			} else {
				return BitConverter.GetBytes (Value).Reverse ().ToArray (); 
			}
		}

		public static byte[] SmartGetBytes(UInt16 Value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (Value);
			} else {
				return BitConverter.GetBytes (Value).Reverse ().ToArray (); 
			}
		}

		public static byte[] SmartGetBytes(UInt32 Value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (Value);
			} else {
				return BitConverter.GetBytes (Value).Reverse ().ToArray (); 
			}
		}
	}
}
