/*
 * Runs a firmware update of a dongle from this window. It puts the device into bootloader mode,
 * turns the hex lines of the firmware resource into a flat FW.bin in the application directory,
 * then erases, programs and verifies flash through Common._device, exits the bootloader and reads
 * back the firmware version. The steps are a chain of BackgroundWorkers: each one is started from
 * the previous one's RunWorkerCompleted, which runs on the UI thread and reads an eState from
 * e.Result. StartAddr, EndAddr and filelen pass between the steps through Common. DeviceListener
 * arrival and removal events, fed by the window procedure, restart or advance the chain. Failure
 * paths end in _checkDeviceTimer, which opens UpdateFailView; success ends in _closeTimer, which
 * opens PairingView.
 */
using AnalyseFWResourceTool.Utility;
using NordaRio.Utility;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace NordaRio.Views
{
    /// <summary>
    /// UpdateFWView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateFWView : Window
    {
        /// <summary>
        /// Receives raw window messages through WindowProc. The ids it watches are added in
        /// AddDeviceListener and cleared in OnClosed.
        /// </summary>
        private DeviceListener _devlistener = new DeviceListener();
        /// <summary>
        /// Filled by PairingFactory in the constructor. It supplies DongleVidPid, the id the dongle
        /// has after the update, and FwResource, the firmware source.
        /// </summary>
        private DeviceInfo _deviceInfo = new DeviceInfo();
        /// <summary>
        /// Built from _deviceInfo.FwResource. Its CurDevIndex selects whose bootloader version,
        /// firmware type, hex lines and expected version every step reads.
        /// </summary>
        private UpdateInfo _updateInfo;

        /// <summary>
        /// Processing, erase, program and verify run in that order, each started by the previous
        /// one's completion handler. The version check runs only after the updated dongle
        /// re-enumerates.
        /// </summary>
        private BackgroundWorker _processFWDataWorker = new BackgroundWorker();
        private BackgroundWorker _eraseFlashWorker = new BackgroundWorker();
        private BackgroundWorker _programFWWorker = new BackgroundWorker();
        private BackgroundWorker _verifyWorker = new BackgroundWorker();
        private BackgroundWorker _checkFWVersionWorker = new BackgroundWorker();
        /// <summary>
        /// Failure watchdog. Eight seconds after it starts, its tick opens the fail view and closes
        /// this window, unless a device arrival event stops it first.
        /// </summary>
        private DispatcherTimer _checkDeviceTimer = new DispatcherTimer();
        /// <summary>
        /// Retries the whole enter-bootloader step every 15 seconds until CheckGenericDongleInBL
        /// opens the bootloader device and stops it.
        /// </summary>
        private DispatcherTimer _enterBLSuccessTimer = new DispatcherTimer();
        /// <summary>
        /// Has a zero interval, so it ticks on the next dispatcher pass after Start. This lets the
        /// version check's completion switch to PairingView.
        /// </summary>
        private DispatcherTimer _closeTimer = new DispatcherTimer();

        /// <summary>
        /// Phase of the update. HandleDeviceListenerEvent uses STATE_EXIT_BL to tell that the
        /// target dongle's arrival means the update ended. ProcessFWDataWorker_DoWork also writes
        /// it from the worker thread.
        /// </summary>
        private eState _curState;
        /// <summary>
        /// Passed to UpdateFailView. It is set whenever the device could not be opened or was
        /// removed.
        /// </summary>
        private bool _isUnplug;

        /// <summary>
        /// True once Common.StartAddr has been taken from a data record of the current hex
        /// conversion. It is reset at the start of each conversion.
        /// </summary>
        private bool m_fAddressBeginSet;

        public UpdateFWView(string deviceName)
        {
            this.InitializeComponent();
            // The name is upper-cased before the pairing info is configured, and this upper-cased
            // form is later passed to the fail and pairing views.
            this._deviceInfo.DeviceName = deviceName.ToUpper();
            PairingFactory pairingFactory = new PairingFactory();
            pairingFactory.ConfigureDevicePairingInfo(this._deviceInfo);
            // Must come after ConfigureDevicePairingInfo, because UpdateInfo is built from the
            // FwResource that call sets.
            this._updateInfo = new UpdateInfo(this._deviceInfo.FwResource);
        }

        #region private method

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Eight seconds: how long a failure or unplug state may last before the window gives
            // up.
            _checkDeviceTimer.Interval = new TimeSpan(0, 0, 8);
            _checkDeviceTimer.Tick += CheckDeviceTimer_Tick;

            // Fifteen seconds between repeated attempts to reach the bootloader.
            _enterBLSuccessTimer.Interval = new TimeSpan(0, 0, 15);
            _enterBLSuccessTimer.Tick += EnterBLSuccessTimer_Tick;

            // Zero interval: the switch to PairingView happens as soon as the dispatcher is free.
            _closeTimer.Interval = new TimeSpan(0, 0, 0);
            _closeTimer.Tick += CloseTimer_Tick;

            // WorkerReportsProgress must be true on every worker that calls ReportProgress,
            // otherwise the call throws InvalidOperationException.
            this._processFWDataWorker.DoWork += new DoWorkEventHandler(ProcessFWDataWorker_DoWork);
            this._processFWDataWorker.WorkerReportsProgress = true;
            this._processFWDataWorker.ProgressChanged += new ProgressChangedEventHandler(ProcessFWDataWorker_ProgressChanged);//指定报告进度的方法
            this._processFWDataWorker.RunWorkerCompleted += new
                RunWorkerCompletedEventHandler(ProcessFWDataWorker_RunWorkerCompleted);

            _eraseFlashWorker.DoWork += new DoWorkEventHandler(EraseFlashWorker_DoWork);
            _eraseFlashWorker.WorkerReportsProgress = true;
            _eraseFlashWorker.ProgressChanged += new ProgressChangedEventHandler(EraseFlashWorker_ProgressChanged);
            _eraseFlashWorker.RunWorkerCompleted += new
                RunWorkerCompletedEventHandler(EraseFlashWorker_RunWorkerCompleted);

            this._programFWWorker.DoWork += new DoWorkEventHandler(ProgramFWWorker_DoWork);
            this._programFWWorker.WorkerReportsProgress = true;
            this._programFWWorker.ProgressChanged += new ProgressChangedEventHandler(ProgramFWWorker_ProgressChanged);
            this._programFWWorker.RunWorkerCompleted += new
                RunWorkerCompletedEventHandler(ProgramFWWorker_RunWorkerCompleted);

            this._verifyWorker.DoWork += new DoWorkEventHandler(VerifyWorker_DoWork);
            this._verifyWorker.WorkerReportsProgress = true;
            this._verifyWorker.ProgressChanged += new
                ProgressChangedEventHandler(VerifyWorker_ProgressChanged);
            this._verifyWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(VerifyWorker_RunWorkerCompleted);

            // The version worker never calls ReportProgress, so it needs no progress handler.
            this._checkFWVersionWorker.DoWork += CheckFWVersionWorker_DoWork;
            this._checkFWVersionWorker.RunWorkerCompleted += CheckFWVersionWorker_RunWorkerCompleted;

            //添加 dongle 设备  
            AddDeviceListener();
            // The listener was already started in OnSourceInitialized, which runs before Loaded.
            // The ids registered just above must be in place before entering the bootloader can
            // trigger re-enumeration events.
            CheckGenericDongleStatusAndEnterBL();
        }

        /// <summary>
        /// Builds the set of ids whose arrival or removal matters. The id used before the
        /// bootloader depends on the cached dongle status; the bootloader id and the target dongle
        /// id are always added. With status HadEnterBL, only those last two are watched.
        /// </summary>
        private void AddDeviceListener()
        {
            //UpdateFWView 页面需要判断的设备列表   
            switch (Common.CurrentGenericDongleStatus)
            {
                case GenericDongleStatus.Normal:
                    _devlistener.AddDevice(Common.Generic_Dongle_VidPid);
                    break;
                case GenericDongleStatus.OtherDevice:
                    _devlistener.AddDevice(Common.CurrentDevice);
                    break;
            }

            _devlistener.AddDevice(Common.Generic_Dongle_BL_VidPid);
            _devlistener.AddDevice(this._deviceInfo.DongleVidPid);
        }

        private void CheckGenericDongleStatusAndEnterBL()
        {
            // Sets the phase first, so that removal events during this step are judged against
            // STATE_ENTER_BL.
            this._curState = eState.STATE_ENTER_BL;
            // The guard keeps the 15-second retry from restarting its countdown when this method
            // is called again by a timer tick or an arrival event.
            if (!_enterBLSuccessTimer.IsEnabled)
            {
                _enterBLSuccessTimer.Start();

            }
            // HadEnterBL means the dongle is already in bootloader mode, so the method goes
            // straight to opening the bootloader device. Any other unlisted status does nothing
            // here except leave the retry timer running.
            switch (Common.CurrentGenericDongleStatus)
            {
                case GenericDongleStatus.Normal:
                    EnterBL(Common.Generic_Dongle_VidPid);
                    break;
                case GenericDongleStatus.HadEnterBL:  //缓存状态  
                    CheckGenericDongleInBL();
                    break;
                case GenericDongleStatus.OtherDevice: //另一款Dongle设备
                    EnterBL(Common.CurrentDevice);
                    break;
                default:
                    break;
            }
        }

        private void EnterBL(VidPid vidPid)
        {
            // Makes up to three attempts to open the device, sleeping 300 ms after each failure.
            // This runs on the UI thread, so three failures block the window for about 900 ms.
            IntPtr devHandle = IntPtr.Zero;
            for (int i = 0; i < 3; i++)
            {
                // The VID and PID strings are parsed as hexadecimal; the remaining arguments are
                // passed through as given.
                devHandle = Common._device.OpenDev
                                 (
                                 Convert.ToUInt32(vidPid.strVID, 16),
                                 Convert.ToUInt32(vidPid.strPID, 16),
                                 0x0000,
                                 0.0f,
                                 0x04,
                                 0x5B,
                                 0,
                                 0);
                if (devHandle != IntPtr.Zero)
                {
                    // Asks the open device to switch mode. The next step then comes from the
                    // bootloader id's arrival event, or from the 15-second retry.
                    Common._device.EnterDevMode(devHandle, 1);
                    break;
                }
                else
                {
                    Thread.Sleep(300);
                }
            }
            // The handle is needed only for that one call, so it is closed at once.
            if (devHandle != IntPtr.Zero)
            {
                Common._device.CloseDev(devHandle);
                devHandle = IntPtr.Zero;
            }
            else //没有 通过接口操作到Dongle Dongle 拔掉了
            {
                // Opening failed three times, so the device is treated as unplugged and the
                // failure countdown starts.
                _isUnplug = true;
                if (!_checkDeviceTimer.IsEnabled)
                {
                    _checkDeviceTimer.Start();
                }
            }
        }

        //检测 状态用
        private void CheckGenericDongleInBL()
        {
            // Makes up to three attempts, 300 ms apart, to open the bootloader device, passing the
            // normal dongle's PID and 2.0f. Only on success does the update pipeline start. The
            // handle is closed here; each worker later opens its own.
            IntPtr devHandle = IntPtr.Zero;
            for (int i = 0; i < 3; i++)
            {
                devHandle = Common._device.OpenDev
                                 (
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                                 Convert.ToUInt16(Common.Generic_Dongle_VidPid.strPID, 16),
                                 2.0f,
                                 12,
                                 0x5B,
                                 0,
                                 0);
                if (devHandle != IntPtr.Zero)
                {
                    // Stops the retry, so that a later tick cannot call EnterBL while the pipeline
                    // runs.
                    _enterBLSuccessTimer.Stop();
                    // This method is reached both from the timer path and from arrival events.
                    // RunWorkerAsync throws if the worker is still busy, so the guard is needed.
                    if (!_processFWDataWorker.IsBusy)
                    {
                        _processFWDataWorker.RunWorkerAsync();
                    }
                    break;
                }
                else
                {
                    Thread.Sleep(300);
                }
            }
            if (devHandle != IntPtr.Zero)
            {
                Common._device.CloseDev(devHandle);
                devHandle = IntPtr.Zero;
            }
            else
            {
                // Failing to open the bootloader device three times is handled like an unplug.
                _isUnplug = true;
                if (!_checkDeviceTimer.IsEnabled)
                {
                    _checkDeviceTimer.Start();
                }
            }
        }

        private void CheckDeviceTimer_Tick(object sender, EventArgs e)
        {
            // The fail view learns from _isUnplug whether the device was lost. Close then runs
            // OnClosed, which stops all timers and clears the listener.
            UpdateFailView failView = new UpdateFailView(this._deviceInfo.DeviceName, _isUnplug);
            failView.Show();
            this.Close();
        }

        private void EnterBLSuccessTimer_Tick(object sender, EventArgs e)
        {
            // Repeats the whole enter-bootloader decision, including the status switch.
            CheckGenericDongleStatusAndEnterBL();
        }

        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            // Success path: hands the same device name to PairingView, with 1 as its second
            // argument.
            PairingView pairingView = new PairingView(_deviceInfo.DeviceName, 1);
            pairingView.Show();
            this.Close();
        }

        #region  件监听事件
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // The window handle exists only from this point on, so hooking the message loop and
            // starting the listener cannot happen in the constructor.
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WindowProc);
            }
            // Subscribes before Start, so no event raised by Start is missed.
            this._devlistener.RaiseDeviceEvent += HandleDeviceListenerEvent;
            //设备通知开始工作 
            this._devlistener.Start(new WindowInteropHelper(this).Handle);
        }

        protected virtual IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every window message is passed to the listener, which decides whether to set
            // handled. The hook itself always returns IntPtr.Zero.
            this._devlistener.Process(hwnd, msg, wParam, lParam, ref handled);
            return IntPtr.Zero;
        }

        /// <summary>
        /// 事件触发后 操作
        /// </summary>
        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            // On arrival: once verification has passed and STATE_EXIT_BL is set, the target
            // dongle's arrival means it came back with new firmware, so its version is checked.
            // Arrival of the normal or current device restarts the bootloader entry. Arrival of
            // the bootloader id continues to opening it. Each branch first stops the failure
            // countdown.
            if (e.IsConnected())//设备连接事件 
            {
                //当前状态是退出 BL 状态 并且是 RZCONT0A_00Fd 设备 插入 
                if (this._curState == eState.STATE_EXIT_BL && e.GetVidPid() == this._deviceInfo.DongleVidPid)
                {
                    this._checkDeviceTimer.Stop();
                    if (!_checkFWVersionWorker.IsBusy)
                    {
                        _checkFWVersionWorker.RunWorkerAsync();
                    }
                }
                else if (e.GetVidPid() == Common.Generic_Dongle_VidPid || e.GetVidPid() == Common.CurrentDevice)
                {
                    _checkDeviceTimer.Stop();
                    this.CheckGenericDongleStatusAndEnterBL();
                }
                else if (e.GetVidPid() == Common.Generic_Dongle_BL_VidPid)
                {
                    _checkDeviceTimer.Stop();
                    this.CheckGenericDongleInBL();
                }
            }
            else //监控事件
            {
                // On removal: losing the target dongle after the bootloader exit counts as an
                // unplug. So does losing the bootloader device in any phase whose underlying enum
                // value is above zero.
                if (_curState == eState.STATE_EXIT_BL && e.GetVidPid() == _deviceInfo.DongleVidPid)  //拔掉了RZCONT0A_00Fd设备
                {
                    _isUnplug = true;
                    if (!_checkDeviceTimer.IsEnabled)
                    {
                        _checkDeviceTimer.Start();
                    }
                }
                else if (_curState > 0 && e.GetVidPid() == Common.Generic_Dongle_BL_VidPid)//其他情况下 拔掉 BL设备 添加 5D拔掉处理
                {
                    _isUnplug = true;
                    if (!_checkDeviceTimer.IsEnabled)
                    {
                        _checkDeviceTimer.Start();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region public method
        protected override void OnClosed(EventArgs e)
        {
            // Stopping the timers and unsubscribing keeps ticks and device events from reaching a
            // window that is already closed.
            base.OnClosed(e);
            this.CloseAllTimer();
            this._devlistener.RemoveAll();
            this._devlistener.RaiseDeviceEvent -= this.HandleDeviceListenerEvent;
        }

        #endregion

        #region   private method

        private void CloseAllTimer()
        {
            _checkDeviceTimer.Stop();
            _enterBLSuccessTimer.Stop();
            _closeTimer.Stop();
        }

        #region worker 事件

        private void ProcessFWDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reads the firmware type, bootloader version and hex line count for the current
            // device entry.
            int devFWType = this._updateInfo.GetDevFWType(this._updateInfo.CurDevIndex);
            float devBLVer = this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex);
            uint devLineNum;
            // Reset so that each conversion takes its start address afresh from its own records.
            m_fAddressBeginSet = false;
            devLineNum = this._updateInfo.GetDevFWLineNum(this._updateInfo.CurDevIndex);
            //update UI
            _curState = eState.STATE_PROCESSING_DATA;
            // Every progress report from this worker, whatever its percentage or state, sets the
            // bar to 0 in ProcessFWDataWorker_ProgressChanged.
            _processFWDataWorker.ReportProgress(0, eState.STATE_PROCESSING_DATA); //需要有两个参数

            // Only bootloader versions other than 1.0 with firmware type 2 build FW.bin. In any
            // other case e.Result stays null, and the completed handler starts no further step.
            if (devBLVer != 1.0f)
            {
                if (devFWType == 2)  //AS
                {
                    FileStream fStream;
                    BinaryWriter bWriter;

                    // FileMode.Create overwrites an existing FW.bin. The program and verify
                    // workers later open this same path.
                    fStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Create);  //在程序目录下生成FW.bin
                    bWriter = new BinaryWriter(fStream);
                    // One 512-byte page buffer. It is filled with 0xFF, so address gaps between
                    // records come out as 0xFF in the file.
                    byte[] data512 = new byte[512];
                    DataDefault(data512);
                    string strLine = "";
                    string strLen;
                    int RecLen = 0;
                    // Before the data lines, TmpAddress holds the address just past the previous
                    // data record, and DataIndex holds the fill position inside data512.
                    ushort Address = 0;
                    uint TmpAddress = 0;
                    ushort Seg = 0;
                    uint currentAddress;
                    int DataIndex = 0;
                    long i;
                    for (i = 0; i < devLineNum; i++)
                    {
                        strLine = this._updateInfo.GetDevFWLine(this._updateInfo.CurDevIndex, (int)i);
                        _processFWDataWorker.ReportProgress((int)(i * 100 / devLineNum));  //update UI
                        // Every Intel HEX line must start with ':'. Otherwise the file is closed
                        // and the worker ends with STATE_PROCESSINGDATA_FAIL.
                        if (strLine.ElementAt(0) != ':')
                        {
                            MessageBox.Show("Hex File was corrupt!");
                            _processFWDataWorker.ReportProgress(0, eState.STATE_PROCESSINGDATA_FAIL);
                            e.Result = eState.STATE_PROCESSINGDATA_FAIL;
                            bWriter.Close();
                            fStream.Close();
                            return;
                        }
                        {
                            // Intel HEX layout is ':' then byte count (2 hex digits), address (4),
                            // record type (2), then data. Here RecLen first holds the record type,
                            // not a length.
                            Address = Convert.ToUInt16(strLine.Substring(3, 4), 16);
                            RecLen = Convert.ToInt32(strLine.Substring(7, 2), 16);
                            // Type 04 is an extended linear address record whose data gives the
                            // upper 16 bits. For example, ':020000040001F9' has count 02 and data
                            // '0001', so Seg becomes 1. Record types other than 00 and 04 are
                            // ignored.
                            if (RecLen == 4)
                            {
                                strLen = strLine.Substring(1, 2);
                                Seg = Convert.ToUInt16(strLine.Substring(9, Convert.ToInt32(strLen, 16) * 2), 16);
                            }
                            else if (RecLen == 0)
                            {
                                // Full address = Seg × 65536 + 16-bit address. For example, Seg 1
                                // and address 0x2000 give 0x12000.
                                currentAddress = (UInt32)Seg * 64 * 1024 + Address;
                                if (m_fAddressBeginSet == false)
                                {
                                    // The first data record sets StartAddr. For the three listed
                                    // PIDs, records at address 0 are passed over, and the first
                                    // record with a nonzero address sets StartAddr instead.
                                    if ((currentAddress != 0)
                                        || ((Common.CurrentDevice.strPID != "023B")
                                            && (Common.CurrentDevice.strPID != "0240")
                                            && (Common.CurrentDevice.strPID != "023A")))//normal device
                                    {
                                        m_fAddressBeginSet = true;
                                        Common.StartAddr = currentAddress;
                                    }
                                }

                                // A zero TmpAddress means no data record has been placed yet, so
                                // the first record is taken as the base and lands at buffer index
                                // 0.
                                if (TmpAddress == 0)
                                {
                                    TmpAddress = currentAddress;
                                }
                                else if (currentAddress - TmpAddress > 0) //Contious memory address
                                {
                                    // The gap to the new record would cross the page end. Example:
                                    // DataIndex 500, TmpAddress 0x1000, record at 0x1010. The gap
                                    // 16 gives 516, so the page is written, TmpAddress becomes
                                    // 0x100C and DataIndex 4. No whole 0xFF pages are needed, and
                                    // the new page starts with 4 bytes of 0xFF.
                                    if ((DataIndex + currentAddress - TmpAddress) >= 512)
                                    {
                                        bWriter.Write(data512);
                                        DataDefault(data512);

                                        TmpAddress = (UInt32)(TmpAddress + 512 - DataIndex);
                                        DataIndex = (int)(currentAddress - TmpAddress);
                                        // Larger gaps emit whole 0xFF pages. Example: DataIndex
                                        // 100 and a gap of 1200 write the current page (412 pad
                                        // bytes), then DataIndex is 788, one blank page is
                                        // written, and DataIndex ends at 276; 412 + 512 + 276 =
                                        // 1200.
                                        for (int index = 0; index < DataIndex / 512; index++)
                                        {
                                            bWriter.Write(data512);
                                        }
                                        DataIndex %= 512;
                                    }
                                    else //降低512处理次数
                                    {
                                        // The gap fits inside the current page, so the skipped
                                        // bytes just stay 0xFF.
                                        DataIndex = (int)(DataIndex + currentAddress - TmpAddress);
                                    }
                                }

                                strLen = strLine.Substring(1, 2);
                                // RecLen now holds the byte count of the data record.
                                RecLen = Convert.ToInt32(strLen, 16);
                                // Copies each data byte, two hex digits from character 9 onward. A
                                // full page is written before the 513th byte is stored.
                                for (int index = 0; index < RecLen; index++)
                                {
                                    if (DataIndex == 512)
                                    {
                                        bWriter.Write(data512);
                                        DataDefault(data512);

                                        DataIndex = 0;
                                        data512[DataIndex] = Convert.ToByte(strLine.Substring(9 + index * 2, 2), 16);
                                        DataIndex++;
                                        currentAddress++;
                                    }
                                    else
                                    {
                                        currentAddress++;
                                        data512[DataIndex] = Convert.ToByte(strLine.Substring(9 + index * 2, 2), 16);
                                        DataIndex++;
                                    }
                                }
                                // TmpAddress now points just past this record, so a directly
                                // following record has a gap of 0. EndAddr likewise ends up one
                                // past the last data byte.
                                TmpAddress = currentAddress;
                                Common.EndAddr = currentAddress;
                            }
                        }
                    }
                    // The final partial page is written only up to DataIndex. The file length is
                    // therefore the span of the data, not rounded up to 512.
                    if (DataIndex > 0)
                    {
                        bWriter.Write(data512, 0, DataIndex);
                        DataDefault(data512);
                    }
                    Common.filelen = fStream.Length;
                    _processFWDataWorker.ReportProgress(100);
                    bWriter.Close();
                    fStream.Close();
                    // A PASS result is what lets the completion handler start the erase step.
                    e.Result = eState.STATE_PROCESSING_DATA_PASS;
                }
            }
        }

        /// <summary>
        /// 0xFF is the fill value for every byte not covered by a data record.
        /// </summary>
        private void DataDefault(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0xFF;
            }
        }

        private void ProcessFWDataWorker_ProgressChanged(object sender,
                                                       ProgressChangedEventArgs e)
        {
            // Keeps the bar at 0 during conversion. The bar moves only during programming and
            // verification.
            this.uc_update.Percentage = 0;
        }

        private void ProcessFWDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null e.Result matches neither state.
            if (e.Result is eState.STATE_PROCESSING_DATA_PASS)
            {
                // The erase worker may still be busy from an earlier run, and RunWorkerAsync would
                // throw, so this guard is needed.
                if (!_eraseFlashWorker.IsBusy)
                {
                    _eraseFlashWorker.RunWorkerAsync();
                }
            }
            else if (e.Result is eState.STATE_PROCESSINGDATA_FAIL)
            {
                MessageBox.Show("FW Data Corrupt!");
            }
        }

        private void EraseFlashWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The bootloader device is opened only when the bootloader version is exactly 2.0f.
            // With any other version the handle stays zero and the result is
            // STATE_WAITING_BOOTLOADER.
            IntPtr devHandle = IntPtr.Zero;
            if (this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex) == 2.0f)
            {
                devHandle = Common._device.OpenDev
                                 (
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                                 Convert.ToUInt16(Common.Generic_Dongle_VidPid.strPID, 16),
                                 this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex),
                                 12,
                                 0x5B,
                                 0,
                                 0);
            }
            if (devHandle == IntPtr.Zero)
            {
                e.Result = eState.STATE_WAITING_BOOTLOADER;
                return;
            }

            if (this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex) == 2.0f)
            {
                // Reported only to switch the display; the progress handler sets the bar to 0.
                _eraseFlashWorker.ReportProgress(0, eState.STATE_ERASING_FLASH_PASS);
                // Erases from the start to the end address found in the hex conversion. This code,
                // like the program and verify calls, counts a return value of 2 as success.
                if (Common._device.EraseFW(
                                       devHandle,
                                       Common.StartAddr,
                                       Common.EndAddr
                                       )
                    == 2)
                {
                    e.Result = eState.STATE_ERASING_FLASH_PASS;
                }
                else
                {
                    e.Result = eState.STATE_ERASING_FLASH_FAIL;
                }
                Common._device.CloseDev(devHandle);
            }
        }

        private void EraseFlashWorker_ProgressChanged(object sender,
                                                ProgressChangedEventArgs e)
        {
            this.uc_update.Percentage = 0;
        }

        private void EraseFlashWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Erase failure and a missing bootloader both lead only to the failure countdown.
            // Unlike the later steps, neither sets _isUnplug here.
            if ((eState)e.Result == eState.STATE_ERASING_FLASH_PASS)
            {
                if (!_programFWWorker.IsBusy)
                {
                    _programFWWorker.RunWorkerAsync();
                }
            }
            else if ((eState)e.Result == eState.STATE_ERASING_FLASH_FAIL ||
                (eState)e.Result == eState.STATE_WAITING_BOOTLOADER)
            {
                //判断是否可以进行跳转 拉休眠之后 才插入设备
                if (!this._checkDeviceTimer.IsEnabled)
                {
                    this._checkDeviceTimer.Start();
                }
            }
        }

        private void ProgramFWWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Opens the bootloader device with the same arguments and version rule as the erase
            // step.
            IntPtr devHandle = IntPtr.Zero;
            if (this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex) == 2.0f)
            {
                devHandle = Common._device.OpenDev
                                 (
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                                 Convert.ToUInt16(Common.Generic_Dongle_VidPid.strPID, 16),
                                 this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex),
                                 12,
                                 0x5B,
                                 0,
                                 0);
            }

            if (devHandle == IntPtr.Zero)
            {
                e.Result = eState.STATE_WAITING_BOOTLOADER;
                return;
            }

            if (this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex) == 2.0f)
            {
                FileStream fStream;
                BinaryReader bReader;

                // FileMode.Open requires the FW.bin written by the processing step to exist.
                fStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Open);
                bReader = new BinaryReader(fStream);

                _programFWWorker.ReportProgress(0, eState.STATE_DOWNLOADING_DATA);
                fStream.Position = 0;
                long FromPosition = 0;
                long ToPosition;
                ToPosition = fStream.Length;
                // Progress step per byte. Example: a 1025-byte file gives a step of 1/1024, so at
                // offset 512 the report is 50.
                float fProgressStep = 1.0f / (ToPosition - 1 - FromPosition);
                for (uint puiAddress = 0;
                               puiAddress < fStream.Length;
                               )
                {
                    float fProgress = (puiAddress - (UInt32)FromPosition) * fProgressStep;
                    _programFWWorker.ReportProgress((int)(fProgress * 100));
                    // Reads up to PACKLEN bytes, so the last chunk may be shorter. The length
                    // argument is passed as a byte.
                    byte[] buf = bReader.ReadBytes(Common.PACKLEN);
                  
                    // Each chunk is written at StartAddr plus its offset in FW.bin. There are up
                    // to MAX_RETRY attempts, with a Delay(1) between them and no delay after the
                    // last one.
                    for (int j = 0; j < Common.MAX_RETRY; j++)
                    {
                        int programStatus = Common._device.ProgramFW(
                                                              devHandle,          //句柄
                                                              (byte)(buf.Length),       //报告长度
                                                              Common.StartAddr + puiAddress, //报告的地址
                                                              2,                                // 以什么设备 传输
                                                              buf        //写入的数据                                                   
                                                              );
                        if (programStatus == 2)
                        {
                            break;
                        }
                        if (j + 1 < Common.MAX_RETRY)
                        {
                            Common._device.Delay(1);
                        }
                        else
                        {
                            // After the last failed attempt, the device handle and file are closed
                            // before returning the download failure.
                            _programFWWorker.ReportProgress(0, eState.STATE_PROCESSINGDATA_FAIL);
                            e.Result = eState.STATE_DOWNLOADING_DATA_FAIL;
                            Common._device.CloseDev(devHandle);

                            fStream.Close();
                            bReader.Close();
                            return;
                        }
                    }
                    // Advances by the bytes actually read, which also ends the loop on the short
                    // final chunk.
                    puiAddress = (uint)(puiAddress + buf.Length);
                }
                _programFWWorker.ReportProgress(100);
                e.Result = eState.STATE_DOWNLOADING_DATA_PASS;
                Common._device.CloseDev(devHandle);
                fStream.Close();
                bReader.Close();
            }
        }

        private void ProgramFWWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Programming fills the first half of the bar. For example, a report of 80 shows 40;
            // the state reports with 0 show 0.
            this.uc_update.Percentage = Convert.ToInt32(e.ProgressPercentage * 0.5);
        }

        private void ProgramFWWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((eState)e.Result == eState.STATE_DOWNLOADING_DATA_PASS)
            {
                if (!_verifyWorker.IsBusy)
                {
                    _verifyWorker.RunWorkerAsync();
                }
            }
            else if ((eState)e.Result == eState.STATE_DOWNLOADING_DATA_FAIL)
            {
                // A download failure starts only the countdown. A missing bootloader also marks
                // the device as unplugged.
                if (!this._checkDeviceTimer.IsEnabled)
                {
                    this._checkDeviceTimer.Start();
                }
            }
            else if ((eState)e.Result == eState.STATE_WAITING_BOOTLOADER)
            {
                _isUnplug = true;
                if (!_checkDeviceTimer.IsEnabled)
                {
                    _checkDeviceTimer.Start();
                }
            }
        }

        private void VerifyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Opens the bootloader device with the same arguments and version rule as the earlier
            // steps.
            IntPtr devHandle = IntPtr.Zero;
            if (this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex) == 2.0f)
            {
                devHandle = Common._device.OpenDev
                                 (
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                                 Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                                 Convert.ToUInt16(Common.Generic_Dongle_VidPid.strPID, 16),
                                 this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex),
                                 12,
                                 0x5B,
                                 0,
                                 0);
            }
            if (devHandle == IntPtr.Zero)
            {
                e.Result = eState.STATE_WAITING_BOOTLOADER;
                return;
            }
            if (this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex) == 2.0f)
            {
                FileStream fStream;
                BinaryReader bReader;

                fStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Open);
                bReader = new BinaryReader(fStream);

                // FW.bin is read back in chunks of the same size and addresses as in programming,
                // and each chunk is compared with the device contents.
                _verifyWorker.ReportProgress(0, eState.STATE_VERIFYING_FIRMWARE);
                fStream.Position = 0;
                long FromPosition = 0;
                long ToPosition;
                ToPosition = fStream.Length;
                float fProgressStep = 1.0f / (ToPosition - 1 - FromPosition);

                for (uint puiAddress = 0;
                               puiAddress < fStream.Length;
                               )
                {
                    float fProgress = (puiAddress - (UInt32)FromPosition) * fProgressStep;
                    _verifyWorker.ReportProgress((int)(fProgress * 100));
                    byte[] buf = bReader.ReadBytes(Common.PACKLEN);
                    // Receives the bytes read from the device; it has the same length as the chunk
                    // from the file.
                    byte[] verifyData = new byte[(byte)buf.Length];
                    int iC = 0;
                    for (; iC < Common.MAX_RETRY; iC++)
                    {
                        int programStatus = Common._device.VerifyFW(
                                                              devHandle,          //句柄
                                                              (byte)(buf.Length),      //报告长度
                                                              Common.StartAddr + puiAddress, //报告的地址
                                                              2,                                // 以什么设备 传输
                                                              verifyData        //读回的数据                                                   
                                                              );
                        // Only a failing VerifyFW call is retried. A single differing byte fails
                        // the whole verification at once, after the handle and file are closed.
                        if (programStatus == 2)
                        {
                            for (int index = 0; index < buf.Length; index++)
                            {
                                if (buf[index] != verifyData[index])
                                {
                                    _verifyWorker.ReportProgress(0, eState.STATE_VERIFYING_FIRMWARE_FAIL);
                                    e.Result = eState.STATE_VERIFYING_FIRMWARE_FAIL;
                                    Common._device.CloseDev(devHandle);
                                
                                    fStream.Close();
                                    bReader.Close();
                                    return;
                                }
                            }
                            break;
                        }
                        if (iC + 1 < Common.MAX_RETRY)
                        {
                            Common._device.Delay(1);
                        }
                        else
                        {
                            _verifyWorker.ReportProgress(0, eState.STATE_VERIFYING_FIRMWARE_FAIL);
                            e.Result = eState.STATE_VERIFYING_FIRMWARE_FAIL;
                            Common._device.CloseDev(devHandle);

                            fStream.Close();
                            bReader.Close();
                            return;
                        }
                    }
                    puiAddress = (uint)(puiAddress + buf.Length);
                }
                _verifyWorker.ReportProgress(100);
                e.Result = eState.STATE_VERIFYING_FIRMWARE_PASS;
                Common._device.CloseDev(devHandle);
                fStream.Close();
                bReader.Close();
            }
        }

        private void VerifyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState == null)
            {
                // Verification fills the second half of the bar. For example, a report of 40 shows
                // 70. Reports carrying a state set the bar to 0.
                this.uc_update.Percentage = Convert.ToInt32(e.ProgressPercentage * 0.5) + 50;
            }
            else
            {
                this.uc_update.Percentage = 0;
            }
        }

        private void VerifyWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((eState)e.Result == eState.STATE_VERIFYING_FIRMWARE_PASS)
            {
                // Set before ExitBL, so that when the target dongle re-enumerates, its arrival is
                // recognised as the end of the update and starts the version check.
                this._curState = eState.STATE_EXIT_BL;

                IntPtr devHandle = IntPtr.Zero;
                if (this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex) == 2.0f)
                {
                    devHandle = Common._device.OpenDev
                                     (
                                     Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strVID, 16),
                                     Convert.ToUInt32(Common.Generic_Dongle_BL_VidPid.strPID, 16),
                                     Convert.ToUInt16(Common.Generic_Dongle_VidPid.strPID, 16),
                                     this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex),
                                     12,
                                     0x5B,
                                     0,
                                     0);
                }
                // If the bootloader device cannot be reopened, the handler returns without
                // starting any timer.
                if (devHandle == IntPtr.Zero)
                {
                    return;
                }
                //退出BootLoader操作
                Common._device.ExitBL(devHandle, this._updateInfo.GetBLVer(this._updateInfo.CurDevIndex));
                Common._device.CloseDev(devHandle);
                // From here on, the updated dongle's id counts as the current device.
                Common.CurrentDevice = this._deviceInfo.DongleVidPid; //更新当前状态
            }
            else if ((eState)e.Result == eState.STATE_VERIFYING_FIRMWARE_FAIL)
            {
                // A verification mismatch starts only the countdown. A missing bootloader also
                // marks the device as unplugged.
                if (!this._checkDeviceTimer.IsEnabled)
                {
                    this._checkDeviceTimer.Start();
                }
            }
            else if ((eState)e.Result == eState.STATE_WAITING_BOOTLOADER)
            {
                _isUnplug = true;
                if (!_checkDeviceTimer.IsEnabled)
                {
                    _checkDeviceTimer.Start();
                }
            }
        }

        //检查 Dongle的 当前固件版本
        private void CheckFWVersionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Makes up to five attempts, 1000 ms apart, to open the target dongle; after the fifth
            // failure the result is STATE_WAITING_DEVICE. On the success path e.Result stays null.
            int i = 0;
            IntPtr DeviceHandle = IntPtr.Zero;
            for (; ;)
            {
                i++;
                DeviceHandle = Common._device.OpenDev
                                     (
                                     Convert.ToUInt32(this._deviceInfo.DongleVidPid.strVID, 16),
                                     Convert.ToUInt32(this._deviceInfo.DongleVidPid.strPID, 16),
                                     0x0000,
                                     0.0f,
                                     0x04,
                                     0x5B,
                                     0,
                                     0);
                if (DeviceHandle != IntPtr.Zero)
                {
                    break;
                }
                if (i == 5)
                {
                    e.Result = eState.STATE_WAITING_DEVICE;
                    return;
                }
                Common._device.Delay(1000);
            }

            if (DeviceHandle != IntPtr.Zero)
            {
                string strRet = "";
                i = 0;
                // Empty strings and "0.00.00" count as not yet readable, and up to five reads are
                // made 1000 ms apart. The handle is closed whatever the outcome.
                while ((strRet == "" || strRet == "0.00.00") && i < 5)
                {
                    strRet = Common._device.GetDevFWVer(DeviceHandle, true, 0x4);
                    if (strRet != "" && strRet != "0.00.00")
                    {
                        this._updateInfo.ActDevFWVer = strRet;
                        // Switches to entry 1 before reading the expected version to compare
                        // against.
                        this._updateInfo.CurDevIndex = 1;
                        // A negative value means the read version sorts before the expected one.
                        // For example, "1.02.03" against "1.02.05" gives a value below zero.
                        this._updateInfo.DevSameVer = string.Compare(strRet, this._updateInfo.GetDevFWVer(this._updateInfo.CurDevIndex));
                    }
                    if (strRet == "" || strRet == "0.00.00")
                    {
                        Common._device.Delay(1000);
                        i++;
                    }
                }
                Common._device.CloseDev(DeviceHandle);
            }
        }

        private void CheckFWVersionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A non-null result means the dongle could not be opened.
            if (e.Result != null)
            {
                if (!this._checkDeviceTimer.IsEnabled)
                {
                    this._checkDeviceTimer.Start();
                }
            }
            // A firmware version lower than expected counts as a failed update. Equal or higher
            // leads to PairingView through the zero-interval timer.
            if (this._updateInfo.DevSameVer < 0)
            {
                if (!this._checkDeviceTimer.IsEnabled)
                {
                    this._checkDeviceTimer.Start();
                }
            }
            else
            {
                if (!this._closeTimer.IsEnabled)
                {
                    this._closeTimer.Start();
                }
            }
        }

        #endregion

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the image closes the window, which runs OnClosed and its cleanup.
            this.Close();
        }

        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            // Return on the image closes the window in the same way as a click.
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down. The
                // empty catch swallows that, and the base handler is not called.
                this.DragMove();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        #endregion
    }
}
