// Stand-in for the vendor's USB/HID device library and the receivers and devices behind it,
// which can't be had here. It keeps simulated attached devices instead of talking to hardware:
// each has a VID, a PID, a pair ID, a paired flag, a firmware version and flash memory. Attach and
// Detach plug one in or out; at start the devices listed in NORDARIO_DEVICES (such as
// "1532:00FD,1532:007D") are attached, so the program can be tried without hardware. When
// NORDARIO_DEVICES is the path of a file, the list is read from it and the file is watched:
// adding an entry plugs a device in, removing it unplugs it.
// On Windows it also does what the system does when a device re-enumerates: each VID/PID that
// goes or comes while the program runs (plugging in or out, entering or leaving update mode) is
// sent to the process's top-level windows as WM_DEVICECHANGE, removal before arrival.
// Calls return 2 for success, as the library does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static NordaRio.Utility.DeviceListener;

namespace NordaRio.Utility
{
    public class DeviceInterface
    {
        public const int SUCCESS = 2;
        /// <summary>
        /// PID under which a receiver shows up while it is in update (bootloader) mode.
        /// </summary>
        public const uint BL_PID = 0x110E;

        private delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc enumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        public class SimulatedDevice
        {
            public uint Vid { get; set; }
            /// <summary>
            /// The PID it answers to now: its own, or BL_PID while in update mode.
            /// </summary>
            public uint Pid { get; set; }
            /// <summary>
            /// The PID it runs as outside update mode; ExitBL takes it from the firmware it now runs.
            /// </summary>
            public uint OwnPid { get; set; }
            /// <summary>
            /// The PID it was attached with, the one its update mode answers to, whatever it runs.
            /// </summary>
            public uint AttachedPid { get; set; }
            public byte[] PairId { get; set; }
            public bool Paired { get; set; }
            public string FWVersion { get; set; }
            /// <summary>
            /// Written bytes by address; an address that isn't here reads as erased (0xFF).
            /// </summary>
            public Dictionary<uint, byte> Flash { get; } = new Dictionary<uint, byte>();
        }

        private readonly List<SimulatedDevice> _attached = new List<SimulatedDevice>();
        private readonly Dictionary<IntPtr, SimulatedDevice> _handles = new Dictionary<IntPtr, SimulatedDevice>();
        private int _nextHandle = 0;
        private int _nextPairId = 0;
        /// <summary>
        /// The physical device behind each entry of NORDARIO_DEVICES, by its text and how often
        /// that text came before it, such as "1532:00FD#0"; kept while it is unplugged.
        /// </summary>
        private readonly Dictionary<string, SimulatedDevice> _listed = new Dictionary<string, SimulatedDevice>();
        private string _listFile;
        private string _listText;
        private Timer _listWatch;
        /// <summary>
        /// Device-change messages, sent one after another off the callers' threads.
        /// </summary>
        private Task _messages = Task.CompletedTask;
        /// <summary>
        /// False while the start list is attached: no window exists yet to be told.
        /// </summary>
        private bool _running;

        public DeviceInterface()
        {
            string devices = Environment.GetEnvironmentVariable("NORDARIO_DEVICES");
            if (File.Exists(devices))
            {
                _listFile = devices;
                PlugListed(File.ReadAllText(devices));
                _listWatch = new Timer(WatchList, null, 500, 500);
            }
            else if (!string.IsNullOrEmpty(devices))
            {
                PlugListed(devices);
            }
            _running = true;
        }

