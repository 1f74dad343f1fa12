/*
 * Acts as the view model for the main window of a phone device that is reached over USB HID, and
 * stays bound to that window. It turns the device's "command:value" text reports into call-screen
 * state, timers, recordings and database rows. It also runs auto-dial and bulk SMS, and backs the
 * phone book, history, recording, statistics and settings pages. The constructor does the setup in
 * this order: it merges a pending confignew.ini into config.ini, loads the settings, opens the
 * device, builds the commands and loads the lists. OnDeviceDataReceived, fed by
 * EventBus.DeviceDataReceived, handles every report, and its "aa" report completes the handshake
 * that InitializeTelephoneAsync waits on. Call reports share state that later reports read, such
 * as current_phoneNumber, call_Category, currentTime and IsCalling, and settings setters write
 * back to config.ini through the shared parser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using IniParser;
using IniParser.Model;
using Microsoft.WindowsAPICodePack.Dialogs;
using Models.DModels;
using PCRECORD.Common;
using PCRECORD.Views;


namespace PCRECORD.ViewModels
{
    /// <summary>
    /// WindowMainMV有关信息
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// HID通讯模块
        /// </summary>
        private HidDeviceManager _hidManager = new HidDeviceManager();
        /// <summary>
        /// Window this view model serves. The constructor stores it and also sets
        /// mainWindow.mainWindowViewModel back to this instance. Message boxes, sliders, dispatcher
        /// calls and the theme and system parameters all go through it.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Only the "aa" report sets this to true, and usb_close resets it to false.
        /// InitializeAsync returns at once while it is true, so a later connect request does not
        /// repeat the handshake until the device has been closed.
        /// </summary>
        public bool IsInitialized { get; private set; } = false;
        /// <summary>
        /// 呼入呼出判断
        /// </summary>
        private int IsCalling = 0;
        /// <summary>
        /// 通话计时器
        /// </summary>
        private CallTimer callTimer = new CallTimer();
        /// <summary>
        /// Time of the last hang-up click that was accepted. WindowHangUpCallCommand ignores any
        /// click that comes less than 300 ms after it.
        /// </summary>
        private DateTime _lastHangUpTime = DateTime.MinValue;
        /// <summary>
        /// Start time of the current call. It is taken at dialing ("ak"/"cw" value 1), at an
        /// incoming ring ("aw") or at a manual connect ("bh" value 2). The hang-up branch writes it
        /// as yyyy-MM-dd HH:mm:ss into the call and recording rows.
        /// </summary>
        public DateTime currentTime;
        /// <summary>
        /// Number of the call in progress, taken from the second comma field of a "bj" or "aw"
        /// report. The hang-up branch inserts call and recording rows only while this is non-empty,
        /// and the recorder receives it when recording starts.
        /// </summary>
        public string current_phoneNumber;
        /// <summary>
        /// Category string stored with the call row. It is also parsed with int.Parse to choose the
        /// daily and monthly SIM bucket. "aw" sets "0", "bh" sets "1" and "bj" sets "2", and
        /// CountCategoryTwo counts history rows whose category is "2".
        /// </summary>
        public string call_Category;
        private DispatcherTimer _timer;
        /// <summary>
        /// config.ini parsed once in the constructor and kept in memory. Each settings setter
        /// changes one key and writes the whole structure back with parser.WriteFile. This field
        /// has to be loaded before any of those setters run, which is why the constructor reads it
        /// before assigning the saved settings.
        /// </summary>
        public IniData data;

        private MediaElement _mediaElement;
        //录音
        private AudioRecorder _audioRecorder;
        /// <summary>
        /// Holds ConfirmationManager.Instance from the first InitializeAudioDevice after a
        /// handshake until uninitAudiodevice clears it on disconnect. SaveGreetVolumeCommand uses
        /// it to decide between the success box and the failure box.
        /// </summary>
        private ConfirmationManager _playbackManager;

        /// <summary>
        /// Auto-dial runner over auCallList. The call reports check IsRunning before they touch the
        /// auto-dial status text, the redial counters or the notes, so outside an auto-dial run
        /// those branches only update the normal call screen.
        /// </summary>
        private AutoDialer _dialer;
        /// <summary>
        /// Bulk SMS runner over auMessageList. While IsRunning is true, the "an" send-result report
        /// raises SendSMSCompleted so the runner can move on to the next message.
        /// </summary>
        private AutoSms _sms;
        /// <summary>
        /// Seconds of talk time this month. Before each manual or auto dial it is compared with
        /// ConvertMinutesToSeconds of the selected SIM's limit, and a value at or above the limit
        /// blocks the dial.
        /// </summary>
        public int CurrentMonthDuration;
        private string _auCallStatusInfo;
        /// <summary>
        /// Backing fields for ICCID1_Monthly_Seconds and ICCID2_Monthly_Seconds. Removing a SIM or
        /// closing the device clears them through those properties.
        /// </summary>
        public string _ICCID1_Monthly_Seconds;
        public string _ICCID2_Monthly_Seconds;

        /// <summary>
        /// Key images swapped into ImageCallSource and ImageCallSource2. Images 1 and 3 are the
        /// idle pair, set at startup and after a hang-up. Image 2 appears for outgoing and incoming
        /// calls, and image 4 only for an incoming ring.
        /// </summary>
        public string imageCall1 = "/Resources/Images/key/F.png";
        public string imageCall2 = "/Resources/Images/key/G.png";
        public string imageCall3 = "/Resources/Images/key/C.png";
        public string imageCall4 = "/Resources/Images/key/D.png";

        public Visibility TabItemVisiblility = Visibility.Collapsed;

        public event Action<string> RequestMediaAction;
        /// <summary>
        /// Raised through OnHangupReceived when an auto-dial step ends. That happens on a dial
        /// failure, on a hang-up with notes mode off, or after the user confirms notes with
        /// WinodowAuCallConfirm.
        /// </summary>
        public event EventHandler HangupReceived;
        /// <summary>
        /// Raised through OnSendSMSCompleted by the "an" report, after either outcome, but only
        /// while the SMS runner is running.
        /// </summary>
        public event EventHandler SendSMSCompleted;
        public event EventHandler MessageReceived;

        protected virtual void OnHangupReceived()
        {
            HangupReceived?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void OnSendSMSCompleted()
        {
            SendSMSCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shared handlers for the StatusChanged, ProgressChanged and LogMessage events of both
        /// runners. All three only write to the log at warning level.
        /// </summary>
        private void OnStatusChanged(string status)
        {
            Logger.Warning("状态: " + status);
        }
        /// <summary>
        /// For example, percentage 50, current 5 and total 10 log the progress text with "5/10
        /// (50%)".
        /// </summary>
        private void OnProgressChanged(int percentage, int current, int total)
        {
            Logger.Warning($"进度: {current}/{total} ({percentage}%)");
        }
        private void OnLogMessage(string message)
        {
            Logger.Warning(message);
        }

        /// <summary>
        /// This property is separate from AuCallstatusInfo, which differs only by a lower-case s.
        /// InitAuCallInfo sets both, but only AuCallstatusInfo is updated by the call reports
        /// during auto-dial.
        /// </summary>
        public string AuCallStatusInfo
        {
            get { return _auCallStatusInfo; }
            set
            {
                if (_auCallStatusInfo != value)
                {
                    _auCallStatusInfo = value;
                    OnPropertyChanged(nameof(AuCallStatusInfo));
                }
            }
        }
        private string _auCallNameInfo;
        public string AuCallNameInfo
        {
            get { return _auCallNameInfo; }
            set
            {
                if (_auCallNameInfo != value)
                {
                    _auCallNameInfo = value;
                    OnPropertyChanged(nameof(AuCallNameInfo));
                }
            }
        }
        private string _auCallNumberInfo;
        public string AuCallNumberInfo
        {
            get { return _auCallNumberInfo; }
            set
            {
                if (_auCallNumberInfo != value)
                {
                    _auCallNumberInfo = value;
                    OnPropertyChanged(nameof(AuCallNumberInfo));
                }
            }
        }
        private string _auCallstatusInfo;
        /// <summary>
        /// Per-call auto-dial status. The "ak", "cw", "al" and "au" branches set it only while
        /// _dialer.IsRunning, with values that follow the sequence dialing, waiting for answer, in
        /// call, ended or failed.
        /// </summary>
        public string AuCallstatusInfo
        {
            get
            {
                return _auCallstatusInfo;
            }
            set
            {
                if (_auCallstatusInfo != value)
                {
                    _auCallstatusInfo = value;
                    OnPropertyChanged(nameof(AuCallstatusInfo));
                }
            }
        }
        /// <summary>
        /// Auto-dial talk time. AuCallTimer_Tick adds one second per tick, and the value goes back
        /// to zero when an auto-dial call connects, ends or is stopped. AuCallTalktimeInfo formats
        /// it for display.
        /// </summary>
        public TimeSpan _callDuration;
        /// <summary>
        /// 自动拨打计时器
        /// </summary>
        private DispatcherTimer _auCalltimer;
        public string AuCallTalktimeInfo
        {
            get
            {
                // Uses the hh\:mm\:ss custom format, so 75 seconds shows as 00:01:15. The property
                // has no setter, so the code refreshes it by raising PropertyChanged with its
                // name.
                return _callDuration.ToString(@"hh\:mm\:ss");
            }
        }
        private string _auCallProgressInfo;
        public string AuCallProgressInfo
        {
            get { return _auCallProgressInfo; }
            set
            {
                if (_auCallProgressInfo != value)
                {
                    _auCallProgressInfo = value;
                    OnPropertyChanged(nameof(AuCallProgressInfo));
                }
            }
        }
        /// <summary>
        /// Folder for call recordings, loaded from [Audio] path. When that value is empty, the
        /// constructor fills in Personal\Audio_Recordings. BrowsePathCommand changes it and then
        /// updates AudioRecorder.RecordingsFolder and config.ini.
        /// </summary>
        private string _recordingPath;
        public string RecordingPath
        {
            get { return _recordingPath; }
            set
            {
                if (_recordingPath != value)
                {
                    _recordingPath = value;
                    OnPropertyChanged(nameof(RecordingPath));
                }
            }
        }
        /// <summary>
        /// Greeting audio file played when a call connects and VoicePackageIsChecked is on. An
        /// empty path skips the greeting and its "Greet" commands entirely. GetWavFileCommad sets
        /// it and saves it under [Audio] VoicePackagePath.
        /// </summary>
        private string _VoicePackagePath;
        public string VoicePackagePath
        {
            get { return _VoicePackagePath; }
            set
            {
                if (_VoicePackagePath != value)
                {
                    _VoicePackagePath = value;
                    OnPropertyChanged(nameof(VoicePackagePath));
                }
            }
        }
        /// <summary>
        /// Unlike the properties above, this setter and the next few raise PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        private string _messageContent;
        public string MessageContent
        {
            get => _messageContent;
            set { _messageContent = value; OnPropertyChanged(nameof(MessageContent)); }
        }
        /// <summary>
        /// Text sent to every entry by the bulk SMS runner. WindowStartAutoSMSCommand will not
        /// start while it is null or empty.
        /// </summary>
        private string _auMessageContent;
        public string AuMessageContent
        {
            get => _auMessageContent;
            set { _auMessageContent = value; OnPropertyChanged(nameof(AuMessageContent)); }
        }
        private string _messagePhoneNumber;
        public string MessagePhoneNumber
        {
            get => _messagePhoneNumber;
            set { _messagePhoneNumber = value; OnPropertyChanged(nameof(MessagePhoneNumber)); }
        }

        /// <summary>
        /// Dial-pad buffer. NumberButton_Click appends digits, DeleteButton_Click removes the last
        /// one, and it is cleared after a hang-up, a dial failure or a hang-up click.
        /// WindowsCallCommand always dials this text.
        /// </summary>
        private string _phoneNumberText;
        public string PhoneNumberText
        {
            get => _phoneNumberText;
            set { _phoneNumberText = value; OnPropertyChanged(nameof(PhoneNumberText)); }
        }
        /// <summary>
        /// Connection text that is also read as state. CheckUsbLink compares it with the exact
        /// disconnected and connecting literals, so any new status text must use the same strings
        /// or the link check will treat it as connected.
        /// </summary>
        private string _connectUsbText;
        public string ConnectUsbText
        {
            get => _connectUsbText;
            set { _connectUsbText = value; OnPropertyChanged(nameof(ConnectUsbText)); }
        }

        #region 同步状态
        #region 状态标志
        /// <summary>
        /// Each InitializeTelephoneAsync call cancels the previous source before making a new one.
        /// An older retry loop therefore ends through its token when a newer start begins.
        /// </summary>
        private CancellationTokenSource _initCancellationTokenSource;
        /// <summary>
        /// Replaced for every attempt. The "aa" report completes it with TrySetResult, which does
        /// nothing if it has already completed.
        /// </summary>
        private TaskCompletionSource<bool> _initializationTcs;
        #endregion
        /// <summary>
        /// Starts the handshake and absorbs every failure. Cancellation or any other exception sets
        /// the disconnected text and logs an error, so callers never receive an exception from this
        /// method.
        /// </summary>
        public async Task InitializeTelephoneAsync()
        {
            Logger.Warning("正在初始化");
            ConnectUsbText = "连接中";
            // 重置状态
            _initCancellationTokenSource?.Cancel();
            _initCancellationTokenSource = new CancellationTokenSource();

            try
            {
                await PerformInitializationWithRetry(_initCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                ConnectUsbText = "已断开";
                Logger.Error("初始化已取消");
            }
            catch (Exception ex)
            {
                ConnectUsbText = "已断开";
                Logger.Error($"初始化失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Makes up to three attempts. Each attempt sends the reset packet, waits 4 s, sends "init"
        /// and then waits up to 5 s for the "aa" report. If every attempt times out, the whole run
        /// takes about 3 × (4 + 5) s plus two 1 s pauses, about 29 s, before the disconnected text
        /// is set.
        /// </summary>
        private async Task PerformInitializationWithRetry(CancellationToken cancellationToken)
        {
            int _initAttempts = 0;
            int MaxInitAttempts = 3;
            while (_initAttempts < MaxInitAttempts)
            {
                _initAttempts++;
                Logger.Warning($"正在初始化 (尝试 {_initAttempts}/{MaxInitAttempts})");

                try
                {
                    // 创建一次性的初始化Task
                    _initializationTcs = new TaskCompletionSource<bool>();

                    // 执行初始化步骤
                    await ExecuteInitializationSteps(cancellationToken);

                    // 使用CancellationTokenSource处理超时
                    using (var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                    using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken))
                    {
                        // A Task.Delay with an infinite timeout can only finish through the linked
                        // token. WhenAny therefore returns either on the "aa" report or when the 5
                        // s timeout or the caller's token cancels.
                        var initTask = _initializationTcs.Task;
                        var completedTask = await Task.WhenAny(
                            initTask,
                            Task.Delay(Timeout.Infinite, linkedCts.Token)
                        );

                        // Awaiting the completed task raises any exception stored in it. Here it
                        // only ever carries true, set by the "aa" branch.
                        if (completedTask == initTask)
                        {
                            Logger.Warning("初始化成功");
                            await initTask; // 确保任务异常被观察
                            return;
                        }
                        else
                        {
                            // This branch means the delay ended, which happens only after the
                            // linked token was cancelled by the 5 s timeout or by the caller.
                            Logger.Warning("初始化超时");
                            linkedCts.Token.ThrowIfCancellationRequested(); // 优先响应外部取消
                            throw new OperationCanceledException(timeoutCts.Token);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Only a cancellation of this run's own token ends the loop. A timeout is
                    // swallowed here and the loop moves to the next attempt.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Logger.Warning("初始化已取消");
                        throw;
                    }
                }

                // There is no pause after the last attempt, so the failure log follows at once.
                // The pause itself observes cancellation, so a newer start ends this loop even
                // between attempts.
                if (_initAttempts < MaxInitAttempts)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
                }
            }

            // The text change is marshalled to the dispatcher because the code after the awaited
            // delays is not guaranteed to run on the UI thread.
            Logger.Warning("电话机初始化失败，已达到最大尝试次数");
            mainWindow.Dispatcher.Invoke(() =>
            {
                ConnectUsbText = "已断开";
            });
        }

        /// <summary>
        /// The order matters: the parameterless HidCmdSend sends the one-byte reset packet, then 4
        /// s pass before the "init" text command. Neither send result is checked; success is judged
        /// only by the later "aa" report.
        /// </summary>
        private async Task ExecuteInitializationSteps(CancellationToken cancellationToken)
        {
            Logger.Warning("发送第一个初始化命令");
            HidCmdSend();
            await Task.Delay(TimeSpan.FromSeconds(4), cancellationToken); // 替代 Thread.Sleep(4000)

            Logger.Warning("发送init初始化命令");
            HidCmdSend("init");
        }
        /// <summary>
        /// Entry point used by LoadedCommand, WindowConnectCommand and usb_openAsync. IsInitialized
        /// is set only once "aa" arrives, so a call made while a handshake is still running starts
        /// a new one and cancels the old.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (IsInitialized) return; // 防止重复调用

            try
            {
                await InitializeTelephoneAsync();
            }
            catch
            {
                throw;
            }
        }
        #endregion
        /// <summary>
        /// Diagnostic helper. It returns whether the caller runs on the application dispatcher's
        /// thread and prints the caller name, thread id and thread name to the console. It returns
        /// false when there is no current Application or dispatcher.
        /// </summary>
        public bool IsUiThread([CallerMemberName] string callerMethod = "")
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                Console.WriteLine($"[IsUiThread] 错误：无法获取应用程序Dispatcher。调用者：{callerMethod}");
                return false;
            }

            bool isUiThread = dispatcher.CheckAccess();

            // 获取当前线程信息
            var currentThread = System.Threading.Thread.CurrentThread;
            string threadInfo = $"线程ID: {currentThread.ManagedThreadId}, " +
                               $"名称: {(string.IsNullOrEmpty(currentThread.Name) ? "未命名" : currentThread.Name)}";

            // 构建日志输出
            Console.WriteLine($"[IsUiThread] 调用者: {callerMethod}");
            Console.WriteLine($"[IsUiThread] 当前线程: {threadInfo}");
            Console.WriteLine($"[IsUiThread] 是否为UI线程: {isUiThread}");

            // 添加分隔线便于查看
            Console.WriteLine(new string('-', 50));

            return isUiThread;
        }

        #region Usb函数
        /// <summary>
        /// Handles every device report. The text is split into command and value, and the switch
        /// updates bound properties, timers, the recorder and the database. A call moves through
        /// dial or ring reports, then a connect (value 3 of "ak"/"cw", or "bh" 2), then "au" 1,
        /// which writes the rows. Unknown commands do nothing, and any exception inside a branch
        /// leaves this handler as a FormatException carrying the original message.
        /// </summary>
        private void OnDeviceDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                // 解析接收到的数据
                var parsedMessage = ParseUsbMessage(e.Message);
                // Empty reports and reports without a colon have already been logged by
                // ParseUsbMessage and are dropped here.
                if (parsedMessage == null)
                {
                    return;
                }

                string command = parsedMessage.Value.command;
                string value = parsedMessage.Value.value;

                // 根据命令类型处理消息
                switch (command)
                {
                    case "aa": // 话机开机完成
                        // Completes the wait in PerformInitializationWithRetry. This is the only
                        // place where IsInitialized becomes true and the connected icon is set.
                        _initializationTcs?.TrySetResult(true);
                        IsInitialized = true;
                        ConnectUsbImage = "/Resources/Images/Call/connect_icon.png";
                        // Follow-up work runs on a worker thread with fixed delays. The ICCID
                        // query goes out after 100 ms, and 2.7 s later the Setting_NumberDiaplay
                        // value is pushed to the device. Then the UI shows the connected state and
                        // the monthly totals load. Last, the recorder and the playback manager are
                        // created, after the device has answered.
                        Task.Run(async () =>
                        {
                            await Task.Delay(100);
                            HidCmdSend("Get_ICCID");
                            await Task.Delay(2700);

                            // ✅ 纯逻辑代码,不能碰UI
                            // 这里只是发HID消息给设备
                            HidCmdSend("Set_NumberDisplay", Setting_NumberDiaplay.ToString());

                            // ✅ 只有UI操作才切回主线程
                            mainWindow.Dispatcher.Invoke(() =>
                            {
                                ConnectUsbText = "已连接";
                                SetUsbColor();
                            });

                            CommonMothod.GetCurrentSIMMonthlyTwo(mainWindow);
                            UsbMonitor_OnDeviceInserted();
                            InitializeAudioDevice();
                        });
                        break;
                    case "av": // GetCGMIpone软件版本号
                        break;
                    case "bj": // 呼叫中
                        // The value is comma-separated and the number is its second field, so
                        // "1,12345" gives "12345". A value without a comma throws
                        // IndexOutOfRangeException, which the outer catch rethrows as
                        // FormatException.
                        current_phoneNumber = value.Split(',')[1];
                        // The display name comes from the first phone-book entry whose
                        // Mobile_number matches the number exactly. With no match, the
                        // unknown-contact label is shown.
                        var callingContact = storeList.FirstOrDefault(p => p.Mobile_number == current_phoneNumber);

                        if (callingContact != null)
                        {
                            CallingName = callingContact.PhoneName;
                        }
                        else
                        {
                            CallingName = "未知联系人";
                        }
                        CallingNumber = current_phoneNumber;
                        // Category "2" is kept until the hang-up branch writes the call row and
                        // the SIM totals.
                        call_Category = "2";
                        ImageCallSource2 = imageCall2;
                        CallingTimeVisibil = Visibility.Hidden;
                        CurrentViewMode = "Calling";
                        CallingStatus = "正在呼叫中...";
                        CallingStatusImage = "/Resources/images/Call/外呼账号.png";
                        break;
                    // Incoming ring. Both the incoming and the calling fields are filled, so the
                    // call screen already shows the right name after the call is answered. The
                    // call tab (index 0) is brought forward, IsCalling becomes 2 and currentTime
                    // is taken now.
                    case "aw": // 缩位拨号中
                        current_phoneNumber = value.Split(',')[1];
                        var incomingContact = storeList.FirstOrDefault(p => p.Mobile_number == current_phoneNumber);

                        if (incomingContact != null)
                        {
                            IncomingCallName = incomingContact.PhoneName;
                            CallingName = incomingContact.PhoneName;
                        }
                        else
                        {
                            IncomingCallName = "未知联系人";
                            CallingName = "未知联系人";
                        }
                        CallingNumber = current_phoneNumber;
                        IncomingCallNumber = current_phoneNumber;
                        CurrentViewMode = "IncomingCall";
                        ImageCallSource = imageCall4;
                        ImageCallSource2 = imageCall2;
                        IsCalling = 2;
                        MainWindowTabControlIndex = 0;
                        call_Category = "0";
                        currentTime = DateTime.Now;
                        break;
                    case "ak": // 外呼
                        if (value == "3") // 接通，计时直接从这开始，实测话机第一次发指令时延不会很稳定，所以在这具体计时
                        {
                            // Connect handling, done again for "cw" value 3. It shows the clock,
                            // starts callTimer and a one-second DispatcherTimer on the UI
                            // dispatcher so its ticks run there, then starts recording and the
                            // auto-dial timer, and finally plays the greeting if enabled.
                            CallingTimeVisibil = Visibility.Visible;
                            CallingStatus = "正在通话中...";
                            CallingStatusImage = "/Resources/images/Call/Calling.png";
                            callTimer.Start();
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                _CallingTimer = new DispatcherTimer();
                                _CallingTimer.Interval = TimeSpan.FromSeconds(1);
                                _CallingTimer.Tick += CallingTimer_Tick;
                                _CallingTimer.Start();
                            });
                            //开始录音
                            try
                            {
                                // When no recorder exists or starting one throws, the catch logs
                                // the error and asks the user to check the sound card. The call
                                // carries on without a recording either way.
                                if (!_audioRecorder._isRecording)
                                {
                                    if (_audioRecorder.StartRecording(current_phoneNumber))
                                    {
                                        CallingStatus = "正在通话录音中...";
                                        Logger.Warning("录音已开始");
                                    }
                                    else
                                    {
                                        Logger.Warning("录音失败");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Warning("开始录音失败: " + ex.Message);
                                mainWindow.Dispatcher.Invoke(() =>
                                {
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请检查声卡是否设置正确！",
                                                                            true, Visibility.Visible, Visibility.Visible,
                                                                            "确认", "关闭", true, true, "", true);
                                });
                            }
                            //开始自动拨打计时
                            if (_dialer.IsRunning)
                            {
                                // The auto-dial talk clock starts from zero here and is kept
                                // separately from callTimer, which measures the talk time for the
                                // call row.
                                AuCallstatusInfo = "通话中";
                                _callDuration = TimeSpan.Zero;
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    _auCalltimer = new DispatcherTimer();
                                    _auCalltimer.Interval = TimeSpan.FromSeconds(1);
                                    _auCalltimer.Tick += AuCallTimer_Tick;
                                    _auCalltimer.Start();
                                });
                            }
                            //播放问候语
                            if (VoicePackageIsChecked)
                            {
                                if (!string.IsNullOrEmpty(VoicePackagePath))
                                {
                                    HidCmdSend("Greet", "1");
                                    Logger.Warning("准备显示确认窗口");
                                    // 在主线程显示确认窗口
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // 显示确认窗口（模态/非模态）
                                        ConfirmationManager.Instance.ShowConfirmation(
                                            mediaSource: VoicePackagePath,
                                            confirmMessage: "正在播放问候语，是否结束进行人工介入？",
                                            onComplete: () =>
                                            {
                                                // 播放完成处理
                                                HidCmdSend("Greet", "0");
                                                Logger.Warning("播放已结束");
                                            }
                                        );
                                    });
                                }
                            }
                        }
                        else if (value == "2") // 测试发现，话机在拨打过程中会连续发两次命令，导致逻辑不循环,这里加个回铃音
                        {
                            // Value 2 only updates the auto-dial status and IsCalling. No timers
                            // start until value 3 arrives.
                            if (_dialer.IsRunning)
                            {
                                AuCallstatusInfo = "等待对方接听中";
                            }
                            IsCalling = 1;
                        }
                        else if (value == "1")
                        {
                            // Dial started. During auto-dial the redial counter goes back to its
                            // start value and the dialer is marked as calling. currentTime becomes
                            // the start time for the call row.
                            if (_dialer.IsRunning)
                            {
                                AuCallstatusInfo = "正在拨打";
                                _dialer.currentRedialindexInit();
                                _dialer.IsCalling = true;
                            }
                            IsCalling = 1;
                            currentTime = DateTime.Now;
                        }
                        else if (value == "0")
                        {
                            // Dial failure. During auto-dial the dialer's entry index is stepped
                            // back with currentindexDec. While _currentRedialIndex is below
                            // MaxRedial, a notice is shown and this thread waits 3 s before
                            // HangupReceived is raised. Once it equals MaxRedial, the entry is
                            // marked as failed, the counters are reset, the index advances and
                            // Hang_Up is sent. Outside auto-dial only a message box appears.
                            PhoneNumberText = "";
                            CurrentViewMode = "DialPad";
                            if (_dialer.IsRunning)
                            {
                                AuCallstatusInfo = "拨号失败";
                                _dialer.currentindexDec();
                                if (_dialer._currentRedialIndex < _dialer.MaxRedial)
                                {
                                    mainWindow.Dispatcher.Invoke(() =>
                                    {
                                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "拨号失败,3秒后重新拨号！",
                                                                                                true, Visibility.Visible, Visibility.Visible,
                                                                                                "确认", "关闭", true, true, "", true);
                                    });
                                    // Thread.Sleep blocks the thread that delivered this report
                                    // for the full 3 seconds before HangupReceived is raised.
                                    Thread.Sleep(3000);
                                }

                                OnHangupReceived();
                                if (_dialer._currentRedialIndex == _dialer.MaxRedial)
                                {
                                    AuCallNotesInfo = "拨号失败";
                                    _dialer.SetNotes(AuCallNotesInfo);
                                    _dialer.currentRedialindexInit();
                                    _dialer.currentindexadd();
                                    Logger.Warning("自动拨号连续两次失败，将执行挂机操作");
                                    HidCmdSend("Hang_Up");
                                    AuCallNotesInfo = "";
                                }
                            }
                            else
                            {
                                mainWindow.Dispatcher.Invoke(() =>
                                {
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "拨号失败！",
                                                                                            true, Visibility.Visible, Visibility.Visible,
                                                                                            "确认", "关闭", true, true, "", true);
                                });
                            }
                        }
                        break;
                    // International dialing follows the same steps as "ak", except that its value
                    // 1 branch does not reset the dialer's redial counter.
                    case "cw": // 国际拨号
                        if (value == "3") // 接通，国际拨号走这条链路，和上一步一样
                        {
                            CallingTimeVisibil = Visibility.Visible;
                            CallingStatus = "正在通话中...";
                            CallingStatusImage = "/Resources/images/Call/Calling.png";
                            callTimer.Start();
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                _CallingTimer = new DispatcherTimer();
                                _CallingTimer.Interval = TimeSpan.FromSeconds(1);
                                _CallingTimer.Tick += CallingTimer_Tick;
                                _CallingTimer.Start();
                            });
                            //开始录音
                            try
                            {
                                if (!_audioRecorder._isRecording)
                                {
                                    if (_audioRecorder.StartRecording(current_phoneNumber))
                                    {
                                        CallingStatus = "正在通话录音中...";
                                        Logger.Warning("录音已开始");
                                    }
                                    else
                                    {
                                        Logger.Warning("录音失败");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Warning("开始录音失败: " + ex.Message);
                                mainWindow.Dispatcher.Invoke(() =>
                                {
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请检查声卡是否设置正确！",
                                                                            true, Visibility.Visible, Visibility.Visible,
                                                                            "确认", "关闭", true, true, "", true);
                                });
                            }
                            //开始自动拨打计时
                            if (_dialer.IsRunning)
                            {
                                AuCallstatusInfo = "通话中";
                                _callDuration = TimeSpan.Zero;
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    _auCalltimer = new DispatcherTimer();
                                    _auCalltimer.Interval = TimeSpan.FromSeconds(1);
                                    _auCalltimer.Tick += AuCallTimer_Tick;
                                    _auCalltimer.Start();
                                });
                            }
                            if (VoicePackageIsChecked)
                            {
                                if (!string.IsNullOrEmpty(VoicePackagePath))
                                {
                                    HidCmdSend("Greet", "1");
                                    Logger.Warning("准备显示确认窗口");
                                    // 在主线程显示确认窗口
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // 显示确认窗口（模态/非模态）
                                        ConfirmationManager.Instance.ShowConfirmation(
                                            mediaSource: VoicePackagePath,
                                            confirmMessage: "正在播放问候语，是否结束进行人工介入？",
                                            onComplete: () =>
                                            {
                                                // 播放完成处理
                                                HidCmdSend("Greet", "0");
                                                Logger.Warning("播放已结束");
                                            }
                                        );
                                    });
                                }
                            }
                        }
                        else if (value == "2") // ,测试发现，话机在拨打过程中会连续发两次命令，导致逻辑不循环,这里加个回铃音
                        {
                            if (_dialer.IsRunning)
                            {
                                AuCallstatusInfo = "等待对方接听中";
                            }
                            IsCalling = 1;
                        }
                        else if (value == "1") // 拨打中
                        {
                            if (_dialer.IsRunning)
                            {
                                AuCallstatusInfo = "正在拨打";
                                _dialer.IsCalling = true;
                            }
                            IsCalling = 1;
                            currentTime = DateTime.Now;
                        }
                        else if (value == "0")//拨打失败
                        {
                            PhoneNumberText = "";
                            CurrentViewMode = "DialPad";
                            if (_dialer.IsRunning)
                            {
                                AuCallstatusInfo = "拨号失败";
                                _dialer.currentindexDec();
                                if (_dialer._currentRedialIndex < _dialer.MaxRedial)
                                {
                                    mainWindow.Dispatcher.Invoke(() =>
                                    {
                                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "拨号失败,3秒后重新拨号！",
                                                                                                true, Visibility.Visible, Visibility.Visible,
                                                                                                "确认", "关闭", true, true, "", true);

                                    });
                                    Thread.Sleep(3000);
                                }
                                OnHangupReceived();
                                if (_dialer._currentRedialIndex == _dialer.MaxRedial)
                                {
                                    AuCallNotesInfo = "拨号失败";
                                    _dialer.SetNotes(AuCallNotesInfo);
                                    _dialer.currentRedialindexInit();
                                    _dialer.currentindexadd();
                                    Logger.Warning("自动拨号连续两次失败，将执行挂机操作");
                                    HidCmdSend("Hang_Up");
                                    AuCallNotesInfo = "";
                                }
                            }
                            else
                            {
                                mainWindow.Dispatcher.Invoke(() =>
                                {
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "拨号失败！",
                                                                                            true, Visibility.Visible, Visibility.Visible,
                                                                                            "确认", "关闭", true, true, "", true);
                                });
                            }
                        }
                        break;
                    // Value 1 restores the idle key images and sets IsCalling back to 0. Value 2
                    // only returns to the dial pad. Value 0 also ends the auto-dial timer and,
                    // when notes mode is off, stores the notes and raises HangupReceived so the
                    // dialer goes on.
                    case "al": // 取消挂机(被叫回调时拨号取消拨号)
                        if (value == "1")
                        {
                            //话机显示改为拨号界面
                            CurrentViewMode = "DialPad";
                            ImageCallSource = imageCall1;
                            ImageCallSource2 = imageCall3;
                            IsCalling = 0;
                        }
                        else if (value == "2")
                        {
                            CurrentViewMode = "DialPad";
                        }
                        else if (value == "0")
                        {
                            CurrentViewMode = "DialPad";
                            //停止自动拨打计时
                            if (_dialer.IsRunning)
                            {
                                _dialer.IsCalling = false;
                                AuCallstatusInfo = "通话结束";
                                // The timer is torn down on the dispatcher because a
                                // DispatcherTimer belongs to the UI thread. The shown talk time is
                                // reset by raising PropertyChanged, since AuCallTalktimeInfo has
                                // no setter.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Logger.Warning("自动拨打单次通话已结束");
                                    if (_auCalltimer != null)
                                    {
                                        Logger.Warning("自动拨打计时已停止");
                                        _auCalltimer.Tick -= AuCallTimer_Tick;
                                        _auCalltimer.Stop();
                                        _auCalltimer = null;
                                    }

                                    _callDuration = TimeSpan.Zero;
                                    OnPropertyChanged(nameof(AuCallTalktimeInfo));
                                });
                            }
                            // With notes mode on this step is skipped. The same SetNotes and
                            // HangupReceived then happen in WinodowAuCallConfirm after the user
                            // confirms.
                            if (_dialer.IsRunning && NotesCheckBoxIsChecked == false)
                            {
                                _dialer.SetNotes(AuCallNotesInfo);
                                OnHangupReceived();
                                AuCallNotesInfo = "";
                            }
                        }
                        break;
                    // Only value 1 is handled, and the teardown runs in this order. Close the
                    // greeting window, stop the auto-dial timer, save and stop the recording and
                    // reload the recording list. Then stop callTimer for the talk time, reset the
                    // on-screen clock, write the call row, update the daily and monthly SIM totals
                    // and return to the dial pad.
                    case "au":// 挂机
                        if (value == "1")
                        {
                            PhoneNumberText = "";
                            Logger.Warning("通话结束");
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                ConfirmationManager.Instance.CloseConfirmation();
                            });
                            ImageCallSource = imageCall1;
                            IsCalling = 0;
                            //停止自动拨打计时
                            if (_dialer.IsRunning)
                            {
                                _dialer.IsCalling = false;
                                AuCallstatusInfo = "通话结束";
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Logger.Warning("自动拨打单次通话已结束");
                                    if (_auCalltimer != null)
                                    {
                                        Logger.Warning("自动拨打计时已停止");
                                        _auCalltimer.Tick -= AuCallTimer_Tick;
                                        _auCalltimer.Stop();
                                        _auCalltimer = null;
                                    }

                                    _callDuration = TimeSpan.Zero;
                                    OnPropertyChanged(nameof(AuCallTalktimeInfo));
                                });
                            }
                            //根据常态录音状态对当前录音进行保存后停止录音
                            if (_audioRecorder?._isRecording == true)
                            {
                                // Path, name and duration are read before StopRecording so they
                                // describe the recording that just finished. The recording row is
                                // written only when a call number is known.
                                var (filepath, filename) = _audioRecorder.GetPathAndName();
                                Logger.Warning("录音已保存: " + filepath);
                                TimeSpan RecordingDuration = _audioRecorder.GetCurrentRecordingDuration();
                                if (!string.IsNullOrEmpty(current_phoneNumber))
                                {
                                    //插入录音数据
                                    CommonMothod.DataTapeInsert(mainWindow, filename, filepath, RecordingDuration, currentTime.ToString("yyyy-MM-dd HH:mm:ss"), current_phoneNumber);
                                }
                                //停止录音
                                _audioRecorder.StopRecording();
                                // Reloads the recording list with an empty filter so the new file
                                // appears in it.
                                WindowTapeListClickCommand.Execute("");
                            }
                            Logger.Warning("通话记录插入\r\n");
                            //根据常态更改状态
                            ImageCallSource = imageCall1;
                            ImageCallSource2 = imageCall3;
                            //根据常态停止通话计时并保存通话记录
                            TimeSpan talkTimespan = callTimer.Stop();
                            // 在UI线程上停止计时器
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (_CallingTimer != null)
                                {
                                    Logger.Warning("正常通话计时已停止");
                                    _CallingTimer.Tick -= CallingTimer_Tick;
                                    _CallingTimer.Stop();
                                    _CallingTimer = null;
                                }

                                // The displayed clock is reset only after callTimer.Stop has
                                // already returned the talk time that is stored with the row.
                                _callingTimeSpan = TimeSpan.Zero;
                                OnPropertyChanged(nameof(CallingTimeSpan));
                            });

                            // The rows and totals are written only when a number is known. The
                            // category string set by the dial report chooses the daily and monthly
                            // bucket, and the daily view is queried again so it shows the new
                            // total.
                            if (!string.IsNullOrEmpty(current_phoneNumber))
                            {
                                CommonMothod.DataCallInsert(mainWindow, call_Category, talkTimespan, currentTime.ToString("yyyy-MM-dd HH:mm:ss"), current_phoneNumber, callList_extend);
                                // 更新统计日报
                                CommonMothod.UpdateOrInsertSIMDaily(mainWindow, int.Parse(call_Category), talkTimespan);
                                WindowSIMdailyQueryCommand.Execute("");
                                // 更新月通话时长
                                CommonMothod.UpdateOrInsertSIMMonthly(mainWindow, int.Parse(call_Category), talkTimespan);
                                CommonMothod.GetCurrentSIMMonthly(mainWindow);
                            }
                            CurrentViewMode = "DialPad";
                            if (_dialer.IsRunning && NotesCheckBoxIsChecked == false)
                            {
                                _dialer.SetNotes(AuCallNotesInfo);
                                OnHangupReceived();
                                AuCallNotesInfo = "";
                            }
                        }
                        break;
                    // Manual connect on value 2. It starts both timers and recording in the same
                    // way as a dial connect, but sets category "1" and the start time here, and
                    // keeps whatever number current_phoneNumber already holds.
                    case "bh": // 人工介入拨号
                        if (value == "2")
                        {
                            callTimer.Start();
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                _CallingTimer = new DispatcherTimer();
                                _CallingTimer.Interval = TimeSpan.FromSeconds(1);
                                _CallingTimer.Tick += CallingTimer_Tick;
                                _CallingTimer.Start();
                            });
                            CallingTimeVisibil = Visibility.Visible;
                            CallingStatus = "正在通话中...";
                            CallingStatusImage = "/Resources/images/Call/Calling.png";
                            //开始录音
                            if (_audioRecorder?._isRecording == false)
                            {
                                // Reached only when a recorder exists and is idle. With a null
                                // recorder the ?. test gives null, not false, so recording is
                                // skipped without an exception.
                                if (_audioRecorder.StartRecording(current_phoneNumber))
                                {
                                    CallingStatus = "正在通话录音中...";
                                    Logger.Warning("录音已开始");
                                }
                                else
                                {
                                    Logger.Warning("录音失败");
                                }
                            }
                            call_Category = "1";
                            currentTime = DateTime.Now;
                            ImageCallSource = imageCall1;
                            ImageCallSource2 = imageCall2;
                            IsCalling = 1;
                            CurrentViewMode = "Calling";
                        }

                        break;
                    // Send-result report. Value 1 shows the success box and anything else the
                    // failure box. During bulk SMS, SendSMSCompleted is raised after either
                    // outcome so the runner is released.
                    case "an": // 发短信
                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            if (value == "1")
                            {
                                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "消息发送成功",
                                                                                            true, Visibility.Visible, Visibility.Visible,
                                                                                            "确认", "关闭", true, true, "", true);
                            }
                            else
                            {
                                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "消息发送失败",
                                                                                            true, Visibility.Visible, Visibility.Visible,
                                                                                            "确认", "关闭", true, true, "", true);
                            }
                            if (_sms.IsRunning)
                            {
                                Logger.Warning("自动短信发送成功，解除阻塞");
                                OnSendSMSCompleted();
                                Logger.Warning("解除阻塞完成");
                            }
                        });

                        break;
                    // Only value 1 applies the current handset slider level through the window, on
                    // the UI dispatcher.
                    case "at": // 调整听筒音量
                        if (value == "1")
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                mainWindow.AdjustHandlVolume();
                            });
                        }
                        break;
                    case "as": // 调整扬声器音量
                        if (value == "1")
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                mainWindow.AdjustSpeakerVolume();
                            });
                        }
                        break;
                    // SIM insert or removal, with the value as "slot,state". State 1 requests the
                    // ICCIDs after 1.1 s. State 0 clears that slot's number, ICCID and monthly
                    // text, with slot 0 meaning SIM1 and slot 1 meaning SIM2, so "1,0" clears
                    // SIM2.
                    case "bl": // SIM卡插拔
                        if (value.Split(',')[1] == "1")
                        {
                            Task.Run(async () =>
                            {
                                await Task.Delay(1100);
                                HidCmdSend("Get_ICCID"); // 请求ICCID号
                            });
                        }
                        else if (value.Split(',')[1] == "0")
                        {
                            if (value.Split(',')[0] == "0")
                            {
                                Setting_SIM1number = "";
                                Setting_ICCID1 = "";
                                Logger.Warning("SIM卡1拔出");
                                mainWindow.mainWindowViewModel.ICCID1_Monthly_Seconds = "";
                            }
                            else if (value.Split(',')[0] == "1")
                            {
                                Setting_SIM2number = "";
                                Setting_ICCID2 = "";
                                Logger.Warning("SIM卡2拔出");
                                mainWindow.mainWindowViewModel.ICCID2_Monthly_Seconds = "";
                            }
                        }
                        break;
                    case "ab": // 查询软件版本号
                        Phone_SoftVersion = value;

                        break;
                    case "ac": // 查询固件版本号
                        Phone_FirmVersion = value;
                        break;
                    case "ai": // 查询硬件版本号
                        Phone_HardVersion = value;
                        break;
                    case "ad": // 查询IMEI
                        Phone_IMEI = value;
                        break;
                    case "ag": // 查询终端入网状态
                        Phone_NetworkStatus = value;
                        break;
                    // ICCID report in the form "iccid1,iccid2". Both slots are stored, the bound
                    // numbers and monthly totals are reloaded, and the default SIM is queried with
                    // "?". The device answers that query with a "bd" report.
                    case "bk": // 查询ICCID
                        Phone_ICCID = value;
                        Setting_ICCID1 = value.Split(',')[0];
                        Setting_ICCID2 = value.Split(',')[1];
                        CommonMothod.SIMnumberQueryByIccid(mainWindow);
                        CommonMothod.GetCurrentSIMMonthlyTwo(mainWindow);
                        HidCmdSend("Set_DefaultSIM", "?");
                        break;
                    case "bd": // 查询默认SIM卡
                        try
                        {
                            // Setting _isFromPhone around the assignment makes the
                            // Setting_SIMselect setter store and save the value without sending
                            // Set_DefaultSIM back to the device. The finally block clears the flag
                            // even if the monthly query throws.
                            _isFromPhone = true;
                            if (value == "0")
                            {
                                Setting_SIMselect = 0;
                            }
                            else if (value == "1")
                            {
                                Setting_SIMselect = 1;
                            }
                            CommonMothod.GetCurrentSIMMonthly(mainWindow);
                        }
                        finally
                        {
                            _isFromPhone = false;
                        }
                        break;
                    case "ap": // 外呼号码显示或隐藏
                        try
                        {
                            // Same guard as for "bd": a value reported by the device updates and
                            // saves the setting without sending Set_NumberDisplay back or showing
                            // a result box.
                            _isFromPhoneNumberDisplay = true;
                            if (value == "0")
                            {
                                Setting_NumberDiaplay = 0;
                            }
                            else if (value == "1")
                            {
                                Setting_NumberDiaplay = 1;
                            }
                        }
                        finally
                        {
                            _isFromPhoneNumberDisplay = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in a branch leaves this handler as a FormatException whose text ends
                // with the original message.
                throw new FormatException($"无效的消息格式: {ex.Message}");
            }
        }


        //打印命令
        public void ShowMessage(string message)
        {
            // Shows a type-2 box, the same kind this class uses for failures, on the UI
            // dispatcher. A null message becomes an empty string.
            mainWindow.Dispatcher.Invoke(() =>
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, message ?? "",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
            });
        }

        /// <summary>
        /// Converts a minutes string to seconds for the monthly-limit check, rounding halves away
        /// from zero. "1.5" gives 90 and "0.0125" gives 0.75, which rounds to 1. A null or empty
        /// string returns 2592001 without showing any message.
        /// </summary>
        public int ConvertMinutesToSeconds(string minutesStr)
        {
            if (string.IsNullOrEmpty(minutesStr))
                return 2592001; // 空输入默认值

            if (!double.TryParse(minutesStr, out double minutes))
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, $"月限制通话时长 '{minutesStr}' 不是有效的数字格式",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);


            if (minutes < 0)
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "月限制通话时长不能设置成负数！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);


            // 分钟转换为秒并返回整数
            return (int)Math.Round(minutes * 60, MidpointRounding.AwayFromZero);
        }

        #region HID HidCmdSend方法
        /// <summary>
        /// Text-command overload. It returns HidDeviceManager.SendCommand's result and logs a
        /// warning on false. The settings setters use this result to pick the success box or the
        /// failure box.
        /// </summary>
        public bool HidCmdSend(string command)
        {
            if (!_hidManager.SendCommand(command))
            {
                Logger.Warning("发送命令操作失败，请检查设备连接！");
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Same as the overload above, for commands that carry an argument string such as a number
        /// or a setting value.
        /// </summary>
        public bool HidCmdSend(string command, string args)
        {
            if (!_hidManager.SendCommand(command, args))
            {
                Logger.Warning("发送命令操作失败，请检查设备连接！");
                return false;
            }
            else return true;
        }

        /// <summary>
        /// The result is inverted: true tells the caller to stop, after a box has explained that
        /// the device is disconnected or still connecting. false means connected, and any other
        /// ConnectUsbText value, including the connected one, counts as connected.
        /// </summary>
        public bool CheckUsbLink()
        {
            // 检查设备是否已连接
            if (ConnectUsbText == "已断开")
            {
                Logger.Warning("CheckUsbLink设备未连接！");
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "话机未连接，请检查usb是否插入！",
                                                            true, Visibility.Visible, Visibility.Visible,
                                                            "确认", "关闭", true, true, "", true);
                });
                return true; // 返回 true 表示设备未连接

            }
            else if (ConnectUsbText == "连接中")
            {
                Logger.Warning("CheckUsbLink设备连接中！");
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "话机连接中，请稍后重试！",
                                                            true, Visibility.Visible, Visibility.Visible,
                                                            "确认", "关闭", true, true, "", true);
                });
                return true;
            }

            return false; // 设备已连接
        }

        /// <summary>
        /// SMS packet. It is the ASCII text "an=1,&lt;number&gt;," followed by the raw message
        /// bytes, sent with SendRawCommand. For example, number "123" with a 2-byte message gives 9
        /// + 2 = 11 bytes. Exceptions are logged and turned into false.
        /// </summary>
        public bool HidCmdSend(string command, string phoneNumber, byte[] messageData)
        {
            try
            {
                // 先构造文本部分
                string textPart = $"an=1,{phoneNumber},";
                byte[] textBytes = System.Text.Encoding.ASCII.GetBytes(textPart);

                // 组合字节数组（避免二次转换）
                byte[] rawCommand = new byte[textBytes.Length + messageData.Length];
                Buffer.BlockCopy(textBytes, 0, rawCommand, 0, textBytes.Length);
                Buffer.BlockCopy(messageData, 0, rawCommand, textBytes.Length, messageData.Length);

                // BitConverter.ToString logs the bytes as dash-separated hex pairs, for example
                // "61-6E".
                Logger.Debug($"发送数据({rawCommand.Length}字节)：{BitConverter.ToString(rawCommand)}");
                return _hidManager.SendRawCommand(rawCommand);
            }
            catch (Exception ex)
            {
                Logger.Error($"命令发送异常：{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// One-byte packet sent through SendResetCommand as the first step of the handshake.
        /// Exceptions are logged and turned into false.
        /// </summary>
        public bool HidCmdSend()
        {
            try
            {
                byte[] rawCommand = new byte[1] { 0xFF };
                return _hidManager.SendResetCommand(rawCommand); // 重置命令特殊处理
            }
            catch (Exception ex)
            {
                Logger.Error($"命令发送异常：{ex.Message}");
                return false;
            }
        }
        #endregion
        //解析Hid命令
        public static (string command, string value)? ParseUsbMessage(string message)
        {
            // 检查 HID 数据是否为空
            if (string.IsNullOrEmpty(message))
            {
                Logger.Error("接收的命令为空");
                return null; // 返回 null 数据为空
            }

            // 找到第一个冒号的位置
            int colonIndex = message.IndexOf(':');
            if (colonIndex == -1)
            {
                Logger.Error("命令格式错误，没有符号:");
                return null; // 返回 null 如果没有冒号
            }

            // 拆分命令和参数
            string command = message.Substring(0, colonIndex).Trim();
            // Splits at the first colon only, so later colons stay in the value: "bk: a:b " gives
            // ("bk", "a:b"). Both parts are trimmed.
            string value = message.Substring(colonIndex + 1).Trim(); // 从冒号后开始，取到行尾

            // When the command part contains "aa", everything before it is dropped, so "xxaa:1"
            // yields ("aa", "1") and reaches the handshake branch.
            if (command.Contains("aa"))
            {
                int startIndex = command.IndexOf("aa");
                command = command.Substring(startIndex);
            }

            return (command, value);
        }

        //自动拨打计时函数
        private void AuCallTimer_Tick(object sender, EventArgs e)
        {
            // Adds exactly one second per tick rather than measuring real elapsed time, so the
            // shown value follows the number of ticks.
            _callDuration = _callDuration.Add(TimeSpan.FromSeconds(1));
            OnPropertyChanged(nameof(AuCallTalktimeInfo)); // 通知 UI 更新
        }
        /// <summary>
        /// Loads every list at startup by running the query commands with empty filters, then loads
        /// the bound SIM numbers into the combo source. The constructor calls this last because the
        /// commands must already exist.
        /// </summary>
        public void InitializeData()
        {
            WindowCallHisClickCommand.Execute("");
            WindowDataReportQueryCommand.Execute("");
            WindowMessageGetCommand.Execute("");
            WindowTapeListClickCommand.Execute("");
            WindowAuCallQueryCommand.Execute("");
            WindowAuMessageQueryCommand.Execute("");
            WindowSIMdailyQueryCommand.Execute("");

            // 初始化临时变量
            CommonMothod.DataSIMnumberQuery(mainWindow, _phoneNumberList);
            // 将临时变量赋值给绑定集合
            FilteredPhoneNumbers = new ObservableCollection<string>(_phoneNumberList);
        }
        /// <summary>
        /// 计算未接数量
        /// </summary>
        /// <returns></returns>
        public int CountCategoryTwo()
        {
            // Counts call rows whose category is "2" in the loaded callList_extend, and returns 0
            // when the collection is null.
            if (callList_extend == null)
            {
                return 0;
            }
            return callList_extend.Count(item => item.Category == "2");
        }
        /// <summary>
        /// Subset of the rows above whose Talk_time text is exactly "00:00". Any other spelling,
        /// such as "00:00:00", is not counted.
        /// </summary>
        public int CountCategory2WithTalkTimeZero()
        {
            if (callList_extend == null)
            {
                return 0;
            }
            return callList_extend.Where(item => item.Category == "2" && item.Talk_time == "00:00").Count();
        }
        #endregion

        #region INotifyPropertyChanged 实现
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the property name when this is called from a setter without an
        /// argument, as the IsPlaying setter does.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// 后台打开usb
        /// </summary>
        public async Task usb_openAsync()
        {
            // Waits 2 s before opening the device and then runs the handshake. The result of the
            // open is not checked, so a failed open shows up as the handshake failing after its
            // retries.
            Logger.Warning("usb发送指令");
            await Task.Delay(2000);
            Logger.Warning("延时完成");
            _hidManager.OpenDevice();
            await InitializeAsync();
        }
        /// <summary>
        /// 后台关后usb
        /// </summary>
        public void usb_close()
        {
            // Teardown after the device goes away. It closes HID, shows the disconnected text,
            // icon and colour, and clears IsInitialized so the next connect repeats the handshake.
            // It then releases the recorder and the playback manager and blanks both monthly texts
            // on the UI dispatcher.
            _hidManager.CloseDevice();
            ConnectUsbText = "已断开";
            InitUsbColor();
            IsInitialized = false;
            ConnectUsbImage = "/Resources/Images/Call/noconnect_icon.png";
            UsbMonitor_OnDeviceRemoved();
            uninitAudiodevice();  // 释放录音设备和录音机
            mainWindow.Dispatcher.Invoke(() =>
            {
                mainWindow.mainWindowViewModel.ICCID1_Monthly_Seconds = "";
                mainWindow.mainWindowViewModel.ICCID2_Monthly_Seconds = "";
            });
        }

        // 选择所有callhistory项的方法
        private void SelectAllCallhistoryItems(bool isSelected)
        {
            // Select-all helpers called by the IsAll*Selected setters. Each sets IsSelected on
            // every item of its collection, and does nothing when the collection is null.
            if (callList_extend != null)
            {
                foreach (var item in callList_extend)
                {
                    item.IsSelected = isSelected;
                }
            }
        }
        private void SelectAllAuCallItems(bool isSelected)
        {
            if (auCallList != null)
            {
                foreach (var item in auCallList)
                {
                    item.IsSelected = isSelected;
                }
            }
        }
        private void SelectAllAuMessageItems(bool isSelected)
        {
            if (auMessageList != null)
            {
                foreach (var item in auMessageList)
                {
                    item.IsSelected = isSelected;
                }
            }
        }
        private void SelectAllMessageItems(bool isSelected)
        {
            if (messagesList_extend != null)
            {
                foreach (var item in messagesList_extend)
                {
                    item.IsSelected = isSelected;
                }
            }
        }
        private void SelectAllPhoneBoookItems(bool isSelected)
        {
            if (storeList != null)
            {
                foreach (var item in storeList)
                {
                    item.IsSelected = isSelected;
                }
            }
        }
        private void SelectAllRecordingItems(bool isSelected)
        {
            if (tapeList_extend != null)
            {
                foreach (var item in tapeList_extend)
                {
                    item.IsSelected = isSelected;
                }
            }
        }
        private void SelectAllSIMdailyItems(bool isSelected)
        {
            if (simDailyList != null)
            {
                foreach (var item in simDailyList)
                {
                    item.IsSelected = isSelected;
                }
            }
        }
        /// <summary>
        /// Display text for SIM1's monthly usage. It is cleared when SIM1 is removed ("bl") or the
        /// device is closed.
        /// </summary>
        public string ICCID1_Monthly_Seconds
        {
            get { return _ICCID1_Monthly_Seconds; }
            set
            {
                if (_ICCID1_Monthly_Seconds != value)
                {
                    _ICCID1_Monthly_Seconds = value;
                    OnPropertyChanged(nameof(ICCID1_Monthly_Seconds));
                }
            }
        }
        public string ICCID2_Monthly_Seconds
        {
            get { return _ICCID2_Monthly_Seconds; }
            set
            {
                if (_ICCID2_Monthly_Seconds != value)
                {
                    _ICCID2_Monthly_Seconds = value;
                    OnPropertyChanged(nameof(ICCID2_Monthly_Seconds));
                }
            }
        }

        /// <summary>
        /// Collapsed at first, Hidden while an outgoing call rings, and Visible once a call
        /// connects.
        /// </summary>
        private Visibility _callingTimeVisibil = Visibility.Collapsed;
        public Visibility CallingTimeVisibil
        {
            get { return _callingTimeVisibil; }
            set
            {
                if (_callingTimeVisibil != value)
                {
                    _callingTimeVisibil = value;
                    OnPropertyChanged(nameof(CallingTimeVisibil));
                }
            }
        }
        /// <summary>
        /// On-screen call clock. It is created on the UI dispatcher at each connect and torn down
        /// in the "au" branch, which also sets _callingTimeSpan back to zero.
        /// </summary>
        private DispatcherTimer _CallingTimer;

        private TimeSpan _callingTimeSpan;


        /// <summary>
        /// Reads the elapsed time from callTimer on each tick instead of counting ticks, so the
        /// display matches the talk time later stored with the row.
        /// </summary>
        private void CallingTimer_Tick(object sender, EventArgs e)
        {
            // 更新呼叫时长
            _callingTimeSpan = callTimer.GetElapsedTime();
            OnPropertyChanged(nameof(CallingTimeSpan));
        }
        public string CallingTimeSpan
        {
            get { return _callingTimeSpan.ToString(@"hh\:mm\:ss"); }
            // The setter accepts any text that TimeSpan.TryParse understands, such as "00:01:05".
            // Other text is logged and ignored, and the old value stays.
            set
            {
                // 将字符串解析为 TimeSpan
                if (TimeSpan.TryParse(value, out TimeSpan newInterval))
                {
                    _callingTimeSpan = newInterval;
                    OnPropertyChanged(nameof(CallingTimeSpan));
                }
                else
                {
                    Logger.Warning("无法将 '" + value + "' 转换为 TimeSpan");
                }

            }
        }

        /// <summary>
        /// From here the setters notify on every assignment without comparing against the old
        /// value.
        /// </summary>
        private string _callingStatus;
        public string CallingStatus
        {
            get { return _callingStatus; }
            set
            {
                _callingStatus = value;
                OnPropertyChanged(nameof(CallingStatus));
            }
        }

        private string _callingStatusImage;
        public string CallingStatusImage
        {
            get { return _callingStatusImage; }
            set
            {
                _callingStatusImage = value;
                OnPropertyChanged(nameof(CallingStatusImage));
            }
        }
        private Brush _buttonUSBColor;

        public Brush ButtonUSBColor
        {
            get { return _buttonUSBColor; }
            set { _buttonUSBColor = value; OnPropertyChanged(nameof(ButtonUSBColor)); }
        }

        private string _callingName;
        public string CallingName
        {
            get { return _callingName; }
            set
            {
                _callingName = value;
                OnPropertyChanged(nameof(CallingName));
            }
        }

        private string _callingNumber;
        public string CallingNumber
        {
            get { return _callingNumber; }
            set
            {
                _callingNumber = value;
                OnPropertyChanged(nameof(CallingNumber));
            }
        }

        private string _incomingCallName;
        public string IncomingCallName
        {
            get { return _incomingCallName; }
            set
            {
                _incomingCallName = value;
                OnPropertyChanged(nameof(IncomingCallName));
            }
        }

        private string _incomingCallNumber;
        public string IncomingCallNumber
        {
            get { return _incomingCallNumber; }
            set
            {
                _incomingCallNumber = value;
                OnPropertyChanged(nameof(IncomingCallNumber));
            }
        }

        /// <summary>
        /// This class assigns the values "DialPad", "Calling" and "IncomingCall" to switch the call
        /// panel between the keypad, an active call and a ringing call.
        /// </summary>
        private string _currentViewMode = "DialPad";
        public string CurrentViewMode
        {
            get { return _currentViewMode; }
            set
            {
                _currentViewMode = value;
                OnPropertyChanged(nameof(CurrentViewMode));
            }
        }

        /// <summary>
        /// Set to true when a dial is refused because the selected SIM has no bound number, just
        /// after the settings tab is opened.
        /// </summary>
        private bool _sim1numberFlash = false;
        public bool SIM1numberFlash
        {
            get { return _sim1numberFlash; }
            set
            {
                _sim1numberFlash = value;
                OnPropertyChanged(nameof(SIM1numberFlash));
            }
        }
        private bool _sim2numberFlash = false;
        public bool SIM2numberFlash
        {
            get { return _sim2numberFlash; }
            set
            {
                _sim2numberFlash = value;
                OnPropertyChanged(nameof(SIM2numberFlash));
            }
        }
        private Brush _backgroundColor = Brushes.Transparent;
        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        /// <summary>
        /// Notes for the current auto-dial entry. They are passed to _dialer.SetNotes when the step
        /// ends, then cleared, except on a final dial failure, which stores its own failure text.
        /// </summary>
        private string _AuCallNotesInfo;
        public string AuCallNotesInfo
        {
            get
            {
                return _AuCallNotesInfo;
            }
            set
            {
                _AuCallNotesInfo = value;
                OnPropertyChanged(nameof(AuCallNotesInfo));
            }
        }
        private string _AuCallTimeInterval;
        /// <summary>
        /// Checked setter. Empty, non-integer or negative input shows a box and keeps the old
        /// value. A changed non-negative integer is stored and saved under [SIM]
        /// AuCallTimeInterval, so "5" is saved while "-1" and "2.5" are refused. The constructor
        /// also goes through this setter with the saved value.
        /// </summary>
        public string AuCallTimeInterval
        {
            get
            {
                return _AuCallTimeInterval;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入有效数字！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                }
                else if (!int.TryParse(value, out int result))  //判断是否为整数
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入有效的整数！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                }
                else
                {
                    if (result < 0)
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入大于等于0的整数！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                    }
                    else
                    {
                        if (_AuCallTimeInterval != value)
                        {
                            _AuCallTimeInterval = value;
                            data["SIM"]["AuCallTimeInterval"] = value;
                            parser.WriteFile("config.ini", data);
                            OnPropertyChanged(nameof(AuCallTimeInterval));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Select-all flags. Only a real change notifies and pushes the flag to every item, and the
        /// delete and query commands set the flag back to false after they reload.
        /// </summary>
        private bool _IsAllRecordingSelected;
        public bool IsAllRecordingSelected
        {
            get { return _IsAllRecordingSelected; }
            set
            {
                if (_IsAllRecordingSelected != value)
                {
                    _IsAllRecordingSelected = value;
                    OnPropertyChanged(nameof(IsAllRecordingSelected));
                    SelectAllRecordingItems(value);
                }
            }
        }
        private bool _IsAllSIMdailySelected;
        public bool IsAllSIMdailySelected
        {
            get { return _IsAllSIMdailySelected; }
            set
            {
                if (_IsAllSIMdailySelected != value)
                {
                    _IsAllSIMdailySelected = value;
                    OnPropertyChanged(nameof(IsAllSIMdailySelected));
                    SelectAllSIMdailyItems(value);
                }
            }
        }
        private bool _IsAllPhoneBookSelected;
        public bool IsAllPhoneBookSelected
        {
            get { return _IsAllPhoneBookSelected; }
            set
            {
                if (_IsAllPhoneBookSelected != value)
                {
                    _IsAllPhoneBookSelected = value;
                    OnPropertyChanged(nameof(IsAllPhoneBookSelected));
                    SelectAllPhoneBoookItems(value);
                }
            }
        }
        private bool _isAllAuMessageSelected;
        public bool IsAllAuMessageSelected
        {
            get { return _isAllAuMessageSelected; }
            set
            {
                if (_isAllAuMessageSelected != value)
                {
                    _isAllAuMessageSelected = value;
                    OnPropertyChanged(nameof(IsAllAuMessageSelected));
                    SelectAllAuMessageItems(value);
                }
            }
        }
        private bool _IsAllMessageSelected;
        public bool IsAllMessageSelected
        {
            get { return _IsAllMessageSelected; }
            set
            {
                if (_IsAllMessageSelected != value)
                {
                    _IsAllMessageSelected = value;
                    OnPropertyChanged(nameof(IsAllMessageSelected));
                    SelectAllMessageItems(value);
                }
            }
        }
        private bool _isAllAuCallSelected;
        public bool IsAllAuCallSelected
        {
            get { return _isAllAuCallSelected; }
            set
            {
                if (_isAllAuCallSelected != value)
                {
                    _isAllAuCallSelected = value;
                    OnPropertyChanged(nameof(IsAllAuCallSelected));
                    SelectAllAuCallItems(value);
                }
            }
        }
        private bool _isAllCallhistorySelected;
        public bool IsAllCallhistorySelected
        {
            get { return _isAllCallhistorySelected; }
            set
            {
                if (_isAllCallhistorySelected != value)
                {
                    _isAllCallhistorySelected = value;
                    OnPropertyChanged(nameof(IsAllCallhistorySelected));
                    SelectAllCallhistoryItems(value);
                }
            }
        }


        private string _phoneNumberComboBoxText;
        public string PhoneNumberComboBoxText
        {
            get => _phoneNumberComboBoxText;
            set
            {
                _phoneNumberComboBoxText = value;
                OnPropertyChanged(nameof(PhoneNumberComboBoxText));
            }
        }
        /// <summary>
        /// Source for the SIM number combo. A new collection is assigned instead of editing in
        /// place, so the setter's reference check raises the change.
        /// </summary>
        private ObservableCollection<string> _filteredPhoneNumbers;
        public ObservableCollection<string> FilteredPhoneNumbers
        {
            get => _filteredPhoneNumbers;
            set
            {
                if (_filteredPhoneNumbers != value)
                {
                    _filteredPhoneNumbers = value;
                    OnPropertyChanged(nameof(FilteredPhoneNumbers));
                }
            }
        }
        /// <summary>
        /// Substring filter over the bound SIM numbers: text "12" keeps every number that contains
        /// "12" anywhere. Empty text restores the full list.
        /// </summary>
        private void FilterPhoneNumbers()
        {
            if (string.IsNullOrEmpty(PhoneNumberComboBoxText))
            {
                FilteredPhoneNumbers = new ObservableCollection<string>(_phoneNumberList);
            }
            else
            {
                var filteredList = _phoneNumberList
                                   .Where(n => n.Contains(PhoneNumberComboBoxText))
                                   .ToList();
                FilteredPhoneNumbers = new ObservableCollection<string>(filteredList);
            }
            OnPropertyChanged(nameof(FilteredPhoneNumbers)); // 刷新下拉列表
        }

        private string _selectedPhoneNumber;
        public string SelectedPhoneNumber
        {
            get => _selectedPhoneNumber;
            set
            {
                if (_selectedPhoneNumber != value)
                {
                    _selectedPhoneNumber = value;
                    OnPropertyChanged(nameof(SelectedPhoneNumber));
                }
            }
        }

        // 临时存储从数据库获取的数据（不直接暴露给UI）
        private readonly ObservableCollection<string> _phoneNumberList = new ObservableCollection<string>();

        // PhoneNumberList作为只读属性暴露给UI绑定
        public ObservableCollection<string> PhoneNumberList
        {
            // Always the same collection, filled in place by CommonMothod.DataSIMnumberQuery and
            // SIMinsertDatabase. Because it is readonly, this property and the filters always
            // refer to the same list.
            get => _phoneNumberList;
        }



        private DateTime? _startDate;
        private DateTime? _endDate;
        /// <summary>
        /// Captured when the view model is created, so it stays on the start day even if the app
        /// runs past midnight.
        /// </summary>
        private readonly DateTime _today = DateTime.Today;

        /// <summary>
        /// The date range is kept in order. Moving the start past the end pulls the end up to it,
        /// so end on the 3rd and start set to the 5th leaves both on the 5th. EndDate does the
        /// reverse. The adjusted field is written directly, so the other setter's check does not
        /// run.
        /// </summary>
        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    OnPropertyChanged(nameof(StartDate));

                    // 关键修复：比较时必须处理可空性
                    if (_endDate.HasValue && _startDate.HasValue && _endDate < _startDate)
                    {
                        _endDate = _startDate;
                        OnPropertyChanged(nameof(EndDate));
                    }
                }
            }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate != value)
                {
                    _endDate = value;
                    OnPropertyChanged(nameof(EndDate));

                    // 关键修复：比较时必须处理可空性
                    if (_startDate.HasValue && _endDate.HasValue && _startDate > _endDate)
                    {
                        _startDate = _endDate;
                        OnPropertyChanged(nameof(StartDate));
                    }
                }
            }
        }

        // 可选：添加今日属性供XAML绑定使用
        public DateTime Today => _today;

        //录音界面
        private DateTime? _startRecordingDate;
        /// <summary>
        /// Date range for the recording list, kept in order with the same rules as StartDate and
        /// EndDate. WindowTapeListClickCommand passes both dates to the query.
        /// </summary>
        private DateTime? _endRecordingDate;
        private readonly DateTime _Recordingtoday = DateTime.Today;

        public DateTime? StartRecordingDate
        {
            get => _startRecordingDate;
            set
            {
                if (_startRecordingDate != value)
                {
                    _startRecordingDate = value;
                    OnPropertyChanged(nameof(StartRecordingDate));

                    // 关键修复：比较时必须处理可空性
                    if (_endRecordingDate.HasValue && _startRecordingDate.HasValue && _endRecordingDate < _startRecordingDate)
                    {
                        _endRecordingDate = _startRecordingDate;
                        OnPropertyChanged(nameof(EndRecordingDate));
                    }
                }
            }
        }

        public DateTime? EndRecordingDate
        {
            get => _endRecordingDate;
            set
            {
                if (_endRecordingDate != value)
                {
                    _endRecordingDate = value;
                    OnPropertyChanged(nameof(EndRecordingDate));

                    // 关键修复：比较时必须处理可空性
                    if (_startRecordingDate.HasValue && _endRecordingDate.HasValue && _startRecordingDate > _endRecordingDate)
                    {
                        _startRecordingDate = _endRecordingDate;
                        OnPropertyChanged(nameof(StartRecordingDate));
                    }
                }
            }
        }

        // 可选：添加今日属性供XAML绑定使用
        public DateTime RecordingToday => _Recordingtoday;

        private string _SIM1LimitMinute;

        /// <summary>
        /// Monthly limit in minutes. A value that parses as an integer with result &gt; 0 and &lt;
        /// 44640 is stored and saved under [SIM] SIM1LimitMinute, even when it is unchanged. Any
        /// other value shows a box and keeps the old one. Before dialing, the value is turned into
        /// seconds, so 100 becomes 6000.
        /// </summary>
        public string SIM1LimitMinute
        {
            get
            {
                return _SIM1LimitMinute;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入有效数字！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                }
                else if (!int.TryParse(value, out int result))  //判断是否为整数
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入有效的整数！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                }
                else
                {
                    if (result > 0 && result < 44640)
                    {
                        _SIM1LimitMinute = value;
                        data["SIM"]["SIM1LimitMinute"] = value;
                        parser.WriteFile("config.ini", data);
                        OnPropertyChanged(nameof(SIM1LimitMinute));
                    }
                    else
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入1-44640的整数！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                    }
                }


            }
        }
        private string _SIM2LimitMinute;

        /// <summary>
        /// Limit for SIM2, with the same checks and save rules as SIM1LimitMinute, stored under
        /// [SIM] SIM2LimitMinute.
        /// </summary>
        public string SIM2LimitMinute
        {
            get
            {
                return _SIM2LimitMinute;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入有效数字！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                }
                else if (!int.TryParse(value, out int result))  //判断是否为整数
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入有效的整数！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                }
                else
                {
                    if (result > 0 && result < 44640)
                    {
                        _SIM2LimitMinute = value;
                        data["SIM"]["SIM2LimitMinute"] = value;
                        parser.WriteFile("config.ini", data);
                        OnPropertyChanged(nameof(SIM2LimitMinute));
                    }
                    else
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请输入1-44640的数字！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                    }
                }
            }
        }

        private int _Setting_SIMselect;
        private bool _isFromPhone = false; // 新增标记
        /// <summary>
        /// Default SIM: the dial checks pair 0 with ICCID1 and SIM1number, and 1 with ICCID2 and
        /// SIM2number. A change made from the UI sends Set_DefaultSIM and shows the result. While
        /// _isFromPhone is set, only the local value changes. In every case the value is stored,
        /// saved under [SIM] DefaultSIM and announced, even when unchanged.
        /// </summary>
        public int Setting_SIMselect
        {
            get => _Setting_SIMselect;
            set
            {
                // The comparison and the device command run synchronously on the dispatcher, so
                // they still see the old value, which is assigned only afterwards.
                mainWindow.Dispatcher.Invoke(() =>
                {
                    if (_Setting_SIMselect != value)
                    {
                        if (!_isFromPhone)
                        {
                            if (value == 0)
                            {
                                if (HidCmdSend("Set_DefaultSIM", "0"))
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                                else
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                            }
                            else if (value == 1)
                            {
                                if (HidCmdSend("Set_DefaultSIM", "1"))
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                                else
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                            }
                        }
                    }
                });
                // The value is stored and saved even when the device command failed, so the local
                // setting and the device can differ until the next "bd" report.
                _Setting_SIMselect = value;
                data["SIM"]["DefaultSIM"] = value.ToString();
                parser.WriteFile("config.ini", data);
                OnPropertyChanged(nameof(Setting_SIMselect));

            }
        }

        /// <summary>
        /// Plays the same role for Setting_NumberDiaplay that _isFromPhone plays for
        /// Setting_SIMselect: it suppresses the device command while a value reported by the device
        /// or loaded at startup is applied.
        /// </summary>
        private bool _isFromPhoneNumberDisplay = false; // 新增标记
        private int _setting_NumberDiaplay;
        // 外呼号码显示或隐藏
        public int Setting_NumberDiaplay
        {
            // Number display setting, saved under [SIM] NumberHiding. A change from the UI sends
            // Set_NumberDisplay and shows the result. The "aa" follow-up also sends the current
            // value to the device after each handshake.
            get => _setting_NumberDiaplay;
            set
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    if (_setting_NumberDiaplay != value)
                    {
                        if (!_isFromPhoneNumberDisplay)
                        {
                            if (value == 0)
                            {
                                if (HidCmdSend("Set_NumberDisplay", "0"))
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                                else
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                            }
                            else if (value == 1)
                            {
                                if (HidCmdSend("Set_NumberDisplay", "1"))
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                                else
                                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！",
                                                                                        true, Visibility.Visible, Visibility.Visible,
                                                                                        "确认", "关闭", true, true, "", true);
                            }
                        }
                    }
                });
                _setting_NumberDiaplay = value;

                data["SIM"]["NumberHiding"] = value.ToString();
                parser.WriteFile("config.ini", data);
                OnPropertyChanged(nameof(Setting_NumberDiaplay));
            }
        }
        /// <summary>
        /// Fixed combo item lists. Their order lines up with the numeric values used by
        /// Setting_SIMselect and Setting_NumberDiaplay.
        /// </summary>
        private List<string> _settingSIMComboBoxItems = new List<string>() { "SIM1", "SIM2" };
        public List<string> SettingSIMComboBoxItems
        {
            get { return _settingSIMComboBoxItems; }
            set
            {
                _settingSIMComboBoxItems = value;
                OnPropertyChanged(nameof(SettingSIMComboBoxItems));
            }
        }
        private List<string> _settingNumberDiaplay = new List<string>() { "隐藏", "显示" };
        public List<string> SettingNumberDiaplay
        {
            get { return _settingNumberDiaplay; }
            set
            {
                _settingNumberDiaplay = value;
                OnPropertyChanged(nameof(SettingNumberDiaplay));
            }
        }

        private string _Setting_SIM1number;
        public string Setting_SIM1number
        {
            get => _Setting_SIM1number;
            set
            {
                _Setting_SIM1number = value;
                OnPropertyChanged(nameof(Setting_SIM1number));
            }
        }
        private string _Setting_SIM2number;
        public string Setting_SIM2number
        {
            get => _Setting_SIM2number;
            set
            {
                _Setting_SIM2number = value;
                OnPropertyChanged(nameof(Setting_SIM2number));
            }
        }
        private string _Setting_ICCID2;

        public string Setting_ICCID2
        {
            get => _Setting_ICCID2;
            set
            {
                _Setting_ICCID2 = value;
                OnPropertyChanged(nameof(Setting_ICCID2));
            }
        }
        private string _Setting_ICCID1;

        public string Setting_ICCID1
        {
            get => _Setting_ICCID1;
            set
            {
                _Setting_ICCID1 = value;
                OnPropertyChanged(nameof(Setting_ICCID1));
            }
        }
        private string _call_Statistics_Data;
        public string Call_Statistics_Data
        {
            get => _call_Statistics_Data;
            set
            {
                _call_Statistics_Data = value;
                OnPropertyChanged(nameof(Call_Statistics_Data));
            }
        }

        /// <summary>
        /// When set, dialing applies the earphone volume and sends EarCall_Number, and answering
        /// sends EarAnswer_Phone. Each assignment is saved under [CallModel] EarphoneEnable.
        /// </summary>
        private bool _earphoneCheckBoxIsChecked;
        public bool EarphoneCheckBoxIsChecked
        {
            get => _earphoneCheckBoxIsChecked;
            set
            {
                _earphoneCheckBoxIsChecked = value;
                OnPropertyChanged(nameof(EarphoneCheckBoxIsChecked));
                data["CallModel"]["EarphoneEnable"] = value.ToString();
                parser.WriteFile("config.ini", data);
            }
        }
        private bool _NotesCheckBoxIsChecked;
        /// <summary>
        /// Changes mainWindow.NotesCheckButton directly, so it must be assigned on the UI thread.
        /// When it is on, ending an auto-dial call waits for WinodowAuCallConfirm instead of
        /// raising HangupReceived at once.
        /// </summary>
        public bool NotesCheckBoxIsChecked
        {
            get => _NotesCheckBoxIsChecked;
            set
            {
                _NotesCheckBoxIsChecked = value;
                if (value)
                {
                    mainWindow.NotesCheckButton.Visibility = Visibility.Visible;
                }
                else
                {
                    mainWindow.NotesCheckButton.Visibility = Visibility.Hidden;
                }
                OnPropertyChanged(nameof(NotesCheckBoxIsChecked));
                data["CallModel"]["AuCallNotesEnable"] = value.ToString();
                parser.WriteFile("config.ini", data);
            }
        }
        private bool _VoicePackageIsChecked;
        /// <summary>
        /// Turns the greeting on connect on or off, and is saved under [CallModel]
        /// GreetVoiceEnable. A greeting also needs a non-empty VoicePackagePath.
        /// </summary>
        public bool VoicePackageIsChecked
        {
            get => _VoicePackageIsChecked;
            set
            {
                _VoicePackageIsChecked = value;
                OnPropertyChanged(nameof(VoicePackageIsChecked));
                data["CallModel"]["GreetVoiceEnable"] = value.ToString();
                parser.WriteFile("config.ini", data);
            }
        }


        /// <summary>
        /// Device information fields filled in from report values: "ab" software, "ac" firmware,
        /// "ai" hardware, "ad" IMEI and "ag" network status.
        /// </summary>
        private string _phone_SoftVersion;
        public string Phone_SoftVersion
        {
            get => _phone_SoftVersion;
            set
            {
                _phone_SoftVersion = value;
                OnPropertyChanged(nameof(Phone_SoftVersion));
            }
        }

        /// <summary>
        /// The raw "iccid1,iccid2" value of the last "bk" report, before it is split into
        /// Setting_ICCID1 and Setting_ICCID2.
        /// </summary>
        private string _phone_iccid;
        public string Phone_ICCID
        {
            get => _phone_iccid;
            set
            {
                _phone_iccid = value;
                OnPropertyChanged(nameof(Phone_ICCID));
            }
        }
        private string _phone_FirmVersion;
        public string Phone_FirmVersion
        {
            get => _phone_FirmVersion;
            set
            {
                _phone_FirmVersion = value;
                OnPropertyChanged(nameof(Phone_FirmVersion));
            }
        }
        private string _phone_HardVersion;
        public string Phone_HardVersion
        {
            get => _phone_HardVersion;
            set
            {
                _phone_HardVersion = value;
                OnPropertyChanged(nameof(Phone_HardVersion));
            }
        }
        private string _phone_IMEI;
        public string Phone_IMEI
        {
            get => _phone_IMEI;
            set
            {
                _phone_IMEI = value;
                OnPropertyChanged(nameof(Phone_IMEI));
            }
        }
        private string _phone_PhoneNumber;
        public string Phone_PhoneNumber
        {
            get => _phone_PhoneNumber;
            set
            {
                _phone_PhoneNumber = value;
                OnPropertyChanged(nameof(Phone_PhoneNumber));
            }
        }

        private string _phone_NetworkStatus;
        public string Phone_NetworkStatus
        {
            get => _phone_NetworkStatus;
            set
            {
                _phone_NetworkStatus = value;
                OnPropertyChanged(nameof(Phone_NetworkStatus));
            }
        }

        /// <summary>
        /// Key images for the call controls. The call reports swap in the imageCall paths, and
        /// hang-ups restore images 1 and 3.
        /// </summary>
        private string _imageCallSource;
        public string ImageCallSource
        {
            get => _imageCallSource;
            set
            {
                _imageCallSource = value;
                OnPropertyChanged(nameof(ImageCallSource));
            }
        }
        private string _imageCallSource2;
        public string ImageCallSource2
        {
            get => _imageCallSource2;
            set
            {
                _imageCallSource2 = value;
                OnPropertyChanged(nameof(ImageCallSource2));
            }
        }
        /// <summary>
        /// Connection icon. It is set to the connected image by "aa", and to the not-connected
        /// image at startup and by usb_close.
        /// </summary>
        private string _connectUsbImage;
        public string ConnectUsbImage
        {
            get => _connectUsbImage;
            set
            {
                _connectUsbImage = value;
                OnPropertyChanged(nameof(ConnectUsbImage));
            }
        }

        //音频播放模块
        private string _currentFilePath;
        /// <summary>
        /// Recording currently chosen in the list. Setting IsPlaying to true refuses to start
        /// unless this path points to an existing file.
        /// </summary>
        private bool _isPlaying;
        /// <summary>
        /// Set by OnAudioPlaybackStopped so that the next IsPlaying = false does not call Pause on
        /// a player that has already finished. The setter resets it afterwards.
        /// </summary>
        private bool _isPlaybackCompleted;

        private Recordings_extend _selectedTapeItem;


        private string _mediaSource;

        /// <summary>
        /// Player for recordings. Its PositionChanged and PlaybackStopped events are wired at the
        /// end of the constructor.
        /// </summary>
        private AudioPlayer _audioPlayer = new AudioPlayer();

        /// <summary>
        /// Pass-throughs to AudioPlayer. They are refreshed by the PositionChanged handler, because
        /// the player does not raise PropertyChanged itself.
        /// </summary>
        public TimeSpan TotalDuration => _audioPlayer.TotalTime;
        public TimeSpan CurrentPosition
        {
            get => _audioPlayer.CurrentPosition;
            set => _audioPlayer.CurrentPosition = value;
        }
        /// <summary>
        /// For example, 65 s into a 3-minute file shows "01:05 / 03:00". The mm format leaves out
        /// hours.
        /// </summary>
        public string FormattedPosition => $"{CurrentPosition:mm\\:ss} / {TotalDuration:mm\\:ss}";
        /// <summary>
        /// The setter drives the player. true plays _currentFilePath, or shows a box and leaves the
        /// flag false when the file is missing or Play throws. false pauses unless playback has
        /// already ended. IsPlaying and PlayPauseIcon are announced only after a successful change.
        /// </summary>
        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                if (_isPlaying != value)
                {
                    if (value)
                    {
                        if (string.IsNullOrEmpty(_currentFilePath) || !File.Exists(_currentFilePath))
                        {
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请选择有效的音频文件！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                            return;
                        }

                        try
                        {
                            _audioPlayer.Play(_currentFilePath);
                        }
                        catch (Exception ex)
                        {
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "播放失败: " + ex.Message,
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
                            return;
                        }
                    }
                    else
                    {
                        if (!_isPlaybackCompleted)
                        {
                            _audioPlayer.Pause();
                        }
                        _isPlaybackCompleted = false;
                    }

                    _isPlaying = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(PlayPauseIcon));
                }
            }
        }

        /// <summary>
        /// Builds a new BitmapImage on every read from the pause or play pack URI, chosen by
        /// IsPlaying.
        /// </summary>
        public ImageSource PlayPauseIcon => new BitmapImage(new Uri(IsPlaying ?
            "pack://application:,,,/PCRECORD;component/Resources/Images/Call/pause_icon.png" :
            "pack://application:,,,/PCRECORD;component/Resources/Images/Call/play_icon.png"));

        /// <summary>
        /// The order matters: the completed flag is set before IsPlaying becomes false, so Pause is
        /// not sent, and then the position goes back to zero.
        /// </summary>
        private void OnAudioPlaybackStopped(object sender, EventArgs e)
        {
            _isPlaybackCompleted = true;
            IsPlaying = false;
            CurrentPosition = TimeSpan.Zero;
        }

        public Recordings_extend SelectedTapeItem
        {
            get => _selectedTapeItem;
            set
            {
                if (_selectedTapeItem != value)
                {
                    _selectedTapeItem = value;
                    OnPropertyChanged(nameof(SelectedTapeItem));
                }
            }
        }
        public string MediaSource
        {
            get => _mediaSource;
            set
            {
                _mediaSource = value;
                OnPropertyChanged(nameof(MediaSource));
            }
        }
        //sim卡info列表
        private ObservableCollection<SIMinfo> _siminfoList;
        public ObservableCollection<SIMinfo> SimInfoList
        {
            get { return _siminfoList; }
            set { _siminfoList = value; }
        }

        private ObservableCollection<Phone_books> _selectPhoneList;//待保存手机簿信息
        /// <summary>
        /// One-item list rebuilt whenever SelectedStore changes to a non-null entry.
        /// WindowPhoneSaveCommand saves this list.
        /// </summary>
        public ObservableCollection<Phone_books> selectPhoneList
        {
            get { return _selectPhoneList; }
            set
            {
                _selectPhoneList = value;
                OnPropertyChanged(nameof(selectPhoneList));
            }
        }

        private Phone_books _selectedStore;
        public Phone_books SelectedStore
        {
            get => _selectedStore;
            set
            {
                if (_selectedStore != value)
                {
                    _selectedStore = value;
                    OnPropertyChanged(nameof(SelectedStore));

                    if (_selectedStore != null)
                    {
                        // 将选中项添加到列表中
                        selectPhoneList = new ObservableCollection<Phone_books>
                           {
                              SelectedStore
                           };
                    }
                }
            }
        }

        private Call_historys_extend _selectedCall;

        // 提供选中项的属性绑定
        public Call_historys_extend SelectedCall
        {
            get
            {
                return _selectedCall;
            }
            // Selecting a history row also copies its Number into the dial pad. The assignment
            // notifies every time, even when the same row is selected again.
            set
            {
                _selectedCall = value;
                OnPropertyChanged(nameof(SelectedCall));
                if (_selectedCall != null)
                {
                    PhoneNumberText = _selectedCall.Number;
                }
            }
        }
        private ObservableCollection<Phone_books> _storeList;
        /// <summary>
        /// Phone book used for name lookup in the call reports and by WindowsCallCommand, and
        /// reloaded by WindowDataReportQueryCommand. Matching uses an exact Mobile_number
        /// comparison.
        /// </summary>
        public ObservableCollection<Phone_books> storeList
        {
            get => _storeList;
            set
            {
                if (_storeList != value)
                {
                    _storeList = value;
                    OnPropertyChanged(nameof(storeList));
                }
            }
        }
        private ObservableCollection<Call_historys> _callList;
        public ObservableCollection<Call_historys> callList
        {
            get => _callList;
            set
            {
                if (_callList != value)
                {
                    _callList = value;
                    OnPropertyChanged(nameof(callList));
                }
            }
        }
        private ObservableCollection<Auto_Call> _aucallList;
        public ObservableCollection<Auto_Call> auCallList
        {
            get => _aucallList;
            set
            {
                if (_aucallList != value)
                {
                    _aucallList = value;
                    OnPropertyChanged(nameof(auCallList));
                }
            }
        }
        private ObservableCollection<Auto_Messages> _aumessageList;
        public ObservableCollection<Auto_Messages> auMessageList
        {
            get => _aumessageList;
            set
            {
                if (_aumessageList != value)
                {
                    _aumessageList = value;
                    OnPropertyChanged(nameof(auMessageList));
                }
            }
        }
        /// <summary>
        /// Call history shown in the list. It is passed to DataCallInsert at hang-up and read by
        /// CountCategoryTwo and the import commands.
        /// </summary>
        private ObservableCollection<Call_historys_extend> _callList_extend;
        public ObservableCollection<Call_historys_extend> callList_extend
        {
            get => _callList_extend;
            set
            {
                if (_callList_extend != value)
                {
                    _callList_extend = value;
                    OnPropertyChanged(nameof(callList_extend));
                }
            }
        }

        private ObservableCollection<SIMdaily> _simDailyList;
        public ObservableCollection<SIMdaily> simDailyList
        {
            get => _simDailyList;
            set
            {
                if (_simDailyList != value)
                {
                    _simDailyList = value;
                    OnPropertyChanged(nameof(simDailyList));
                }
            }
        }
        private ObservableCollection<Messages> _messageList;
        public ObservableCollection<Messages> messageList
        {
            get => _messageList;
            set
            {
                if (_messageList != value)
                {
                    _messageList = value;
                    OnPropertyChanged(nameof(messageList));
                }
            }
        }



        private ObservableCollection<Recordings> _tapeList;
        public ObservableCollection<Recordings> tapeList
        {
            get => _tapeList;
            set
            {
                if (_tapeList != value)
                {
                    _tapeList = value;
                    OnPropertyChanged(nameof(tapeList));
                }
            }
        }
        private ObservableCollection<Recordings_extend> _tapeList_extend;
        public ObservableCollection<Recordings_extend> tapeList_extend
        {
            get => _tapeList_extend;
            set
            {
                if (_tapeList_extend != value)
                {
                    _tapeList_extend = value;
                    OnPropertyChanged(nameof(tapeList_extend));
                }
            }
        }

        private ObservableCollection<Messages_extend> _messages_extend;
        public ObservableCollection<Messages_extend> messagesList_extend
        {
            get => _messages_extend;
            set
            {
                if (_messages_extend != value)
                {
                    _messages_extend = value;
                    OnPropertyChanged(nameof(messagesList_extend));
                }
            }
        }

        /// <summary>
        /// 窗口切换页面
        /// </summary>
        public int MainWindowTabControlIndex
        {
            // Tab indexes set by the click commands: 0 call, 1 auto-dial, 2 statistics, 3 phone
            // book, 4 messages, 5 auto SMS, 6 recordings, 7 about, 8 settings.
            get => mainWindowTabControlIndex;
            set
            {
                mainWindowTabControlIndex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MainWindowTabControlIndex)));
            }
        }


        #region 系统参数、窗口参数、主题皮肤
        #region 系统参数
        /// <summary>
        /// 系统参数
        /// </summary>

        public string SystemTitle
        {
            // Read from the window's systemParameters. The setter ignores its value and only
            // raises PropertyChanged so that bindings read the getter again.
            get
            {
                return mainWindow.systemParameters.SystemTitle;
            }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemTitle)));
            }
        }

        public double SystemFrameworkElementCornerRadius
        {
            get
            {
                return mainWindow.systemParameters.FrameworkElementCornerRadius;
            }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadius)));
            }
        }
        /// <summary>
        /// 主题皮肤变量
        /// </summary>

        public SolidColorBrush WindowTheme0
        {
            // Theme brushes live on mainWindow.windowThemeParameters. These setters write through
            // to it and then notify.
            get
            {
                return mainWindow.windowThemeParameters.WindowTheme0;
            }
            set
            {
                mainWindow.windowThemeParameters.WindowTheme0 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowTheme0)));
            }
        }
        public SolidColorBrush WindowTheme1
        {
            get
            {
                return mainWindow.windowThemeParameters.WindowTheme1;
            }
            set
            {
                mainWindow.windowThemeParameters.WindowTheme1 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowTheme1)));
            }
        }
        public SolidColorBrush WindowTheme2
        {
            get
            {
                return mainWindow.windowThemeParameters.WindowTheme2;
            }
            set
            {
                mainWindow.windowThemeParameters.WindowTheme2 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowTheme2)));
            }
        }
        public SolidColorBrush WindowTheme3
        {
            get
            {
                return mainWindow.windowThemeParameters.WindowTheme3;
            }
            set
            {
                mainWindow.windowThemeParameters.WindowTheme3 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowTheme3)));
            }
        }
        #endregion

        #region 窗口参数
        /// <summary>
        /// Backing field for MainWindowTabControlIndex. The "aw" ring report also sets it to 0 so
        /// an incoming call brings the call tab forward.
        /// </summary>
        private int mainWindowTabControlIndex = 0;

        private bool subWndowIsActived = false;

        /// <summary>
        /// Set to true around modal dialogs and list operations, and back to false when they
        /// return.
        /// </summary>
        public bool SubWindowIsActived
        {
            get => subWndowIsActived;
            set
            {
                subWndowIsActived = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SubWindowIsActived)));
            }
        }
        /// <summary>
        /// True only while the theme dialog opened by WindowThemeCommand is showing.
        /// </summary>
        public bool SystemThemeSkinSetting { get; set; } = false;
        #endregion
        #region WindowMain
        /// <summary>
        /// WindowMain绑定参数
        /// </summary>
        public CornerRadius SystemFrameworkElementCornerRadiusBottom
        {
            // The corner radius depends on the window state: rounded only in the Normal state,
            // square otherwise. With radius 8 in Normal state the bottom-right corner is 8 and the
            // rest 0. The setter discards its value and only notifies, so WindowMaxCommand's
            // assignments make bindings read this again.
            get
            {
                return mainWindow.WindowState == System.Windows.WindowState.Normal ? new CornerRadius(0, 0, mainWindow.systemParameters.FrameworkElementCornerRadius, 0) : new CornerRadius(0);
            }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadiusBottom)));
            }
        }

        public CornerRadius SystemFrameworkElementCornerRadiusLeft
        {
            get
            {
                return mainWindow.WindowState == System.Windows.WindowState.Normal ? new CornerRadius(mainWindow.systemParameters.FrameworkElementCornerRadius, 0, 0, mainWindow.systemParameters.FrameworkElementCornerRadius) : new CornerRadius(0);
            }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadiusLeft)));
            }
        }

        public CornerRadius SystemFrameworkElementCornerRadiusTop
        {
            get
            {
                return mainWindow.WindowState == System.Windows.WindowState.Normal ? new CornerRadius(0, mainWindow.systemParameters.FrameworkElementCornerRadius, 0, 0) : new CornerRadius(0);
            }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadiusTop)));
            }
        }

        public CornerRadius SystemFrameworkElementCornerRadiusCloseButton
        {
            get
            {
                return mainWindow.WindowState == System.Windows.WindowState.Normal ? new CornerRadius(0, mainWindow.systemParameters.FrameworkElementCornerRadius, 0, 0) : new CornerRadius(0);
            }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadiusCloseButton)));
            }
        }
        #endregion

        #region WindowMessageBoxNotifyWithTheme
        /// <summary>
        /// Message box corners do not depend on the window state: the bottom pair and all four top
        /// corners use the system radius.
        /// </summary>
        public CornerRadius SystemFrameworkElementCornerRadiusWindowMessageBoxNotifyWithThemeBottom
        {
            get
            {
                return new CornerRadius(0, 0, mainWindow.systemParameters.FrameworkElementCornerRadius, mainWindow.systemParameters.FrameworkElementCornerRadius);
            }
        }
        public CornerRadius SystemFrameworkElementCornerRadiusWindowMessageBoxNotifyWithThemeTop
        {
            get
            {
                return new CornerRadius(mainWindow.systemParameters.FrameworkElementCornerRadius);
            }
        }
        #endregion
        #endregion

        #region WindowMain窗口指令区
        /// <summary>
        /// A single parser shared by every config.ini write. Each write rewrites the whole file
        /// from data, so a change made in one setter also saves any unsaved changes to other keys.
        /// </summary>
        private static IniParser.FileIniDataParser parser = new FileIniDataParser();

        #region WindowMain界面按键信息

        public RelayCommand<string> WindowAddWorkOrderCommand { get; private set; } //工单录入

        public RelayCommand<string> WindowCallinPhoneCommand { get; private set; } //导入手机簿到未标记
        public RelayCommand<string> WindowCallinCallCommand { get; private set; }//导入通话记录到未标记

        public RelayCommand<string> WindowMessageinPhoneCommand { get; private set; }//手机簿导入批量消息
        public RelayCommand<string> WindowMessageinCallCommand { get; private set; }//通话记录导入批量消息
        public RelayCommand<string> WindowCallinCsvCommand { get; private set; }// 从csv文件导入
        public RelayCommand<string> WindowMessageInCsvCommand { get; private set; }// 从csv文件导入

        public RelayCommand<string> WindowAutoCallCommand { get; private set; }// 开始拨打
        public RelayCommand<string> WindowPauseCallCommand { get; private set; }// 暂停拨打
        public RelayCommand<string> WindowStopCallCommand { get; private set; }// 停止拨打
        public RelayCommand<string> WindowHangUpCallCommand { get; private set; }// 挂机


        public RelayCommand<string> WindowStartAutoSMSCommand { get; private set; }// 开始发送
        public RelayCommand<string> WindowPauseAutoSMSCommand { get; private set; }// 暂停发送
        public RelayCommand<string> WindowStopAutoSMSCommand { get; private set; }// 停止发送

        public RelayCommand<string> SaveHandlVolumeCommand { get; private set; }// 保存听筒音量
        public RelayCommand<string> SaveGreetVolumeCommand { get; private set; }// 保存问候语音量
        public RelayCommand<string> SaveSpeakerVolumeCommand { get; private set; }// 保存扬声器音量
        public RelayCommand<string> SaveEarphoneVolumeCommand { get; private set; }// 保存耳机音量

        /// <summary>
        /// 通过菜单栏窗口切换
        /// </summary>
        public RelayCommand<string> WindowThemeCommand { get; private set; }//调整主题皮肤

        public RelayCommand<string> WindowExportSIMdailyCommand { get; private set; }

        public RelayCommand<string> SIM1BindNumberCommand { get; private set; }
        public RelayCommand<string> SIM2BindNumberCommand { get; private set; }
        public RelayCommand<string> Query_ICCID { get; private set; }
        /// <summary>
        /// 确认自动拨打备注了绑定命令
        /// </summary>
        public RelayCommand<string> WinodowAuCallConfirm { get; private set; }


        /// <summary>
        /// 通过菜单栏窗口切换
        /// </summary>
        public RelayCommand<object> ListboxRecordCommand { get; private set; }
        public RelayCommand<object> RecordFilePathCommand { get; private set; }
        /// <summary>
        /// 窗口基础功能命令
        /// </summary>
        public RelayCommand WindowMinCommand { get; private set; }
        public RelayCommand WindowMaxCommand { get; private set; }
        public RelayCommand WindowNoramlCommand { get; private set; }
        public RelayCommand WindowCloseCommand { get; private set; }
        public RelayCommand WindowMoveCommand { get; private set; }

        /// <summary>
        /// 通过菜单栏窗口切换
        /// </summary>
        public RelayCommand WindowMessageClickCommand { get; private set; }//获取短信消息
        public RelayCommand WindowTapeClickCommand { get; private set; }// 获取录音
        public RelayCommand WindowAboutClickCommand { get; private set; }//获取关于
        public RelayCommand WindowSettingClickCommand { get; private set; }//获取设置


        public RelayCommand WindowAutoCallClickCommand { get; private set; }//获取自动拨打
        public RelayCommand WindowAutoMessageClickCommand { get; private set; }//获取自动短信
        public RelayCommand WindowCallStatClickCommand { get; private set; }//获取统计报表

        /// <summary>
        /// WindowMain 数据查询
        /// </summary>
        public RelayCommand<string> WindowDataReportQueryCommand { get; private set; }
        public RelayCommand<string> WindowSIMdailyQueryCommand { get; private set; }
        public RelayCommand<string> WindowAuCallQueryCommand { get; private set; }
        public RelayCommand<string> WindowAuMessageQueryCommand { get; private set; }
        public RelayCommand WindowPhoneSaveCommand { get; private set; }
        public RelayCommand WindowConnectCommand { get; private set; }
        public RelayCommand BrowsePathCommand { get; private set; }
        public RelayCommand GetWavFileCommad { get; private set; }

        public RelayCommand SystemUpdateCommand { get; private set; }


        /// <summary>
        /// Loaded操作
        /// </summary>
        public RelayCommand LoadedCommand { get; private set; }

        public RelayCommand AnswerPhoneCommand { get; private set; }
        public RelayCommand HangUpCommand { get; private set; }
        public RelayCommand DeleteButton_Click { get; private set; }
        public RelayCommand Greet_ValueChanged { get; private set; }

        #endregion

        #region WindowMain数据按钮操作
        public RelayCommand<string> WindowDataReportClearCommand { get; private set; }
        public RelayCommand<string> WindowAuMessageClearCommand { get; private set; }
        public RelayCommand<string> WindowCallClearCommand { get; private set; }
        public RelayCommand<string> WindowRecordClearCommand { get; private set; }
        public RelayCommand<string> WindowMessageClearCommand { get; private set; }
        public RelayCommand<string> WindowAuCallClearCommand { get; private set; }

        public RelayCommand<string> WindowSIMdailyClearCommand { get; private set; }

        public RelayCommand<string> WindowImportPhoneCommand { get; private set; }
        public RelayCommand<string> WindowDownTemplateCommand { get; private set; }

        public RelayCommand<string> WindowDownTemplateAuCall { get; private set; }
        public RelayCommand<string> WindowExportPhoneCommand { get; private set; }
        public RelayCommand<string> WindowExportAuCallCommand { get; private set; }
        #endregion

        #region 菜单切换按键
        public RelayCommand<string> WindowPhoneBookClickCommand { get; private set; }//获取手机簿
        public RelayCommand<string> WindowCallClickCommand { get; private set; }//获取通话页面切换通话信息
        public RelayCommand<string> WindowCallHisClickCommand { get; private set; }//获取拨打记录
        public RelayCommand<string> WindowTapeListClickCommand { get; private set; }// 获取录音
        #endregion

        #region 通话帮拨打页面
        public RelayCommand<object> ListboxCallCommand { get; private set; }//选项卡绑定命令
        public RelayCommand<string> WindowPlayCommand { get; private set; }//播放录音文件
        /// <summary>
        /// 窗口基础功能命令
        /// </summary>
        public RelayCommand<string> WindowsCallCommand { get; private set; }//拨打电话
        public RelayCommand<string> WindowsCallCommand2 { get; private set; }//挂电话 
        public RelayCommand<string> WindowPhoneCallCommand { get; private set; }//手机簿拨打
        public RelayCommand<string> WindowMessageGetCommand { get; private set; }//获取消息
        public RelayCommand<string> WindowPhoneMessageCommand { get; private set; }//手机簿发信
        #endregion

        #region WindowSetting窗口操作信息
        /// <summary>
        /// WindowSetting窗口
        /// </summary>
        public RelayCommand<string> Query_SoftVersion { get; private set; }
        public RelayCommand<string> Query_FirmVersion { get; private set; }
        public RelayCommand<string> Query_HardVersion { get; private set; }
        public RelayCommand<string> Query_IMEI { get; private set; }
        public RelayCommand<string> Query_NetworkStaus { get; private set; }
        public RelayCommand<string> Query_PhoneNumber { get; private set; }
        public RelayCommand<string> NumberButton_Click { get; private set; }

        /// <summary>
        /// 新增自动拨打
        /// </summary>
        public RelayCommand<Auto_Call> EditContactCommand { get; private set; }


        /// <summary>
        /// 新增发送消息
        /// </summary>
        public RelayCommand<(string message, string phoneNumber)> MessageSendCommand { get; private set; }

        #endregion

        /// <summary>
        /// Construction order matters. The collections come first because the dialer and the SMS
        /// runner wrap auCallList and auMessageList. Then the config is merged and loaded, since
        /// the settings setters write to data. After that come the settings, the device open and
        /// the commands, and InitializeData runs last because it executes commands created here.
        /// </summary>
        public MainWindowViewModel(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            mainWindow.mainWindowViewModel = this;
            storeList = new ObservableCollection<Phone_books>();
            callList = new ObservableCollection<Call_historys>();
            tapeList = new ObservableCollection<Recordings>();
            messageList = new ObservableCollection<Messages>();
            callList_extend = new ObservableCollection<Call_historys_extend>();
            tapeList_extend = new ObservableCollection<Recordings_extend>();
            messagesList_extend = new ObservableCollection<Messages_extend>();
            auCallList = new ObservableCollection<Auto_Call>();
            auMessageList = new ObservableCollection<Auto_Messages>();
            simDailyList = new ObservableCollection<SIMdaily>();
            SimInfoList = new ObservableCollection<SIMinfo>();


            #region config.ini 文件更新
            // 处理配置文件更新检查
            try
            {
                // 检查并处理配置文件更新
                string newConfigPath = "confignew.ini";
                // A pending confignew.ini is merged into config.ini and deleted, and a
                // DatabaseManager is created once afterwards. Any error in this block is only
                // logged, and config.ini is still read in whatever state it is in.
                if (File.Exists(newConfigPath))
                {
                    Logger.Warning("配置文件合并开始！");
                    // 合并配置
                    IniConfigMerger _IniConfigMerger = new IniConfigMerger();
                    _IniConfigMerger.MergeConfigs(@"config.ini", newConfigPath);
                    Logger.Warning("配置文件合并成功！");
                    // 删除旧的更新文件
                    File.Delete(newConfigPath);
                    // 重新实例化DatabaseManager
                    // 这会触发构造函数，强制数据库迁移
                    var dbManager = new DatabaseManager();
                }
                else
                {
                    Logger.Warning("未检测到更新配置文件，使用现有配置。");
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"配置处理过程中发生错误: {ex.Message}");
            }
            // 加载配置文件（现在使用可能已更新的配置文件）
            data = parser.ReadFile("config.ini");
            #endregion

            // The runners receive the same collection instances that the query commands later
            // fill, so reloads are seen by running jobs.
            _dialer = new AutoDialer(auCallList);
            _sms = new AutoSms(auMessageList);

            // 绑定拨打事件
            _dialer.StatusChanged += OnStatusChanged;
            // Both runners share the same three log handlers.
            _dialer.ProgressChanged += OnProgressChanged;
            _dialer.LogMessage += OnLogMessage;
            // 绑定短信事件
            _sms.StatusChanged += OnStatusChanged;
            _sms.ProgressChanged += OnProgressChanged;
            _sms.LogMessage += OnLogMessage;
            #region 程序界面初始化
            //初始化自动拨打数据
            InitAuCallInfo();
            //初始化USB颜色
            InitUsbColor();
            //初始化话机操作图标
            ImageCallSource = imageCall1;
            // Startup key images are the idle pair, the same ones the hang-up branches restore.
            ImageCallSource2 = imageCall3;
            // 订阅统一的USB通知事件
            EventBus.DeviceDataReceived += OnDeviceDataReceived;
            // The device starts out shown as disconnected until the "aa" handshake succeeds.
            ConnectUsbText = "已断开";
            ConnectUsbImage = "/Resources/Images/Call/noconnect_icon.png";
            // The flag keeps the saved default SIM from being sent back as Set_DefaultSIM at
            // startup. The setter still writes it to config.ini again.
            try
            {
                _isFromPhone = true;
                Setting_SIMselect = int.Parse(data["SIM"]["DefaultSIM"]);
            }
            finally
            {
                _isFromPhone = false;
            }
            try
            {
                _isFromPhoneNumberDisplay = true;
                Setting_NumberDiaplay = int.Parse(data["SIM"]["NumberHiding"]);
            }
            finally
            {
                _isFromPhoneNumberDisplay = false;
            }
            //自动拨打时间间隔
            SIM1LimitMinute = data["SIM"]["SIM1LimitMinute"];
            // These go through the checked setters, so an empty or out-of-range saved value shows
            // a box during startup and leaves the field empty.
            SIM2LimitMinute = data["SIM"]["SIM2LimitMinute"];
            AuCallTimeInterval = data["SIM"]["AuCallTimeInterval"];
            // 获取耳机
            EarphoneCheckBoxIsChecked = bool.Parse(data["CallModel"]["EarphoneEnable"]);
            //获取备注
            NotesCheckBoxIsChecked = bool.Parse(data["CallModel"]["AuCallNotesEnable"]);
            //获取音色
            VoicePackageIsChecked = bool.Parse(data["CallModel"]["GreetVoiceEnable"]);

            // The "path" key may be empty; the fallback is applied a few statements later.
            RecordingPath = data["Audio"]["path"];
            VoicePackagePath = data["Audio"]["VoicePackagePath"];
            // Slider positions and their percentage labels come from [Audio]. A saved 37.6 shows
            // as "37%" because the int cast truncates.
            mainWindow.HandlevolumeSlider.Value = double.Parse(data["Audio"]["HandlevolumeValue"]);
            mainWindow.SpeakervolumeSlider.Value = double.Parse(data["Audio"]["SpeakervolumeValue"]);
            mainWindow.EarphonevolumeSlider.Value = double.Parse(data["Audio"]["EarphonevolumeValue"]);
            mainWindow.GreetvolumeSlider.Value = double.Parse(data["Audio"]["GreetvolumeValue"]);
            mainWindow.HandlevolumeText.Text = ((int)mainWindow.HandlevolumeSlider.Value).ToString() + "%";
            mainWindow.SpeakervolumeText.Text = ((int)mainWindow.SpeakervolumeSlider.Value).ToString() + "%";
            mainWindow.earphonervolumeText.Text = ((int)mainWindow.EarphonevolumeSlider.Value).ToString() + "%";
            mainWindow.GreetvolumeText.Text = ((int)mainWindow.GreetvolumeSlider.Value).ToString() + "%";
            //初始化录音文件夹
            if (!string.IsNullOrEmpty(RecordingPath))
            {
                // Only a configured path is passed to AudioRecorder.RecordingsFolder. In the else
                // branch the fallback path is only assigned to RecordingPath.
                AudioRecorder.RecordingsFolder = RecordingPath;
            }
            else
            {
                // Personal resolves to the user's Documents folder.
                RecordingPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Audio_Recordings");
            }
            #endregion
            #region Window主界面
            //usb插拔
            bool success = _hidManager.OpenDevice();
            // Loaded命令
            LoadedCommand = new RelayCommand(async () =>
            {
                // 初始化状态标记
                _hidManager._currentState = true;
                // 异步初始化
                await InitializeAsync();
            });

            //主题界面
            WindowThemeCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    // The theme window opens as a modal dialog 180 px in from the owner's right
                    // edge and 40 px down. When the owner is not in the Normal state, its Left and
                    // Top are not added. ShowDialog blocks, so both flags reset only after the
                    // dialog closes.
                    SubWindowIsActived = true;
                    SystemThemeSkinSetting = true;
                    mainWindow.windowThemeViewModel.InitWindowTheme();
                    mainWindow.windowTheme = new WindowTheme(mainWindow)
                    {
                        Owner = mainWindow
                    };
                    if (mainWindow.WindowState == System.Windows.WindowState.Normal)
                    {
                        mainWindow.windowTheme.Left = mainWindow.Left + mainWindow.Width - mainWindow.windowTheme.Width - 180;
                        mainWindow.windowTheme.Top = mainWindow.Top + 40;
                    }
                    else
                    {
                        mainWindow.windowTheme.Left = mainWindow.Width - mainWindow.windowTheme.Width - 180;
                        mainWindow.windowTheme.Top = 40;
                    }
                    mainWindow.windowTheme.ShowDialog();
                    SystemThemeSkinSetting = false;
                    SubWindowIsActived = false;
                });
            #region 窗口基础功能绑定
            WindowMinCommand = new RelayCommand(() =>
            {
                PCRECORD.Common.WindowState.WindowStateMin(mainWindow);
            });

            WindowMaxCommand = new RelayCommand(() =>
            {
                PCRECORD.Common.WindowState.WindowStateMax(mainWindow);
                // These assignments only raise PropertyChanged, so bindings read the
                // state-dependent radii again after the window is maximized or restored.
                SystemFrameworkElementCornerRadiusLeft = new CornerRadius();
                SystemFrameworkElementCornerRadiusTop = new CornerRadius();
                SystemFrameworkElementCornerRadiusCloseButton = new CornerRadius();
                SystemFrameworkElementCornerRadiusBottom = new CornerRadius();
            });

            WindowNoramlCommand = new RelayCommand(() =>
            {
                PCRECORD.Common.WindowState.WindowStateNormal(mainWindow);
                SystemFrameworkElementCornerRadiusLeft = new CornerRadius();
                SystemFrameworkElementCornerRadiusTop = new CornerRadius();
                SystemFrameworkElementCornerRadiusCloseButton = new CornerRadius();
                SystemFrameworkElementCornerRadiusBottom = new CornerRadius();
            });

            WindowCloseCommand = new RelayCommand(() =>
            {
                PCRECORD.Common.WindowState.WindowColse(mainWindow);
            });

            WindowMoveCommand = new RelayCommand(() =>
            {
                PCRECORD.Common.WindowState.WindowDragMove(mainWindow);
            });
            #endregion
            #region 界面按键绑定

            //数据删除
            WindowDataReportClearCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    // The batch delete commands share one pattern. Mark a sub-window as active,
                    // let CommonMothod delete the selected rows of the given list, clear the
                    // select-all box, then clear the active flag.
                    SubWindowIsActived = true;
                    CommonMothod.BatchDeletePhoneInfo(mainWindow, storeList);
                    IsAllPhoneBookSelected = false;
                    SubWindowIsActived = false;
                });
            WindowCallClearCommand = new RelayCommand<string>(
               (string string_temp) =>
               {
                   SubWindowIsActived = true;
                   CommonMothod.BatchDeleteCallInfo(mainWindow, callList_extend);
                   IsAllCallhistorySelected = false;
                   SubWindowIsActived = false;
               });
            WindowRecordClearCommand = new RelayCommand<string>(
              (string string_temp) =>
              {
                  SubWindowIsActived = true;
                  CommonMothod.BatchDeleteRecordInfo(mainWindow, tapeList_extend);
                  IsAllRecordingSelected = false;
                  SubWindowIsActived = false;
              });
            WindowMessageClearCommand = new RelayCommand<string>(
             (string string_temp) =>
             {
                 SubWindowIsActived = true;
                 CommonMothod.BatchDeleteMessageInfo(mainWindow, messagesList_extend);
                 IsAllMessageSelected = false;
                 SubWindowIsActived = false;
             });
            WindowAuCallClearCommand = new RelayCommand<string>(
            (string string_temp) =>
            {
                SubWindowIsActived = true;
                CommonMothod.BatchDeleteAuCallInfo(mainWindow, auCallList);
                IsAllAuCallSelected = false;
                SubWindowIsActived = false;
            });
            WindowAuMessageClearCommand = new RelayCommand<string>(
            (string string_temp) =>
            {
                SubWindowIsActived = true;
                CommonMothod.BatchDeleteAuMessageInfo(mainWindow, auMessageList);
                IsAllAuMessageSelected = false;
                SubWindowIsActived = false;
            });
            WindowSIMdailyClearCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.BatchDeleteSIMdailyInfo(mainWindow, simDailyList);
                    IsAllSIMdailySelected = false;
                    SubWindowIsActived = false;
                });

            WindowAddWorkOrderCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    mainWindow.windowWorkOrderAdd = new WindowWorkOrderAdd(mainWindow)
                    {
                        Owner = mainWindow
                    };
                    mainWindow.windowWorkOrderAdd.ShowDialog();
                    SubWindowIsActived = false;
                });

            WindowCallinPhoneCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    // MergeData receives "call" or "message" and one source list, call history or
                    // phone book, with the other argument null, before the import dialog opens.
                    mainWindow.windowAuImportViewModel.MergeData("call", null, storeList);
                    mainWindow.windowAuImport = new WindowAuImport(mainWindow)
                    {
                        Owner = mainWindow
                    };
                    mainWindow.windowAuImport.ShowDialog();
                    SubWindowIsActived = false;
                });
            WindowCallinCallCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    mainWindow.windowAuImportViewModel.MergeData("call", callList_extend, null);
                    mainWindow.windowAuImport = new WindowAuImport(mainWindow)
                    {
                        Owner = mainWindow
                    };
                    mainWindow.windowAuImport.ShowDialog();
                    SubWindowIsActived = false;
                });
            WindowMessageinPhoneCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    mainWindow.windowAuImportViewModel.MergeData("message", null, storeList);
                    mainWindow.windowAuImport = new WindowAuImport(mainWindow)
                    {
                        Owner = mainWindow
                    };
                    mainWindow.windowAuImport.ShowDialog();
                    SubWindowIsActived = false;
                });
            WindowMessageinCallCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    mainWindow.windowAuImportViewModel.MergeData("message", callList_extend, null);
                    mainWindow.windowAuImport = new WindowAuImport(mainWindow)
                    {
                        Owner = mainWindow
                    };
                    mainWindow.windowAuImport.ShowDialog();
                    SubWindowIsActived = false;
                });
            WindowImportPhoneCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.ImportPhoneInfo(mainWindow, storeList);
                    SubWindowIsActived = false;
                });
            WindowDownTemplateCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    CommonMothod.DownPhoneBookTemplate(mainWindow);
                });
            WindowDownTemplateAuCall = new RelayCommand<string>(
                (string string_temp) =>
                {
                    CommonMothod.DownAuCallTemplate(mainWindow);
                });
            WindowCallinCsvCommand = new RelayCommand<string>(
                async (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    // Imports from a file into the auto-dial list. The active flag stays set until
                    // the await completes.
                    await CommonMothod.ImportFromFileAsync(auCallList);
                    SubWindowIsActived = false;
                });
            WindowMessageInCsvCommand = new RelayCommand<string>(
                async (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    await CommonMothod.ImportFromFileAsync(auMessageList);
                    SubWindowIsActived = false;
                });


            WindowAutoCallCommand = new RelayCommand<string>(
                 async (string string_temp) =>
                 {
                     // Checks run in this order: device link, already running, SIM present
                     // (ICCID), number bound (if not, open settings and flash the field), then the
                     // monthly limit. Both limit tests mean usage ≥ limit in seconds, so limit
                     // "100" gives 6000 and CurrentMonthDuration 6000 blocks. Exceptions from
                     // StartDialing are only logged.
                     if (CheckUsbLink()) return;
                     try
                     {
                         // 检查是否已经在运行
                         if (_dialer.IsRunning)
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前正在在自动拨打流程中",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                         }
                         else if ((Setting_SIMselect == 0 && string.IsNullOrEmpty(Setting_ICCID1)) ||
                                  (Setting_SIMselect == 1 && string.IsNullOrEmpty(Setting_ICCID2)))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先插入SIM卡！",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                         }
                         else if ((Setting_SIMselect == 0 && string.IsNullOrEmpty(Setting_SIM1number)) ||
                                  (Setting_SIMselect == 1 && string.IsNullOrEmpty(Setting_SIM2number)))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先绑定SIM卡！",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                             // 调转至设置界面
                             WindowSettingClickCommand.Execute("");
                             // 方法：闪烁SIM卡选择框
                             if (Setting_SIMselect == 0)
                             {
                                 SIM1numberFlash = true;
                             }
                             else
                             {
                                 SIM2numberFlash = true;
                             }
                         }
                         else if ((Setting_SIMselect == 0 && CurrentMonthDuration >= ConvertMinutesToSeconds(SIM1LimitMinute)) ||
                                  (Setting_SIMselect == 1 && !(CurrentMonthDuration < ConvertMinutesToSeconds(SIM2LimitMinute))))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当月通话时长已经超过限制时长，取消拨号！",
                                                       true, Visibility.Visible, Visibility.Visible,
                                                       "确认", "关闭", true, true, "", true);
                         }
                         else
                         {
                             // 启动自动拨打（异步方式）
                             await _dialer.StartDialing(mainWindow.mainWindowViewModel);
                         }
                     }
                     catch (Exception ex)
                     {
                         Logger.Error("自动拨打报异常：" + ex.Message);
                     }
                 });

            WindowPauseCallCommand = new RelayCommand<string>(
                 (string string_temp) =>
                 {
                     // One command toggles pause and resume, and the button caption is switched to
                     // match.
                     if (!_dialer.IsRunning)
                     {
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前未在自动拨打流程中",
                                                                   true, Visibility.Visible, Visibility.Visible,
                                                                   "确认", "关闭", true, true, "", true);
                     }
                     else if (_dialer.IsPaused)
                     {
                         _dialer.Resume();
                         mainWindow.Dispatcher.Invoke(() =>
                         {
                             mainWindow.WindowPauseCallButton.Content = "暂停拨打";
                         });
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "继续自动拨打成功！",
                                                                   true, Visibility.Visible, Visibility.Visible,
                                                                   "确认", "关闭", true, true, "", true);
                     }
                     else
                     {
                         _dialer.Pause();
                         mainWindow.Dispatcher.Invoke(() =>
                         {
                             mainWindow.WindowPauseCallButton.Content = "继续拨打";
                         });
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "暂停自动拨打成功！",
                                                                   true, Visibility.Visible, Visibility.Visible,
                                                                   "确认", "关闭", true, true, "", true);
                     }
                 }
                );

            WindowStopCallCommand = new RelayCommand<string>(
                 async (string string_temp) =>
                 {
                     if (!_dialer.IsRunning)
                     {
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前未在自动拨打流程中！",
                                                                   true, Visibility.Visible, Visibility.Visible,
                                                                   "确认", "关闭", true, true, "", true);
                         Logger.Warning("停止拨打函数，当前未在自动拨打流程中");
                         return;
                     }
                     // If a call is active, Hang_Up is sent, then 1.5 s pass before the auto-dial
                     // timer is torn down and the dialer stops. Otherwise the dialer just stops.
                     if (IsCalling == 1)
                     {
                         HidCmdSend("Hang_Up");
                         await Task.Delay(1500);
                         if (_auCalltimer != null)
                         {
                             Logger.Warning("自动拨打计时已停止");
                             _auCalltimer.Tick -= AuCallTimer_Tick;  // 解绑事件
                             _auCalltimer.Stop();
                             _auCalltimer = null; // 断开引用，确保被垃圾回收
                         }

                         _callDuration = TimeSpan.Zero;
                         OnPropertyChanged(nameof(AuCallTalktimeInfo)); // 通知 UI 更新
                         _dialer.Stop();
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "停止拨打成功！",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                         mainWindow.WindowPauseCallButton.Content = "暂停拨打";
                         Logger.Warning("停止拨打函数，当前未挂机，将自动挂机然后停止自动拨打");
                     }
                     else
                     {
                         Logger.Warning("停止拨打函数，停止拨打成功");
                         mainWindow.WindowPauseCallButton.Content = "暂停拨打";
                         _dialer.Stop();
                     }
                 });

            WindowHangUpCallCommand = new RelayCommand<string>(
                 (string string_temp) =>
                 {
                     if (CheckUsbLink()) return;

                     // Clicks within 300 ms of the last accepted click do nothing. An accepted
                     // click sends Hang_Up on a worker thread and clears the dial pad at once.
                     if ((DateTime.Now - _lastHangUpTime).TotalMilliseconds < 300)
                     {
                     }
                     else
                     {
                         _lastHangUpTime = DateTime.Now;
                         Task.Run(() =>
                         {
                             try
                             {
                                 Logger.Warning("挂机操作触发");
                                 HidCmdSend("Hang_Up");
                             }
                             catch (Exception ex)
                             {
                                 Logger.Error($"挂机操作失败: {ex.Message}");
                             }
                         });
                         PhoneNumberText = "";
                     }
                 });

            WinodowAuCallConfirm = new RelayCommand<string>(
                 (string string_temp) =>
                 {
                     // Manual end of an auto-dial step in notes mode. It is refused while the
                     // dialer reports a call in progress. Otherwise the notes are stored,
                     // HangupReceived is raised and the notes box is cleared.
                     if (_dialer.IsRunning)
                     {
                         if (_dialer.IsCalling)
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先挂机！",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                         }
                         else
                         {
                             _dialer.SetNotes(AuCallNotesInfo);
                             OnHangupReceived();
                             AuCallNotesInfo = "";
                         }
                     }
                     else
                     {
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前未在自动拨打流程中",
                                                                  true, Visibility.Visible, Visibility.Visible,
                                                                  "确认", "关闭", true, true, "", true);
                     }
                 });

            //基本功能设置
            SaveHandlVolumeCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    // The window's currentDevice decides between success and failure. The handset
                    // command also applies the level at once, while the speaker and earphone
                    // commands only save it.
                    if (mainWindow.currentDevice != null)
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);

                        data["Audio"]["HandlevolumeValue"] = ((int)mainWindow.HandlevolumeSlider.Value).ToString();
                        parser.WriteFile("config.ini", data);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            mainWindow.AdjustHandlVolume();
                        });
                    }
                    else
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！请检查设备连接",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                    }
                });
            SaveSpeakerVolumeCommand = new RelayCommand<string>(
               (string string_temp) =>
               {
                   if (mainWindow.currentDevice != null)
                   {
                       mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                     true, Visibility.Visible, Visibility.Visible,
                                                                     "确认", "关闭", true, true, "", true);

                       data["Audio"]["SpeakervolumeValue"] = ((int)mainWindow.SpeakervolumeSlider.Value).ToString();
                       parser.WriteFile("config.ini", data);
                   }
                   else
                   {
                       mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！请检查设备连接",
                                                                     true, Visibility.Visible, Visibility.Visible,
                                                                     "确认", "关闭", true, true, "", true);
                   }
               });

            SaveEarphoneVolumeCommand = new RelayCommand<string>(
            (string string_temp) =>
            {
                if (mainWindow.currentDevice != null)
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                  true, Visibility.Visible, Visibility.Visible,
                                                                  "确认", "关闭", true, true, "", true);

                    data["Audio"]["EarphonevolumeValue"] = ((int)mainWindow.EarphonevolumeSlider.Value).ToString();
                    parser.WriteFile("config.ini", data);
                }
                else
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！请检查设备连接",
                                                                  true, Visibility.Visible, Visibility.Visible,
                                                                  "确认", "关闭", true, true, "", true);
                }
            });

            SaveGreetVolumeCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    // The greeting volume depends on the playback manager. The level is passed as
                    // a fraction, so slider 80 gives 0.8.
                    if (_playbackManager == null)
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！请检查设备连接",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                    }
                    else if (_playbackManager.IsInitialized)
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "设置成功！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);

                        data["Audio"]["GreetvolumeValue"] = ((int)mainWindow.GreetvolumeSlider.Value).ToString();
                        parser.WriteFile("config.ini", data);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            SetGreetV((float)(mainWindow.GreetvolumeSlider.Value / 100));
                        });
                    }
                    else
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "设置失败！请检查设备连接",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                    }
                });
            WindowStartAutoSMSCommand = new RelayCommand<string>(
                 async (string string_temp) =>
                 {
                     // Refused while disconnected, while already running or while the message text
                     // is empty. Exceptions from StartSMS are only logged.
                     if (CheckUsbLink()) return;
                     try
                     {
                         // 检查是否已经在运行
                         if (_sms.IsRunning)
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前正在自动发短信流程中",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                         }
                         else if (string.IsNullOrEmpty(AuMessageContent))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先输入短信内容！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                         }
                         else
                         {
                             // 启动自动短信（异步方式）
                             await _sms.StartSMS(mainWindow.mainWindowViewModel, AuMessageContent);
                         }

                     }
                     catch (Exception ex)
                     {
                         Logger.Error("自动发短信报异常：" + ex.Message);
                     }

                 });

            WindowPauseAutoSMSCommand = new RelayCommand<string>(
                 (string string_temp) =>
                 {
                     // One command toggles pause and resume, and the button caption is switched to
                     // match.
                     if (!_sms.IsRunning)
                     {
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前未在自动发短信流程中",
                                                                   true, Visibility.Visible, Visibility.Visible,
                                                                   "确认", "关闭", true, true, "", true);
                     }
                     else if (_sms.IsPaused)
                     {
                         _sms.Resume();
                         mainWindow.Dispatcher.Invoke(() =>
                         {
                             mainWindow.WindowPauseMessageButton.Content = "暂停发送";
                         });

                     }
                     else
                     {
                         _sms.Pause();
                         mainWindow.Dispatcher.Invoke(() =>
                         {
                             mainWindow.WindowPauseMessageButton.Content = "继续发送";
                         });
                     }
                 }
                );

            WindowStopAutoSMSCommand = new RelayCommand<string>(
                 (string string_temp) =>
                 {
                     // Stopping shows a confirmation box only when a run was actually active.
                     if (!_sms.IsRunning)
                     {
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前未在自动发短信流程中",
                                                                   true, Visibility.Visible, Visibility.Visible,
                                                                   "确认", "关闭", true, true, "", true);
                     }
                     else
                     {
                         _sms.Stop();
                         mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "已停止群发短信！",
                                                                   true, Visibility.Visible, Visibility.Visible,
                                                                   "确认", "关闭", true, true, "", true);
                     }
                 });
            #region 菜单栏切换

            WindowPhoneBookClickCommand = new RelayCommand<string>(
                (_) =>
                {
                    // The tab switches below only change MainWindowTabControlIndex. The index
                    // table is on that property.
                    MainWindowTabControlIndex = 3;

                });
            WindowCallClickCommand = new RelayCommand<string>(
                (_) =>
                {
                    MainWindowTabControlIndex = 0;
                });
            WindowMessageClickCommand = new RelayCommand(
                () =>
                {
                    MainWindowTabControlIndex = 4;
                });
            WindowTapeClickCommand = new RelayCommand(
                () =>
                {
                    MainWindowTabControlIndex = 6;
                });
            WindowAboutClickCommand = new RelayCommand(
                () =>
                {
                    MainWindowTabControlIndex = 7;
                });
            WindowSettingClickCommand = new RelayCommand(
                () =>
                {
                    MainWindowTabControlIndex = 8;
                });

            WindowAutoCallClickCommand = new RelayCommand(
                () =>
                {
                    MainWindowTabControlIndex = 1;
                });
            WindowAutoMessageClickCommand = new RelayCommand(
                () =>
                {
                    MainWindowTabControlIndex = 5;
                });
            WindowCallStatClickCommand = new RelayCommand(
                () =>
                {
                    MainWindowTabControlIndex = 2;
                });
            #endregion

            WindowDataReportQueryCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    // The query commands reload their collection through CommonMothod and clear
                    // the matching select-all box afterwards.
                    SubWindowIsActived = true;
                    CommonMothod.DataBaseQuery(mainWindow, storeList);
                    IsAllPhoneBookSelected = false;
                    SubWindowIsActived = false;
                });
            WindowCallHisClickCommand = new RelayCommand<string>(
                async (string filterText) =>
                {
                    // The parameter is a filter text passed to the history query; InitializeData
                    // passes an empty string.
                    SubWindowIsActived = true;
                    await CommonMothod.DataCallQueryWithPhoneNameAsync(mainWindow, callList_extend, filterText);
                    IsAllCallhistorySelected = false;
                    SubWindowIsActived = false;
                });
            #region 短信模块
            WindowMessageGetCommand = new RelayCommand<string>(
                (string filterText) =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.DataMessageQuery(mainWindow, messagesList_extend, filterText);
                    IsAllMessageSelected = false;
                    SubWindowIsActived = false;
                });

            #endregion

            WindowTapeListClickCommand = new RelayCommand<string>(
                (string filterText) =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.DataTapeQuery(mainWindow, tapeList_extend, StartRecordingDate, EndRecordingDate, filterText);
                    IsAllRecordingSelected = false;
                    SubWindowIsActived = false;
                });

            WindowAuCallQueryCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.DataAuCallQuery(mainWindow, auCallList);
                    IsAllAuCallSelected = false;
                    SubWindowIsActived = false;
                });
            WindowAuMessageQueryCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.DataAuMessageQuery(mainWindow, auMessageList);
                    IsAllAuMessageSelected = false;
                    SubWindowIsActived = false;
                });
            WindowSIMdailyQueryCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    // Filters the daily statistics by StartDate, EndDate and the SIM number typed
                    // or chosen in the combo. Unlike the other queries, it does not set
                    // SubWindowIsActived.
                    CommonMothod.DataSIMdailyQuery(mainWindow, simDailyList, StartDate, EndDate, PhoneNumberComboBoxText);
                    IsAllSIMdailySelected = false;
                });


            Query_SoftVersion = new RelayCommand<string>(
               (string string_temp) =>
               {
                   // Each query sends one command. The answer comes back later as a report that
                   // OnDeviceDataReceived stores in the matching Phone_* property.
                   if (CheckUsbLink()) return;
                   HidCmdSend("Get_CGMI");
               });

            Query_FirmVersion = new RelayCommand<string>(
               (string string_temp) =>
               {
                   if (CheckUsbLink()) return;
                   HidCmdSend("Get_CGMR");
               });

            Query_HardVersion = new RelayCommand<string>(
               (string string_temp) =>
               {
                   if (CheckUsbLink()) return;
                   HidCmdSend("Get_HARD");
               });

            Query_IMEI = new RelayCommand<string>(
               (string string_temp) =>
               {
                   if (CheckUsbLink()) return;
                   HidCmdSend("Get_IMEI");
               });

            Query_NetworkStaus = new RelayCommand<string>(
               (string string_temp) =>
               {
                   if (CheckUsbLink()) return;
                   HidCmdSend("Get_NETSTAUS");
               });
            Query_PhoneNumber = new RelayCommand<string>(
                (string string_temp) =>
                {
                });
            Query_ICCID = new RelayCommand<string>(
                async (string string_temp) =>
                {
                    if (CheckUsbLink()) return;


                    // The monthly totals are reloaded at once with the current ICCIDs. The "bk"
                    // reply reloads them again once the new ICCIDs have been stored.
                    HidCmdSend("Get_ICCID");
                    CommonMothod.GetCurrentSIMMonthlyTwo(mainWindow);
                });

            WindowPlayCommand = new RelayCommand<string>(
               (string string_temp) =>
               {
                   //播放录音
                   IsPlaying = !IsPlaying;
               });


            #endregion

            #region WindowPhoneBook界面
            WindowPhoneSaveCommand = new RelayCommand(
                () =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.DataPhoneSave(mainWindow, selectPhoneList);
                    SubWindowIsActived = false;
                });
            #endregion

            #region WindowSetting界面
            WindowConnectCommand = new RelayCommand(
              async () =>
              {
                  // Opens the device again and runs the handshake only when the open succeeds.
                  // This overwrites the success flag captured at construction.
                  success = _hidManager.OpenDevice();
                  if (success)
                  {
                      await InitializeAsync();
                      Logger.Warning("初始化init,按钮");
                  }

              }
             );

            // 软件更新
            SystemUpdateCommand = new RelayCommand(
               () =>
               {
               });

            //浏览按钮
            BrowsePathCommand = new RelayCommand(() =>
            {
                //录音文件保存路径修改
                CommonOpenFileDialog dialog = new CommonOpenFileDialog
                {
                    Title = "选择录音保存文件夹",
                    IsFolderPicker = true,  // 设置为选择文件夹
                    EnsurePathExists = true,
                    AllowNonFileSystemItems = false, // 禁止网络路径等非本地文件系统项
                    InitialDirectory = string.IsNullOrEmpty(RecordingPath) || !Directory.Exists(RecordingPath)
                   ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                   : RecordingPath
                };
                // 显示对话框并判断用户是否选择了确定
                if (dialog.ShowDialog(System.Windows.Application.Current.MainWindow) == CommonFileDialogResult.Ok)
                {
                    // A confirmed folder becomes the recording path, is passed to
                    // AudioRecorder.RecordingsFolder and is saved under [Audio] path. Cancelling
                    // changes nothing.
                    RecordingPath = dialog.FileName;
                    //更新备录音文件保存路径
                    AudioRecorder.RecordingsFolder = RecordingPath;
                    // 将更新同步到配置文件
                    data["Audio"]["path"] = RecordingPath;
                    parser.WriteFile("config.ini", data);
                }
            });

            GetWavFileCommad = new RelayCommand(() =>
            {
                // 创建文件选择对话框实例
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Title = "选择音频文件",
                    Filter = "WAV/MP3文件|*.wav;*.mp3",
                    Multiselect = false,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    ValidateNames = true
                };

                // 显示对话框
                bool? result = openFileDialog.ShowDialog();

                // 用户选择文件后执行
                if (result == true)
                {
                    // A confirmed file becomes the greeting and is saved under [Audio]
                    // VoicePackagePath.
                    VoicePackagePath = openFileDialog.FileName;
                    // 将更新同步到配置文件
                    data["Audio"]["VoicePackagePath"] = VoicePackagePath;
                    parser.WriteFile("config.ini", data);
                    // The size is logged in whole KB using integer division, so 2047 bytes log as
                    // 1 KB.
                    Logger.Warning($"已选择文件:{VoicePackagePath},文件大小: {new FileInfo(VoicePackagePath).Length / 1024:N0} KB,选择成功");
                }
            });


            WindowExportPhoneCommand = new RelayCommand<string>(
                 (string string_temp) =>
                 {
                     SubWindowIsActived = true;
                     // The export commands pass their full collection to CommonMothod, which
                     // handles the file output.
                     CommonMothod.ExportSelectedToVcf(mainWindow, storeList);
                     SubWindowIsActived = false;
                 });
            // 显式绑定
            WindowExportAuCallCommand = new RelayCommand<string>(
                 (string string_temp) =>
                 {
                     SubWindowIsActived = true;
                     CommonMothod.ExportAuCallData(mainWindow, auCallList);
                     SubWindowIsActived = false;
                 });
            WindowExportSIMdailyCommand = new RelayCommand<string>(
                (string string_temp) =>
                {
                    SubWindowIsActived = true;
                    CommonMothod.ExportSIMDailyData(mainWindow, simDailyList);
                    SubWindowIsActived = false;
                });

            SIM1BindNumberCommand = new RelayCommand<string>(
                (string phoneNumber) =>
                {
                    //插入到数据库
                    Logger.Warning("打印" + phoneNumber);
                    // SIM1 counts as present when the window's Phone_iccid1 text box is not empty.
                    // A bound number inserts the pairing with Setting_ICCID1, reloads the number
                    // list, rebuilds the combo source and refreshes the daily statistics.
                    if (mainWindow.Phone_iccid1.Text == "")
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "SIM卡1未插入！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                    }
                    else if (string.IsNullOrEmpty(phoneNumber))
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先输入电话号码！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                        Setting_SIM1number = "";
                    }
                    else
                    {
                        // _phoneNumberList is passed in and then queried again, so the combo
                        // source ends up matching the database.
                        CommonMothod.SIMinsertDatabase(mainWindow, phoneNumber, Setting_ICCID1, _phoneNumberList);
                        CommonMothod.DataSIMnumberQuery(mainWindow, _phoneNumberList);
                        FilteredPhoneNumbers = new ObservableCollection<string>(_phoneNumberList);
                        WindowSIMdailyQueryCommand.Execute("");

                    }
                }

                );
            SIM2BindNumberCommand = new RelayCommand<string>(
                (string phoneNumber) =>
                {
                    //插入到数据库
                    Logger.Warning("打印" + phoneNumber);
                    // The same flow for SIM2, checked on Phone_iccid2 and paired with
                    // Setting_ICCID2.
                    if (mainWindow.Phone_iccid2.Text == "")
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "SIM卡2未插入！",
                                                      true, Visibility.Visible, Visibility.Visible,
                                                      "确认", "关闭", true, true, "", true);
                    }
                    else if (string.IsNullOrEmpty(phoneNumber))
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先输入电话号码！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                        Setting_SIM2number = "";
                    }
                    else
                    {
                        CommonMothod.SIMinsertDatabase(mainWindow, phoneNumber, Setting_ICCID2, _phoneNumberList);
                        CommonMothod.DataSIMnumberQuery(mainWindow, _phoneNumberList);
                        FilteredPhoneNumbers = new ObservableCollection<string>(_phoneNumberList);
                        WindowSIMdailyQueryCommand.Execute("");
                    }
                }

               );

            #endregion

            #region 手机簿界面
            WindowsCallCommand = new RelayCommand<string>(
                 (string PhoneNumber) =>
                 {
                     // Dials PhoneNumberText. WindowPhoneCallCommand and ListboxCallCommand set it
                     // before executing this command. The checks match auto-dial.
                     if (CheckUsbLink()) return;
                     try
                     {
                         if (string.IsNullOrEmpty(PhoneNumberText))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先输入电话号码！",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                             return;
                         }
                         if ((Setting_SIMselect == 0 && string.IsNullOrEmpty(Setting_ICCID1)) ||
                             (Setting_SIMselect == 1 && string.IsNullOrEmpty(Setting_ICCID2)))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先插入SIM卡！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                             return;
                         }
                         if ((Setting_SIMselect == 0 && string.IsNullOrEmpty(Setting_SIM1number)) ||
                             (Setting_SIMselect == 1 && string.IsNullOrEmpty(Setting_SIM2number)))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先绑定SIM卡！",
                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                      "确认", "关闭", true, true, "", true);
                             // 调转至设置界面
                             WindowSettingClickCommand.Execute("");
                             // 方法：闪烁SIM卡选择框
                             if (Setting_SIMselect == 0) SIM1numberFlash = true;
                             else SIM2numberFlash = true;
                             return;

                         }
                         if ((Setting_SIMselect == 0 && CurrentMonthDuration >= ConvertMinutesToSeconds(SIM1LimitMinute)) ||
                             (Setting_SIMselect == 1 && !(CurrentMonthDuration < ConvertMinutesToSeconds(SIM2LimitMinute))))
                         {
                             mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当月通话时长已经超过限制时长，取消拨号！",
                                                       true, Visibility.Visible, Visibility.Visible,
                                                       "确认", "关闭", true, true, "", true);
                             return;
                         }

                         // Sends Call_Number, or EarCall_Number after the earphone volume has been
                         // applied. The call screen is filled locally right away, and the device's
                         // later "ak" reports move it on.
                         if (!EarphoneCheckBoxIsChecked)
                         {
                             HidCmdSend("Call_Number", PhoneNumberText);
                         }
                         else
                         {
                             System.Windows.Application.Current.Dispatcher.Invoke(() =>
                             {
                                 mainWindow.AdjustEarphoneVolume();
                             });
                             HidCmdSend("EarCall_Number", PhoneNumberText);

                         }

                         // The name lookup is the same exact Mobile_number match used by the call
                         // reports.
                         var phonebooks = storeList.FirstOrDefault(p => p.Mobile_number == PhoneNumberText);
                         if (phonebooks != null)
                         {
                             CallingName = phonebooks.PhoneName;
                         }
                         else
                         {
                             CallingName = "未知联系人";
                         }
                         CallingNumber = PhoneNumberText;
                         CallingTimeVisibil = Visibility.Hidden;
                         CurrentViewMode = "Calling";
                         CallingStatus = "正在呼叫中...";
                         CallingStatusImage = "/Resources/images/Call/外呼账号.png";
                     }
                     catch (Exception ex)
                     {
                         Logger.Error(ex.Message);
                     }
                 }
                 );
            WindowsCallCommand2 = new RelayCommand<string>(
                (string PhoneNumber) =>
                {
                    // Sends Hang_Up directly, without the 300 ms click filter used by
                    // WindowHangUpCallCommand.
                    if (CheckUsbLink()) return;
                    HidCmdSend("Hang_Up");
                }

                );

            WindowPhoneCallCommand = new RelayCommand<string>(
                 (string PhoneNumber) =>
                 {
                     //切换至拨号界面并拨打此号码
                     MainWindowTabControlIndex = 0;
                     // Switches to the call tab, loads the number into the dial pad and runs the
                     // normal dial command, with all of its checks.
                     Logger.Warning(PhoneNumber);
                     PhoneNumberText = PhoneNumber;
                     WindowsCallCommand.Execute(PhoneNumber);
                 }
                 );

            //拨号盘按键
            NumberButton_Click = new RelayCommand<string>(
                (string key) =>
                {
                    // Appends the pressed key's text to the dial pad with no length or character
                    // check.
                    PhoneNumberText += key;
                });

            //接听来电
            AnswerPhoneCommand = new RelayCommand(
                () =>
                {
                    // Switches to the call screen before sending the answer command.
                    // EarphoneCheckBoxIsChecked picks Answer_Pone or EarAnswer_Phone.
                    CurrentViewMode = "Calling";
                    if (!EarphoneCheckBoxIsChecked)
                    {
                        HidCmdSend("Answer_Pone");
                    }
                    else
                    {
                        HidCmdSend("EarAnswer_Phone");
                    }
                });

            HangUpCommand = new RelayCommand(
                () =>
                {
                    // Changes only the view and sends nothing to the device.
                    CurrentViewMode = "DialPad";
                });

            //删除最后一位号码
            DeleteButton_Click = new RelayCommand(
                () =>
                {
                    // Removes one character. An empty buffer is left unchanged.
                    if (!string.IsNullOrEmpty(PhoneNumberText))
                    {
                        PhoneNumberText = PhoneNumberText.Substring(0, PhoneNumberText.Length - 1);
                    }
                });
            #endregion

            #region 通话记录内拨打命令
            //打开通话记录具体选项
            ListboxCallCommand = new RelayCommand<object>(
               (object param) =>
               {
                   // Selecting a history row dials its number at once through WindowsCallCommand,
                   // with all of its checks.
                   if (param is Call_historys_extend selectedCall)
                   {
                       SelectedCall = selectedCall;
                       PhoneNumberText = selectedCall.Number;

                       WindowsCallCommand.Execute(selectedCall.Number);
                   }
               });
            #endregion

            #region 自动短信界面

            MessageSendCommand = new RelayCommand<(string message, string phoneNumber)>(
                (parameter) =>
                {
                    // Takes a (message, phoneNumber) tuple. After the checks, SendSms starts on a
                    // worker thread without being awaited, and the message row is inserted before
                    // the send finishes.
                    if (CheckUsbLink()) return;
                    var (message, phoneNumber) = parameter;
                    Logger.Warning($"要发送的消息: {message}, 联系人号码: {phoneNumber}");
                    if (string.IsNullOrEmpty(message))
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先输入短信内容！",
                                                       true, Visibility.Visible, Visibility.Visible,
                                                       "确认", "关闭", true, true, "", true);
                    }
                    else if (string.IsNullOrEmpty(phoneNumber))
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "请先输入电话号码！",
                                                       true, Visibility.Visible, Visibility.Visible,
                                                       "确认", "关闭", true, true, "", true);
                    }
                    else
                    {
                        // The send result is reported later by the device's "an" report, not by
                        // this call.
                        SendSms(phoneNumber, message);
                        //插入消息至数据库
                        CommonMothod.DataMessageInsert(phoneNumber, message);
                        MessageContent = "";
                    }
                });

            //手机簿发信
            WindowPhoneMessageCommand = new RelayCommand<string>(
                (string phoneNumber) =>
                {
                    // Opens the messages tab (index 4) with the number filled in.
                    MainWindowTabControlIndex = 4;
                    MessagePhoneNumber = phoneNumber;
                });
            #endregion

            #region 录音界面
            ListboxRecordCommand = new RelayCommand<object>(
                (object param) =>
                {
                    // Selecting a recording stores it and starts playback at once.
                    if (param is Recordings_extend selectedRecording)
                    {
                        SelectedTapeItem = selectedRecording;
                        _currentFilePath = selectedRecording.FilePath;
                        MediaSource = _currentFilePath;

                        // Play returns false for a missing file. In that case a box is shown and
                        // IsPlaying stays as it was.
                        if (!_audioPlayer.Play(_currentFilePath))
                        {
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "音频文件不存在！",
                                                                                      true, Visibility.Visible, Visibility.Visible,
                                                                                      "确认", "关闭", true, true, "", true);
                        }
                        else
                            IsPlaying = true;

                    }
                });
            RecordFilePathCommand = new RelayCommand<object>(
                (object param) =>
                {
                    // Shows the file selected in Explorer through the /select argument. A missing
                    // file or a failure to start the process shows a box.
                    if (param is Recordings_extend selectedRecording)
                    {
                        SelectedTapeItem = selectedRecording;
                        try
                        {
                            // 验证文件是否存在
                            if (!string.IsNullOrEmpty(selectedRecording.FilePath) && File.Exists(selectedRecording.FilePath))
                            {
                                // 使用explorer.exe /select参数定位并选中文件
                                System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{selectedRecording.FilePath}\"");
                            }
                            else
                            {
                                Logger.Warning("文件不存在");
                                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "文件不存在",
                                                                       true, Visibility.Visible, Visibility.Visible,
                                                                       "确认", "关闭", true, true, "", true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Warning("打开文件时发生错误: " + ex.Message);
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "打开文件时发生错误: " + ex.Message,
                                                                     true, Visibility.Visible, Visibility.Visible,
                                                                     "确认", "关闭", true, true, "", true);
                        }
                    }
                });
            #endregion
            #endregion
            // Position changes refresh the length of the file (first, so a slider's maximum is
            // set before its value), the raw position and the "mm:ss / mm:ss" text.
            _audioPlayer.PositionChanged += (sender, position) =>
            {
                // TotalDuration is raised first so a bound slider gets its maximum before its
                // value.
                OnPropertyChanged(nameof(TotalDuration));
                OnPropertyChanged(nameof(CurrentPosition));
                OnPropertyChanged(nameof(FormattedPosition));
            };

            // Finished playback clears IsPlaying without calling Pause and rewinds to zero.
            _audioPlayer.PlaybackStopped += OnAudioPlaybackStopped;
            EditContactCommand = new RelayCommand<Auto_Call>(
                (Auto_Call contact) =>
                {
                    // Loads the chosen entry into the edit view model before the modal edit window
                    // opens.
                    mainWindow.editContactViewModel.initData(contact);
                    mainWindow.windowEditContact = new EditContactWindow(mainWindow)
                    {
                        Owner = mainWindow
                    };
                    mainWindow.windowEditContact.ShowDialog();
                });
            #endregion

            // Runs last because it executes query commands created earlier in this constructor.
            InitializeData();
        }

        #region 短信与音频设备
        /// <summary>
        /// 发短信
        /// </summary>
        public Task<bool> SendSms(string phoneNumber, string message)
        {
            // Runs on a worker thread and returns the overall result. Up to 140 UTF-8 bytes go as
            // one packet. Longer text is cut at character boundaries into parts of at most 140
            // bytes, sent 500 ms apart, and sending stops at the first failed part. Sixty Chinese
            // characters take 180 bytes and are sent as 138 + 42.
            return Task.Run(() =>
            {
                try
                {
                    byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(message);

                    // Short text, such as "hello" (5 bytes), is sent as a single packet.
                    if (messageBytes.Length <= 140)
                    {
                        bool sendSuccess = HidCmdSend("Sms_Send", phoneNumber, messageBytes);
                        if (!sendSuccess)
                        {
                            Logger.Error("短信发送失败");
                            return false;
                        }
                        return true;
                    }

                    int partCount = 0;
                    int position = 0;

                    // Each pass sends the bytes from position up to the next safe split point,
                    // then moves position to that point.
                    while (position < messageBytes.Length)
                    {
                        // 计算安全分割点（确保不截断UTF-8字符）
                        int splitPos = FindSafeSplitPosition(messageBytes, position, 140);
                        // The part length is the distance to the split, so a split at 138 from
                        // position 0 gives a 138-byte part.
                        int currentPartLength = splitPos - position;

                        byte[] partData = new byte[currentPartLength];
                        Array.Copy(messageBytes, position, partData, 0, currentPartLength);

                        if (!HidCmdSend("Sms_Send", phoneNumber, partData))
                        {
                            Logger.Error($"第{partCount + 1}段发送失败");
                            return false;
                        }

                        position = splitPos;
                        partCount++;

                        // 发送间隔防止粘包
                        if (position < messageBytes.Length)
                        {
                            // The pause is applied only between parts and blocks only this worker
                            // thread.
                            System.Threading.Thread.Sleep(500);
                        }
                    }

                    Logger.Info($"短信发送完成，共{partCount}段");
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error($"短信发送异常：{ex.Message}");
                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "短信发送失败",
                                                                true, Visibility.Visible, Visibility.Visible,
                                                                "确认", "关闭", true, true, "", true);
                    });
                    return false;
                }
            });
        }
        /// <summary>
        /// 初始化音频播放设备
        /// </summary>
        public void InitializeAudioDevice()
        {
            // On the first call after a connect, this binds the shared ConfirmationManager and
            // applies the saved greeting volume as a fraction when it is above zero, so 60 becomes
            // 0.6. It then logs whether the manager reports itself initialized.
            if (_playbackManager == null)
            {
                _playbackManager = ConfirmationManager.Instance;
                // 获取问候语音量
                float value = float.Parse(data["Audio"]["GreetvolumeValue"]);
                // A saved volume of 0 leaves the device volume unchanged.
                if (value > 0)
                {
                    SetGreetV(value / 100);
                }
            }

            if (_playbackManager != null && _playbackManager.IsInitialized)
            {
                Logger.Warning("音频播放设备初始化成功");
            }
            else
            {
                Logger.Warning("音频播放设备初始化失败：" + _playbackManager.InitErrorMsg);
            }
        }
        /// <summary>
        /// 设置问候语音量
        /// </summary>
        /// <param name="vlaue"></param>
        public void SetGreetV(float vlaue)
        {
            // 方式1：设置播放设备默认音量
            // 当程序播放WAV文件时（无论独占或共享模式），音量将遵循系统级设置
            if (_playbackManager.IsInitialized)
            {
                // Applies only when the manager is initialized. The value is a fraction from 0 to
                // 1.
                ConfirmationManager.Instance.SetdeviceVolumelevel(vlaue);
            }
        }
        /// <summary>
        /// USB断开后播放设备资源释放
        /// </summary>
        public void uninitAudiodevice()
        {
            // Cleans up the manager's session and clears the field, so the next
            // InitializeAudioDevice binds it again and reapplies the volume.
            if (_playbackManager != null)
            {
                _playbackManager.CleanupPreviousSession();
                Logger.Warning("音频播放设备已随USB拔除释放");
                _playbackManager = null;
            }
        }
        /// <summary>
        /// Replaces any earlier recorder with a new AudioRecorder built from the window and two
        /// device identifier strings. If it fails to initialise, it is disposed and the field stays
        /// null. The "au" and "bh" branches then skip recording through their ?. tests.
        /// </summary>
        private void UsbMonitor_OnDeviceInserted()
        {
            // 释放录音设备资源
            if (_audioRecorder != null)
            {
                _audioRecorder.Dispose();
                _audioRecorder = null;
            }
            // Any earlier recorder has been disposed at this point, so only one instance holds the
            // audio device.
            _audioRecorder = new AudioRecorder(mainWindow, "0D8C", "0016");

            // 检查设备是否已初始化
            if (_audioRecorder.IsDeviceInitialized)
            {
                Logger.Warning("音频录音设备初始化成功");
            }
            else
            {
                // The error text is read before Dispose because the object is not used after that.
                string initErrorMsg = _audioRecorder.InitErrorMsg;
                // 初始化失败，释放资源
                _audioRecorder.Dispose();
                _audioRecorder = null;
                Logger.Warning("未找到录音设备：" + initErrorMsg);
            }
        }
        /// <summary>
        /// USB断开后录音设备资源释放
        /// </summary>
        private void UsbMonitor_OnDeviceRemoved()
        {
            // 释放录音设备资源
            if (_audioRecorder != null)
            {
                // Disposes the recorder on unplug and clears the field, so a later connect creates
                // a new one.
                _audioRecorder.Dispose();
                _audioRecorder = null;
                Logger.Warning("录音设备已随USB拔除释放");
            }
        }
        /// <summary>
        /// 调用：mainWindow.mainWindowViewModel.AdjustEarphoneVolume();
        /// </summary>
        public void AdjustEarphoneVolume()
        {
            // Forwards to the window, which applies the earphone slider level.
            mainWindow.AdjustEarphoneVolume();
        }

        // 查找下一个安全的分割位置
        private int FindSafeSplitPosition(byte[] bytes, int start, int maxLength)
        {
            // 剩余字节不足maxLength时直接返回
            if (bytes.Length - start <= maxLength)
                return bytes.Length;

            // 从maxLength处向前检查UTF-8字符边界
            int split = start + maxLength;
            // 向前寻找最近3字节以内的合法起始字节
            int checkRange = Math.Max(start, split - 4); // 检查4字节范围

            // Returns the exclusive end of the next part that starts at start. If the rest fits,
            // it is the array end. Otherwise it looks back up to four bytes from start+maxLength
            // for a character start byte, and ends the part before that character if the character
            // would cross the limit. With 3-byte characters, byte 138 starts one ending at 141, so
            // 138 is returned.
            for (int i = split - 1; i >= checkRange; i--)
            {
                if (IsUtf8CharStartByte(bytes[i]))
                {
                    // 检查当前字符是否能完整放入140字节
                    int charLength = GetUtf8CharLength(bytes[i]);
                    // A character that ends exactly at the limit fits, so the full maxLength is
                    // used. Otherwise the part ends just before that character's first byte.
                    if (i + charLength <= split) // 严格保证≤140
                        return split;            // 正常分割
                    else
                        return i; // 当前字符截断，回退
                }
            }
            // 未找到安全点时降级为按字节分割
            return split - 1;
        }
        // 检查是否是UTF-8字符的起始字节
        private bool IsUtf8CharStartByte(byte b)
        {
            // Any byte not of the form 10xxxxxx counts as a start, so ASCII bytes count too. 0xE0
            // & 0xC0 is 0xC0, a start, while 0x80 & 0xC0 is 0x80, a continuation.
            return (b & 0xC0) != 0x80;  // 不是后续字节（10xxxxxx）
        }
        //根据UTF-8获取字符长度
        private int GetUtf8CharLength(byte firstByte)
        {
            // Reads the length from the leading bits: 0xxxxxxx gives 1, 110xxxxx 2, 1110xxxx 3 and
            // 11110xxx 4. Any other pattern counts as 1.
            if ((firstByte & 0x80) == 0) return 1;
            else if ((firstByte & 0xE0) == 0xC0) return 2;
            else if ((firstByte & 0xF0) == 0xE0) return 3;
            else if ((firstByte & 0xF8) == 0xF0) return 4;
            else return 1; // 无效UTF-8字符，按单字节处理
        }
        #endregion

        #region 界面初始状态
        /// <summary>
        /// Brush for the disconnected state, used at startup and in usb_close. SetUsbColor replaces
        /// it after the "aa" handshake.
        /// </summary>
        public void InitUsbColor()
        {
            ButtonUSBColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#81858b"));
        }
        /// <summary>
        /// Called on the UI dispatcher from the "aa" follow-up, together with the connected text.
        /// </summary>
        public void SetUsbColor()
        {
            ButtonUSBColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#33c05c"));
        }
        /// <summary>
        /// Placeholder text for the auto-dial panel at startup. It sets both AuCallStatusInfo and
        /// AuCallstatusInfo, which are separate properties.
        /// </summary>
        private void InitAuCallInfo()
        {
            AuCallStatusInfo = "未处于自动拨打流程";
            AuCallNameInfo = "空";
            AuCallNumberInfo = "空";
            AuCallstatusInfo = "空";
            AuCallProgressInfo = "空";
        }
        #endregion
    }
}
