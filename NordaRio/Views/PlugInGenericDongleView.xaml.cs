/*
 * Waits for a generic dongle, or for a dongle from a fixed VID/PID list, and enables the Next
 * button once either is found. On load, a background check probes for present devices through
 * Common._device, registers VID/PIDs with a DeviceListener, and may ask a listed device to enter
 * BL mode. After that, Windows messages reaching the window hook go to the listener. Its connect
 * and disconnect events update the same flags and Common.CurrentGenericDongleStatus. Next stops
 * several services on a worker, then opens SelectDevView or PairingView and closes this window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using NordaRio.Utility;

namespace NordaRio.Views {
    /// <summary>
    /// PlugInGenericDongleView.xaml 的交互逻辑
    /// </summary>
    public partial class PlugInGenericDongleView : Window {
        /// <summary>
        /// Turns window messages into connect/disconnect events for the VID/PIDs registered through
        /// AddDevice. It is started once the window handle exists and cleared when the window
        /// closes.
        /// </summary>
        private readonly DeviceListener _devlistener = new DeviceListener();
        /// <summary>
        /// Stops services after Next is clicked; its completion handler chooses and opens the next
        /// window.
        /// </summary>
        private BackgroundWorker _closeIxtelinAppWorker = new BackgroundWorker();
        /// <summary>
        /// Runs the initial presence check off the UI thread, where failed opens are retried with
        /// 300 ms sleeps.
        /// </summary>
        private BackgroundWorker _checkDongleWorker = new BackgroundWorker();
        /// <summary>
        /// Set once the generic dongle is seen in normal or BL form. Together with _existList it
        /// enables Next, and on its own it decides which window follows.
        /// </summary>
        private bool _isGenericDongle;
        /// <summary>
        /// Filled in Window_Loaded with 30 entries. Order matters because ExistInDeviceList and
        /// ExistBLDeviceInList stop at the first match.
        /// </summary>
        private List<VidPid> _deviceList;
        private string _deviceName = "";
        /// <summary>
        /// Placeholder until a device matches. IsExist, IsExistInBL and the connect handler
        /// overwrite it and copy it into Common.CurrentDevice.
        /// </summary>
        private VidPid _currentDevice = new VidPid("0000", "0000");
        /// <summary>
        /// Records that a listed device was found. It keeps the connect handler from calling
        /// EnterBL again for a second listed device until a matching disconnect clears it.
        /// </summary>
        private bool _existList = false;

        public PlugInGenericDongleView() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            _deviceList = new List<VidPid>() {
                Common.NagaPro_Dongle_VidPid,
                Common.DAV2Pro_Dongle_VidPid,
                Common.DAV2XHyperspeed_Dongle_VidPid,

                Common.OrochiV2_Dongle_VidPid,
                Common.ProClickMini_Dongle_VidPid,

                Common.BlackwidowV3Pro_Dongle_VidPid,
                Common.BlackwidowV3MiniHyperspeed_Dongle_VidPid,

                Common.ViperV2Pro_Dongle_VidPid,
                Common.BasiliskV3Pro_Dongle_VidPid,
                Common.DeathAdderV3Pro_Dongle_VidPid,
                Common.DeathStalkerV2Pro_Dongle_VidPid,
                Common.DeathStalkerV2ProTenkeyless_Dongle_VidPid,
                Common.NagaV2Pro_Dongle_VidPid,
                Common.NagaV2HyperSpeed_Dongle_VidPid,

                Common.CobraPro_Dongle_VidPid,
                Common.BasiliskV3XHyperSpeed_Dongle_VidPid,
                Common.ViperV3HyperSpeed_Dongle_VidPid,
                Common.BasiliskXHyperSpeed_Dongle_VidPid,
                Common.DeathAdderV3HyperSpeed_Dongle_VidPid,
                Common.BlackwidowV4MiniHyperSpeed_Dongle_VidPid,
                Common.BasiliskV3Pro35K_Dongle_VidPid,

                Common.ProClickV2VerticalEdition_Dongle_Vidpid,
                Common.ProClickV2_Dongle_Vidpid,
                Common.BasiliskMobile_Dongle_Vidpid,
                Common.BasiliskV3Pro35KPhantom_Dongle_Vidpid,
                Common.BlackwidowV4LowProfileHyperSpeed_Dongle_VidPid,
                Common.BlackwidowV4LowProfileTenkeylessHyperSpeed_Dongle_VidPid,
                Common.BlackwidowV4TenkeylessHyperSpeed_Dongle_VidPid,
                Common.ViperV3ProSE_Dongle_Vidpid,
                Common.CobraHyperSpeed_Dongle_Vidpid,
            };

            _closeIxtelinAppWorker.DoWork += CloseIxtelinAppWorker_DoWork;
            _closeIxtelinAppWorker.RunWorkerCompleted += CloseIxtelinAppWorker_RunWorkerCompleted;
            _checkDongleWorker.DoWork += CheckDongleWorker_DoWork;

            // RunWorkerAsync throws InvalidOperationException while the worker is busy, so the
            // start is guarded.
            if (!_checkDongleWorker.IsBusy) {
                _checkDongleWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// WPF raises SourceInitialized before Loaded, so the hook and listener are running before
        /// the check worker registers any VID/PIDs. The HWND only exists from this point, which is
        /// why Start is called here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            var src = PresentationSource.FromVisual(this) as HwndSource;
            if (src != null) {
                src.AddHook(WindowProc);
            }

            _devlistener.RaiseDeviceEvent += HandleDeviceListenerEvent;
            _devlistener.Start(new WindowInteropHelper(this).Handle);
        }

        protected virtual IntPtr WindowProc(
            IntPtr hwnd,
            int msg,
            IntPtr wParam,
            IntPtr lParam,
            ref bool handled) {
            // Every message goes to the listener, which can set the ref handled flag itself. The
            // hook always returns zero.
            _devlistener.Process(hwnd, msg, wParam, lParam, ref handled);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Connects are only acted on while no generic dongle is known. Disconnects clear state
        /// only when the removed VID/PID matches the status recorded for it. For example, removing
        /// the BL form while the status is Normal leaves _isGenericDongle set.
        /// </summary>
        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e) {
            if (e.IsConnected()) {
                if (!_isGenericDongle) {
                    if (e.GetVidPid() == Common.Generic_Dongle_VidPid) {
                        _isGenericDongle = true;
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.Normal;
                        UpdateUI();
                    } else if (e.GetVidPid() == Common.Generic_Dongle_BL_VidPid) {
                        CheckGenericDongleInBL();
                    } else if (_deviceList.Contains(e.GetVidPid()) && !_existList) {
                        _existList = true;
                        _currentDevice = e.GetVidPid();
                        Common.CurrentDevice = _currentDevice;
                        EnterBL();
                    }
                }
            } else {
                // The UI is refreshed on every disconnect while a generic dongle is known, even
                // when none of the three cases matched.
                if (_isGenericDongle) {
                    if (e.GetVidPid() == Common.Generic_Dongle_VidPid && Common.CurrentGenericDongleStatus == GenericDongleStatus.Normal) {
                        _isGenericDongle = false;
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.NULL;
                    } else if (e.GetVidPid() == Common.Generic_Dongle_BL_VidPid && Common.CurrentGenericDongleStatus == GenericDongleStatus.HadEnterBL) {
                        _isGenericDongle = false;
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.NULL;
                    } else if (e.GetVidPid() == _currentDevice && Common.CurrentGenericDongleStatus == GenericDongleStatus.OtherDevice) {
                        _existList = false;
                        _isGenericDongle = false;
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.NULL;
                    }
                    UpdateUI();
                } else {
                    // With no generic dongle, only the device found by a BL probe (status
                    // CheckedNull) is cleared on removal.
                    if (e.GetVidPid() == _currentDevice && Common.CurrentGenericDongleStatus == GenericDongleStatus.CheckedNull) {
                        _existList = false;
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.NULL;
                        UpdateUI();
                    }
                }
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Clicking the image closes the window without running the service shutdown.
            Close();
        }

        private void Image_KeyDown(object sender, KeyEventArgs e) {
            // Only the Return key closes; other keys are ignored.
            if (e.Key == Key.Return) {
                Close();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            //add drag and drop control
            try {
                // DragMove throws InvalidOperationException when the left button is not down. The
                // empty catch swallows that so a left click anywhere can drag the window.
                this.DragMove();
            } catch (Exception) {
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            // Unregisters the listener's devices and detaches the handler so no device events
            // reach the closed window.
            _devlistener.RemoveAll();
            _devlistener.RaiseDeviceEvent -= HandleDeviceListenerEvent;
        }

        /// <summary>
        /// Runs on a worker thread. It stops five services by name through Common._device.StopSvc
        /// and then calls a Common close helper. No results are checked.
        /// </summary>
        private void CloseIxtelinAppWorker_DoWork(object sender, DoWorkEventArgs e) {
            Common._device.StopSvc("RzActionSvc");
            Common._device.StopSvc("Ixtelin Chroma SDK Server");
            Common._device.StopSvc("Ixtelin Chroma SDK Service");
            Common._device.StopSvc("Ixtelin Game Manager Service");
            Common._device.StopSvc("Ixtelin Synapse Service");
            Common.CloseAnne();
        }

        /// <summary>
        /// RunWorkerCompleted runs on the thread that started the worker, here the UI thread via
        /// the Next click, so new windows can be created. If no constant matches _currentDevice,
        /// PairingView receives the previous _deviceName, which is initially an empty string.
        /// </summary>
        private void CloseIxtelinAppWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (_isGenericDongle) {
                SelectDevView selectDevView = new SelectDevView();
                selectDevView.Show();
            } else {
                PIDToDeviceName();
                PairingView pairingView = new PairingView(_deviceName, 1);
                pairingView.Show();
            }

            Close();
        }

        /// <summary>
        /// Probes in a fixed order, each step running only if the previous one found nothing:
        /// generic dongle present, generic dongle in BL form, a listed device present, then each
        /// listed PID through the generic BL VID/PID. The whole list is registered with the
        /// listener only in the last case. In the present-device case, only the matched entry is
        /// registered.
        /// </summary>
        private void CheckDongleWorker_DoWork(object sender, DoWorkEventArgs e) {
            _devlistener.AddDevice(Common.Generic_Dongle_VidPid);
            if (IsExist(Common.Generic_Dongle_VidPid)) {
                _isGenericDongle = true;
                Common.CurrentGenericDongleStatus = GenericDongleStatus.Normal;
            }

            _devlistener.AddDevice(Common.Generic_Dongle_BL_VidPid);
            // _existList is still false on this path, so a successful BL probe yields HadEnterBL
            // rather than OtherDevice.
            if (!_isGenericDongle) { //普通没有插入
                CheckGenericDongleInBL();
            }

            if (!_isGenericDongle) {
                _existList = ExistInDeviceList();
                if (_existList) {
                    EnterBL();
                } else {
                    foreach (var vidPid in _deviceList) {
                        _devlistener.AddDevice(vidPid);
                    }

                    ExistBLDeviceInList();
                }
            } else {
                // Only this branch refreshes the button directly. The other branches refresh
                // through the probe helpers, and only when those helpers reach UpdateUI.
                UpdateUI();
            }
        }

        /// <summary>
        /// Opens the generic dongle's BL VID/PID up to 3 times, 300 ms apart, passing the generic
        /// dongle's normal PID as the third argument. If a listed device is already recorded,
        /// success means OtherDevice and BL is aborted. Otherwise success means HadEnterBL and the
        /// device stays in BL. Every opened handle is closed before leaving.
        /// </summary>
        private void CheckGenericDongleInBL() {
            IntPtr ptrDev = IntPtr.Zero;
            for (int i = 0; i < 3; i++) { //普通dongle尝试连接3次
                ptrDev = Common._device.OpenDev(
                    Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                    Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                    Convert.ToUInt16(Common.Generic_Dongle_VidPid.strPID, 16),
                    2.0f, //超时时间
                    12, //命令长度
                    91, //包长
                    0, //pipe
                    0 //Key
                );
                if (ptrDev != IntPtr.Zero) {
                    _isGenericDongle = true;
                    if (_existList) {
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.OtherDevice;
                        Common._device.AbortBL(ptrDev);
                    } else {
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.HadEnterBL;
                    }

                    Common._device.CloseDev(ptrDev);
                    ptrDev = IntPtr.Zero;
                    break;
                } else {
                    System.Threading.Thread.Sleep(300);
                }
            }

            // Fallback probe: the BL VID/PID is opened again with the recorded device's PID.
            // Success marks CheckedNull and aborts BL but leaves _isGenericDongle false, so Next
            // is enabled only through _existList. Each failed attempt here also sleeps 300 ms.
            if (!_isGenericDongle && _existList) {
                for (int i = 0; i < 3; i++) {
                    ptrDev = Common._device.OpenDev(
                        Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                        Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                        Convert.ToUInt16(_currentDevice.strPID, 16),
                        2.0f, //超时时间
                        12, //命令长度
                        91, //包长
                        0, //pipe
                        0 //Key
                    );
                    if (ptrDev != IntPtr.Zero) {
                        Common.CurrentGenericDongleStatus = GenericDongleStatus.CheckedNull;
                        Common._device.AbortBL(ptrDev);
                        Common._device.CloseDev(ptrDev);
                        break;
                    } else {
                        System.Threading.Thread.Sleep(300);
                    }
                }
            }

            // Runs whatever the outcome, so the button reflects both probes.
            UpdateUI();
        }

        /// <summary>
        /// IsExist records _currentDevice as a side effect, so the first present entry becomes the
        /// device. Only that entry is registered with the listener.
        /// </summary>
        private bool ExistInDeviceList() {
            foreach (var vidPid in _deviceList) {
                if (IsExist(vidPid)) {
                    _devlistener.AddDevice(vidPid);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Strings are parsed as hexadecimal; for example "0000" becomes 0, and a non-hex string
        /// throws FormatException. The third and fourth arguments are passed as null and 0. A match
        /// overwrites _currentDevice and Common.CurrentDevice.
        /// </summary>
        private bool IsExist(VidPid vidPid) {
            var isExist = Common._device.IsExist(
                Convert.ToUInt32(vidPid.strVID, 16),
                Convert.ToUInt32(vidPid.strPID, 16),
                null,
                0
            );
            if (isExist) {
                _currentDevice = vidPid;
                Common.CurrentDevice = _currentDevice;
            }

            return isExist;
        }

        /// <summary>
        /// Opens _currentDevice by its own VID/PID, with 0 for the third and fourth arguments and a
        /// command length of 4, trying up to 3 times. On success it sends EnterDevMode(ptrDev, 1).
        /// </summary>
        private void EnterBL() {
            IntPtr ptrDev = IntPtr.Zero;
            for (int i = 0; i < 3; i++) {
                ptrDev = Common._device.OpenDev(
                    Convert.ToUInt32(_currentDevice.strVID, 16),
                    Convert.ToUInt32(_currentDevice.strPID, 16),
                    0,
                    0,
                    4, //命令长度
                    91, //包长
                    0, //pipe
                    0 //Key
                );

                if (ptrDev != IntPtr.Zero) {
                    Common._device.EnterDevMode(ptrDev, 1);
                    break;
                } else {
                    System.Threading.Thread.Sleep(300);
                }
            }

            // On success the button is not refreshed here; a later listener event that reaches
            // UpdateUI does that. On failure the refresh runs now, and because _existList is
            // already true it enables Next.
            if (ptrDev != IntPtr.Zero) {
                Common._device.CloseDev(ptrDev);
                ptrDev = IntPtr.Zero;
            } else {
                UpdateUI();
            }
        }

        /// <summary>
        /// With none of the 30 entries answering, this makes 30 single opens in sequence. The first
        /// answer stops the loop and refreshes the button.
        /// </summary>
        private void ExistBLDeviceInList() {
            foreach (var vidPid in _deviceList) {
                if (IsExistInBL(vidPid)) {
                    UpdateUI();
                    break;
                }
            }
        }

        /// <summary>
        /// Single attempt with no retry. On success it records the entry as the listed device with
        /// status CheckedNull, aborts BL and closes the handle. _isGenericDongle is left false.
        /// </summary>
        private bool IsExistInBL(VidPid vidPid) {
            var ptrDev = Common._device.OpenDev(
                Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                Convert.ToUInt16(vidPid.strPID, 16),
                2.0f, //超时时间
                12, //命令长度
                91, //包长
                0, //pipe
                0 //Key
            );
            if (ptrDev != IntPtr.Zero) {
                _existList = true;
                _currentDevice = vidPid;
                Common.CurrentDevice = _currentDevice;
                Common.CurrentGenericDongleStatus = GenericDongleStatus.CheckedNull;
                Common._device.AbortBL(ptrDev);
                Common._device.CloseDev(ptrDev);
                return true;
            } else {
                return false;
            }
        }

        private void UpdateUI() {
            // Called from both the worker and UI threads, so the change is queued onto the
            // application dispatcher. The flags are read when the lambda runs, not when it is
            // queued.
            Application.Current.Dispatcher.InvokeAsync(() => { btn_Next.IsEnabled = (_isGenericDongle || _existList); }, DispatcherPriority.Normal);
        }

        private void Btn_Exit_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Btn_Next_Click(object sender, RoutedEventArgs e) {
            // Repeated clicks while services are still stopping do not start a second run.
            if (!_closeIxtelinAppWorker.IsBusy) {
                _closeIxtelinAppWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Compares _currentDevice against each dongle constant using VidPid's == and sets the
        /// matching localized name from Resx.StrResource. With no match, _deviceName keeps its
        /// earlier value.
        /// </summary>
        private void PIDToDeviceName() {
            if (_currentDevice == Common.DAV2Pro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.DAV2pro;
            } else if (_currentDevice == Common.DAV2XHyperspeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.DAV2Xhyperspeed;
            } else if (_currentDevice == Common.NagaPro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.nagapro;
            } else if (_currentDevice == Common.OrochiV2_Dongle_VidPid) {
                _deviceName = Resx.StrResource.orochiV2;
            } else if (_currentDevice == Common.ProClickMini_Dongle_VidPid) {
                _deviceName = Resx.StrResource.proclickmini;
            } else if (_currentDevice == Common.BlackwidowV3MiniHyperspeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.blackwidowV3minihyperspeed;
            } else if (_currentDevice == Common.BlackwidowV3Pro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.blackwidowV3pro;
            } else if (_currentDevice == Common.ViperV2Pro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.viperV2pro;
            } else if (_currentDevice == Common.BasiliskV3Pro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.basiliskV3pro;
            } else if (_currentDevice == Common.DeathAdderV3Pro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.deathAdderV3pro;
            } else if (_currentDevice == Common.DeathStalkerV2Pro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.deathStalkerV2pro;
            } else if (_currentDevice == Common.DeathStalkerV2ProTenkeyless_Dongle_VidPid) {
                _deviceName = Resx.StrResource.deathStalkerV2proTkl;
            } else if (_currentDevice == Common.NagaV2Pro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.nagaV2pro;
            } else if (_currentDevice == Common.NagaV2HyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.nagaV2HyperSpeed;
            } else if (_currentDevice == Common.CobraPro_Dongle_VidPid) {
                _deviceName = Resx.StrResource.cobraPro;
            } else if (_currentDevice == Common.BasiliskV3XHyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.basiliskV3XHyperSpeed;
            } else if (_currentDevice == Common.ViperV3HyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.viperV3HyperSpeed;
            } else if (_currentDevice == Common.BasiliskXHyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.basiliskXHyperSpeed;
            } else if (_currentDevice == Common.DeathAdderV3HyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.deathAdderV3HyperSpeed;
            } else if (_currentDevice == Common.BlackwidowV4MiniHyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.blackwidowV4minihyperspeed;
            } else if (_currentDevice == Common.BasiliskV3Pro35K_Dongle_VidPid) {
                _deviceName = Resx.StrResource.basiliskV3Pro35K;
            } else if (_currentDevice == Common.ProClickV2VerticalEdition_Dongle_Vidpid) {
                _deviceName = Resx.StrResource.proClickV2VerticalEdition;
            } else if (_currentDevice == Common.ProClickV2_Dongle_Vidpid) {
                _deviceName = Resx.StrResource.proClickV2;
            } else if (_currentDevice == Common.BasiliskMobile_Dongle_Vidpid) {
                _deviceName = Resx.StrResource.basiliskMobile;
            } else if (_currentDevice == Common.BasiliskV3Pro35KPhantom_Dongle_Vidpid) {
                _deviceName = Resx.StrResource.basiliskV3Pro35KPhantom;
            } else if (_currentDevice == Common.BlackwidowV4LowProfileHyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.BlackwidowV4LowProfileHyperSpeed;
            } else if (_currentDevice == Common.BlackwidowV4LowProfileTenkeylessHyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.BlackwidowV4LowProfileTenkeylessHyperSpeed;
            } else if (_currentDevice == Common.BlackwidowV4TenkeylessHyperSpeed_Dongle_VidPid) {
                _deviceName = Resx.StrResource.BlackwidowV4TenkeylessHyperSpeed;
            } else if (_currentDevice == Common.ViperV3ProSE_Dongle_Vidpid) {
                _deviceName = Resx.StrResource.viperV3ProSE;
            } else if (_currentDevice == Common.CobraHyperSpeed_Dongle_Vidpid) {
                _deviceName = Resx.StrResource.cobraHyperSpeed;
            }
        }
    }
}
