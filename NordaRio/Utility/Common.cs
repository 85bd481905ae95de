/*
 * Holds the shared state and routines used for device pairing: a table of dongle and device ID
 * pairs, the selected device, flash address and length values, and one DeviceInterface through
 * which every device command here is sent. WiredPairing reads a pair ID from one connected device,
 * writes it into another and reads it back to confirm. WirelessPairing opens a dongle, sends a
 * cancel command and then polls up to five times for a paired status. CloseAnne runs a helper
 * executable with an exit argument and waits for it, while a timer callback, once the timer is
 * started, kills matching processes and signals an event. The pairing methods return 1 on success,
 * 0 on failure and a negative value when a handle cannot be opened.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using static NordaRio.Utility.DeviceSolution;

namespace NordaRio.Utility
{
    public class Common
    {
        /// <summary>
        /// Each entry holds a vendor ID string and a product ID string; the pairing methods parse
        /// both with Convert.ToUInt32(value, 16) before opening a device, so they must stay valid
        /// hexadecimal text.
        /// </summary>
        public static VidPid DAV2Pro_Dongle_VidPid = new VidPid("1532", "007D");
        public static VidPid DAV2Pro_Mouse_VidPid = new VidPid("1532", "007C");
        public static VidPid DAV2XHyperspeed_Dongle_VidPid = new VidPid("1532", "009C");
        public static VidPid NagaPro_Dongle_VidPid = new VidPid("1532", "0090");
        public static VidPid NagaPro_Mouse_VidPid = new VidPid("1532", "008F");
        public static VidPid OrochiV2_Dongle_VidPid = new VidPid("1532", "0094");
        public static VidPid ProClickMini_Dongle_VidPid = new VidPid("1532", "009A");
        public static VidPid BlackwidowV3Pro_Dongle_VidPid = new VidPid("1532", "025C");
        public static VidPid BlackwidowV3Pro_Keyboard_VidPid = new VidPid("1532", "025A");
        public static VidPid BlackwidowV3MiniHyperspeed_Dongle_VidPid = new VidPid("1532", "0271");
        public static VidPid BlackwidowV3MiniHyperspeed_Keyboard_VidPid = new VidPid("1532", "0258");
        public static VidPid ViperV2Pro_Dongle_VidPid = new VidPid("1532", "00A6");
        public static VidPid ViperV2Pro_Mouse_VidPid = new VidPid("1532", "00A5");
        public static VidPid BasiliskV3Pro_Dongle_VidPid = new VidPid("1532", "00AB");
        public static VidPid BasiliskV3Pro_Mouse_VidPid = new VidPid("1532", "00AA");
        public static VidPid DeathAdderV3Pro_Dongle_VidPid = new VidPid("1532", "00B7");
        public static VidPid DeathAdderV3Pro_Mouse_VidPid = new VidPid("1532", "00B6");
        public static VidPid DeathStalkerV2Pro_Dongle_VidPid = new VidPid("1532", "0290");
        public static VidPid DeathStalkerV2Pro_Keyboard_VidPid = new VidPid("1532", "0292");
        public static VidPid DeathStalkerV2ProTenkeyless_Dongle_VidPid = new VidPid("1532", "0296");
        public static VidPid DeathStalkerV2ProTenkeyless_Keyboard_VidPid = new VidPid("1532", "0298");
        public static VidPid NagaV2Pro_Dongle_VidPid = new VidPid("1532", "00A8");
        public static VidPid NagaV2Pro_Mouse_VidPid = new VidPid("1532", "00A7");
        public static VidPid NagaV2HyperSpeed_Dongle_VidPid = new VidPid("1532", "00B4");
        public static VidPid CobraPro_Dongle_VidPid = new VidPid("1532", "00B0");
        public static VidPid CobraPro_Mouse_VidPid = new VidPid("1532", "00AF");
        public static VidPid BasiliskV3XHyperSpeed_Dongle_VidPid = new VidPid("1532", "00B9");
        public static VidPid ViperV3HyperSpeed_Dongle_VidPid = new VidPid("1532", "00B8");
        public static VidPid BasiliskXHyperSpeed_Dongle_VidPid = new VidPid("1532", "0083");
        public static VidPid DeathAdderV3HyperSpeed_Dongle_VidPid = new VidPid("1532", "00C5");
        public static VidPid DeathAdderV3HyperSpeed_Mouse_VidPid = new VidPid("1532", "00C4");
        public static VidPid BlackwidowV4MiniHyperSpeed_Dongle_VidPid = new VidPid("1532", "02BA");
        public static VidPid BlackwidowV4MiniHyperSpeed_Keyboard_VidPid = new VidPid("1532", "02B9");
        public static VidPid BasiliskV3Pro35K_Dongle_VidPid = new VidPid("1532", "00CD");
        public static VidPid BasiliskV3Pro35K_Mouse_VidPid = new VidPid("1532", "00CC");
        public static VidPid ProClickV2VerticalEdition_Dongle_Vidpid = new VidPid("1532", "00C8");
        public static VidPid ProClickV2VerticalEdition_Mouse_Vidpid = new VidPid("1532", "00C7");
        public static VidPid ProClickV2_Dongle_Vidpid = new VidPid("1532", "00D1");
        public static VidPid ProClickV2_Mouse_Vidpid = new VidPid("1532", "00D0");
        public static VidPid BasiliskMobile_Dongle_Vidpid = new VidPid("1532", "00D4");
        public static VidPid BasiliskMobile_Mouse_Vidpid = new VidPid("1532", "00D3");
        public static VidPid BasiliskV3Pro35KPhantom_Dongle_Vidpid = new VidPid("1532", "00D7");
        public static VidPid BasiliskV3Pro35KPhantom_Mouse_Vidpid = new VidPid("1532", "00D6");
        public static VidPid BlackwidowV4LowProfileHyperSpeed_Dongle_VidPid = new VidPid("1532", "02C9");
        public static VidPid BlackwidowV4LowProfileHyperSpeed_Keyboard_VidPid = new VidPid("1532", "02CC");
        public static VidPid BlackwidowV4LowProfileTenkeylessHyperSpeed_Dongle_VidPid = new VidPid("1532", "02D2");
        public static VidPid BlackwidowV4LowProfileTenkeylessHyperSpeed_Keyboard_VidPid = new VidPid("1532", "02D4");
        public static VidPid BlackwidowV4TenkeylessHyperSpeed_Dongle_VidPid = new VidPid("1532", "02D5");
        public static VidPid BlackwidowV4TenkeylessHyperSpeed_Keyboard_VidPid = new VidPid("1532", "02D7");
        public static VidPid ProTypeErgo_Dongle_VidPid = new VidPid("1532", "02C2");
        public static VidPid ProTypeErgo_Keyboard_VidPid = new VidPid("1532", "02C4");
        public static VidPid ViperV3ProSE_Dongle_Vidpid = new VidPid("1532", "00DF");
        public static VidPid ViperV3ProSE_Mouse_Vidpid = new VidPid("1532", "00DE");
        public static VidPid CobraHyperSpeed_Dongle_Vidpid = new VidPid("1532", "00DB");
        public static VidPid CobraHyperSpeed_Mouse_Vidpid = new VidPid("1532", "00DA");
        public static VidPid Generic_Dongle_VidPid = new VidPid("1532", "00FD");
        public static VidPid Generic_Dongle_BL_VidPid = new VidPid("1532", "110E");
        /// <summary>
        /// Starts as null; nothing in this class assigns it.
        /// </summary>
        public static VidPid CurrentDevice;
        public static GenericDongleStatus CurrentGenericDongleStatus = GenericDongleStatus.NULL;
        public static uint StartAddr = 0;
        public static uint EndAddr = 0;
        public static long filelen = 0;
        public static bool FlashFWNeedUpdate = false;
        public static ushort PACKLEN = 64;
        public static int MAX_RETRY = 10;
        /// <summary>
        /// A single shared instance; every OpenDev and SendCommand call in this class goes through
        /// it.
        /// </summary>
        public static DeviceInterface _device = new DeviceInterface();
        static string AnneExePath = "C:\\Program Files\\Ixtelin\\IxtelinAppEngine\\IxtelinAppEngine.exe";
        static string cmdparameter = "--exit-application";
        static AutoResetEvent exitappevent = new AutoResetEvent(false);
        /// <summary>
        /// A due time of -1 creates the timer stopped, so timercallback runs only after Change is
        /// called on it, then every 15000 ms; the state argument is exitappevent, though the
        /// callback uses the static field directly.
        /// </summary>
        static System.Threading.Timer checkrazerapptimer = new System.Threading.Timer(timercallback, exitappevent, -1, 15000);// 15 second

        /// <summary>
        /// Reads a six-byte pair ID from getmidcodedev with 0x95, sends those bytes to
        /// setmidcodedev with 0x24, then reads back with 0xA4; a SendCommand return of 2 counts as
        /// success. It returns -1 if the first device cannot be opened, -2 if the second cannot, 1
        /// if the readback matches and 0 otherwise.
        /// </summary>
        public static int WiredPairing(VidPid getmidcodedev, VidPid setmidcodedev, DeviceSolution deviceSolution)
        {
            byte getPairID = 0x95;
            byte setPairID = 0x24;
            byte readPairid = 0xA4;
            int tempresult = 0;

            IntPtr gethandle = _device.OpenDev(System.Convert.ToUInt32(getmidcodedev.strVID, 16),
                                System.Convert.ToUInt32(getmidcodedev.strPID, 16),
                                0, 0, 0x04, 0x5B, 0, 0);
            if (gethandle == IntPtr.Zero) return -1;

            IntPtr sethandle = _device.OpenDev(System.Convert.ToUInt32(setmidcodedev.strVID, 16),
                           System.Convert.ToUInt32(setmidcodedev.strPID, 16),
                           0, 0, 0x04, 0x5B, 0, 0);
            if (sethandle == IntPtr.Zero) return -2;

            if ((gethandle != IntPtr.Zero) && (sethandle != IntPtr.Zero))
            {
                // Keyboard needs cancel cmd first.
                if (deviceSolution == DeviceSolution.WiredKeyboard)
                {
                    byte[] cancelNeedVerifyCmd = new byte[2];
                    Array.Clear(cancelNeedVerifyCmd, 0, cancelNeedVerifyCmd.Length);
                    cancelNeedVerifyCmd[0] = 5;
                    // For wired keyboards, a two-byte payload starting with 5 is first sent under
                    // command 4 to the source device; if that does not return 2, the method
                    // returns 0 before any ID is read.
                    if (_device.SendCommand(gethandle, 0, 0, 4, 0, 0, 2, 10, 200, cancelNeedVerifyCmd, cancelNeedVerifyCmd) != 2)
                    {
                        return tempresult;
                    }
                }

                byte[] getbuffer = new byte[6];
                Array.Clear(getbuffer, 0, getbuffer.Length);

                // Both calls share getbuffer: the read fills it and the write sends those same
                // bytes. The && runs the write only if the read returned 2.
                if ((_device.SendCommand(gethandle, 0, 0, getPairID, 0, 0, 0x6, 10, 200, getbuffer, getbuffer) == 2)
                    && (_device.SendCommand(sethandle, 0, 0, setPairID, 0, 0, 0x6, 10, 200, getbuffer, getbuffer) == 2))
                {
                    byte[] readbuffer = new byte[6];
                    Array.Clear(readbuffer, 0, readbuffer.Length);
                    // The return value is not checked here; only the byte comparison below decides
                    // the result.
                    _device.SendCommand(sethandle, 0, 0, readPairid, 0, 0, 0x6, 10, 200, readbuffer, readbuffer);

                    // Only bytes 0 to 3 are compared; bytes 4 and 5 of the six-byte buffers play
                    // no part.
                    if ((readbuffer[0] == getbuffer[0]) && (readbuffer[1] == getbuffer[1]) && (readbuffer[2] == getbuffer[2]) && (readbuffer[3] == getbuffer[3]))
                    {
                        tempresult = 1;
                    }
                }
            }
            return tempresult;
        }

        /// <summary>
        /// Returns -1 if the dongle cannot be opened. It sends the cancel payload under command 4
        /// up to three times, sleeping 200 ms after each failed try. Only if one try returns 2 does
        /// it poll the pairing status up to five times, sleeping 500 ms after each failed poll. It
        /// returns 1 on the first successful poll, otherwise 0. Without the command waits, the
        /// longest path sleeps 600 + 2500 = 3100 ms.
        /// </summary>
        public static int WirelessPairing(VidPid donglevidpid)
        {
            int pairingEndResult = 0;

            IntPtr handle = _device.OpenDev(System.Convert.ToUInt32(donglevidpid.strVID, 16),
                                System.Convert.ToUInt32(donglevidpid.strPID, 16),
                                0, 0, 0x04, 0x5B, 0, 0);
            if (handle == IntPtr.Zero) return -1;

            bool haveCheckNoNeedVerify = false;

            if (handle != IntPtr.Zero)
            {
                // 1.Cancel cmd before sending checkneed cmd.
                for (int i = 0; i < 0x3; ++i)
                {
                    byte checkNeed = 0x04;
                    byte[] cancelNeedVerifyCmd = new byte[2];
                    Array.Clear(cancelNeedVerifyCmd, 0, cancelNeedVerifyCmd.Length);
                    cancelNeedVerifyCmd[0] = 0x05;
                    cancelNeedVerifyCmd[1] = 0x00;
                    if (_device.SendCommand(handle, 0, 0, checkNeed, 0, 0, 2, 10, 200, cancelNeedVerifyCmd, cancelNeedVerifyCmd) == 2)
                    {
                        haveCheckNoNeedVerify = true;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(200);
                    }
                }

                // 2.Check need / not need pairing or check pair status.
                if (haveCheckNoNeedVerify)
                {
                    for (int i = 0; i < 0x5; ++i)
                    {
                        // NOTE!!The dongle of BasiliskXHyperSpeed is different from other type, which has to check by itself.
                        if (donglevidpid == BasiliskXHyperSpeed_Dongle_VidPid)
                        {
                            byte getPairID = 0x95;
                            byte[] getbuffer = new byte[6];
                            Array.Clear(getbuffer, 0, getbuffer.Length);
                            if (_device.SendCommand(handle, 0, 0, getPairID, 0, 0, 0x6, 10, 200, getbuffer, getbuffer) == 2)
                            {
                                byte readPairid = 0x97;
                                byte[] readbuffer = new byte[6];
                                Array.Clear(readbuffer, 0, readbuffer.Length);
                                if ((_device.SendCommand(handle, 0, 0, readPairid, 0, 0, 0x6, 10, 200, readbuffer, readbuffer) == 2)
                                    && (readbuffer[0] == getbuffer[0]) && (readbuffer[1] == getbuffer[1]) && (readbuffer[2] == getbuffer[2]) && (readbuffer[3] == getbuffer[3]))
                                {
                                    // Other don't need to continue check, and return.
                                    pairingEndResult = 1;
                                    break;
                                }
                            }
                        }
                        else // Normal type
                        {
                            byte[] buffer = new byte[80];
                            // The other dongles answer command 0xBF into an 80-byte buffer; a
                            // return of 2 with byte 1 equal to 1 counts as paired.
                            if ((_device.SendCommand(handle, 0, 0, 0xBF, 0, 0, 0x6, 10, 200, buffer, buffer) == 2) && (buffer[1] == 1))
                            {
                                pairingEndResult = 1;
                                break;
                            }
                        }

                        // This is reached only after a failed attempt, since both success paths
                        // break first.
                        Thread.Sleep(500);
                    }
                }
            }
            return pairingEndResult;
        }

        /// <summary>
        /// If the executable exists, launches it with the exit argument and blocks the calling
        /// thread, checking every 100 ms, for as long as that process runs. If the file is missing,
        /// it returns at once without doing anything.
        /// </summary>
        public static void CloseAnne()
        {
            if (File.Exists(AnneExePath))
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo(AnneExePath, cmdparameter);
                process.StartInfo = startInfo;
                // This starts the file directly rather than through the shell.
                process.StartInfo.UseShellExecute = false;
                process.Start();
                while (!process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// This static counter is shared across callback runs and is never reset in this class.
        /// </summary>
        static int tickcount = 0;

        private static void timercallback(Object obj)
        {
            Process[] processes = Process.GetProcessesByName("IxtelinAppEngine");
            // The process list is taken once before the loop. If nothing matched, the loop signals
            // and returns on its first pass. Otherwise it only counts tickcount up to 15. After
            // that, every later callback skips the loop and goes straight to the kill step.
            while (tickcount++ < 0xF)
            {
                if (processes.Count() == 0)
                {
                    exitappevent.Set();
                    return;
                }
            }

            // Any matching process that has not already exited is terminated with Kill. The event
            // is then set either way, so anything waiting on exitappevent is released.
            if (processes.Count() > 0)
            {
                foreach (var item in processes)
                {
                    if (!item.HasExited)
                        item.Kill();
                }
            }
            exitappevent.Set();
        }
    }
}
