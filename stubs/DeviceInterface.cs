// Stand-in for the vendor's USB/HID device library and the receivers and devices behind it,
// which can't be had here. It keeps simulated attached devices instead of talking to hardware:
// each has a VID, a PID, a pair ID, a paired flag, a firmware version and flash memory. Attach and
// Detach plug one in or out; at start the devices listed in NORDARIO_DEVICES (such as
// "1532:00FD,1532:007D") are attached, so the program can be tried without hardware.
// Calls return 2 for success, as the library does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace NordaRio.Utility
{
    public class DeviceInterface
    {
        public const int SUCCESS = 2;
        /// <summary>
        /// PID under which a receiver shows up while it is in update (bootloader) mode.
        /// </summary>
        public const uint BL_PID = 0x110E;

        public class SimulatedDevice
        {
            public uint Vid { get; set; }
            /// <summary>
            /// The PID it answers to now: its own, or BL_PID while in update mode.
            /// </summary>
            public uint Pid { get; set; }
            public uint OwnPid { get; set; }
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

        public DeviceInterface()
        {
            string devices = Environment.GetEnvironmentVariable("NORDARIO_DEVICES");
            if (string.IsNullOrEmpty(devices))
            {
                return;
            }
            foreach (string device in devices.Split(','))
            {
                string[] ids = device.Trim().Split(':');
                Attach(Convert.ToUInt32(ids[0], 16), Convert.ToUInt32(ids[1], 16));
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
                    PairId = new byte[] { (byte)(pid >> 8), (byte)pid, (byte)(_nextPairId >> 8), (byte)_nextPairId, 0, 0 },
                    FWVersion = "1.00.00"
                };
                _attached.Add(device);
                return device;
            }
        }

        public void Detach(SimulatedDevice device)
        {
            lock (_attached)
            {
                _attached.Remove(device);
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
        /// A receiver in update mode opens only for productPid equal to the PID it had before.
        /// </summary>
        public IntPtr OpenDev(uint vid, uint pid, ushort productPid, float timeout, int commandLength, int packetLength, int pipe, int key)
        {
            lock (_attached)
            {
                SimulatedDevice device = Find(vid, pid);
                if (device == null || (device.Pid == BL_PID && device.OwnPid != productPid))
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
        /// The receiver re-enumerates as 1532:110E, in update mode for its own PID.
        /// </summary>
        public void EnterDevMode(IntPtr handle, int mode)
        {
            SimulatedDevice device = Device(handle);
            if (device != null)
            {
                device.Pid = BL_PID;
            }
        }

        public void AbortBL(IntPtr handle)
        {
            LeaveBL(handle);
        }

        public void ExitBL(IntPtr handle, float blVersion)
        {
            LeaveBL(handle);
        }

        private void LeaveBL(IntPtr handle)
        {
            SimulatedDevice device = Device(handle);
            if (device != null)
            {
                device.Pid = device.OwnPid;
            }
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
                byte value;
                data[i] = device.Flash.TryGetValue(address + (uint)i, out value) ? value : (byte)0xFF;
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
