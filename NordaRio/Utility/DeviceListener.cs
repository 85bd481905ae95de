using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace NordaRio.Utility
{
    /// <summary>
    /// One arrival or removal of a watched device.
    /// </summary>
    public class DeviceListenerEvent : EventArgs
    {
        private readonly VidPid _vidPid;
        private readonly bool _isConnected;

        public DeviceListenerEvent(VidPid vidPid, bool isConnected)
        {
            _vidPid = vidPid;
            _isConnected = isConnected;
        }

        public bool IsConnected()
        {
            return _isConnected;
        }

        public VidPid GetVidPid()
        {
            return _vidPid;
        }
    }

    /// <summary>
    /// Watches a window's device-change messages for the VID/PIDs added to it. Start registers the
    /// window for USB device-interface notifications; the window passes each message to Process,
    /// which raises RaiseDeviceEvent when a watched device arrives or is removed.
    /// </summary>
    public class DeviceListener
    {
        // Internal: the device stand-in sends its messages with the same values and layout.
        internal const int WM_DEVICECHANGE = 0x0219;
        internal const int DBT_DEVICEARRIVAL = 0x8000;
        internal const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        /// <summary>
        /// Offset of dbcc_name in DEV_BROADCAST_DEVICEINTERFACE: size, device type, reserved, then
        /// the 16-byte class GUID.
        /// </summary>
        internal const int DBCC_NAME_OFFSET = 28;
        internal static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        private readonly List<VidPid> _devices = new List<VidPid>();
        private IntPtr _notificationHandle = IntPtr.Zero;

        public event EventHandler<DeviceListenerEvent> RaiseDeviceEvent;

        public void AddDevice(VidPid vidPid)
        {
            lock (_devices)
            {
                if (!_devices.Contains(vidPid))
                {
                    _devices.Add(vidPid);
                }
            }
        }

        public int DeviceNum()
        {
            lock (_devices)
            {
                return _devices.Count;
            }
        }

        public void Start(IntPtr hwnd)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = GUID_DEVINTERFACE_USB_DEVICE;
            _notificationHandle = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
        }

        public void RemoveAll()
        {
            lock (_devices)
            {
                _devices.Clear();
            }
            if (_notificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(_notificationHandle);
                _notificationHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Only WM_DEVICECHANGE with an arrival or remove-complete of a device interface is read;
        /// the VID and PID come from a device path such as
        /// "\\?\USB#VID_1532&amp;PID_00FD#...", upper-cased to match the constants in Common.
        /// </summary>
        public void Process(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_DEVICECHANGE || lParam == IntPtr.Zero)
            {
                return;
            }
            long eventType = wParam.ToInt64();
            if ((eventType != DBT_DEVICEARRIVAL && eventType != DBT_DEVICEREMOVECOMPLETE)
                || Marshal.ReadInt32(lParam, 4) != DBT_DEVTYP_DEVICEINTERFACE)
            {
                return;
            }
            string devicePath = Marshal.PtrToStringUni(IntPtr.Add(lParam, DBCC_NAME_OFFSET));
            Match match = Regex.Match(devicePath, "VID_([0-9A-F]{4}).*PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return;
            }
            VidPid vidPid = new VidPid(match.Groups[1].Value.ToUpper(), match.Groups[2].Value.ToUpper());
            lock (_devices)
            {
                if (!_devices.Contains(vidPid))
                {
                    return;
                }
            }
            RaiseDeviceEvent?.Invoke(this, new DeviceListenerEvent(vidPid, eventType == DBT_DEVICEARRIVAL));
        }
    }
}
