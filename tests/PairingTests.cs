/*
 * Tests of Common's wired and wireless pairing. They attach simulated receivers and devices
 * through Common._device, call the pairing methods with VidPid values, and check the return codes
 * and the devices' PairId or Paired state. Every attached device is recorded so that Dispose
 * detaches it after each test. Common._device is reached through the type, so it is shared between
 * tests, and devices left attached would change the codes another test expects.
 */
using System;
using System.Collections.Generic;
using NordaRio.Utility;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Pairing through Common against devices attached on the DeviceInterface stand-in that
    /// Common._device holds.
    /// </summary>
    public class PairingTests : IDisposable
    {
        private readonly List<DeviceInterface.SimulatedDevice> _attached = new List<DeviceInterface.SimulatedDevice>();

        /// <summary>
        /// Attach parses the VidPid's hex strings into numbers, so "00FD" becomes 253. It records
        /// the device so that Dispose can detach it again.
        /// </summary>
        private DeviceInterface.SimulatedDevice Attach(VidPid vidPid)
        {
            var device = Common._device.Attach(Convert.ToUInt32(vidPid.strVID, 16), Convert.ToUInt32(vidPid.strPID, 16));
            _attached.Add(device);
            return device;
        }

        public void Dispose()
        {
            // Detaches the devices in the order they were attached. Without this, a receiver left
            // over from one test would turn another test's "missing receiver" result of -1 into a
            // different code.
            _attached.ForEach(Common._device.Detach);
        }

        [Theory]
        [InlineData(DeviceSolution.WiredMouse)]
        [InlineData(DeviceSolution.WiredKeyboard)]
        public void WiredPairingCopiesTheReceiversIdToTheDevice(DeviceSolution solution)
        {
            var receiver = Attach(Common.DAV2Pro_Dongle_VidPid);
            var device = Attach(Common.DAV2Pro_Mouse_VidPid);
            // The two fresh devices start with different ids, so the equality check after pairing
            // proves the id was copied.
            Assert.NotEqual(receiver.PairId, device.PairId);

            Assert.Equal(1, Common.WiredPairing(Common.DAV2Pro_Dongle_VidPid, Common.DAV2Pro_Mouse_VidPid, solution));
            Assert.Equal(receiver.PairId, device.PairId);
        }

        [Fact]
        public void WiredPairingTellsAMissingReceiverFromAMissingDevice()
        {
            // With nothing attached the result is -1. With only the receiver attached it is -2, so
            // the two codes tell which side is absent.
            Assert.Equal(-1, Common.WiredPairing(Common.NagaPro_Dongle_VidPid, Common.NagaPro_Mouse_VidPid, DeviceSolution.WiredMouse));
            Attach(Common.NagaPro_Dongle_VidPid);
            Assert.Equal(-2, Common.WiredPairing(Common.NagaPro_Dongle_VidPid, Common.NagaPro_Mouse_VidPid, DeviceSolution.WiredMouse));
        }

        [Fact]
        public void WirelessPairingSucceedsOnlyOnceTheReceiverIsPaired()
        {
            // There are three outcomes: no receiver gives -1, an attached but unpaired receiver
            // gives 0, and a paired receiver gives 1.
            Assert.Equal(-1, Common.WirelessPairing(Common.OrochiV2_Dongle_VidPid));
            var receiver = Attach(Common.OrochiV2_Dongle_VidPid);
            Assert.Equal(0, Common.WirelessPairing(Common.OrochiV2_Dongle_VidPid));
            receiver.Paired = true;
            Assert.Equal(1, Common.WirelessPairing(Common.OrochiV2_Dongle_VidPid));
        }

        [Fact]
        public void WirelessPairingChecksTheBasiliskXReceiverByItsOwnCommands()
        {
            var receiver = Attach(Common.BasiliskXHyperSpeed_Dongle_VidPid);
            receiver.Paired = true;
            // A new VidPid, as a device event builds it, still takes the receiver's own check.
            Assert.Equal(1, Common.WirelessPairing(new VidPid("1532", "0083")));
        }
    }
}
