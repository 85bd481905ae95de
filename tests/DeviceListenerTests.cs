/*
 * Checks that DeviceListener.Process turns a WM_DEVICECHANGE message into an event only for a
 * watched VID/PID. Send builds the broadcast structure in unmanaged memory and subscribes a
 * collecting handler. It then calls Process directly, with no window, and afterwards frees the
 * memory and unsubscribes, so each call returns only the events from that one message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NordaRio.Utility;
using Xunit;

namespace Program.Tests
{
    public class DeviceListenerTests
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Sends one message with a DEV_BROADCAST_DEVICEINTERFACE for devicePath, as Windows
        /// lays it out, and returns the events raised.
        /// </summary>
        private static List<DeviceListenerEvent> Send(DeviceListener listener, int msg, int eventType, string devicePath)
        {
            var events = new List<DeviceListenerEvent>();
            EventHandler<DeviceListenerEvent> handler = (sender, e) => events.Add(e);
            listener.RaiseDeviceEvent += handler;
            byte[] name = System.Text.Encoding.Unicode.GetBytes(devicePath + "\0");
            // The name starts 28 bytes in, matching DBCC_NAME_OFFSET, and is UTF-16 with a
            // terminator. For example, "AB" takes 6 bytes, giving 34 in all.
            IntPtr broadcast = Marshal.AllocHGlobal(28 + name.Length);
            try
            {
                Marshal.WriteInt32(broadcast, 0, 28 + name.Length);
                // 5 is the device-interface type that Process checks at offset 4; any other value
                // makes it return without an event.
                Marshal.WriteInt32(broadcast, 4, 5);
                Marshal.WriteInt32(broadcast, 8, 0);
                // Process never reads the class GUID, so a random one is enough here.
                Marshal.Copy(Guid.NewGuid().ToByteArray(), 0, broadcast + 12, 16);
                Marshal.Copy(name, 0, broadcast + 28, name.Length);
                bool handled = false;
                // handled is passed only because the signature needs it.
                listener.Process(IntPtr.Zero, msg, new IntPtr(eventType), broadcast, ref handled);
            }
            finally
            {
                Marshal.FreeHGlobal(broadcast);
                listener.RaiseDeviceEvent -= handler;
            }
            return events;
        }

        [Fact]
        public void ProcessRaisesArrivalAndRemovalOfAnAddedDevice()
        {
            var listener = new DeviceListener();
            listener.AddDevice(Common.Generic_Dongle_VidPid);
            // The lower-case "00fd" checks that Process upper-cases the PID before comparing it
            // with the watched VidPid.
            string path = @"\\?\USB#VID_1532&PID_00fd#5&2c7e1c0&0&3#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";

            var arrived = Assert.Single(Send(listener, WM_DEVICECHANGE, DBT_DEVICEARRIVAL, path));
            Assert.True(arrived.IsConnected());
            // VidPid's == operator compares the two strings, so a fresh instance built by Process
            // equals the constant.
            Assert.True(arrived.GetVidPid() == Common.Generic_Dongle_VidPid);

            var removed = Assert.Single(Send(listener, WM_DEVICECHANGE, DBT_DEVICEREMOVECOMPLETE, path));
            Assert.False(removed.IsConnected());
            Assert.True(removed.GetVidPid() == Common.Generic_Dongle_VidPid);
        }

        [Fact]
        public void ProcessIgnoresOtherDevicesAndMessages()
        {
            var listener = new DeviceListener();
            listener.AddDevice(Common.Generic_Dongle_VidPid);

            // Same VID but another PID, which was never added, so no event is raised.
            Assert.Empty(Send(listener, WM_DEVICECHANGE, DBT_DEVICEARRIVAL, @"\\?\USB#VID_1532&PID_007D#1#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"));
            // 0x0400 is not WM_DEVICECHANGE, so Process returns at its first check.
            Assert.Empty(Send(listener, 0x0400, DBT_DEVICEARRIVAL, @"\\?\USB#VID_1532&PID_00FD#1#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"));
            // DBT_DEVNODES_CHANGED carries no device.
            Assert.Empty(Send(listener, WM_DEVICECHANGE, 0x0007, @"\\?\USB#VID_1532&PID_00FD#1#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"));
        }
    }
}
