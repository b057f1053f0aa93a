using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;
using System.Security.AccessControl;

/*++
Title:
    Native.cs

Abstract:
    Provides interop APIs and structures.
--*/

namespace JaltaRia
{
    /// <summary>
    /// Win32 and HID entry points with their constants and structures. Every import sets
    /// SetLastError, so Marshal.GetLastWin32Error gives the cause after a false or invalid return.
    /// </summary>
    public class Native
    {
        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        public static unsafe extern void HidD_GetHidGuid(ref Guid HidGuid);

        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        internal static unsafe extern bool HidD_GetAttributes(      //  Retrieves a structure containing the vendor id, product id and version number for a HID device 

            SafeFileHandle HidDeviceObject,                         //  The handle returned by CreateFile from SetupDiGetDeviceInterfaceDetail.
            ref    HIDD_ATTRIBUTES Attributes);                     //  Set HIDD_ATTRIBUTES.Size to the number of bytes that the method requires.

        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        internal static unsafe extern bool HidD_GetPreparsedData(   //  Returns a pointer to a buffer containing a device's preparsed data.

            SafeFileHandle HidDeviceObject,     //  The handle returned by SetupDiGetDeviceInterfaceDetail
            ref IntPtr PreparsedData);          //  A pointer to a buffer that the method sets to the starting address of the device's preparsed data.

        // From hidsdi.h

        [DllImport("hid.dll", SetLastError = true)]
        internal static unsafe extern int HidP_GetCaps(             //  Returns a top-level collection's capabilities.

            IntPtr PreparsedData,                                   // The pointer is set by a previous call to HidD_GetPreparsedData
            ref HIDP_CAPS Capabilities);                            // A structure containining the value capability lists

        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_SetFeature(            // This routine sends a feature report to a top-level collection of a HID class device.

            SafeFileHandle HidDeviceObject,                     // The handle returned by SetupDiGetDeviceInterfaceDetail
            Byte[] lpReportBuffer,                              // set the first byte of the buffer to the Report ID, and the rest of the buffer to the report.
            int ReportBufferLength);                            //The buffer size must equal the top-level collection's FeatureReportByteLength value.

        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetFeature(            //  This routine retrieves a feature report from a HID class device.

            SafeFileHandle HidDeviceObject,                     //  The handle returned by SetupDiGetDeviceInterfaceDetail
            Byte[] lpInputReportBuffer,                         //  Set the first byte to the Report ID of the report to be read. Upon returning, lpReportBuffer contains the report.
            int ReportBufferLength);                            //  The buffer size must equal the HidCollectionCaps.InputReportByteLength value of the top-level collection.

        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        internal static unsafe extern bool HidD_FreePreparsedData(  //  A helper routine that releases the resources associated with a preparsed data buffer.

            IntPtr PreparsedData);                                  //  A pointer to application-allocated buffer that was filled by HidD_GetPreparsedData.

        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetInputReport(            //  This method returns an input report from a top-level collection of a HID class device. 

            SafeFileHandle HidDeviceObject,                         //  The handle returned by SetupDiGetDeviceInterfaceDetail
            Byte[] lpReportBuffer,                                  //  Set the first byte to the Report ID of the report to be read. Upon returning, lpReportBuffer contains the report.
            int ReportBufferLength);                                //  The buffer size must equal the HidCollectionCaps.InputReportByteLength value of the top-level collection.

        //  from hidsdi.h:

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern Boolean HidD_SetOutputReport(        //  This routine sends an output report to a top-level collection of a HID class device.

            SafeFileHandle HidDeviceObject,                         //  The handle returned by SetupDiGetDeviceInterfaceDetail
            Byte[] lpReportBuffer,                                  //  Set the first byte of the buffer to the Report ID, and the rest of the buffer to the report.
            int ReportBufferLength);                                //  The buffer size must equal the top-level collection's FeatureReportByteLength value.

        //  from setupapi.h:

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static unsafe extern IntPtr SetupDiGetClassDevs(   //  Retrieves a device information set for a particular class of devices. Used by HIDClass to retrieve the collection of HID.

            ref Guid ClassGuid,                                     //  A class guid of devices for which to return device information elements
            IntPtr Enumerator,                                      //  An enumerator name for a PnP instance to select
            IntPtr hwndParent,                                      //  A window handle
            int Flags);                                             //  Returns a list of installed (DIGCF_INSTALLED) or all present PnP HID devices (DIGCF_PRESENT)

