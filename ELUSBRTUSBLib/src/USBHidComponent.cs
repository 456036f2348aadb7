using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EL_USB_RT_USBLib
{
    /// <summary>
    /// Watches for one HID device, identified by the vendor and product ids set in the
    /// constructors, and raises connect and disconnect events. The host form must pass its handle
    /// to RegisterWindowsHandle and forward its window messages to ProcessMessages.
    /// </summary>
    public class USBHidComponent : Component
    {
        private IntPtr USB_Device_Notification_Handle;
        private IntPtr hWindow;
        private Guid guidUSBDevice;
        private int usb_product_id;
        private int usb_vendor_id;
        private ELUSBRTDevice objUSBDevice;

        public event EventHandler OnELUSBRTDeviceConnected;
        public event EventHandler OnELUSBRTDeviceDisconnected;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The notification registration and the open device are released before base
            // disposal. Every exception is swallowed, so disposal does not throw.
            try
            {
                UnRegisterWindowsHandle();
                if (disposing && (objUSBDevice != null))
                {
                    objUSBDevice.Dispose();
                }
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {

            }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            try { components = new System.ComponentModel.Container(); }
            catch (Exception ex)
            { }
        }

        public USBHidComponent()
        {
            try
            {
                // Both constructors set the same ids, so change them together.
                usb_product_id = 0x0ec4;
                usb_vendor_id = 0x1781;

                USB_Device_Notification_Handle = IntPtr.Zero;
                hWindow = IntPtr.Zero;

                // HIDGuid is the HID interface class, so notifications arrive for every HID
                // device, not only this one.
                guidUSBDevice = USBCoreApi.HIDGuid;

                // A null device means "not connected"; CheckForELUSBRTDevice compares against this
                // state.
                objUSBDevice = null;

                InitializeComponent();
            }
            catch (Exception ex)
            {

            }
        }

        public USBHidComponent(System.ComponentModel.IContainer container)
        {
            try
            {
                usb_product_id = 0x0ec4;
                usb_vendor_id = 0x1781;

                USB_Device_Notification_Handle = IntPtr.Zero;
                hWindow = IntPtr.Zero;

                guidUSBDevice = USBCoreApi.HIDGuid;

                objUSBDevice = null;

                ///
                /// Required for Windows.Forms Class Composition Designer support
                ///
                container.Add(this);

                InitializeComponent();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Registers hWnd for HID arrival and removal messages, then searches once so that a device
        /// already plugged in raises OnELUSBRTDeviceConnected right away.
        /// </summary>
        public void RegisterWindowsHandle(IntPtr hWnd)
        {
            try
            {
                hWindow = hWnd;
                USB_Device_Notification_Handle = USBCoreApi.RegisterForUSBNotification(hWnd, guidUSBDevice);
                CheckForELUSBRTDevice();

            }
            catch (Exception ex)
            {

            }
        }

        public bool UnRegisterWindowsHandle()
        {
            try
            {
                return USBCoreApi.UnregisterForUSBNotification(USB_Device_Notification_Handle);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Events fire only on a change of state. A device found after none was found raises
        /// OnELUSBRTDeviceConnected, and none found after one was found raises
        /// OnELUSBRTDeviceDisconnected. Finding the device again while it was already found raises
        /// nothing.
        /// </summary>
        public void CheckForELUSBRTDevice()
        {
            try
            {
                // This is captured before the search because the search may replace objUSBDevice.
                bool bLastStatus = false;
                if (objUSBDevice != null)
                {
                    bLastStatus = true;
                }

                // Each search creates a fresh device object, which opens the device and starts its
                // background read. While a device is already open, the fresh one is closed again and
                // the open one, with the reports queued on it, is kept; once none is found, the open
                // one is closed.
                ELUSBRTDevice objFoundDevice = ELUSBRTDevice.Find_ELUSBRT_Device(usb_vendor_id, usb_product_id);
                if (bLastStatus && (objFoundDevice != null))
                {
                    objFoundDevice.Dispose();
                }
                else
                {
                    if (bLastStatus)
                    {
                        objUSBDevice.Dispose();
                    }
                    objUSBDevice = objFoundDevice;
                }

                if (objUSBDevice != null)
                {
                    if ((OnELUSBRTDeviceConnected != null) && !bLastStatus)
                    {
                        OnELUSBRTDeviceConnected(this, new EventArgs());
                    }
                }
                else
                {
                    if ((OnELUSBRTDeviceDisconnected != null) && (bLastStatus))
                    {
                        OnELUSBRTDeviceDisconnected(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Call this from the host form's WndProc with every message. Other messages are ignored.
        /// </summary>
        public void ProcessMessages(ref Message m)
        {
            try
            {
                if (m.Msg == USBCoreApi.WM_DEVICECHANGE)
                {
                    IntPtr param = m.WParam;

                    // The notification does not say which HID device changed, so both cases repeat
                    // the full search and let the state comparison decide which event to raise.
                    switch (param.ToInt32())
                    {
                        case USBCoreApi.DEVICE_ARRIVAL:
                            {
                                CheckForELUSBRTDevice();
                                break;
                            }

                        case USBCoreApi.DEVICE_REMOVECOMPLETE:
                            {
                                CheckForELUSBRTDevice();
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void RemoveQueueData()
        {
            try
            {
                if (objUSBDevice != null)
                {
                    objUSBDevice.EmptyDataQueue();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Requires a found device. objUSBDevice is null when none is connected, and this method,
        /// StartReadingFromDevice and GetRawDataFromDevice do not check for that.
        /// </summary>
        public void StopReadingFromDevice()
        {
            objUSBDevice.EndAsynchronousReadFromDevice();
        }

        public void StartReadingFromDevice()
        {
            objUSBDevice.BeginAsynchronousReadFromDevice();
        }

        /// <summary>
        /// Blocks until a report is queued, once the device has created its queue. If no report or
        /// an unknown report type arrives, Temp and Humidity keep the values the caller passed in.
        /// </summary>
        public void GetDataFromDevice(ref double Temp, ref byte Humidity)
        {
            try
            {
                byte[] arrData;

                arrData = objUSBDevice.DequeueData();
                if (arrData != null)
                {
                    ProcessByteData(arrData, ref Temp, ref Humidity);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This function processes data received from the device in byte format.
        /// </summary>
        /// <param name="data">Input parameter where the device data is provided in byte format.</param>
        /// <param name="Temp">Output parameter which receives the converted temperature.</param>
        /// <param name="Humidity">Output parameter which receives the converted relative humidity.</param>
        private void ProcessByteData(byte[] data, ref double Temp, ref byte Humidity)
        {
            // Byte 0 selects the report type: 0x03 carries temperature and 0x02 carries relative
            // humidity. Any other value changes neither output, and one report updates only one of
            // the two.
            try
            {
                int TEMP = 0x03;
                int RH = 0x02;
                bool tTemp = false;
                bool tRH = false;
                if (data[0] == TEMP)
                {
                    tTemp = true;
                }
                else if (data[0] == RH)
                {
                    tRH = true;
                }
                if (tTemp)
                {
                    ushort tValue;
                    // This is a little-endian 16-bit value in tenths of a degree, offset by 200.
                    // For example, data[1]=0x4C and data[2]=0x09 give 0x094C = 2380, then 2380 *
                    // 0.1 - 200 = 38.0.
                    tValue = (ushort)(data[1] + (data[2] << 8));
                    Temp = tValue * 0.1 - 200.0;
                    // Rounding removes binary error from the 0.1 multiply, so the value keeps one
                    // decimal place.
                    Temp = Math.Round(Temp, 1);
                }
                if (tRH)
                {
                    byte tValue;
                    tValue = data[1];
                    Humidity = tValue;
                    // The raw byte is halved, so 144 gives 72 and the result lies in 0 to 127.
                    Humidity = (byte)(Humidity >> 1);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns the report bytes without conversion. It blocks in the same way as
        /// GetDataFromDevice.
        /// </summary>
        public byte[] GetRawDataFromDevice()
        {
            return objUSBDevice.DequeueData();
        }
    }

    /// <summary>
    /// Holds the Win32 constants, structures and P/Invoke declarations. USBDevice derives from this
    /// class to reach the protected members.
    /// </summary>
    public class USBCoreApi
    {
        #region Constants

        public const int WM_DEVICECHANGE = 0x0219;
        public const int DEVICE_ARRIVAL = 0x8000;
        public const int DEVICE_REMOVECOMPLETE = 0x8004;

        public const int TARGET_USB_DEVICE_ID = 1155;
        public const int TARGET_USB_PRODUCT_ID = 3;

        protected const int DIGCF_PRESENT = 0x00000002;
        protected const int DIGCF_DEVICEINTERFACE = 0x00000010;

        internal const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        protected const uint GENERIC_READ = 0x80000000;
        protected const uint GENERIC_WRITE = 0x40000000;
        protected const uint OPEN_EXISTING = 3;
        protected const uint OPEN_ALWAYS = 4;
        protected const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        protected const uint FILE_SHARE_READ = 0x00000001;
        protected const uint FILE_SHARE_WRITE = 0x00000002;

        /// <summary>
        /// CreateFile and SetupDiGetClassDevs return -1 on failure, which is why handles are
        /// compared with this value rather than IntPtr.Zero.
        /// </summary>
        protected static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1); 
        #endregion

        #region Structures and Structure Wrappers

        /// <summary>
        /// This is a class rather than a struct, so it marshals by reference as the pointer
        /// RegisterDeviceNotification expects. The 256-character name is left empty when
        /// registering.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal class DEV_BROADCAST_DEVICEINTERFACE
        {
            internal int dbcc_size;
            internal int dbcc_devicetype;
            internal int dbcc_reserved;

            internal Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            internal string dbcc_name;

        } 

        /// <summary>
        /// Field order and sizes must match the native HIDP_CAPS exactly, because HidP_GetCaps
        /// fills it by layout. Only the two report lengths are read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct HIDP_CAPS
        {
            internal Int16 Usage;
            internal Int16 UsagePage;
            internal Int16 InputReportByteLength;
            internal Int16 OutputReportByteLength;
            internal Int16 FeatureReportByteLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            internal Int16[] Reserved;
            internal Int16 NumberLinkCollectionNodes;
            internal Int16 NumberInputButtonCaps;
            internal Int16 NumberInputValueCaps;
            internal Int16 NumberInputDataIndices;
            internal Int16 NumberOutputButtonCaps;
            internal Int16 NumberOutputValueCaps;
            internal Int16 NumberOutputDataIndices;
            internal Int16 NumberFeatureButtonCaps;
            internal Int16 NumberFeatureValueCaps;
            internal Int16 NumberFeatureDataIndices;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct OVERLAPPED
        {
            public uint Internal;
            public uint InternalHigh;
            public uint Offset;
            public uint OffsetHigh;
            public uint hEvent;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SP_DEVICE_INTERFACE_DATA
        {
            public int cbSize;                  //Size of the structure in bytes
            public Guid InterfaceClassGuid;     //Interface class GUID that was passed in as a parameter to SetupDiGetClassDevs
            public int flags;                   //Interface flags like DN_REMOVABLE, DN_DEVICE_DISCONNECTED or DN_DISABLEABLE
            public int Reserved;                //Reserved
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            internal int cbSize;                //Size of the structure in bytes
            internal string DevicePath;         //Path of the driver
        }

        /// <summary>
        /// The fixed 256-character ANSI buffer lets the path marshal inline. Size must hold the
        /// native header size, not the buffer length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct DeviceInterfaceDetailData
        {
            public int Size;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string DevicePath;
        }

        #endregion

        #region HID API Declarations

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "RegisterDeviceNotification")]
        internal static extern IntPtr RegisterDeviceNotification(IntPtr hWnd, DEV_BROADCAST_DEVICEINTERFACE objDevBroadCastDevInterface, int nFlags);

        [DllImport("user32.dll", SetLastError = true, EntryPoint = "UnregisterDeviceNotification")]
        internal static extern bool UnregisterDeviceNotification(IntPtr hHandle);

        [DllImport("hid.dll", SetLastError = true, EntryPoint = "HidD_GetHidGuid")]
        internal static extern void HidD_GetHidGuid(out Guid gHid);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "CloseHandle")]
        internal static extern int CloseHandle(IntPtr hFile);

        [DllImport("hid.dll", SetLastError = true, EntryPoint = "HidD_GetPreparsedData")]
        internal static extern bool HidD_GetPreparsedData(IntPtr hFile, out IntPtr lpData);

        [DllImport("hid.dll", SetLastError = true, EntryPoint = "HidP_GetCaps")]
        internal static extern int HidP_GetCaps(IntPtr pParsedData, out HIDP_CAPS oHidp_Caps);

        [DllImport("hid.dll", SetLastError = true, EntryPoint = "HidD_FreePreparsedData")]
        internal static extern bool HidD_FreePreparsedData(ref IntPtr pParsedData);
       
        #endregion

        #region SetupAPI Declarations

        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiGetClassDevs")]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid,
            [MarshalAs(UnmanagedType.LPStr)] String Enumerator,
            IntPtr hwndParent,
            UInt32 Flags);

        [DllImport("setupapi.dll", SetLastError =true, EntryPoint = "SetupDiGetDeviceInterfaceDetail")]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr lpDeviceInfoSet, ref SP_DEVICE_INTERFACE_DATA oInterfaceData,
            IntPtr lpDeviceInterfaceDetailData, UInt32 nDeviceInterfaceDetailDataSize,
            ref UInt32 nRequiredSize, IntPtr lpDeviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiGetDeviceInterfaceDetail")]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr lpDeviceInfoSet, ref SP_DEVICE_INTERFACE_DATA oInterfaceData,
            ref DeviceInterfaceDetailData oDetailData, UInt32 nDeviceInterfaceDetailDataSize,
            ref UInt32 nRequiredSize, IntPtr lpDeviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiDestroyDeviceInfoList")]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr lpInformationSet);

        /// <summary>
        /// The path is marshalled as ANSI, to match the ANSI detail structure it comes from.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
        internal static extern IntPtr CreateFile([MarshalAs(UnmanagedType.LPStr)] string strName, uint nAccess, uint nShareMode, IntPtr lpSecurity, uint nCreationFlags, uint nAttributes, IntPtr lpTemplate);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr lpDeviceInfoSet, uint nDeviceInfoData, ref Guid gClass, uint nIndex, ref SP_DEVICE_INTERFACE_DATA oInterfaceData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces")]
        internal static extern bool SetupDiEnumDeviceInterfaces(
            IntPtr DeviceInfoSet,
            int DeviceInfoData,
            ref Guid InterfaceClassGuid,
            int MemberIndex,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo")]
        internal static extern bool SetupDiEnumDeviceInfo(
            IntPtr DeviceInfoSet,
            int MemberIndex,
            ref SP_DEVICE_INTERFACE_DATA DeviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr DeviceInfoSet,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
            IntPtr DeviceInterfaceDetailData,
            int DeviceInterfaceDetailDataSize,
            ref int RequiredSize,
            IntPtr DeviceInfoData);

        #endregion

        #region HID USB Device Access Wrappers

        public static IntPtr RegisterForUSBNotification(IntPtr hWnd, Guid guidDevice)
        {
            try
            {
                DEV_BROADCAST_DEVICEINTERFACE objData;

                objData = new DEV_BROADCAST_DEVICEINTERFACE();

                // The size must be set before the call, because the API rejects a header whose
                // size does not match.
                objData.dbcc_size = Marshal.SizeOf(objData);
                objData.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
                objData.dbcc_reserved = 0;
                objData.dbcc_classguid = guidDevice;

                // DEVICE_NOTIFY_WINDOW_HANDLE delivers the notifications to hWnd as
                // WM_DEVICECHANGE messages. The call returns IntPtr.Zero on failure.
                return RegisterDeviceNotification(hWnd, objData, DEVICE_NOTIFY_WINDOW_HANDLE);
            }
            catch (Exception ex)
            {
                return IntPtr.Zero;
            }
        }

        public static bool UnregisterForUSBNotification(IntPtr hWnd)
        {
            try
            {
                return UnregisterDeviceNotification(hWnd);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// This calls hid.dll on every read.
        /// </summary>
        public static Guid HIDGuid
        {
            get
            {
                Guid gHid;
                HidD_GetHidGuid(out gHid);
                return gHid;
            }
        }

        #endregion
    }
}
