/*
 * Finds the sensor hub among the present HID devices, reports its mode, version numbers and
 * connection, and runs a device-control executable to query, disable, enable or remove it.
 * GetDeviceHandle walks the SetupDi list of HID interfaces and filters each one by its path text.
 * It opens each candidate with CreateFile and keeps the first whose vendor and product IDs match,
 * sizing the caller's three report buffers from HidP_GetCaps. GetSensorHubInfo tries the sensor,
 * debug and bootloader handle types in that order and stops at the first that opens, then falls
 * back to a sensor-API lookup. GetStatus, DisableDevice, EnableDevice and RemoveDevice each start
 * the tool chosen by CheckForStDevCon and turn its result into a STDevConReturnCodes value, which
 * GetDeviceStatus and ReenumerateDevice chain into recovery sequences.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using Microsoft.Win32.SafeHandles;
using Microsoft.WindowsAPICodePack.Sensors;

namespace JaltaRia
{
    /// <summary>
    /// Holds no instance fields, only constants, so every method works from its arguments and from
    /// external calls, and one instance can be reused.
    /// </summary>
    public class SensorHubClass
    {
        //------------
        // Vendor Info
        //------------
        private const UInt16 UsbVendorId = 0x0483;
        /// <summary>
        /// A device path passes the first filter if it contains this text or the vendor ID written
        /// in lower-case hex without leading zeros, which for 0x0483 is "483"; Contains is
        /// case-sensitive, so either text must appear exactly as written.
        /// </summary>
        private const string PnpVendorId = @"smo";

        //  Report Types

        private const int InputReport = 0;                      //  The HID device reports input to the host.
        private const int OutputReport = 1;                     //  The HID device requires output reports from the host.
        /// <summary>
        /// These three values index ReportBuffers in ResizeReportArrays, and FeatureReport + 1
        /// gives the array length of three in GetSensorHubInfo.
        /// </summary>
        private const int FeatureReport = 2;                    //  The HID device has a feature report.


        /// <summary>
        /// Returns the first opened handle whose path passes the filters, whose VendorID equals
        /// UsbVendorId and whose ProductID equals the numeric value of SensorHubHandleType. On a
        /// match it also resizes ReportBuffers, which must have three slots, and writes the
        /// attributes' version number into Version. The result is null when no path passed the
        /// filters or the device list could not be built. It is an invalid handle when CreateFile
        /// failed, and a closed handle when the last opened candidate was rejected, so callers must
        /// test IsClosed and IsInvalid as well as null.
        /// </summary>
        public SafeFileHandle GetDeviceHandle(SensorHubHandleType_t SensorHubHandleType, byte[][] ReportBuffers, ref UInt16 Version)
        {
            bool Found = false;
            SafeFileHandle DeviceHandle = null;
            IntPtr DeviceInfoSet = IntPtr.Zero;                 // the IntPtr for the device info set
            Guid GuidHID = new Guid();                          // the GUID for HIDClass devices for SetupDi APIs

            //----------------
            // Get GUID for HID class devices
            //----------------

            Native.HidD_GetHidGuid(ref GuidHID);

            //----------------
            // Get information about all HIDClass devices
            //----------------

            Found = GetDeviceInfoSet(ref DeviceInfoSet);      // gets a list of all HID devices
            // When SetupDiGetClassDevs failed, the loop is skipped and DeviceHandle stays null.
            if (Found)
            {
                //----------------
                // Prepare for calls
                //----------------
                int MemberIndex = 0;                                // Cycle through the returned list of HIDClass devices.
                bool Success = false;
                
                Native.SP_DEVICE_INTERFACE_DATA DeviceInfoData = new Native.SP_DEVICE_INTERFACE_DATA();
                    // cbSize must hold the struct's marshalled size before
                    // SetupDiEnumDeviceInterfaces is called; the one struct is reused and
                    // overwritten for every index.
                    DeviceInfoData.cbSize = Marshal.SizeOf(DeviceInfoData);

                // At most the indices 0 to 31 are examined; the loop also ends early when
                // enumeration runs out, on a detail-data or open failure, on a failed attribute
                // query, or on the first matching device.
                while (MemberIndex < 32)                               // this max should be plenty to detect whatever is attached
                {
                    //----------------
                    // Create a structure to retrieve information about a specific interface.
                    //----------------
                    Success = Native.SetupDiEnumDeviceInterfaces
                                     (DeviceInfoSet,            // Interface device info handle.
                                     IntPtr.Zero,               // Optional device information.
                                     ref GuidHID,               // GUID for HID interface class.
                                     MemberIndex,               // HID list index.
                                     ref DeviceInfoData);       // Interface device info data.

                    if (!Success)
                    {
                        //  A false return indicates no more items are left.
                        break;
                    }

                    //--------------------
                    // Prepare for calls
                    //--------------------
                    Success = false;

                    // The first SetupDiGetDeviceInterfaceDetail call passes a null buffer of size
                    // zero only to learn RequiredSize, and its false return is ignored; the second
                    // call uses that size for both the buffer length and the output.
                    int RequiredSize = 0;

                    //---------------------
                    // Allocate memory for
                    // SP_DEVICE_INTERFACE_DETAIL_DATA
                    //---------------------

                    Success = Native.SetupDiGetDeviceInterfaceDetail
                                     (DeviceInfoSet,            // Interface device info handle.
                                     ref DeviceInfoData,        // Interface data for the found interface.
                                     IntPtr.Zero,
                                     0,                         // Set size to zero to retrieve the required buffer size.
                                     ref RequiredSize,          // Required size in bytes.
                                     IntPtr.Zero);              // Structure that receives information about the specified interface object. Optional.

                    //---------------------
                    // Unmanaged Memory: Allocate the required size for the detail struct and a pointer to it.
                    //---------------------
                    IntPtr DetailDataBuffer = Marshal.AllocHGlobal(RequiredSize);
                    // Writes the cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA into the first four
                    // bytes: in a 32-bit process it is 4 plus one character (6 with Unicode, 5
                    // with ANSI), in a 64-bit process it is 8 because of structure padding, and
                    // SetupDi rejects a value that does not match the native layout.
                    Marshal.WriteInt32(DetailDataBuffer, IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8);

                    //---------------------
                    // Get the structure
                    //---------------------
                    Success = Native.SetupDiGetDeviceInterfaceDetail
                                     (DeviceInfoSet,            // Interface device info handle.
                                     ref DeviceInfoData,        // Interface data for the found interface.
                                     DetailDataBuffer,          // SP_DEVICE_INTERFACE_DETAIL_DATA structure.  Returns the device path of the found interface.
                                     RequiredSize,              // Size of the SP_DEVICE_INTERFACE_DETAIL_DATA structure.
                                     ref RequiredSize,          // Buffer size required to get the detail data.
                                     IntPtr.Zero);              // Size of the SP_DEVICE_INTERFACE_DETAIL_DATA structure.

                    // A failed detail query frees the buffer and ends the whole search rather than
                    // moving to the next index.
                    if (!Success)
                    {
                        Marshal.FreeHGlobal(DetailDataBuffer);
                        break;
                    }

                    //---------------------
                    // Get the device path name from the structure.
                    // The path name member is located after the cbsize member of the structure, which is 4 bytes.
                    //---------------------

                    IntPtr pDevicePath = new IntPtr(DetailDataBuffer.ToInt64() + 4);
                    // Reads the null-terminated path in the platform's default character set,
                    // matching the CharSet.Auto import that filled it.
                    string DevicePath = Marshal.PtrToStringAuto(pDevicePath);

                    // Paths without either vendor text are skipped without being opened, and their
                    // buffer is freed before the next index.
                    if (!DevicePath.Contains(PnpVendorId) && !DevicePath.Contains(UsbVendorId.ToString("x")))
                    {
                        Marshal.FreeHGlobal(DetailDataBuffer);
                        MemberIndex++;
                        continue;   // try again
                    }

                    // For the debug and sensor handle types only a path containing "col02"
                    // qualifies; other handle types, such as Bootloader in GetSensorHubInfo,
                    // accept any collection of the device.
                    if (SensorHubHandleType.Equals(SensorHubHandleType_t.DebugMode) ||
                        SensorHubHandleType.Equals(SensorHubHandleType_t.SensorMode))
                    {
                        if (!DevicePath.Contains("col02"))
                        {
                            Marshal.FreeHGlobal(DetailDataBuffer);
                            MemberIndex++;
                            continue;   // try again
                        }
                    }

                    // Opened for overlapped read and write with read and write sharing, so other
                    // handles to the same collection can stay open at the same time.
                    DeviceHandle = Native.CreateFile(DevicePath,                        // device path    
                        Native.GENERIC_WRITE | Native.GENERIC_READ,                     // Read/Write Access  
                        Native.FILE_SHARE_READ | Native.FILE_SHARE_WRITE,               // Shared Modes
                        IntPtr.Zero,                                                    // lpSecurityAttributes  
                        Native.OPEN_EXISTING,                                           // Open Existing  
                        Native.FILE_ATTRIBUTE_NORMAL | Native.FILE_FLAG_OVERLAPPED,     // file attributes  
                        0);                                                             // hTemplateFile 


                    //---------------------
                    // Open the handle for the device
                    //---------------------
                   
                    if (DeviceHandle.IsInvalid) // Confirm that the device is valid.
                    {
                        //------------------
                        // The device is not one of the sensor hub devices. 
                        // Free the memory allocated from the heap for the device path.
                        //------------------
                        Marshal.FreeHGlobal(DetailDataBuffer);
                        // The search stops here, and the invalid handle is what the caller
                        // receives and detects through IsInvalid.
                        break;
                    }

                    //---------------------
                    // Populate an Attributes structure to verify the device is designated to be a sensor hub.
                    //---------------------
                    
                    Native.HIDD_ATTRIBUTES Attributes = new Native.HIDD_ATTRIBUTES();
                    // Size must hold the struct's byte size before HidD_GetAttributes fills in the
                    // IDs and version.
                    Attributes.Size = Marshal.SizeOf(Attributes);

                    Success = Native.HidD_GetAttributes(DeviceHandle, ref Attributes);
                    // A failed attribute query closes the handle and ends the search, so the
                    // caller receives a closed handle.
                    if (!Success)    // Confirm that the attributes are returned.
                    {
                        Marshal.FreeHGlobal(DetailDataBuffer);
                        DeviceHandle.Close();                   
                        break;
                    }
                    
                    //---------------------
                    // get the attributes 
                    //---------------------
                    
                    if (Attributes.VendorID.Equals(UsbVendorId) && (Attributes.ProductID.Equals(Convert.ToUInt16(SensorHubHandleType))))
                    {
                        //---------------------
                        // Input report and output associated buffers must be set prior to write operation
                        //---------------------

                        Boolean blRetVal = GetAttributes(ref DeviceHandle, DetailDataBuffer, ReportBuffers);

                        // Reached only on a vendor and product match. GetAttributes has already
                        // sized ReportBuffers and freed DetailDataBuffer on every one of its
                        // paths, so the buffer is not freed here. VersionNumber is signed, and
                        // Convert.ToUInt16 throws OverflowException for a negative value.
                        Version = Convert.ToUInt16(Attributes.VersionNumber);

                        // The matched handle stays open and is returned; from here the caller owns
                        // it and must close it.
                        break;
                    }
                    else
                    {
                        // Non-matching devices are closed and their buffer freed; DeviceHandle
                        // keeps the closed handle, which is what is returned if the list ends
                        // without a match.
                        Marshal.FreeHGlobal(DetailDataBuffer);
                        DeviceHandle.Close();
                    }
                    
                    //---------------------
                    // Next device.
                    //---------------------
                    MemberIndex = MemberIndex + 1;
                }
            }

            //---------------------
            // Free the memory reserved for DeviceInfoSet returned by SetupDiGetClassDevs.
            //---------------------
            Native.SetupDiDestroyDeviceInfoList(DeviceInfoSet);

            //---------------------
            // Return the device handle to the calling code.
            //---------------------

            return DeviceHandle;
        }





        /// <summary>
        /// Fills DeviceInfoSet with the list of present HID interfaces and returns false when
        /// SetupDiGetClassDevs gives INVALID_HANDLE_VALUE, which is -1 in both 32-bit and 64-bit
        /// processes, hence the comparison through ToInt64.
        /// </summary>
        private bool GetDeviceInfoSet(ref IntPtr DeviceInfoSet)
        {
            //---------------------
            // Gets a device information set for all HID class devices present in the system.
            //---------------------
                                                    	
            //---------------------
            // Gets a device information set for a list of devices
            // specified in the specified class GUID.
            // This allows us to retrieve a D_I_S handle
            // that can be used in later calls.  
            //---------------------

            Boolean blResult = false;

            //---------------------
            // Get GUID for HID class.
            //---------------------
            Guid GuidHID = new Guid();
            // Looks up the HID interface class GUID on its own; GetDeviceHandle fetches the same
            // GUID separately for SetupDiEnumDeviceInterfaces.
            Native.HidD_GetHidGuid(ref GuidHID);

            // With DIGCF_DEVICEINTERFACE, GuidHID is read as an interface class GUID, which is the
            // form SetupDiEnumDeviceInterfaces enumerates with.
            DeviceInfoSet = Native.SetupDiGetClassDevs(ref GuidHID,             // Filter for only HID class devices.
                IntPtr.Zero,                                                    // The enumerator.
                IntPtr.Zero,                                                    // Handle to the parent.
                (Native.DIGCF_PRESENT | Native.DIGCF_DEVICEINTERFACE));         // Return only devices that are currently present in the system and limit the number of them to any supported interface types.

            if (DeviceInfoSet.ToInt64() != -1)
            {
                blResult = true;
            }

            return blResult;
        }

        /// <summary>
        /// Reads the top-level collection's capabilities through preparsed data and resizes
        /// ReportBuffers to its input, output and feature report lengths. Every path frees
        /// DetailDataBuffer, so GetDeviceHandle must not free it again after this call.
        /// </summary>
        private Boolean GetAttributes(ref SafeFileHandle DeviceHandle, IntPtr DetailDataBuffer, byte[][] ReportBuffers)
        {
            //---------------------
            // Get the capabilites of the device to obtain report lengths
            //---------------------

            Boolean Result = false;

            //---------------------
            // Preparsed data must be created by the driver in the form of a buffer of structures.
            //---------------------
            IntPtr PreparsedData = new IntPtr();
            // On success PreparsedData points to a buffer allocated by the HID library, which must
            // be released with HidD_FreePreparsedData once HidP_GetCaps has used it.
            Result = Native.HidD_GetPreparsedData(DeviceHandle, ref PreparsedData);

            // On this path the handle is closed and the detail buffer freed, so GetDeviceHandle's
            // caller receives a closed handle.
            if (!Result) 
            {  
                Result = Native.HidD_FreePreparsedData(PreparsedData);   
                if (!Result) 
                {
                    DeviceHandle.Close();
                }
                Marshal.FreeHGlobal(DetailDataBuffer);
                DeviceHandle.Close();
                return true;                     
            }

            //---------------------
            // populate the capabilities structure
            //---------------------            

            Native.HIDP_CAPS Capabilities = new Native.HIDP_CAPS();
            int rv = 0;

            rv = Native.HidP_GetCaps(PreparsedData, ref Capabilities);
            // Only a return of -1 takes the failure path; any other status goes on to resize the
            // buffers.
            if (rv == -1)
            {
                Result = Native.HidD_FreePreparsedData(PreparsedData);   
                if (!Result) 
                {
                    DeviceHandle.Close();
                }
                Marshal.FreeHGlobal(DetailDataBuffer);
                DeviceHandle.Close();
                return true;
            }

            // Capabilities is a value struct filled by HidP_GetCaps, so its lengths stay valid
            // after the preparsed data is freed below.
            ResizeReportArrays(Capabilities, ReportBuffers);

            Result = Native.HidD_FreePreparsedData(PreparsedData);   
            if (!Result) 
            {
                DeviceHandle.Close();
            }

            Marshal.FreeHGlobal(DetailDataBuffer);

            return true;
        }

        /// <summary>
        /// Array.Resize replaces each slot with an array of the reported length and creates one
        /// when the slot is null, as it is when called from GetSensorHubInfo. The new element
        /// arrays are stored in the caller's jagged array, so the caller sees them; an
        /// InputReportByteLength of 65, for example, gives ReportBuffers[0] 65 bytes. A negative
        /// Int16 length makes Array.Resize throw ArgumentOutOfRangeException.
        /// </summary>
        void ResizeReportArrays(Native.HIDP_CAPS Capabilities, byte[][] ReportBuffers)
        {
            Array.Resize(ref ReportBuffers[InputReport], Capabilities.InputReportByteLength);
            Array.Resize(ref ReportBuffers[OutputReport], Capabilities.OutputReportByteLength);
            Array.Resize(ref ReportBuffers[FeatureReport], Capabilities.FeatureReportByteLength);
        }

        /// <summary>
        /// Asks the Windows sensor API for sensors of the fixed type GUID and parses characters 1
        /// to 4 of Model as hex for each whose Manufacturer matches the expected text. A model
        /// string such as "V0013" gives 0x0013, which is 19. The last matching sensor wins, and any
        /// exception, such as one from a model string shorter than five characters or from non-hex
        /// digits, leaves the result at 0.
        /// </summary>
        private UInt16 GetVersionViaCustomSensor()
        {
            UInt16 CurrentVersion = 0;

            Guid STMSensorAccelerometer3D = new Guid(   0xE83AF229,
                                                        0x8640,
                                                        0x4D18,
                                                        0xA2, 0x13, 0xE2, 0x26, 0x75, 0xEB, 0xB2, 0xC3);
            try
            {
                SensorList<Sensor> list = SensorManager.GetSensorsByTypeId(STMSensorAccelerometer3D);
                foreach (var sensor in list)
                {
                    if (sensor.Manufacturer.Equals("STM"))
                    {
                        string VersionStr = sensor.Model.Substring(1, 4);
                        CurrentVersion = UInt16.Parse(VersionStr, System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                }
                list.Clear();
            }
            catch
            {
            }

            return CurrentVersion;
        }
        /// <summary>
        /// Returns true only when exactly one sensor of that type is reported; zero or several
        /// sensors, or any exception from the sensor API, give false.
        /// </summary>
        private bool IsCustomSensorPresent()
        {
            bool bIsPresent = false;

            Guid STMSensorAccelerometer3D = new Guid(   0xE83AF229,
                                                        0x8640,
                                                        0x4D18,
                                                        0xA2, 0x13, 0xE2, 0x26, 0x75, 0xEB, 0xB2, 0xC3);
            try
            {
                SensorList<Sensor> list = SensorManager.GetSensorsByTypeId(STMSensorAccelerometer3D);
                if (list.Count == 1)
                {
                    bIsPresent = true;
                }
            }
            catch
            {
            }

            return bIsPresent;
        }

        /// <summary>
        /// Resets all outputs, then tries the handle types sensor, debug and bootloader in that
        /// order and stops at the first that yields an open, valid handle, setting CurrentMode from
        /// it. Each attempt writes its attributes version into its own slot of CurrentVersion (FW
        /// at 2, APP at 1, BL at 0), so CurrentVersion needs at least three elements or Array.Clear
        /// throws. When no handle opens, the custom sensor lookup can still set SensorMode and the
        /// firmware version.
        /// </summary>
        public void GetSensorHubInfo(ref SensorHubMode_t CurrentMode, ref UInt16[] CurrentVersion, ref ConnectionProtocol_t ConnectionProtocol, ref ProcessorType_t ProcessorType)
        {
            // FeatureReport is 2, so this gives three slots, indexed by the report type constants.
            const byte NumHIDBufferTypes = FeatureReport + 1;        // HID buffer lengths retrieved by HidP_GetCaps are in an array of three types.
            byte[][] ReportBuffers = new byte[NumHIDBufferTypes][];
            SafeFileHandle DeviceHandle = null;

            CurrentMode = SensorHubMode_t.None;
            System.Array.Clear(CurrentVersion, 0, 3);
            // The connection protocol comes from the device-control tool and does not depend on
            // which handle type is found.
            ConnectionProtocol = GetConnectionProtocol();
            ProcessorType = ProcessorType_t.Unknown;

            if (CurrentMode.Equals(SensorHubMode_t.None))
            {
                // A sensor-mode match writes its attributes version into the firmware slot.
                DeviceHandle = GetDeviceHandle(SensorHubHandleType_t.SensorMode, ReportBuffers, ref CurrentVersion[FW_VERSION_POSITION] );
                try
                {
                    // A null handle from GetDeviceHandle throws at IsClosed before the null test
                    // is reached; the empty catch then leaves CurrentMode at None, so the next
                    // handle type is tried.
                    if ((!DeviceHandle.IsClosed) && (!DeviceHandle.IsInvalid) && (DeviceHandle != null))
                    {
                        CurrentMode = SensorHubMode_t.SensorMode;
                        // In sensor mode the bootloader version and processor type come from
                        // SensorClass rather than from HID attributes.
                        CurrentVersion[BL_VERSION_POSITION] = (UInt16)SensorClass.GetBootloaderVersion();
                        ProcessorType = (ProcessorType_t)SensorClass.GetProcessorType();
                    }
                }
                catch
                {
                }
            }

            if (CurrentMode.Equals(SensorHubMode_t.None))
            {
                // The debug handle's attributes version goes into the APP slot.
                DeviceHandle = GetDeviceHandle(SensorHubHandleType_t.DebugMode, ReportBuffers, ref CurrentVersion[APP_VERSION_POSITION]);
                try
                {
                    if ((!DeviceHandle.IsClosed) && (!DeviceHandle.IsInvalid) && (DeviceHandle != null))
                    {
                        CurrentMode = SensorHubMode_t.DebugMode;
                    }
                }
                catch
                {
                }
            }

            if (CurrentMode.Equals(SensorHubMode_t.None))
            {
                // The bootloader attempt has no "col02" filter in GetDeviceHandle and writes its
                // version into the BL slot.
                DeviceHandle = GetDeviceHandle(SensorHubHandleType_t.Bootloader, ReportBuffers, ref CurrentVersion[BL_VERSION_POSITION]);
                try
                {
                    if ((!DeviceHandle.IsClosed) && (!DeviceHandle.IsInvalid) && (DeviceHandle != null))
                    {
                        CurrentMode = SensorHubMode_t.BootloaderMode;
                    }
                }
                catch
                {
                }
            }

            // Closes the handle from the last attempt made, which is the open one when any attempt
            // succeeded; earlier attempts leave only closed, invalid or null handles, and the
            // empty catches absorb a null.
            try { DeviceHandle.Close(); }
            catch { }

            try { DeviceHandle.Dispose(); }
            catch { }

            // Fallback when no HID handle matched: a single sensor of the custom type is taken as
            // sensor mode, and its model string supplies the firmware version.
            if (CurrentMode.Equals(SensorHubMode_t.None))
            {
                bool bIsPresent = IsCustomSensorPresent();
                if (bIsPresent)
                {
                    CurrentMode = SensorHubMode_t.SensorMode;
                    CurrentVersion[FW_VERSION_POSITION] = GetVersionViaCustomSensor();
                }
            }
        }

        /// <summary>
        /// Checks the ACPI device ID first and reports I2C when the tool says it is running,
        /// disabled or failed to load. Only when that check fails does it check the USB hardware ID
        /// and report USB on the same three results. Any other result, including GenWinFailure when
        /// the tool file is missing, leaves Unknown.
        /// </summary>
        public ConnectionProtocol_t GetConnectionProtocol()
        {
            ConnectionProtocol_t CurrentConnectionProtocol = ConnectionProtocol_t.Unknown;

            int rv = GetStatus(@"ACPI\SMO91D0");

            if ((rv == (int)STDevConReturnCodes.DeviceDisabled) ||
                (rv == (int)STDevConReturnCodes.DriverRunning) ||
                (rv == (int)STDevConReturnCodes.DriverFailedLoad))
            {
                CurrentConnectionProtocol = ConnectionProtocol_t.I2C;
            }
            else
            {
                rv = GetStatus(@"USB\VID_0483&PID_91D*");
                if ((rv == (int)STDevConReturnCodes.DeviceDisabled) ||
                    (rv == (int)STDevConReturnCodes.DriverRunning) ||
                    (rv == (int)STDevConReturnCodes.DriverFailedLoad))
                {
                    CurrentConnectionProtocol = ConnectionProtocol_t.USB;
                }
            }
            return CurrentConnectionProtocol;
        }

        /// <summary>
        /// Blocks the calling thread for about DelayTime milliseconds in 100 ms steps while
        /// rewriting one console line with the whole seconds left. For 2500 it prints 2 six times,
        /// then 1 ten times, then 0 nine times, over 25 steps. The carriage return lets each count
        /// overwrite the last, and zero or a negative DelayTime skips the wait.
        /// </summary>
        private void Delay(int DelayTime)
        {
            while (DelayTime > 0)
            {
                Console.Write("Please wait... " + (DelayTime / 1000).ToString().PadLeft(2) + "\r");
                DelayTime = DelayTime - 100;                // main thread delay
                Thread.Sleep(100);
            }
            Console.WriteLine("Please wait...");
        }

        /// <summary>
        /// Slot indexes into the three-element CurrentVersion array filled by GetSensorHubInfo and
        /// read by ReenumerateDevice.
        /// </summary>
        private const UInt16 FW_VERSION_POSITION = 2;
        private const UInt16 APP_VERSION_POSITION = 1;
        private const UInt16 BL_VERSION_POSITION = 0;

        /// <summary>
        /// Brings the ACPI device into a running state where possible: a running driver needs
        /// nothing, a disabled device is enabled, and a device in a problem state is disabled and
        /// then enabled. Returns false when the status ranks below DriverRunning or when a disable
        /// or enable step fails. RestartRequired is set when the failing code is
        /// RestartToOperateRequired.
        /// </summary>
        public bool GetDeviceStatus(ref bool RestartRequired)
        {
            bool CanContinue = false;
            bool DeviceDisabled = false;
            bool DeviceInProblemState = false;

            RestartRequired = false;

            int rv = GetStatus(@"ACPI\SMO91D0");
            // Relies on the numeric order of STDevConReturnCodes: every code below DriverRunning
            // counts as unusable, and any code at or above it that the switch does not name
            // continues with no action.
            if (rv < (int)STDevConReturnCodes.DriverRunning)
            {
                CanContinue = false;
                if (rv == (int)STDevConReturnCodes.RestartToOperateRequired)
                {
                    RestartRequired = true;
                }
            }
            else
            {
                CanContinue = true;
                switch (rv)
                {
                    case (int)STDevConReturnCodes.DriverRunning:
                        break;

                    case (int)STDevConReturnCodes.DeviceDisabled:
                        DeviceDisabled = true;
                        break;

                    case (int)STDevConReturnCodes.DriverFailedLoad:
                        DeviceDisabled = true;
                        DeviceInProblemState = true;
                        break;
                }
            }

            if (CanContinue)
            {
                if (DeviceInProblemState)
                {
                    //  For consistency, disable the device first.
                    rv = DisableDevice(@"ACPI\SMO91D0");  
                    if (rv != (int)STDevConReturnCodes.Success)
                    {
                        CanContinue = false;
                        if (rv == (int)STDevConReturnCodes.RestartToOperateRequired)
                        {
                            RestartRequired = true;
                        }
                    }
                }
            }

            if (CanContinue)
            {
                if (DeviceDisabled)
                {
                    // Reached for both DeviceDisabled and DriverFailedLoad, the latter only after
                    // its disable step returned Success.
                    rv = EnableDevice(@"ACPI\SMO91D0");
                    if (rv != (int)STDevConReturnCodes.Success)
                    {
                        CanContinue = false;
                        if (rv == (int)STDevConReturnCodes.RestartToOperateRequired)
                        {
                            RestartRequired = true;
                        }
                    }
                }
            }
            return CanContinue;
        }

        /// <summary>
        /// Restarts the ACPI device by disabling it, waiting DelayTime milliseconds through Delay
        /// and enabling it again, each step running only when the previous one returned Success.
        /// First, a hub found in sensor mode with a firmware version below 0x0013 has its HID
        /// device removed. Returns false at the first failing step and sets RestartRequired when
        /// that step's code is RestartToOperateRequired.
        /// </summary>
        public bool ReenumerateDevice(int DelayTime, ref bool RestartRequired)
        {
            bool CanContinue = true;

            SensorHubMode_t CurrentMode = SensorHubMode_t.None;
            UInt16[] CurrentVersion = new UInt16[3];
            ConnectionProtocol_t ConnectionProtocol = ConnectionProtocol_t.Unknown;
            ProcessorType_t ProcessorType = ProcessorType_t.Unknown;

            RestartRequired = false;

            // Fresh locals collect the hub info; only the mode and the firmware slot are read
            // here.
            GetSensorHubInfo( ref CurrentMode, ref CurrentVersion, ref ConnectionProtocol, ref ProcessorType );

            // A firmware version of 0x0012 (18), for example, leads to removal, while 0x0013 and
            // above, or any other mode, skip it. Removal acts on the HID device ID, while disable
            // and enable act on the ACPI device ID.
            if (CurrentMode.Equals(SensorHubMode_t.SensorMode) && (CurrentVersion[FW_VERSION_POSITION] < 0x0013))
            { 
                Console.WriteLine("Removing device");
                int rv = this.RemoveDevice(@"HID\SMO91D0");
                if (rv != (int)STDevConReturnCodes.Success)
                {
                    CanContinue = false;
                    if (rv == (int)STDevConReturnCodes.RestartToOperateRequired)
                    {
                        RestartRequired = true;
                    }
                }
            }

            if (CanContinue)
            {
                Console.WriteLine("Disabling device");
                int rv = this.DisableDevice(@"ACPI\SMO91D0");
                if (rv != (int)STDevConReturnCodes.Success)
                {
                    CanContinue = false;
                    if (rv == (int)STDevConReturnCodes.RestartToOperateRequired)
                    {
                        RestartRequired = true;
                    }
                }
            }

            if (CanContinue)
            {
                // The wait sits between disable and enable and is skipped once any step has
                // failed.
                Delay(DelayTime);
            }
            
            if (CanContinue)
            {
                Console.WriteLine("Enabling device");
                int rv = this.EnableDevice(@"ACPI\SMO91D0");
                if (rv != (int)STDevConReturnCodes.Success)
                {
                    CanContinue = false;
                    if (rv == (int)STDevConReturnCodes.RestartToOperateRequired)
                    {
                        RestartRequired = true;
                    }
                }
            }



            return CanContinue;
        }

        //  ==================================
        //  Private functions.
        //  ==================================

        private bool CheckForStDevCon(ref string StDevCon)
        {
            // Picks the tool's file name by processor: the ARM build when PROCESSOR_ARCHITECTURE
            // reads ARM in any case, otherwise x64 on a 64-bit OS and x86 on any other. It writes
            // the name to StDevCon and returns whether that file exists. An ARM64 system reports
            // ARM64, which fails the exact comparison and takes the 64-bit branch. The name has no
            // directory, so File.Exists resolves it against the current working directory.
            bool blRetVal = false;

            string Arch = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            if (Arch.ToUpper().Equals("ARM"))
            {
                StDevCon = "st_devcon_arm.exe";
            }
            else if (Environment.Is64BitOperatingSystem)
            {
                StDevCon = "st_devcon_x64.exe"; 
            }
            else
            {
                StDevCon = "st_devcon_x86.exe";
            }

            blRetVal = File.Exists(StDevCon);

            return blRetVal;
        }

        /// <summary>
        /// Runs the tool with the status command for the given ID and waits up to 10 seconds. A
        /// missing tool gives GenWinFailure and a timeout gives GenFailure; otherwise the exit code
        /// is kept. When that code is Success, the output is searched for the tool's phrases in
        /// order, and the first one found maps to DriverRunning, DeviceDisabled, DriverFailedLoad
        /// or NoMatchingDevices. Success with none of the phrases stays Success.
        /// </summary>
        private int GetStatus(string DevicePath)
        {
            int rv = (int)STDevConReturnCodes.GenWinFailure;

            string StDevCon = null;
            bool blRetVal = CheckForStDevCon(ref StDevCon);
            if (blRetVal)
            {
                int TimeOut = 10000;                    // or give it one second a piece for multiple devices

                System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo();
                si.FileName = StDevCon;
                si.Arguments = "status " + DevicePath;
                si.CreateNoWindow = false;
                si.UseShellExecute = false;
                si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                // Output is redirected so it can be read after exit, which requires
                // UseShellExecute to be false.
                si.RedirectStandardOutput = true;

                System.Diagnostics.Process p = System.Diagnostics.Process.Start(si);
                p.WaitForExit(TimeOut);
                // A tool still running after the timeout is killed. Responding is true for a tool
                // with no window, so that branch kills it as well before Close.
                if (!p.HasExited)
                {
                    rv = (int)STDevConReturnCodes.GenFailure;
                    if (p.Responding)
                    {
                        p.Kill();
                        p.Close();
                    }
                    else
                    {
                        p.Kill();
                    }
                }
                else
                {
                    rv = p.ExitCode;
                    if (rv == (int)STDevConReturnCodes.Success)
                    {
                        // Output is read only after the process has exited, and only when the exit
                        // code is Success.
                        string StdOutStr = p.StandardOutput.ReadToEnd();
                        if (StdOutStr.Contains("Driver is running."))
                        {
                            rv = (int)STDevConReturnCodes.DriverRunning;
                        }
                        else if (StdOutStr.Contains("Device is disabled."))
                        {
                            rv = (int)STDevConReturnCodes.DeviceDisabled;
                        }
                        else if(StdOutStr.Contains("The device has the following problem"))
                        {
                            rv = (int)STDevConReturnCodes.DriverFailedLoad;
                        }
                        else if (StdOutStr.Contains("No matching devices found."))
                        {
                            rv = (int)STDevConReturnCodes.NoMatchingDevices;
                        }
                    }
                }
                p.Close();
            }
            return rv;
        }

        /// <summary>
        /// Same launch and timeout handling as GetStatus with the disable command, but the raw exit
        /// code is returned without reading any output: GenWinFailure when the tool is missing,
        /// GenFailure on timeout.
        /// </summary>
        private int DisableDevice(string DevicePath)
        {
            int rv = (int)STDevConReturnCodes.GenWinFailure;

            string StDevCon = null;
            bool blRetVal = CheckForStDevCon(ref StDevCon);
            if (blRetVal)
            {
                int TimeOut = 10000;                    // or give it one second a piece for multiple devices

                System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo();
                si.FileName = StDevCon;
                si.Arguments = "disable " + DevicePath;
                si.CreateNoWindow = false;
                si.UseShellExecute = false;
                si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                si.RedirectStandardOutput = true;

                System.Diagnostics.Process p = System.Diagnostics.Process.Start(si);
                // WaitForExit with a timeout returns after at most 10 seconds; HasExited then
                // decides between the timeout path and the exit code.
                p.WaitForExit(TimeOut);
                if (!p.HasExited)
                {
                    rv = (int)STDevConReturnCodes.GenFailure;
                    if (p.Responding)
                    {
                        p.Kill();
                        p.Close();
                    }
                    else
                    {
                        p.Kill();
                    }
                }
                else
                {
                    rv = p.ExitCode;
                }
                p.Close();
            }
            return rv;
        }

        /// <summary>
        /// Runs the enable command the same way as DisableDevice; callers treat any code other than
        /// Success as failure and check it for RestartToOperateRequired.
        /// </summary>
        private int EnableDevice(string DevicePath)
        {
            int rv = (int)STDevConReturnCodes.GenWinFailure;

            string StDevCon = null;
            bool blRetVal = CheckForStDevCon(ref StDevCon);
            if (blRetVal)
            {
                int TimeOut = 10000;                    // or give it one second a piece for multiple devices

                System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo();
                si.FileName = StDevCon;
                si.Arguments = "enable " + DevicePath;
                si.CreateNoWindow = false;
                si.UseShellExecute = false;
                si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                si.RedirectStandardOutput = true;

                System.Diagnostics.Process p = System.Diagnostics.Process.Start(si);
                p.WaitForExit(TimeOut);
                if (!p.HasExited)
                {
                    rv = (int)STDevConReturnCodes.GenFailure;
                    if (p.Responding)
                    {
                        p.Kill();
                        p.Close();
                    }
                    else
                    {
                        p.Kill();
                    }
                
                }
                else
                {
                    rv = p.ExitCode;
                }
                p.Close();
            }
            return rv;
        }

        /// <summary>
        /// Runs the remove command for the given ID with the same handling; ReenumerateDevice
        /// passes the HID device ID here rather than the ACPI one.
        /// </summary>
        private int RemoveDevice(string DevicePath)
        {
            int rv = (int)STDevConReturnCodes.GenWinFailure;

            string StDevCon = null;
            bool blRetVal = CheckForStDevCon(ref StDevCon);
            if (blRetVal)
            {
                int TimeOut = 10000;                    // or give it one second a piece for multiple devices

                System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo();
                si.FileName = StDevCon;
                si.Arguments = "remove " + DevicePath;
                si.CreateNoWindow = false;
                si.UseShellExecute = false;
                si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                si.RedirectStandardOutput = true;

                System.Diagnostics.Process p = System.Diagnostics.Process.Start(si);
                p.WaitForExit(TimeOut);
                if (!p.HasExited)
                {
                    rv = (int)STDevConReturnCodes.GenFailure;
                    if (p.Responding)
                    {
                        p.Kill();
                        p.Close();
                    }
                    else
                    {
                        p.Kill();
                    }
                }
                else
                {
                    rv = p.ExitCode;
                }
                p.Close();
            }
            return rv;
        }

        private int Rescan()
        {
            int rv = (int)STDevConReturnCodes.GenWinFailure;

            string StDevCon = null;
            bool blRetVal = CheckForStDevCon(ref StDevCon);
            if (blRetVal)
            {
                int TimeOut = 10000;                    // or give it one second a piece for multiple devices

                System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo();
                si.FileName = StDevCon;
                si.Arguments = "rescan";
                si.CreateNoWindow = false;
                si.UseShellExecute = false;
                si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                si.RedirectStandardOutput = true;

                System.Diagnostics.Process p = System.Diagnostics.Process.Start(si);
                p.WaitForExit(TimeOut);
                if (!p.HasExited)
                {
                    rv = (int)STDevConReturnCodes.GenFailure;
                    if (p.Responding)
                    {
                        p.Kill();
                        p.Close();
                    }
                    else
                    {
                        p.Kill();
                    }
                }
                else
                {
                    rv = p.ExitCode;
                }
                p.Close();
            }
            return rv;
        }

        private bool ProcessDevconReturnCode(int DevconReturnCode)
        {
            bool rv = false;

            switch (DevconReturnCode)
            {
                case (int)STDevConReturnCodes.CouldNotEnable:
                    break;
                    
                case (int)STDevConReturnCodes.DeviceDisabled:
                    break;
                    
                case (int)STDevConReturnCodes.DriverFailedLoad:
                    break;
                    
                case (int)STDevConReturnCodes.DriverInstalledOk:
                    break;
                    
                case (int)STDevConReturnCodes.DriverRunning:
                    break;
                    
                case (int)STDevConReturnCodes.GenFailure:
                    break;
                    
                case (int)STDevConReturnCodes.GenWinFailure:
                    break;
                    
                case (int)STDevConReturnCodes.NoMatchingDevices:
                    break;
                    
                case (int)STDevConReturnCodes.RestartToOperateRequired:
                    break;
                    
                case (int)STDevConReturnCodes.Success:
                    break;
            }
            return rv;
        }
    }
}