        //  from setupapi.h:

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static unsafe extern bool SetupDiEnumDeviceInterfaces( //  Returns a Device IntPtr to detail struct

            IntPtr DeviceInfoSet,
            IntPtr DeviceInfoData,
            ref Guid InterfaceClassGuid,
            int MemberIndex,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

        //  from setupapi.h:

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(    //  Returns a populated detail data structure containing the device's path. 

            IntPtr DeviceInfoSet,                                       //  Pointer to the device information set that contains the interface for which to retrieve details. Call SetupDiGetClassDevs to retrieve the device information IntPtr.
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,           //  Pointer to an SP_DEVICE_INTERFACE_DATA structure that specifies the interface in DeviceInfoSet for which to retrieve details. 
            IntPtr DeviceInterfaceDtailData,                            //  Pointer to an SP_DEVICE_INTERFACE_DETAIL structure to receive information about the specified interface.
            int DeviceInterfaceDetailDataSize,                          //  Number of bytes to allocate for the detail data, including the structure and the name.
            ref int RequiredSize,                                       //  Returns the number of bytes returned in the structure.
            IntPtr DeviceInfoData);                                     //  Pointer to buffer to receive a device information structure. Set to NULL to disregard

        //  from setupapi.h:

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern int SetupDiDestroyDeviceInfoList(    // Frees the memory reserved for the DeviceInfoSet returned by SetupDiGetClassDevs

            IntPtr DeviceInfoSet);                                  //  Handle to the device information to delete

        //  from fileapi.h

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]    //  creates a file object. Used by HIDClass the get a handle to the top-level collection of HIDClass devices.
        internal static unsafe extern SafeFileHandle CreateFile(        //  returns a handle that enables reading and writing to HIDClass devices.

            string lpFileName,                                          //  A HIDClass device path returned by SetupDiGetDeviceInterfaceDetail
            uint dwDesiredAccess,                                       //  The type(s) of access to the file. 
            int dwShareMode,                                            //  Open for write sharing to enable exclusive access to top-level collections. 
            IntPtr lpSecurityAttributes,                                //  Defaults to NULL
            int dwCreationDisposition,                                  //  OPEN_EXISTING is required for devices
            int dwFlagsAndAttributes,                                   //  FILE_FLAG_OVERLAPPED to use overlapped structure
            int hTemplateFile);                                         //  Not used with devices

        //  from winbase.h:

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WriteFile(      // The overlapped version of this routine is used here because asynchronous reads are often more efficient.

            SafeFileHandle hFile,                   // The Open_FLAG_OVERLAPPED flag must be set in CreateFile for this method to succeed. 
            Byte[] lpBuffer,                        // a caller-allocated buffer to to contain data to be written to the file.
            int nNumberOfBytesToWrite,              // uint_t number of  bytes to write to the file, calculated using the Output Report Byte Length member of the HIDP_CAPS structure
            ref int lpNumberOfBytesWritten,         // a pointer to the variable that receives the number of bytes written by using the WriteFile function.
            IntPtr lpOverlapped);                   // a pointer to an OVERLAPPED structure with an associated event object (defaults to NULL here).

        //  from winbase.h:

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int CancelIo(        // Used with the overlapped version of ReadFile to cancel an asynchronous read.

            SafeFileHandle hFile);                  // The file handle for which to cancel all pending input and output (I/O) operations

        //  from winbase.h:

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]    // CreateEvent needed for overlapped structure in ReadFile
        internal static unsafe extern IntPtr CreateEvent(                           // Creates or opens a named or unnamed event object.

            IntPtr SecurityAttributes,                                              // Defaults to NULL
            bool bManualReset,                                                      // This must be TRUE for the USB drivers or reads will fail.
            bool bInitialState,                                                     // Defaults to FALSE
            string lpName);                                                         // Defaults to NULL

