/*
 * Converts a hex firmware image into paged, checksummed packets and drives a HID bootloader to
 * erase, program, verify and lock the device flash, reporting progress through an event.
 * GenerateCrcImage parses and checks the hex records into a flat 0xFF-padded binary, and
 * CalculateOldCRC turns that binary into CalculatedCrc. ConvertFileToStream or ConvertImageToStm
 * then split each 1024-byte page into eighteen 60-byte packets, in memory or as a text file.
 * UpdateFirmware erases, sends packets, requests the device CRC, compares it with ImageCrc and
 * locks. It polls the state through shared HID report buffers between steps.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace JaltaRia
{
    /// <summary>
    /// Progress snapshot handed to UpdateEvent handlers; both values are fixed in the constructor
    /// and only exposed through getters, so one handler cannot change what the next handler sees.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        private readonly ushort percentComplete;
        private readonly string status;

        public ushort PercentComplete
        { get { return percentComplete; } }

        public string Status
        { get { return status; } }

        public UpdateEventArgs(ushort percentComplete, string status)
		{
			this.percentComplete = percentComplete;
            this.status = status;
		}
    }

    /// <summary>
    /// Keeps per-update state across calls: CalculatedCrc is written by the conversion methods and
    /// ImageCrc by GetCurrentState, and the two are compared only late in UpdateFirmware, so
    /// conversion and verification must run on the same instance.
    /// </summary>
    public class UpdateClass
    {
        /// <summary>
        /// Upper bound for SwitchToSensorMode's send loop; the do-while tests ++i after each failed
        /// send, so with 5 the report goes out at most five times (i = 0 to 4) and stops at the
        /// first success.
        /// </summary>
        const int TotalNumberOfAttempts = 5;

        /// <summary>
        /// Written into byte 0 of every output and feature report before each transfer, as the HID
        /// report id.
        /// </summary>
        byte BootloaderReportId;
        /// <summary>
        /// Backing delegate for UpdateEvent; the explicit add and remove accessors combine handlers
        /// into it, and OnUpdateEvent invokes it.
        /// </summary>
        UpdateEventHandler updateEvent;
        public event UpdateEventHandler UpdateEvent { add { updateEvent += value; } remove { updateEvent -= value; } }

        /// <summary>
        /// Device-side CRC, filled from feature report bytes 2 and 3 only when GetCurrentState
        /// reads the CrcCalculated state; any other state leaves the previous value in place.
        /// </summary>
        ushort ImageCrc;
        /// <summary>
        /// Host-side CRC from CalculateOldCRC over the padded binary, set as a side effect of
        /// ConvertFileToStream and ConvertImageToStm.
        /// </summary>
        ushort CalculatedCrc;
        /// <summary>
        /// Page and packet numbers copied into bytes 2 and 3 of each data report; UpdateFirmware
        /// starts both at 1, steps the packet number from 1 to 18 and then advances the page.
        /// </summary>
        byte CurrentPageIndex;
        byte CurrentTxIndex;

        /// <summary>
        /// UpdateFirmware keeps its progress and status in locals and reports them through
        /// UpdateEvent; these properties hold only what a caller assigns.
        /// </summary>
        private ushort percentComplete;
        private string status;

        public ushort PercentComplete
        {
            get { return percentComplete; }
            set { percentComplete = value; }
        }

        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        public UpdateClass()
        {
            return;
        }

        /// <summary>
        /// Only Mode.Sensor is handled; any other mode falls through the switch and returns false
        /// without touching the device.
        /// </summary>
        public bool SwitchModes(SensorHubObject.Mode SensorHubMode)
        {
            bool Result = false;

            switch (SensorHubMode)
            {
                case SensorHubObject.Mode.Sensor:
                    Result = SwitchToSensorMode();
                    break;
            }

            return (Result);
        }

        /// <summary>
        /// Sends the SwitchToSensorMode command as an output report, retrying up to
        /// TotalNumberOfAttempts times, and returns whether one send succeeded. A null handle gives
        /// false with nothing sent, and the using block disposes the handle on every path.
        /// </summary>
        bool SwitchToSensorMode()
        {
            bool Result = false;

            {
                using (SafeFileHandle BootloaderHandle = SensorHubObject.GetBootloaderHandle())
                {
                    if (BootloaderHandle != null)
                    {
                        // The command uses only bytes 0 and 1; the remaining bytes of the shared
                        // buffer go out as the previous report left them.
                        SensorHubObject.BootloaderHidObject.OutputReportBuffer[0] = BootloaderReportId;
                        SensorHubObject.BootloaderHidObject.OutputReportBuffer[1] = Convert.ToByte(HidUpdaterCommand_t.SwitchToSensorMode);
                        ushort i = 0;
                        do
                        {
                            Result = NativeHidClass.HidD_SetOutputReport(
                                BootloaderHandle, 
                                SensorHubObject.BootloaderHidObject.OutputReportBuffer, 
                                SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length
                                );
                            if (Result)
                            {
                                break;
                            }

                        } while (++i < TotalNumberOfAttempts);

                        // This check runs whether or not the switch command succeeded, and neither
                        // the state read nor the DoNothing result changes Result.
                        if (SensorHubObject.BootloaderHidObject.VersionNumber == 19)
			            {
                            // Currently running in bootloader mode.  Check to make sure the bootloader in
                            // on the chip is at the hardware level required.
                            if( SensorHubObject.DeviceConnection == SensorHubObject.Connection.USB)
                            {
                                BootloaderState_t BootloaderState = BootloaderState_t.UnknownError;
                                GetCurrentState(BootloaderHandle, ref BootloaderState);
                                DoNothing(BootloaderHandle);
                            }
			            }
                    }
                }
            }

            return (Result);
        }

        /// <summary>
        /// Parses the hex text record by record and returns a MemoryStream of data bytes positioned
        /// at 0, or null if a line does not start with ':' or a record checksum fails. Bytes are
        /// appended in file order; the load offset only decides which records are skipped, not
        /// where bytes land.
        /// </summary>
        Stream GenerateCrcImage(FileStream ImageFile)
        {
            Stream ImageToCRC = new MemoryStream();
            // Stays false until the first data record at or above offset 9216; from then on every
            // data record is kept, including later ones below that offset.
            bool SectionFlag = false;

            // Parsing always starts at the beginning, whatever position the caller left the file
            // at.
            ImageFile.Position = 0;
            while (ImageFile.Position < ImageFile.Length)
            {
                // Each record must start exactly at ':'; the end-of-line skip below consumes the
                // rest of the previous line including any CR, so a blank line or stray byte
                // between records rejects the whole image.
                if (Convert.ToChar(ImageFile.ReadByte()) == ':')
                {
                    byte NumberOfDataBytes;
                    ushort LoadOffset;
                    byte RecordType;
                    byte[] FileBytes = null;
                    byte CheckSum;
                    byte CompareCheckSum;

                    // The record checksum is the two's complement of the byte sum of count, both
                    // offset bytes, type and data. For :0300300002337A1E the bytes 03 00 30 00 02
                    // 33 7A sum to 0xE2, ~0xE2 is 0x1D, plus one gives 0x1E, which matches.
                    CompareCheckSum = 0;

                    // Header fields are two hex digits of count, four of 16-bit load offset and
                    // two of type; AllowHexSpecifier accepts either letter case and Parse throws
                    // on any other character.
                    NumberOfDataBytes = byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()), System.Globalization.NumberStyles.AllowHexSpecifier);
                    LoadOffset = ushort.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    RecordType = byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()), System.Globalization.NumberStyles.AllowHexSpecifier);
                    CompareCheckSum += NumberOfDataBytes;
                    CompareCheckSum += Convert.ToByte((LoadOffset >> 8) & 0xff);
                    CompareCheckSum += Convert.ToByte(LoadOffset & 0xff);
                    CompareCheckSum += RecordType;
                    // FileBytes starts null, so Array.Resize allocates exactly NumberOfDataBytes
                    // entries; a zero count gives an empty array and the data loops do not run.
                    Array.Resize(ref FileBytes, NumberOfDataBytes);

                    // Type 0 is a data record; every other type has its data and checksum read and
                    // verified but adds nothing to the output.
                    if (RecordType == 0)
                    {
                        // Leading data records below the threshold are verified but not written,
                        // so they are excluded from both the download image and the CRC.
                        if ((LoadOffset < 9216) && (SectionFlag == false))
                        {
                            // if the application is downloading into the bootloader area, lets do a sanity check to make sure we are not
                            // downloading the bootloader.
                            for (byte i = 0; i < NumberOfDataBytes; i++)
                            {
                                FileBytes[i] = (byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier));
                                CompareCheckSum += FileBytes[i];
                            }
                            CheckSum = (byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()), System.Globalization.NumberStyles.AllowHexSpecifier));
                            CompareCheckSum = (byte)~CompareCheckSum;
                            CompareCheckSum++;
                            if (CheckSum != CompareCheckSum)
                            {
                                ImageToCRC.Close();
                                return (null);
                            }
                        }
                        else
                        {
                            // Once set, this branch is taken for every later data record, so the
                            // output is the concatenation of all data from this record on.
                            SectionFlag = true;
                            for (byte i = 0; i < NumberOfDataBytes; i++)
                            {
                                FileBytes[i] = (byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier));
                                ImageToCRC.WriteByte(FileBytes[i]);
                                CompareCheckSum += FileBytes[i];
                            }
                            CheckSum = (byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()), System.Globalization.NumberStyles.AllowHexSpecifier));
                            CompareCheckSum = (byte)~CompareCheckSum;
                            CompareCheckSum++;
                            if (CheckSum != CompareCheckSum)
                            {
                                ImageToCRC.Close();
                                return (null);
                            }
                        }
                    }
                    else
                    {
                        for (byte i = 0; i < NumberOfDataBytes; i++)
                        {
                            FileBytes[i] = (byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier));
                            CompareCheckSum += FileBytes[i];
                        }
                        CheckSum = (byte.Parse(Convert.ToChar(ImageFile.ReadByte()).ToString() + Convert.ToChar(ImageFile.ReadByte()), System.Globalization.NumberStyles.AllowHexSpecifier));
                        CompareCheckSum = (byte)~CompareCheckSum;
                        CompareCheckSum++;
                        if (CheckSum != CompareCheckSum)
                        {
                            ImageToCRC.Close();
                            return (null);
                        }
                    }

                    // Skips up to and including '\n' so the next read lands on the next record's
                    // ':'; reaching end of file here ends the outer loop.
                    if (ImageFile.Position < ImageFile.Length)
                    {
                        while (ImageFile.Position < ImageFile.Length && Convert.ToChar(ImageFile.ReadByte()) != '\n')
                        {
                        }
                    }

                }
                else
                {
                    ImageToCRC.Close();
                    return (null);
                }
            }

            // Pads with 0xFF to the next multiple of 1024, the page size the packet builders rely
            // on: 1500 data bytes become 2048, while an image with no kept data stays at length 0
            // and gets no padding.
            while (ImageToCRC.Length % 1024 != 0)
            {
                ImageToCRC.WriteByte(0xff);
            }
            // Images over 111 pages, 113664 bytes after padding, are rejected with null.
            if (ImageToCRC.Length > (111 * 1024))
            {
                ImageToCRC.Close();
                return (null);
            }
            // Rewound so CalculateOldCRC reads from the first byte.
            ImageToCRC.Seek(0, SeekOrigin.Begin);
            return (ImageToCRC);
        }

        /// <summary>
        /// Builds the download stream: each 1024-byte page becomes seventeen packets of 59 data
        /// bytes plus a checksum, then one packet of the last 21 data bytes, its checksum and 38
        /// bytes of 0xFF, giving eighteen 60-byte packets (17 × 59 + 21 = 1024). Sets CalculatedCrc
        /// as a side effect and returns null when GenerateCrcImage does.
        /// </summary>
        Stream ConvertFileToStream(FileStream ImageFile)
        {
            // This converts a hex image file to an equivalent .stm image in memory which can be downloaded.
            Stream ImageToCRC = GenerateCrcImage(ImageFile);

            if (ImageToCRC == null)
            {
                return (null);
            }

            // CalculateOldCRC reads the stream to its end, so the Seek back to 0 is needed before
            // packetizing; without it the loop below would find no data.
            CalculatedCrc = CalculateOldCRC(ImageToCRC);
            ImageToCRC.Seek(0, SeekOrigin.Begin);

            Stream ImageToDownload = new MemoryStream();

            byte PageIndex = 1;
            byte TxPacketIndex = 0;
            byte currentByte = 0;
            byte checkSum = 0;
            byte i = 0;

            while (ImageToCRC.Position < ImageToCRC.Length)
            {
                // The pre-increment runs the body for TxPacketIndex 1 through 17, giving seventeen
                // full packets per page.
                while (++TxPacketIndex < 18)
                {
                    i = 0;
                    checkSum = 0;
                    while (i++ < 59)
                    {
                        currentByte = Convert.ToByte(ImageToCRC.ReadByte());
                        checkSum += currentByte;
                        ImageToDownload.WriteByte(currentByte);
                    }
                    // Two's complement of the data sum, so the 59 data bytes plus this byte add to
                    // zero modulo 256.
                    checkSum = (byte)~checkSum;
                    checkSum++;
                    ImageToDownload.WriteByte(checkSum);
                }
                TxPacketIndex = 0;
                PageIndex++;
                i = 0;
                checkSum = 0;
                // These 21 bytes finish the 1024-byte page; i ends at 22 after this loop, so the
                // padding loop writes 38 bytes of 0xFF (i tested from 22 to 59), filling the
                // packet to 60 bytes.
                while (i++ < 21)
                {
                    currentByte = Convert.ToByte(ImageToCRC.ReadByte());
                    checkSum += currentByte;
                    ImageToDownload.WriteByte(currentByte);
                }
                checkSum = (byte)~checkSum;
                checkSum++;
                ImageToDownload.WriteByte(checkSum);
                while (i++ < 60)
                {
                    ImageToDownload.WriteByte(0xff);
                }
            }

            ImageToDownload.Seek(0, SeekOrigin.Begin);
            return (ImageToDownload);
        }

        /// <summary>
        /// Writes the same packet layout as ConvertFileToStream to a text file, one packet per line
        /// as space-separated upper-case two-digit hex, each line prefixed by its page and packet
        /// number. The first two lines hold the version and the CRC, low byte first. Returns false
        /// only when the hex image is rejected.
        /// </summary>
        public bool ConvertImageToStm(FileStream ImageFile, string FileName, ushort Version)
        {
            // This converts a hex image file to an equivalent .stm file.
            Stream ImageToCRC = GenerateCrcImage(ImageFile);

            if (ImageToCRC == null)
            {
                return (false);
            }

            CalculatedCrc = CalculateOldCRC(ImageToCRC);
            ImageToCRC.Seek(0, SeekOrigin.Begin);

            using (StreamWriter StMFile = new StreamWriter(FileName))
            {
                // Embed version number
                StMFile.WriteLine((Version & 0xff).ToString("x").PadLeft(2, '0').ToUpper() + " " + (((Version & 0xff00) >> 8).ToString("x").PadLeft(2, '0').ToUpper()));
                // Embed CRC
                StMFile.WriteLine((CalculatedCrc & 0xff).ToString("x").PadLeft(2, '0').ToUpper() + " " + (((CalculatedCrc & 0xff00) >> 8).ToString("x").PadLeft(2, '0').ToUpper()));

                byte PageIndex = 1;
                byte TxPacketIndex = 0;
                byte currentByte = 0;
                byte checkSum = 0;
                byte i = 0;

                while (ImageToCRC.Position < ImageToCRC.Length)
                {
                    while (++TxPacketIndex < 18)
                    {
                        // Lines for packets 1 to 17 carry packet numbers 01 to 11 in hex.
                        StMFile.Write(PageIndex.ToString("x").PadLeft(2, '0').ToUpper());
                        StMFile.Write(" ");
                        StMFile.Write(TxPacketIndex.ToString("x").PadLeft(2, '0').ToUpper());
                        StMFile.Write(" ");
                        i = 0;
                        checkSum = 0;
                        while (i++ < 59)
                        {
                            currentByte = Convert.ToByte(ImageToCRC.ReadByte());
                            checkSum += currentByte;
                            StMFile.Write(currentByte.ToString("x").PadLeft(2, '0').ToUpper());
                            StMFile.Write(" ");
                        }
                        checkSum = (byte)~checkSum;
                        checkSum++;
                        StMFile.Write(checkSum.ToString("x").PadLeft(2, '0').ToUpper());
                        StMFile.Write("\n");
                    }

                    // TxPacketIndex is 18 when the inner loop exits, so the short final packet of
                    // each page is numbered 12 in hex.
                    StMFile.Write(PageIndex.ToString("x").PadLeft(2, '0').ToUpper());
                    StMFile.Write(" ");
                    StMFile.Write(TxPacketIndex.ToString("x").PadLeft(2, '0').ToUpper());
                    StMFile.Write(" ");
                    // Reset only after it has been written, so the next page restarts at packet 1
                    // through the pre-increment.
                    TxPacketIndex = 0;
                    PageIndex++;
                    i = 0;
                    checkSum = 0;
                    while (i++ < 21)
                    {
                        currentByte = Convert.ToByte(ImageToCRC.ReadByte());
                        checkSum += currentByte;
                        StMFile.Write(currentByte.ToString("x").PadLeft(2, '0').ToUpper());
                        StMFile.Write(" ");
                    }
                    checkSum = (byte)~checkSum;
                    checkSum++;
                    StMFile.Write(checkSum.ToString("x").PadLeft(2, '0').ToUpper());
                    StMFile.Write(" ");

                    // Padding is written as literal FF text so every line carries 60 byte values
                    // after the two index fields, matching the 60-byte in-memory packets.
                    while (i++ < 60)
                    {
                        StMFile.Write("FF");
                        StMFile.Write(" ");
                    }
                    StMFile.Write("\n");
                }
            }
            return (true);
        }

        /// <summary>
        /// Computes a 16-bit CRC by shifting crc left one bit per step and adding the next stream
        /// bit, most significant first, and XORing 0x8005 whenever bit 15 is set, which clears that
        /// bit before the next shift. After the last byte, further shifts bring in zero bits and
        /// are counted in remaining until it reaches 15; an empty stream therefore returns 0x0000.
        /// The stream is read from its current position and left at its end.
        /// </summary>
        ushort CalculateOldCRC(Stream ImageToCRC)
        {
            // Initialize the temporary CRC Value
            ushort crcTmp = 0x8005;

            // Initialize the CRC value
            ushort crc = 0x0000;

            // Intialize the read remaining counter
            byte remaining = 0;
            const byte TotalRemaining = 15;

            byte message = 0;
            bool read = false;

            byte currentBit = 0x07;

            // CRC Polynominal Calculation Loop
            while (remaining < TotalRemaining)
            {
                // Check to see if top bit is clear, if so continue calculating otherwise
                // check to see if there is new data to read and if so use it otherwise we are
                // going to read a padding byte and calculate the rest.
                if (crc < 0x8000)
                {
                    // top bit is clear, so lets shift the CRC value once
                    crc = Convert.ToUInt16(crc << 1);

                    // Check to see if there is new data to read and if not, thats OK too.
                    if ((ImageToCRC.Position < ImageToCRC.Length) && (read == false))
                    {
                        // The shift that fetches a byte also adds its bit 7 in the same pass; no
                        // new byte is fetched until all eight bits are used, because read stays
                        // true until currentBit wraps.
                        message = Convert.ToByte(ImageToCRC.ReadByte());
                        read = true;
                    }
                    else if ((ImageToCRC.Position == ImageToCRC.Length) && (read == false))
                    {
                        // if we have run out of image data to read then we just shift in
                        // the remaining length by 1 based on the value of remaining which is
                        // the length remaining a total of 16 shifts (total Remaining count 15 = 0)
                        remaining++;
                    }

                    // used to be currentBit >= 0, but 255 is the magic number for a byte being - 1
                    if ( read && (currentBit != 255))
                    {
                        // If there is new data we add in the next bit from the message byte, currentBit acts
                        // as the shifting value of the message and when set to 255 we reset our read flag to
                        // be able to ready new data.
                        crc = (ushort)(crc + Convert.ToUInt16(Convert.ToByte(message >> (currentBit--)) & 0x01));
                    }

                    if (read && (currentBit == 255))
                    {
                        // currentBit was set to 255 (actually a -1 value)
                        // If we are on our last bit to shift, lets set the currentBit value for the next message to 7
                        // in preparation for reading again if read is not 0 we take the next bit after shifting it.
                        currentBit = 7;
                        // Clearing read lets the next shift fetch the following byte, or start
                        // counting remaining once the stream is exhausted.
                        read = false;
                    }

                }
                else
                {
                    // top bit is set lets XOR the polynomial
                    crc = Convert.ToUInt16(crc ^ crcTmp);
                }
            }
            return (crc);
        }

        /// <summary>
        /// Reads one feature report and decodes byte 1 as the bootloader state, plus bytes 2 and 3
        /// as a little-endian CRC when the state is CrcCalculated: [2] = 0x34 and [3] = 0x12 give
        /// ImageCrc 0x1234. The state is preset to UnknownError, so a failed read hands the caller
        /// UnknownError; the return value says whether the read succeeded.
        /// </summary>
        bool GetCurrentState(SafeFileHandle BootloaderHandle, ref BootloaderState_t BootloaderState)
        {
            bool Result = false;

            BootloaderState = BootloaderState_t.UnknownError;

            SensorHubObject.BootloaderHidObject.FeatureReportBuffer[0] = BootloaderReportId;
            Result = NativeHidClass.HidD_GetFeature(
                BootloaderHandle, 
                SensorHubObject.BootloaderHidObject.FeatureReportBuffer,
                SensorHubObject.BootloaderHidObject.FeatureReportBuffer.Length
                );

            if (Result)
            {
                if (SensorHubObject.BootloaderHidObject.FeatureReportBuffer[1] == Convert.ToByte(BootloaderState_t.CrcCalculated))
                {
                    ImageCrc = Convert.ToUInt16(SensorHubObject.BootloaderHidObject.FeatureReportBuffer[2] | (SensorHubObject.BootloaderHidObject.FeatureReportBuffer[3] << 8));
                }
                // The byte is cast without range checking; a value outside the named members just
                // compares unequal to every state UpdateFirmware tests.
                BootloaderState = (BootloaderState_t)SensorHubObject.BootloaderHidObject.FeatureReportBuffer[1];
            }

            return (Result);
        }

        /// <summary>
        /// Performs a feature read and then sends a DoNothing output report over the shared
        /// buffers; the state read is discarded and the return value reflects only the output
        /// report.
        /// </summary>
        bool DoNothing(SafeFileHandle BootloaderHandle)
        {
            bool Result = false;

            // Attempts to retrieve the bootloader state to prime the F415 USB data pump.

            BootloaderState_t BootloaderState = BootloaderState_t.UnknownError;
            GetCurrentState(BootloaderHandle, ref BootloaderState);

            SensorHubObject.BootloaderHidObject.OutputReportBuffer[0] = BootloaderReportId;
            SensorHubObject.BootloaderHidObject.OutputReportBuffer[1] = Convert.ToByte(HidUpdaterCommand_t.DoNothing);

            Result = NativeHidClass.HidD_SetOutputReport(
                BootloaderHandle, 
                SensorHubObject.BootloaderHidObject.OutputReportBuffer,
                SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length
                );

            return (Result);
        }

        /// <summary>
        /// EraseFlash, LockFlash, Reset and ReturnCrc each set only bytes 0 and 1 and send the
        /// whole buffer, so bytes 2 onward still hold the previous report's data.
        /// </summary>
        bool EraseFlash(SafeFileHandle BootloaderHandle)
        {
            bool Result = false;

            SensorHubObject.BootloaderHidObject.OutputReportBuffer[0] = BootloaderReportId;
            SensorHubObject.BootloaderHidObject.OutputReportBuffer[1] = Convert.ToByte(HidUpdaterCommand_t.EraseFlash);

            Result = NativeHidClass.HidD_SetOutputReport(
                BootloaderHandle, 
                SensorHubObject.BootloaderHidObject.OutputReportBuffer,
                SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length
                );

            return (Result);
        }

        /// <summary>
        /// UpdateFirmware sends this only after the device CRC matches CalculatedCrc.
        /// </summary>
        bool LockFlash(SafeFileHandle BootloaderHandle)
        {
            bool Result = false;

            SensorHubObject.BootloaderHidObject.OutputReportBuffer[0] = BootloaderReportId;
            SensorHubObject.BootloaderHidObject.OutputReportBuffer[1] = Convert.ToByte(HidUpdaterCommand_t.LockFlash);

            Result = NativeHidClass.HidD_SetOutputReport(
                BootloaderHandle, 
                SensorHubObject.BootloaderHidObject.OutputReportBuffer,
                SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length
                );

            return (Result);
        }

        bool Reset(SafeFileHandle BootloaderHandle)
        {
            bool Result = false;

            SensorHubObject.BootloaderHidObject.OutputReportBuffer[0] = BootloaderReportId;
            SensorHubObject.BootloaderHidObject.OutputReportBuffer[1] = Convert.ToByte(HidUpdaterCommand_t.Reset);

            Result = NativeHidClass.HidD_SetOutputReport(
                BootloaderHandle, 
                SensorHubObject.BootloaderHidObject.OutputReportBuffer,
                SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length
                );

            return (Result);
        }

        /// <summary>
        /// Only starts the device-side calculation; the value arrives later through
        /// GetCurrentState, which UpdateFirmware polls until the state leaves CalculatingCrc.
        /// </summary>
        bool ReturnCrc(SafeFileHandle BootloaderHandle)
        {
            bool Result = false;

            SensorHubObject.BootloaderHidObject.OutputReportBuffer[0] = BootloaderReportId;
            SensorHubObject.BootloaderHidObject.OutputReportBuffer[1] = Convert.ToByte(HidUpdaterCommand_t.ReturnCrc);

            Result = NativeHidClass.HidD_SetOutputReport(
                BootloaderHandle, 
                SensorHubObject.BootloaderHidObject.OutputReportBuffer,
                SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length
                );

            return (Result);
        }

        /// <summary>
        /// Places the page number in byte 2 and the packet number in byte 3, then fills the rest of
        /// the report from the stream, advancing ImageToSend by the buffer length minus four.
        /// UpdateFirmware numbers these calls 1 to 18 per page, matching the eighteen 60-byte
        /// packets per page in the stream. Always returns true.
        /// </summary>
        bool FillBufferWithImageData(ref Stream ImageToSend)
        {
            bool Result = false;

            SensorHubObject.BootloaderHidObject.OutputReportBuffer[2] = CurrentPageIndex;
            SensorHubObject.BootloaderHidObject.OutputReportBuffer[3] = CurrentTxIndex;

            for (byte i = 4; i < SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length; i++)
            {
                SensorHubObject.BootloaderHidObject.OutputReportBuffer[i] = Convert.ToByte(ImageToSend.ReadByte());
            }
            Result = true;

            return (Result);
        }

        /// <summary>
        /// Order matters: the header bytes go in first, FillBufferWithImageData then fills from
        /// byte 2 onward, and only then is the whole buffer sent.
        /// </summary>
        bool SendFirmwareImageData(SafeFileHandle BootloaderHandle, ref Stream ImageToSend)
        {
            bool Result = false;

            SensorHubObject.BootloaderHidObject.OutputReportBuffer[0] = BootloaderReportId;
            SensorHubObject.BootloaderHidObject.OutputReportBuffer[1] = Convert.ToByte(HidUpdaterCommand_t.SendFirmwareImageData);

            Result = FillBufferWithImageData(ref ImageToSend);

            if (Result)
            {
                Result = NativeHidClass.HidD_SetOutputReport(
                    BootloaderHandle, 
                    SensorHubObject.BootloaderHidObject.OutputReportBuffer,
                    SensorHubObject.BootloaderHidObject.OutputReportBuffer.Length
                    );
            }

            return (Result);
        }

        /// <summary>
        /// Runs the whole update over one bootloader handle and returns true only if erase, every
        /// packet, the CRC match and the lock all succeed. Order: convert the file (setting
        /// CalculatedCrc), erase with one retry, wait with timed progress, require state Default,
        /// send packets with state polling after each, request the device CRC, poll for
        /// CrcCalculated, compare, then lock. UpdateEvent fires synchronously and the method sleeps
        /// between steps, so the calling thread is blocked throughout.
        /// </summary>
        public bool UpdateFirmware(FileStream ImageFile)
        {
            ushort percentComplete = 0;
            string status = null;
            // Both indices restart at 1 on each call, matching the first packet of the converted
            // stream.
            CurrentPageIndex = 1;
            CurrentTxIndex = 1;
            bool Result = false;
            BootloaderState_t BootloaderState = BootloaderState_t.Default;


            {
                using (SafeFileHandle BootloaderHandle = SensorHubObject.GetBootloaderHandle())
                {
                    if (BootloaderHandle != null)
                    {
                        SensorHubObject.Connection DeviceConnection = SensorHubObject.DeviceConnection;
                        // Conversion happens inside the using, so a rejected image returns false
                        // here and the handle is still disposed.
                        Stream ImageToSend = ConvertFileToStream(ImageFile);

                        if (ImageToSend == null)
                        {
                            return (Result);
                        }

                        status = "Erasing Flash";
                        // The erase command is retried once, and the second result decides.
                        Result = EraseFlash(BootloaderHandle);
                        if (Result == false)
                        {
                            Result = EraseFlash(BootloaderHandle);
                        }
                        if (Result)
                        {
                            if (SensorHubObject.BootloaderHidObject.VersionNumber == 19)
                            {
                                // On F415/F411 if we are sitting in the middle of an USB connection we have to attempt to
                                // do something so the F415/F411 can process packets.  GetBootloaderState attempts a packet
                                // transfer.
                                if (DeviceConnection == SensorHubObject.Connection.USB)
                                    DoNothing(BootloaderHandle);
                            }
                            // Timed progress during the erase: events at 0, 5, and so on up to 100
                            // percent, 21 in all, 500 ms apart, about ten and a half seconds with
                            // no device polling.
                            while (percentComplete <= 100)
                            {
                                UpdateEventArgs args = new UpdateEventArgs(percentComplete, status);
                                OnUpdateEvent(args);
                                Thread.Sleep(500);
                                percentComplete += 5;
                            }
                            // Only state Default after the wait counts as a finished erase; any
                            // other state, including UnknownError from a failed read, stops the
                            // update.
                            GetCurrentState(BootloaderHandle, ref BootloaderState);
                            if (BootloaderState.Equals(BootloaderState_t.Default))
                            {
                                Result = true;
                            }
                            else
                            {
                                Result = false;
                            }
                        }

                        if (Result)
                        {
                            status = "Flashing Firmware";
                            percentComplete = 0;
                            // Each pass sends one packet; the stream position advances inside
                            // FillBufferWithImageData, so the loop ends once every packet is read
                            // or a send or state check clears Result.
                            while (((ImageToSend.Position < ImageToSend.Length) && (Result)))
                            {
                                Result = SendFirmwareImageData(BootloaderHandle, ref ImageToSend);

                                if (SensorHubObject.BootloaderHidObject.VersionNumber == 19)
                                {
                                    // On F415/F411 if we are sitting in the middle of an USB connection we have to attempt to
                                    // do something so the F415/F411 can process packets.  GetBootloaderState attempts a packet
                                    // transfer.
                                    if (DeviceConnection == SensorHubObject.Connection.USB)
                                        DoNothing(BootloaderHandle);
                                }
                                if (Result)
                                {
                                    // Packet numbers run 1 to 18, so reaching 19 means a page is
                                    // done: the page advances and progress is reported. After 5400
                                    // bytes of a 10800-byte stream, for example, the event carries
                                    // 50.
                                    CurrentTxIndex++;
                                    if (CurrentTxIndex == 19)
                                    {
                                        CurrentTxIndex = 1;
                                        CurrentPageIndex++;

                                        percentComplete = Convert.ToUInt16((ImageToSend.Position * 100) / ImageToSend.Length);
                                        UpdateEventArgs args = new UpdateEventArgs(percentComplete, status);
                                        OnUpdateEvent(args);
                                        Thread.Sleep(1000);
                                    }
                                    // Polls up to 100 times for Default after each packet. Result
                                    // is cleared only by IncorrectDataIndex, IncorrectCrc or
                                    // UnknownError, which then ends the send loop; polling itself
                                    // continues until Default or the limit.
                                    GetCurrentState(BootloaderHandle, ref BootloaderState);
                                    ushort attempts = 0;
                                    while ((!(BootloaderState.Equals(BootloaderState_t.Default))) && attempts < 100)
                                    {
                                        if ((BootloaderState.Equals(BootloaderState_t.IncorrectDataIndex)) || (BootloaderState.Equals(BootloaderState_t.IncorrectCrc)) || BootloaderState.Equals(BootloaderState_t.UnknownError))
                                        {
                                            Result = false;
                                        }
                                        GetCurrentState(BootloaderHandle, ref BootloaderState);
                                        attempts++;
                                    }
                                }
                            }
                        }

                        if (Result)
                        {
                            // The verify phase reports 0 percent once and waits a second before
                            // asking the device for its CRC.
                            status = "Verifying Image";
                            percentComplete = 0;
                            UpdateEventArgs args = new UpdateEventArgs(percentComplete, status);
                            OnUpdateEvent(args);
                            Thread.Sleep(1000);
                            Result = ReturnCrc(BootloaderHandle);

                            if (SensorHubObject.BootloaderHidObject.VersionNumber == 19)
                            {
                                // On F415/F411 if we are sitting in the middle of an USB connection we have to attempt to
                                // do something so the F415/F411 can process packets.  GetBootloaderState attempts a packet
                                // transfer.
                                if (DeviceConnection == SensorHubObject.Connection.USB)
                                    DoNothing(BootloaderHandle);
                            }

                            if (Result)
                            {
                                // Reset so that only a CrcCalculated state with a matching CRC,
                                // followed by a successful lock, can make the update succeed.
                                Result = false;
                                // Seeding the state guarantees at least one poll; the loop stops
                                // when the state changes or after 100 reads.
                                BootloaderState = BootloaderState_t.CalculatingCrc;
                                ushort attempts = 0;
                                while (BootloaderState.Equals(BootloaderState_t.CalculatingCrc) && (attempts < 100))
                                {
                                    GetCurrentState(BootloaderHandle, ref BootloaderState);
                                    attempts++;
                                }
                                // GetCurrentState stores ImageCrc only on this state, so the
                                // comparison below uses the CRC from the same poll.
                                if (BootloaderState.Equals(BootloaderState_t.CrcCalculated))
                                {
                                    if (CalculatedCrc == ImageCrc)
                                    {
                                        Result = LockFlash(BootloaderHandle);

                                        if (SensorHubObject.BootloaderHidObject.VersionNumber == 19)
                                        {
                                            // On F415/F411 if we are sitting in the middle of an USB connection we have to attempt to
                                            // do something so the F415/F411 can process packets.  GetBootloaderState attempts a packet
                                            // transfer.
                                            if (DeviceConnection == SensorHubObject.Connection.USB)
                                                DoNothing(BootloaderHandle);
                                        }
                                    }
                                    else
                                    {
                                        // On a mismatch both CRCs are printed in hex to the
                                        // console and the update fails without locking.
                                        Console.WriteLine("{0:X}, {1:X}", CalculatedCrc, ImageCrc);
                                        Result = false;
                                    }
                                }
                            }
                        }
                        // Reached on every path after a successful conversion; any exception from
                        // closing is swallowed so it cannot change Result.
                        try
                        {
                            ImageToSend.Close();
                            ImageToSend.Dispose();
                        }
                        catch
                        {
                            ;
                        }
                    }
                }
            }

            return (Result);
        }

        /// <summary>
        /// Raises UpdateEvent on the calling thread and does nothing when no handler is attached;
        /// derived classes can override it to intercept progress.
        /// </summary>
        protected virtual void OnUpdateEvent(UpdateEventArgs e)
        {
            if (updateEvent != null)
                updateEvent(this, e);
        }

        /// <summary>
        /// States read from byte 1 of the feature report, UnknownError = 0 up to
        /// BootloaderVersionReturned = 10. UpdateFirmware waits for Default, treats CalculatingCrc
        /// as busy and treats IncorrectDataIndex, IncorrectCrc and UnknownError as failures.
        /// </summary>
        public enum BootloaderState_t
        {
            UnknownError = 0x0,
            Default,
            BufferingData,
            IncorrectDataIndex,
            ErasingFlash,
            Flashing,
            CalculatingCrc,
            IncorrectCrc,
            CrcCalculated,
            FirmwareVersionReturned,
            BootloaderVersionReturned
        }

        /// <summary>
        /// Command codes placed in byte 1 of each output report through Convert.ToByte; DoNothing =
        /// 0 through Reset = 6, with SwitchToDebugMode set explicitly to 0x0a.
        /// </summary>
        public enum HidUpdaterCommand_t
        {
            DoNothing = 0x00,
            SendFirmwareImageData,
            EraseFlash,
            ReturnCrc,
            SwitchToSensorMode,
            LockFlash,
            Reset,
            SwitchToDebugMode = 0xa,
        }

    }
}