        /// <summary>
        /// Plugs in the devices whose entries are in list (separated by commas or new lines) and
        /// unplugs those whose entries are gone. A device plugged in again comes back as it was,
        /// and reads as paired: the wireless steps have the user put the device into pairing mode
        /// before the receiver goes back in.
        /// </summary>
        private void PlugListed(string list)
        {
            lock (_attached)
            {
                List<string> keys = new List<string>();
                foreach (string entry in list.Split(new[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string name = entry.Trim().ToUpperInvariant();
                    if (name.Length > 0)
                    {
                        keys.Add(name + "#" + keys.Count(key => key.StartsWith(name + "#")));
                    }
                }
                foreach (KeyValuePair<string, SimulatedDevice> listed in _listed.Where(entry => !keys.Contains(entry.Key)))
                {
                    Detach(listed.Value);
                }
                foreach (string key in keys)
                {
                    SimulatedDevice device;
                    if (!_listed.TryGetValue(key, out device))
                    {
                        string[] ids = key.Split(':', '#');
                        _listed[key] = Attach(Convert.ToUInt32(ids[0], 16), Convert.ToUInt32(ids[1], 16));
                    }
                    else if (!_attached.Contains(device))
                    {
                        device.Paired = true;
                        _attached.Add(device);
                        Notify(DBT_DEVICEARRIVAL, device);
                    }
                }
                _listText = list;
            }
        }

        private void WatchList(object state)
        {
            try
            {
                string list = File.ReadAllText(_listFile);
                if (list != _listText)
                {
                    PlugListed(list);
                }
            }
            catch (Exception e)
            {
                // The file may be in the middle of being saved: it is read again at the next look.
                Trace.WriteLine("DeviceInterface stand-in: " + _listFile + ": " + e.Message);
            }
        }

        /// <summary>
        /// Queues the message Windows sends when the device's current VID/PID arrives or is
        /// removed. Only on Windows and once the start list is attached.
        /// </summary>
        private void Notify(int eventType, SimulatedDevice device)
        {
            if (!_running || Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            string devicePath = string.Format("\\\\?\\USB#VID_{0:X4}&PID_{1:X4}#1#{{{2}}}", device.Vid, device.Pid, GUID_DEVINTERFACE_USB_DEVICE);
            lock (_attached)
            {
                // Re-enumeration takes a moment, and the windows call back into the device from
                // their handlers, so each message goes after a pause, off the caller's thread.
                _messages = _messages.ContinueWith(previous =>
                {
                    Thread.Sleep(300);
                    SendDeviceChange(eventType, devicePath);
                }, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Sends WM_DEVICECHANGE with a DEV_BROADCAST_DEVICEINTERFACE for devicePath to each
        /// top-level window of this process.
        /// </summary>
        private static void SendDeviceChange(int eventType, string devicePath)
        {
            uint processId = (uint)Process.GetCurrentProcess().Id;
            List<IntPtr> windows = new List<IntPtr>();
            EnumWindows((hwnd, lParam) =>
            {
                uint owner;
                GetWindowThreadProcessId(hwnd, out owner);
                if (owner == processId)
                {
                    windows.Add(hwnd);
                }
                return true;
            }, IntPtr.Zero);

            char[] name = (devicePath + "\0").ToCharArray();
            int size = DBCC_NAME_OFFSET + name.Length * 2;
            IntPtr broadcast = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.WriteInt32(broadcast, 0, size);
                Marshal.WriteInt32(broadcast, 4, DBT_DEVTYP_DEVICEINTERFACE);
                Marshal.WriteInt32(broadcast, 8, 0);
                Marshal.Copy(GUID_DEVINTERFACE_USB_DEVICE.ToByteArray(), 0, IntPtr.Add(broadcast, 12), 16);
                Marshal.Copy(name, 0, IntPtr.Add(broadcast, DBCC_NAME_OFFSET), name.Length);
                foreach (IntPtr hwnd in windows)
                {
                    SendMessage(hwnd, WM_DEVICECHANGE, new IntPtr(eventType), broadcast);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(broadcast);
            }
        }

        /// <summary>
        /// The device goes from its VID/PID and comes back under vid and pid.
        /// </summary>
        private void Reenumerate(SimulatedDevice device, uint vid, uint pid)
        {
            lock (_attached)
            {
                if (device.Vid == vid && device.Pid == pid)
                {
                    return;
                }
                Notify(DBT_DEVICEREMOVECOMPLETE, device);
                device.Vid = vid;
                device.Pid = pid;
                Notify(DBT_DEVICEARRIVAL, device);
            }
        }

        public SimulatedDevice Attach(uint vid, uint pid)
        {
            lock (_attached)
            {
                _nextPairId++;
                SimulatedDevice device = new SimulatedDevice
                {
                    Vid = vid,
                    Pid = pid,
                    OwnPid = pid,
                    AttachedPid = pid,
                    PairId = new byte[] { (byte)(pid >> 8), (byte)pid, (byte)(_nextPairId >> 8), (byte)_nextPairId, 0, 0 },
                    FWVersion = "1.00.00"
                };
                _attached.Add(device);
                Notify(DBT_DEVICEARRIVAL, device);
                return device;
            }
        }

        public void Detach(SimulatedDevice device)
        {
            lock (_attached)
            {
                if (_attached.Remove(device))
                {
                    Notify(DBT_DEVICEREMOVECOMPLETE, device);
                }
            }
        }

        private SimulatedDevice Find(uint vid, uint pid)
        {
            return _attached.Find(d => d.Vid == vid && d.Pid == pid);
        }

        /// <summary>
        /// The device behind an open handle, or null once it was closed or the device detached.
        /// </summary>
        private SimulatedDevice Device(IntPtr handle)
        {
            lock (_attached)
            {
                SimulatedDevice device;
                if (_handles.TryGetValue(handle, out device) && _attached.Contains(device))
                {
                    return device;
                }
                return null;
            }
        }

        public bool IsExist(uint vid, uint pid, string devicePath, int mode)
        {
            lock (_attached)
            {
                return Find(vid, pid) != null;
            }
        }

        /// <summary>
        /// A receiver in update mode opens only for productPid equal to the PID it was attached with.
        /// </summary>
        public IntPtr OpenDev(uint vid, uint pid, ushort productPid, float timeout, int commandLength, int packetLength, int pipe, int key)
        {
            lock (_attached)
            {
                SimulatedDevice device = Find(vid, pid);
                if (device == null || (device.Pid == BL_PID && device.AttachedPid != productPid))
                {
                    return IntPtr.Zero;
                }
                IntPtr handle = new IntPtr(++_nextHandle);
                _handles[handle] = device;
                return handle;
            }
        }

        public void CloseDev(IntPtr handle)
        {
            lock (_attached)
            {
                _handles.Remove(handle);
            }
        }

        /// <summary>
        /// Commands: 0x04 cancel; 0x95 reads the device's own pair ID; 0x24 writes the pair ID
        /// from request and pairs; 0xA4 and 0x97 read the pair ID back once paired (zeros before);
        /// 0xBF reads the pairing status, byte 1 being 1 once paired.
        /// </summary>
        public int SendCommand(IntPtr handle, byte transactionId, byte commandClass, byte commandId, byte reserved1, byte reserved2,
            byte dataSize, int retries, int timeout, byte[] request, byte[] response)
        {
            SimulatedDevice device = Device(handle);
            if (device == null)
            {
                return 0;
            }
            switch (commandId)
            {
                case 0x04:
                    return SUCCESS;
                case 0x95:
                    Array.Copy(device.PairId, response, Math.Min(dataSize, device.PairId.Length));
                    return SUCCESS;
                case 0x24:
                    device.PairId = new byte[device.PairId.Length];
                    Array.Copy(request, device.PairId, Math.Min(dataSize, device.PairId.Length));
                    device.Paired = true;
                    return SUCCESS;
                case 0xA4:
                case 0x97:
                    Array.Clear(response, 0, response.Length);
                    if (device.Paired)
                    {
                        Array.Copy(device.PairId, response, Math.Min(dataSize, device.PairId.Length));
                    }
                    return SUCCESS;
                case 0xBF:
                    Array.Clear(response, 0, response.Length);
                    response[1] = (byte)(device.Paired ? 1 : 0);
                    return SUCCESS;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The receiver re-enumerates as 1532:110E, in update mode for the PID it was attached with.
        /// </summary>
        public void EnterDevMode(IntPtr handle, int mode)
        {
            SimulatedDevice device = Device(handle);
            if (device != null)
            {
                Reenumerate(device, device.Vid, BL_PID);
            }
        }

        public void AbortBL(IntPtr handle)
        {
            SimulatedDevice device = Device(handle);
            if (device != null)
            {
                Reenumerate(device, device.Vid, device.OwnPid);
            }
        }

        /// <summary>
        /// The receiver comes back under the VID/PID of the USB device descriptor (0x12, 0x01,
        /// ..., idVendor and idProduct at offsets 8 and 10) in the firmware it now runs, and runs as
        /// that PID from then on; with none in flash, under the PID it ran as before.
        /// </summary>
        public void ExitBL(IntPtr handle, float blVersion)
        {
            SimulatedDevice device = Device(handle);
            if (device == null)
            {
                return;
            }
            foreach (uint address in device.Flash.Keys.OrderBy(address => address))
            {
                if (Read(device, address) == 0x12 && Read(device, address + 1) == 0x01)
                {
                    device.OwnPid = (uint)(Read(device, address + 10) | Read(device, address + 11) << 8);
                    Reenumerate(device, (uint)(Read(device, address + 8) | Read(device, address + 9) << 8), device.OwnPid);
                    return;
                }
            }
            Reenumerate(device, device.Vid, device.OwnPid);
        }

        /// <summary>
        /// An address that was never written, or was erased, reads as 0xFF.
        /// </summary>
        private static byte Read(SimulatedDevice device, uint address)
        {
            byte value;
            return device.Flash.TryGetValue(address, out value) ? value : (byte)0xFF;
        }

        public int EraseFW(IntPtr handle, uint startAddress, uint endAddress)
        {
            SimulatedDevice device = Device(handle);
            if (device == null)
            {
                return 0;
            }
            for (uint address = startAddress; address < endAddress; address++)
            {
                device.Flash.Remove(address);
            }
            return SUCCESS;
        }

        public int ProgramFW(IntPtr handle, byte length, uint address, int mode, byte[] data)
        {
            SimulatedDevice device = Device(handle);
            if (device == null)
            {
                return 0;
            }
            for (int i = 0; i < length; i++)
            {
                device.Flash[address + (uint)i] = data[i];
            }
            return SUCCESS;
        }

        public int VerifyFW(IntPtr handle, byte length, uint address, int mode, byte[] data)
        {
            SimulatedDevice device = Device(handle);
            if (device == null)
            {
                return 0;
            }
            for (int i = 0; i < length; i++)
            {
                data[i] = Read(device, address + (uint)i);
            }
            return SUCCESS;
        }

        public string GetDevFWVer(IntPtr handle, bool isDongle, int target)
        {
            SimulatedDevice device = Device(handle);
            return device == null ? "" : device.FWVersion;
        }

        public void Delay(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// There is no service manager behind this stand-in: nothing is stopped.
        /// </summary>
        public void StopSvc(string serviceName)
        {
            Trace.WriteLine("DeviceInterface stand-in: StopSvc(\"" + serviceName + "\") stops nothing");
        }
    }
}
