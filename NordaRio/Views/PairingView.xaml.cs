/*
 * Walks the user through pairing a receiver (dongle) with a mouse or keyboard. It shows the setup
 * steps two at a time and enables the action button only while the watched USB devices are plugged
 * in or unplugged as each step requires. A DeviceListener, fed from the window's message hook,
 * reports when the dongle (and, for wired solutions, the device) arrives or is removed; those
 * events update the presence flags, and UpdateUI re-evaluates step completion. Next moves the page
 * through ConfigureUI, while Pair on the last page starts a background pairing call; a positive
 * result starts a second worker that reads and compares firmware versions. Either way the window
 * opens PairingResultView with the resulting codes and closes itself.
 */
using NordaRio.Resx;
using NordaRio.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace NordaRio.Views
{
    /// <summary>
    /// Interaction logic for PairingView.xaml
    /// </summary>
    public partial class PairingView : Window
    {
        /// <summary>
        /// Watches the dongle VID/PID and, for wired solutions, the device VID/PID. It needs the
        /// window handle, so it is started in OnSourceInitialized and emptied in OnClosed.
        /// </summary>
        private DeviceListener _devlistener = new DeviceListener();
        private DeviceInfo _deviceInfo = new DeviceInfo();
        private VidPid _currentDongle;
        private VidPid _currentDevice;
        /// <summary>
        /// Presence flags are first set by IsExist in ConfigureUI and then kept current by
        /// HandleDeviceListenerEvent; UpdateUI turns them into step completion.
        /// </summary>
        private bool _connDongle = false;
        private bool _connDevice = false;
        /// <summary>
        /// 1-based key into PairingStepDetailDic for the first of the two steps shown; the second
        /// panel shows _startStepNum + 1. Btn_Pair_Click moves it forward by one or two, and
        /// Btn_Back_Click moves it back by two.
        /// </summary>
        private int _startStepNum = 1;
        /// <summary>
        /// Kept after the pairing worker ends so that the firmware-check completion can still pass
        /// it to PairingResultView.
        /// </summary>
        private int _pairingResult = 0;
        private BackgroundWorker _pairingWorker = new BackgroundWorker();
        private BackgroundWorker _checkFWVersionWorker = new BackgroundWorker();
        //以下设备的dongle和device固件版本不一致是正常的
        private Dictionary<string, string> _notMatchDevicesDic = new Dictionary<string, string>
        {
            { "00A6","2.01.01" },
            { "00AB","2.00.03" },
            { "00B7","2.01.01" },
            { "00B0","2.01.00" },
            { "00B8","2.00.01" },
            {"0083","1.01.09" }
        };
        public PairingView(string deviceName, int startStepNum = 1)
        {
            InitializeComponent();
            // The upper-cased name is what ConfigureUI shows as the title and compares with
            // StrResource.basiliskV3Pro35KPhantom.
            _deviceInfo.DeviceName = deviceName.ToUpper();
            _startStepNum = startStepNum;

            PairingFactory fac = new PairingFactory();
            // All later reads of DeviceSolution, the VID/PID pairs and PairingStepDetailDic go
            // through _deviceInfo after this call, so it must run before Window_Loaded calls
            // ConfigureUI.
            fac.ConfigureDevicePairingInfo(_deviceInfo);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigureUI();
            _pairingWorker.DoWork += PairingWorker_DoWork;
            _pairingWorker.RunWorkerCompleted += PairingWorker_RunWorkerCompleted;
            _checkFWVersionWorker.DoWork += CheckFWVersionWorker_DoWork;
            _checkFWVersionWorker.RunWorkerCompleted += CheckFWVersionWorker_RunWorkerCompleted;
        }

        private void UpdateUI()
        {
            bool step1State = false, step2State = false;
            // Wired solutions: step 1 is done while the dongle is present, and the final step (key
            // PairingStepNum) is done while the wired device is present. With exactly two steps
            // both must hold to enable the button; with more, either one is enough. For example,
            // PairingStepNum 4 marks keys 1 and 4.
            if (_deviceInfo.DeviceSolution == DeviceSolution.WiredMouse || _deviceInfo.DeviceSolution == DeviceSolution.WiredKeyboard)
            {
                step1State = _connDongle;
                _deviceInfo.PairingStepDetailDic[1].HadCompleted = step1State;

                step2State = _connDevice;
                _deviceInfo.PairingStepDetailDic[_deviceInfo.PairingStepNum].HadCompleted = step2State;

                UpdateStepUI();
                if (2 == _deviceInfo.PairingStepNum)
                {
                    btn_Pair.IsEnabled = step1State && step2State;
                }
                else
                {
                    btn_Pair.IsEnabled = step1State || step2State;
                }
            }
            else if (_deviceInfo.DeviceSolution == DeviceSolution.WirelessMouse || _deviceInfo.DeviceSolution == DeviceSolution.WirelessKeyboard)
            {
                // Wireless solutions: on the first page, step 1 counts as done only while the
                // dongle is absent, so the button needs it unplugged. On the page starting at step
                // 3, step 4 is done once the dongle is present again. Any other start step leaves
                // the flags and the button unchanged.
                if (1 == _startStepNum)
                {
                    step1State = !_connDongle;
                    _deviceInfo.PairingStepDetailDic[1].HadCompleted = step1State;
                    UpdateStepUI();
                    btn_Pair.IsEnabled = step1State;
                }
                else if (3 == _startStepNum)
                {
                    step2State = _connDongle;
                    _deviceInfo.PairingStepDetailDic[4].HadCompleted = step2State;
                    UpdateStepUI();
                    btn_Pair.IsEnabled = step2State;
                }
            }
        }

        private void UpdateStepUI()
        {
            // Copies completion flags into the two step controls; a missing key leaves that
            // control as it was.
            if (_deviceInfo.PairingStepDetailDic.ContainsKey(_startStepNum))
            {
                this.uc_step1.StepComplete = _deviceInfo.PairingStepDetailDic[_startStepNum].HadCompleted;
            }
            if (_deviceInfo.PairingStepDetailDic.ContainsKey(_startStepNum + 1))
            {
                this.uc_step2.StepComplete = _deviceInfo.PairingStepDetailDic[_startStepNum + 1].HadCompleted;
            }
        }
        private void ConfigureUI()
        {
            lb_CurrentTitle.Content = _deviceInfo.DeviceName;
            if (_deviceInfo.DeviceName == StrResource.basiliskV3Pro35KPhantom)
            {
                lb_Description.Content = StrResource.baV3proDescription;
            }
            // Devices are registered only on the first call; later calls from Next or Back keep
            // the existing registrations and flags.
            if (0 == _devlistener.DeviceNum())
            {
                this._currentDongle = _deviceInfo.DongleVidPid;
                _devlistener.AddDevice(_currentDongle);
                // VID/PID strings are parsed as hexadecimal for the initial presence check, e.g.
                // "00A6" becomes 166.
                _connDongle = Common._device.IsExist(Convert.ToUInt32(_currentDongle.strVID, 16), Convert.ToUInt32(_currentDongle.strPID, 16), null, 1);
                if (_deviceInfo.DeviceSolution == DeviceSolution.WiredMouse || _deviceInfo.DeviceSolution == DeviceSolution.WiredKeyboard)//WiredMouse和WiredKeyboard需要监听有线设备
                {
                    this._currentDevice = _deviceInfo.DeviceVidPid;
                    _devlistener.AddDevice(_currentDevice);
                    _connDevice = Common._device.IsExist(Convert.ToUInt32(_currentDevice.strVID, 16), Convert.ToUInt32(_currentDevice.strPID, 16), null, 1);
                }
            }

            // More than one step beyond the current start means another page follows. With
            // PairingStepNum 4, start 1 gives 3, so the button reads Next; start 3 gives 1, so it
            // reads Pair.
            if (_deviceInfo.PairingStepNum - _startStepNum > 1)//决定按钮显示的文字
            {
                this.btn_Pair.Content = StrResource.next;
            }
            else
            {
                this.btn_Pair.Content = StrResource.pair;
            }
            // Each panel shows the step label, the tip text and either an SVG or a bitmap, chosen
            // by IsSVG.
            if (_deviceInfo.PairingStepDetailDic.ContainsKey(_startStepNum))
            {
                PairingStepDetail detail = _deviceInfo.PairingStepDetailDic[_startStepNum];
                this.step1.Content = detail.Step;
                if (detail.IsSVG)
                {
                    this.uc_step1.SvgSource = detail.Svg;
                }
                else
                {
                    this.uc_step1.ImageSource = detail.Image;
                }
                this.tblock_step1Message.Text = detail.ActionTips;
            }
            if (_deviceInfo.PairingStepDetailDic.ContainsKey(_startStepNum + 1))
            {
                PairingStepDetail detail = _deviceInfo.PairingStepDetailDic[_startStepNum + 1];
                this.step2.Content = detail.Step;
                if (detail.IsSVG)
                {
                    this.uc_step2.SvgSource = detail.Svg;
                }
                else
                {
                    this.uc_step2.ImageSource = detail.Image;
                }
                this.tblock_step2Message.Text = detail.ActionTips;
            }
            // Re-evaluates completion so the button state matches the page just configured.
            UpdateUI();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HWND exists only from this point, so the hook and the listener start here rather
            // than in the constructor.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WindowProc);
            }
            _devlistener.RaiseDeviceEvent += HandleDeviceListenerEvent;
            _devlistener.Start(new WindowInteropHelper(this).Handle);
        }
        protected virtual IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every window message is passed to the listener, which may set handled; the return
            // value is always zero.
            _devlistener.Process(hwnd, msg, wParam, lParam, ref handled);
            return IntPtr.Zero;
        }

        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            // Only the two watched VID/PIDs change a flag; any other arrival or removal only
            // re-runs UpdateUI.
            if (e.IsConnected())
            {
                if (_currentDongle == e.GetVidPid())
                {
                    _connDongle = true;
                }
                else if (_currentDevice == e.GetVidPid())
                {
                    _connDevice = true;
                }
            }
            else
            {
                if (_currentDongle == e.GetVidPid())
                {
                    _connDongle = false;
                }
                else if (_currentDevice == e.GetVidPid())
                {
                    _connDevice = false;
                }
            }
            UpdateUI();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Image_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Close();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {

            // DragMove throws when the left button is no longer down; any exception is discarded
            // so a click cannot fault the window.
            try
            {
                this.DragMove();
            }
            catch (Exception) { }
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Drops the registered devices and the handler so that a closed window no longer
            // reacts to device events.
            _devlistener.RemoveAll();
            _devlistener.RaiseDeviceEvent -= HandleDeviceListenerEvent;
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            if (1 == _startStepNum)
            {
                // From the first page, Back goes to the generic-dongle screen when that flow is in
                // Retry or CheckedNull, after resetting the status to NULL; otherwise it goes to
                // device selection.
                if (GenericDongleStatus.Retry == Common.CurrentGenericDongleStatus || GenericDongleStatus.CheckedNull == Common.CurrentGenericDongleStatus)
                {
                    //重置为NULL状态
                    Common.CurrentGenericDongleStatus = GenericDongleStatus.NULL;
                    //回到PlugInGenericDongle页面
                    PlugInGenericDongleView plugInGenericDongleView = new PlugInGenericDongleView();
                    plugInGenericDongleView.Show();
                    this.Close();
                }
                else
                {
                    SelectDevView firstView = new SelectDevView();
                    firstView.Show();
                    this.Close();
                }

            }
            else if (3 == _startStepNum)
            {
                // Going back from the page starting at step 3 clears keys 1 to 4, so the step
                // table must hold at least four entries; then the first page is shown again.
                _deviceInfo.PairingStepDetailDic[1].HadCompleted = false;
                _deviceInfo.PairingStepDetailDic[2].HadCompleted = false;//为了显示结果界面时，对应X方案的step数
                _deviceInfo.PairingStepDetailDic[3].HadCompleted = false;
                _deviceInfo.PairingStepDetailDic[4].HadCompleted = false;
                _startStepNum -= 2;
                ConfigureUI();
            }
        }

        private void Btn_Pair_Click(object sender, RoutedEventArgs e)
        {
            if (_deviceInfo.PairingStepNum - _startStepNum > 1)//这里判断是设备是否大于2步，如果大于2步，则点击Next翻下一页
            {
                // Advances two steps if more than two remain, otherwise one: PairingStepNum 4 from
                // start 1 goes to 3, and PairingStepNum 3 from start 1 goes to 2.
                _startStepNum = _deviceInfo.PairingStepNum - _startStepNum > 2 ? _startStepNum + 2 : _startStepNum + 1;
                // When the new start is odd, the step just before it is marked done; start 3 marks
                // step 2, and start 2 marks nothing.
                if ((_startStepNum - 1) % 2 == 0)
                {
                    _deviceInfo.PairingStepDetailDic[_startStepNum - 1].HadCompleted = true;
                }
                ConfigureUI();
            }
            else
            {
                //点击配对按钮，在新页面刷新后显示已经完成的动画
                if (_deviceInfo.PairingStepNum > 2)
                {
                    // For flows longer than two steps, the current start step is shown as complete
                    // before pairing begins.
                    _deviceInfo.PairingStepDetailDic[_startStepNum].HadCompleted = true;
                    UpdateUI();
                }

                if (!_pairingWorker.IsBusy)
                {
                    // Both buttons stay disabled until the window closes, and the IsBusy check
                    // ignores a repeated click while pairing runs.
                    btn_Back.IsEnabled = false;
                    btn_Pair.IsEnabled = false;
                    _pairingWorker.RunWorkerAsync();
                }
            }
        }

        private void PairingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a background thread: wired pairing uses both VID/PIDs, wireless pairing only
            // the dongle's. Any other solution leaves Result null, which Convert.ToInt32 in the
            // completion handler reads as 0.
            if (_deviceInfo.DeviceSolution == DeviceSolution.WiredMouse || _deviceInfo.DeviceSolution == DeviceSolution.WiredKeyboard)
            {
                e.Result = Common.WiredPairing(_currentDongle, _currentDevice, _deviceInfo.DeviceSolution);
            }
            else if (_deviceInfo.DeviceSolution == DeviceSolution.WirelessMouse || _deviceInfo.DeviceSolution == DeviceSolution.WirelessKeyboard)
            {
                e.Result = Common.WirelessPairing(_currentDongle);
            }
        }

        private void PairingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _pairingResult = Convert.ToInt32(e.Result);
            // A positive code goes on to the firmware check; zero or a negative code opens the
            // result view at once with a version-check code of 0.
            if (_pairingResult > 0)
            {
                if (!_checkFWVersionWorker.IsBusy)
                {
                    _checkFWVersionWorker.RunWorkerAsync();
                }
            }
            else
            {
                PairingResultView resultView = new PairingResultView(_deviceInfo.DeviceName, _deviceInfo.DeviceSolution, _pairingResult, _startStepNum, 0);
                resultView.Show();
                Close();
            }
        }

        private void CheckFWVersionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Opening the dongle is tried up to three times, one second apart; after the third
            // failure the result is STATE_WAITING_DEVICE and no version is read.
            int retry = 0;
            IntPtr dongleDevice = IntPtr.Zero;
            while (true)
            {
                retry++;
                dongleDevice = Common._device.OpenDev(Convert.ToUInt32(_deviceInfo.DongleVidPid.strVID, 16), Convert.ToUInt32(_deviceInfo.DongleVidPid.strPID, 16), 0, 0f, 4, 91, 0, 0);
                if (dongleDevice != IntPtr.Zero)
                    break;
                else if (retry == 3)
                {
                    e.Result = eState.STATE_WAITING_DEVICE;
                    return;
                }
                else
                    Common._device.Delay(1000);
            }
            string dongleFWVer = "", deviceFWVer = "";
            if (dongleDevice != IntPtr.Zero)
            {
                retry = 0;
                // An empty string or "0.00.00" counts as not yet readable, and up to three reads
                // are made one second apart; the dongle version can stay unreadable if all of them
                // fail.
                while ((dongleFWVer == "" || dongleFWVer == "0.00.00") && retry < 3)   //wait for re-open to get correct fw version
                {
                    retry++;
                    dongleFWVer = Common._device.GetDevFWVer(dongleDevice, true, 4);
                    if (dongleFWVer != "" && dongleFWVer != "0.00.00")
                        break;
                    else
                        Common._device.Delay(1000);
                }
                // For WiredMouse and WiredKeyboard the device firmware is read from the wired
                // device, so the receiver handle is closed and the device is opened in its place.
                // Other solutions read both versions from the receiver handle.
                if (_deviceInfo.DeviceSolution == DeviceSolution.WiredMouse || _deviceInfo.DeviceSolution == DeviceSolution.WiredKeyboard) {
                    Common._device.CloseDev(dongleDevice);
                    retry = 0;
                    while (true)
                    {
                        retry++;
                        dongleDevice = Common._device.OpenDev(Convert.ToUInt32(_deviceInfo.DeviceVidPid.strVID, 16), Convert.ToUInt32(_deviceInfo.DeviceVidPid.strPID, 16), 0, 0f, 4, 91, 0, 0);
                        if (dongleDevice != IntPtr.Zero)
                            break;
                        else if (retry == 3)
                        {
                            e.Result = eState.STATE_WAITING_DEVICE;
                            return;
                        }
                        else
                            Common._device.Delay(1000);
                    }
                }
                // The device version follows the same three-try rule but reads with 1 instead of 4
                // as the last argument.
                retry = 0;
                while ((deviceFWVer == "" || deviceFWVer == "0.00.00") && retry < 3)   //wait for re-open to get correct fw version
                {
                    retry++;
                    deviceFWVer = Common._device.GetDevFWVer(dongleDevice, true, 1);
                    if (deviceFWVer != "" && deviceFWVer != "0.00.00")
                    {
                        // When the dongle PID is a key in _notMatchDevicesDic (exact,
                        // case-sensitive match), the device version is compared with that fixed
                        // entry instead of the dongle version. string.Compare gives 0 when the
                        // strings are equal, e.g. "2.01.01" against "2.01.01", and a nonzero value
                        // for any difference.
                        if (_notMatchDevicesDic.ContainsKey(_deviceInfo.DongleVidPid.strPID))
                        {
                            string expectedDeviceFwVer = _notMatchDevicesDic[_deviceInfo.DongleVidPid.strPID];
                            e.Result = string.Compare(expectedDeviceFwVer, deviceFWVer);
                            break;
                        }
                        e.Result = string.Compare(dongleFWVer, deviceFWVer);
                        break;
                    }
                    else
                        Common._device.Delay(1000);
                }
                // The handle is closed after the loop whether or not a version was read.
                Common._device.CloseDev(dongleDevice);
            }
        }

        private void CheckFWVersionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The result is either a string.Compare value or STATE_WAITING_DEVICE converted to its
            // underlying integer. It is passed on together with the stored pairing code, and this
            // window then closes.
            int checkFWResult = Convert.ToInt32(e.Result);
            PairingResultView resultView = new PairingResultView(_deviceInfo.DeviceName, _deviceInfo.DeviceSolution, _pairingResult, _startStepNum, checkFWResult);
            resultView.Show();
            Close();
        }
        private void lb_CurrentTitle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Control lable = sender as Control;
            // Drops the font size to 40 once the title is wider than 1200 units; nothing here sets
            // it back.
            if (lable.ActualWidth > 1200)
            {
                lable.FontSize = 40;
            }        
        }
    }
}