        //  from winbase.h:

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]    // Used to get the number of bytes read by an asynchronous read using ReadFile
        internal static extern bool GetOverlappedResult(                            // Used Only with the overlapped version of ReadFile.

            SafeFileHandle hFile,                                                   // Also set CancelIo for the handle before a GetOverlappedResult.
            IntPtr lpOverlapped,                                                    // pointer to an OVERLAPPED structure with an event.  Set in ReadFile.
            ref int lpNumberOfBytesTransferred,                                     // pointer to a variable that receives the total number of bytes received by using ReadFile.  Comparing against      InputReport_ByteLength to confirm that the buffer is the expected size.
            bool bWait);                                                            //  If TRUE, the function does not return until the operation has been completed.

        //  from winbase.h:

        [DllImport("kernel32.dll", SetLastError = true)]            // Reads data from a file, starting at the position indicated by the file pointer.
        internal static extern bool ReadFile(                       // The overlapped version of this routine is used here because synchronous reads are problematic.

            SafeFileHandle hFile,                                   // The Open_FLAG_OVERLAPPED flag must be set in CreateFile for this method to succeed.
            IntPtr lpBuffer,                                        // Buffer that receives the data read from the file.
            int nNumberOfBytesToRead,                               // Copy from the InputReportByteLength member of the HIDD_CAPS structure 
            ref int lpNumberOfBytesRead,                            // number of bytes read. 
            IntPtr lpOverlapped);                                   // a pointer to an OVERLAPPED structure with an event.  Set in CreateEvent.

        //  from winbase.h:

        [DllImport("kernel32.dll", SetLastError = true)]            // Used after a ReadFile to test the event in lpOverlapped for an available overlapped handle.
        internal static extern int WaitForSingleObject(             // Returns when the specified object is in the signaled state,

            IntPtr hHandle,                                         // Handle to list to test for sorted events
            int dwMilliseconds);                                    // Time-out interval, in milliseconds


        //  =================
        //  All constants.
        //  =================

        //  from setupapi.h:

        internal const int DIGCF_PRESENT = 0x02;                    //  Return only devices that are currently present in a system.

        // from setupapi.h:

        internal const int DIGCF_DEVICEINTERFACE = 0x0010;          //  Return devices that support device interfaces for the specified device interface classes.

        //  from winbase.h:

        internal const int FILE_ATTRIBUTE_NORMAL = 0x80;            //  File with no other attributes is the only valid attribute to combine with FILE_FLAG_OVERLAPPED
        /// <summary>
        /// A handle opened with this flag completes reads and writes asynchronously;
        /// GetOverlappedResult or a wait on the OVERLAPPED event tells when each one has finished.
        /// </summary>
        internal const int FILE_FLAG_OVERLAPPED = 0x40000000;       //  Enables simultaneous read and write operations on a file.
        /// <summary>
        /// OR-ed with FILE_SHARE_WRITE this gives 3, so other handles can still open the same
        /// collection for reading and writing while this one is open.
        /// </summary>
        internal const int FILE_SHARE_READ = 1;                     //  Other open operations can be used to open the file for reading.
        internal const int FILE_SHARE_WRITE = 2;                    //  Other open operations can be used to open the file for writing.
        /// <summary>
        /// Declared uint because 0x80000000 does not fit in an int. OR-ed with GENERIC_WRITE it
        /// gives 0xC0000000, read-write access, as CreateFile's dwDesiredAccess.
        /// </summary>
        internal const uint GENERIC_READ = 0x80000000;              //  Read access.
        internal const uint GENERIC_WRITE = 0x40000000;             //  Write access.

        //  from winbase.h:

        internal const int OPEN_EXISTING = 3;                       //  Opens a file or device, only if it exists.
        /// <summary>
        /// Return values of WaitForSingleObject. WAIT_FAILED, 0xFFFFFFFF, comes back as -1 through
        /// the int return.
        /// </summary>
        internal const int WAIT_OBJECT_0 = 0;                       //  Operation finished
        internal const int WAIT_TIMEOUT = 0x102;                    //  Timeout occurred             


        //  from hidpi.h:

        internal const byte InputReport = 0;                        //  Report type = input.
        /// <summary>
        /// These values equal the report type constants in SensorHubClass, which uses them as
        /// indices into its three report buffers; keep both sets the same.
        /// </summary>
        internal const byte OutputReport = 1;                       //  Report type = output.
        internal const byte FeatureReport = 2;                      //  Report type = feature.


        //  =================
        //  Structures.
        //  =================

        //  From hidpi.h
        //  Used with HidD_GetAttributes

        internal struct HIDD_ATTRIBUTES
        {
            /// <summary>
            /// The caller sets this to Marshal.SizeOf before the call. With the default sequential
            /// layout the struct is 4 + 2 + 2 + 2 = 10 bytes, padded to 12.
            /// </summary>
            internal int Size;          // Number of bytes that the method requires
            internal UInt16 VendorID;   // The hardware vendor's ID for a HID device
            internal UInt16 ProductID;  // The hardware vendor's product ID
            /// <summary>
            /// Signed here, so a version word of 0x8000 or above reads as a negative number.
            /// </summary>
            internal Int16 VersionNumber;   //The hardware vendor's version number
        }

        //  Used with HidP_GetCaps

        public struct HIDP_CAPS                                     // all sizes in WORDs.
        {
            /// <summary>
            /// Fields are marshalled by position, so their order must match hidpi.h exactly. The
            /// whole struct is 32 Int16 values, 64 bytes: five leading values, 17 reserved and ten
            /// counts.
            /// </summary>
            internal Int16 Usage;                                   // The value of containing usage member in the first HID_COLLECTION_INFORMATION
            internal Int16 UsagePage;                               // The value of containing usage page member in the first HID_COLLECTION_INFORMATION
            /// <summary>
            /// The report byte lengths include the report ID byte, so a report of 8 data bytes
            /// behind a report ID is given as 9.
            /// </summary>
            internal Int16 InputReportByteLength;                   // The largest input report size for a HID class device.
            internal Int16 OutputReportByteLength;                  // The largest output report size for a HID class device.
            internal Int16 FeatureReportByteLength;                 // The largest feature report size for a HID class device.
            /// <summary>
            /// SizeConst must stay 17. Any other count shifts every field after Reserved, and the
            /// counts then read the wrong words.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            internal Int16[] Reserved;                              // Reserved for Microsoft use.
            internal Int16 NumberLinkCollectionNodes;               // contains the number of elements copied to an array of HIDP_LINK_COLLECTION_NODE structures.  
            internal Int16 NumberInputButtonCaps;                   // The number of button-type buffers in the buffer pointed to by the ButtonCaps parameter of HidP_GetButtonCaps.
            internal Int16 NumberInputValueCaps;                    // The number of value-type buffers in the buffer pointed to by the pButtonCaps parameter of HidP_GetValueCaps.
            internal Int16 NumberDataIndices;                       // Total number of DATA indices required for all the top-level collections in a report.
            internal Int16 NumberOutputButtonCaps;                  // The number of buffers for all button output controls
            internal Int16 NumberOutputValueCaps;                   // The number of buffers for all value output controls
            internal Int16 NumberOutputDataIndices;                 // Total number of DATA indices required for all the top-level collections in a report.
            internal Int16 NumberFeatureButtonCaps;                 // The number of buffers for all button output controls
            internal Int16 NumberFeatureValueCaps;                  // The number of buffers for all value output controls
            internal Int16 NumberFeatureDataIndices;                // Total number of DATA indices required for all the top-level collections in a report.


        }

        //  from setupapi.h:

        internal struct SP_DEVICE_INTERFACE_DATA
        {
            /// <summary>
            /// Must hold Marshal.SizeOf of this struct before SetupDiEnumDeviceInterfaces. That is
            /// 32 bytes in a 64-bit process and 28 in a 32-bit one, because reserved is
            /// pointer-sized.
            /// </summary>
            internal int cbSize;                        //  Specifies the number of bytes in the structure.
            internal Guid interfaceClassGuid;           //  Contains the interface class GUID of the interface device class that the interface belongs to
            internal int flags;                         //  Unused
            /// <summary>
            /// UIntPtr keeps this field pointer-sized, so the struct size follows the process
            /// bitness.
            /// </summary>
            internal UIntPtr reserved;                  //  Unused
        }

        /// <summary>
        /// CharSet.Auto makes DevicePath wide on Windows NT, the same width that
        /// Marshal.PtrToStringAuto reads in SensorHubClass.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            /// <summary>
            /// setupapi checks this against the fixed header size, not the buffer size. That is 8
            /// on 64-bit because of padding, and 4 plus one character on 32-bit, so 6 for Unicode.
            /// DevicePath still starts at offset 4 in both layouts.
            /// </summary>
            internal int cbSize;                        //  Size of the structure, not including the embedded string.
            internal string DevicePath;                 //  TCHAR/WCHAR
        }
    }

    /// <summary>
    /// The HID entry points of Native under the name the request classes call them by.
    /// </summary>
    public class NativeHidClass : Native
    {
    }

}
