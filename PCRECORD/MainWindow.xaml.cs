/*
 * Runs the main window's code-behind: it builds the view models, most of which share this window
 * and the main view model, and binds the main view model as DataContext. Button clicks are
 * forwarded to that view model's commands. On load it picks the default communications capture
 * device, and whether one was found decides if the volume labels and setters do anything. Once the
 * window handle exists it registers for USB device-interface notifications and hooks the message
 * loop, so a device whose name matches one VID/PID pair opens or closes the USB link when it
 * arrives or leaves. It also logs sleep and resume, applies hover styling and runs an update
 * check.
 */
using AutoUpdaterDotNET;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using PCRECORD.Common;
using PCRECORD.Models.CustomParameters;
using PCRECORD.ViewModels;
using PCRECORD.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCRECORD
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public PCRECORD.Common.WindowMessageBoxNotifyWithTheme windowMessageBoxNotifyWithTheme;

        public PCRECORD.ViewModels.MainWindowViewModel mainWindowViewModel;

        public PCRECORD.ViewModels.WindowThemeViewModel windowThemeViewModel;

        public PCRECORD.ViewModels.WindowWorkOrderAddViewModel windowWorkOrderAddViewModel;

        public PCRECORD.ViewModels.WindowAuImportViewModel windowAuImportViewModel;

        public PCRECORD.ViewModels.EditContactViewModel editContactViewModel;

        public PCRECORD.Views.WindowTheme windowTheme;

        public PCRECORD.Views.WindowWorkOrderAdd windowWorkOrderAdd;

        public PCRECORD.Views.WindowAuImport windowAuImport;

        public PCRECORD.Views.EditContactWindow windowEditContact;

        /// <summary>
        /// Created with the window, so these parameter objects exist before any view model
        /// constructed in the constructor can reach them through the window.
        /// </summary>
        public PCRECORD.Models.CustomParameters.SystemParameters systemParameters = new PCRECORD.Models.CustomParameters.SystemParameters();

        public PCRECORD.Models.CustomParameters.WindowThemeParameters windowThemeParameters = new PCRECORD.Models.CustomParameters.WindowThemeParameters();

        public PCRECORD.Models.CustomParameters.phoneBook phoneBook = new PCRECORD.Models.CustomParameters.phoneBook();

        /// <summary>
        /// Created in MainWindow_Loaded, not here, and must exist before LoadBuiltInAudioDevice
        /// runs.
        /// </summary>
        private MMDeviceEnumerator enumerator;
        private List<MMDevice> audioDevices = new List<MMDevice>();
        /// <summary>
        /// Stays null until MainWindow_Loaded finds a capture device; every slider handler and
        /// Adjust method checks it and does nothing while it is null.
        /// </summary>
        public MMDevice currentDevice = null;

        // USB设备接口类GUID(通用USB设备GUID)
        private static readonly Guid USB_DEVICE_GUID = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        // USB变动常量
        private const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// Arrival and removal are the only two wParam values WndProc reacts to; every other
        /// device-change event falls through the switch.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;

        // 设备广播结构
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            /// <summary>
            /// Must hold the full marshalled size of this struct, which OnSourceInitialized
            /// computes with Marshal.SizeOf.
            /// </summary>
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;

            /// <summary>
            /// A fixed 256-character buffer gives the struct a constant marshalled size and lets
            /// PtrToStructure read the device path inline from the broadcast.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string dbcc_name;
        }

        // 普通结构体用于读取广播头
        private struct DEV_BROADCAST_HDR
        {
            /// <summary>
            /// Holds only the leading fields that every broadcast starts with, so it can be read
            /// before the broadcast's actual type is known.
            /// </summary>
            public int dbch_size;
            public int dbch_devicetype;
            public int dbch_reserved;
        }

        // 注册函数声明
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr RegisterDeviceNotification(
            IntPtr hRecipient,
            IntPtr notificationFilter,
            int flags);

        /// <summary>
        /// Order matters: the notifier and the main view model are built first because the later
        /// view models take the main view model or its storeList. DataContext is assigned last,
        /// once every view model exists.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            windowMessageBoxNotifyWithTheme = new PCRECORD.Common.WindowMessageBoxNotifyWithTheme(this);
            mainWindowViewModel = new PCRECORD.ViewModels.MainWindowViewModel(this);
            windowWorkOrderAddViewModel = new PCRECORD.ViewModels.WindowWorkOrderAddViewModel(this, mainWindowViewModel.storeList);
            windowAuImportViewModel = new PCRECORD.ViewModels.WindowAuImportViewModel(this, mainWindowViewModel);
            editContactViewModel = new PCRECORD.ViewModels.EditContactViewModel(this, mainWindowViewModel);
            windowThemeViewModel = new PCRECORD.ViewModels.WindowThemeViewModel(this);
            SystemThemeSkin.InitSystemSkinColor(this);
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
            // PowerModeChanged is a static event, so it is removed again in MainWindow_Closing.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            this.DataContext = mainWindowViewModel;
        }

        /// <summary>
        /// Only Suspend and Resume are logged; other power modes are ignored. The Dispatcher.Invoke
        /// calls run the logging on the window's UI thread.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    this.Dispatcher.Invoke(() =>
                    {
                        Logger.Warning("系统进入睡眠");
                    });
                    break;
                case PowerModes.Resume:
                    this.Dispatcher.Invoke(() =>
                    {
                        Logger.Warning("系统从睡眠恢复");
                    });
                    break;
            }
        }

        /// <summary>
        /// Runs after the constructor and after OnSourceInitialized. The capture device is chosen
        /// before LoadedCommand runs, so currentDevice is already set when that command executes.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            enumerator = new MMDeviceEnumerator();
            // 加载并显示内置麦克风设备
            LoadBuiltInAudioDevice();
            // 启动时与话机握手
            mainWindowViewModel.LoadedCommand.Execute(null);
        }

        // 发送短信：命令参数是元组，XAML无法构造
        private void MessageSend_Click(object sender, RoutedEventArgs e)
        {
            // The command receives one tuple of (content, phone number) read from the view model
            // at click time.
            mainWindowViewModel.MessageSendCommand.Execute((mainWindowViewModel.MessageContent, mainWindowViewModel.MessagePhoneNumber));
        }

        /// <summary>
        /// Only the label changes here; the device volume itself is set by AdjustHandlVolume. The
        /// cast truncates, so a slider value of 42.7 shows as "42%".
        /// </summary>
        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (currentDevice != null)
            {
                HandlevolumeText.Text = $"{(int)HandlevolumeSlider.Value}%";
            }
        }

        /// <summary>
        /// Same pattern as the handset slider: the text updates only while a capture device is
        /// known, and the value is truncated to a whole percent.
        /// </summary>
        private void Speaker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (currentDevice != null)
            {
                SpeakervolumeText.Text = $"{(int)SpeakervolumeSlider.Value}%";
            }
        }

        /// <summary>
        /// Updates only the earphone label, with the same null check on currentDevice and the same
        /// truncation.
        /// </summary>
        private void earphone_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (currentDevice != null)
            {
                earphonervolumeText.Text = $"{(int)EarphonevolumeSlider.Value}%";
            }
        }

        /// <summary>
        /// The label follows the slider; the greeting level is applied separately by
        /// AdjustGreetVolume.
        /// </summary>
        private void Greet_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (currentDevice != null)
            {
                GreetvolumeText.Text = $"{(int)GreetvolumeSlider.Value}%";
            }
        }

        /// <summary>
        /// Converts the 0–100 slider value to the 0.0–1.0 scalar the endpoint expects, so 75
        /// becomes 0.75.
        /// </summary>
        public void AdjustHandlVolume()
        {
            if (currentDevice != null)
            {
                currentDevice.AudioEndpointVolume.MasterVolumeLevelScalar = (float)(HandlevolumeSlider.Value / 100.0);
            }
        }

        /// <summary>
        /// Writes the same master volume of the same capture device as AdjustHandlVolume and
        /// AdjustEarphoneVolume, so whichever Adjust method runs last sets the level.
        /// </summary>
        public void AdjustSpeakerVolume()
        {
            if (currentDevice != null)
            {
                currentDevice.AudioEndpointVolume.MasterVolumeLevelScalar = (float)(SpeakervolumeSlider.Value / 100.0);
            }
        }

        public void AdjustEarphoneVolume()
        {
            if (currentDevice != null)
            {
                currentDevice.AudioEndpointVolume.MasterVolumeLevelScalar = (float)(EarphonevolumeSlider.Value / 100.0);
            }
        }

        /// <summary>
        /// Does not touch the endpoint. It hands the 0.0–1.0 value to the view model's SetGreetV,
        /// but only when a capture device is known.
        /// </summary>
        public void AdjustGreetVolume()
        {
            if (currentDevice != null)
            {
                this.mainWindowViewModel.SetGreetV((float)(GreetvolumeSlider.Value / 100.0));
            }
        }

        /// <summary>
        /// With no active capture devices, currentDevice keeps its null value, the label shows the
        /// not-found text, and all volume handlers stay inactive.
        /// </summary>
        private void LoadBuiltInAudioDevice()
        {
            // 枚举所有录音设备
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);

            // 有录音设备时取默认通信录音设备
            if (devices.Count > 0) {
                // The default endpoint for the Communications role is taken, not simply the first
                // enumerated device.
                currentDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications);
            }

            // 显示当前设备
            if (currentDevice != null)
            {
                deviceTextBlock.Text = currentDevice.FriendlyName;
            }
            else
            {
                deviceTextBlock.Text = "未找到麦克风设备";
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero and leaves handled false, so every message, including device
        /// changes, continues on to normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                int eventType = (int)wParam;
                switch (eventType)
                {
                    case DBT_DEVICEARRIVAL:
                    case DBT_DEVICEREMOVECOMPLETE:
                        // The common header is read first because lParam may point to a shorter
                        // broadcast of another type. The full interface struct is read only after
                        // the type check passes.
                        var hdr = Marshal.PtrToStructure<DEV_BROADCAST_HDR>(lParam);
                        if (hdr.dbch_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
                        {
                            DEV_BROADCAST_DEVICEINTERFACE broadcastDevice = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                            // dbcc_name carries the device path that MatchVIDAndPID parses.
                            // Devices that do not match are ignored.
                            if (MatchVIDAndPID(broadcastDevice.dbcc_name))
                            {
                                if (eventType == DBT_DEVICEARRIVAL)
                                {
                                    // ✅ 改用异步方式延迟初始化，给设备足够时间进入稳定状态
                                    Dispatcher.BeginInvoke(new Action(async () =>
                                    {
                                        try
                                        {
                                            Logger.Warning("USB 插入");
                                            await mainWindowViewModel.usb_openAsync();
                                        }
                                        catch (Exception ex)
                                        {
                                            // 可选：捕获异常，避免程序卡死
                                            Logger.Warning("USB 打开失败: " + ex.Message);
                                        }
                                    }), System.Windows.Threading.DispatcherPriority.Background);
                                }
                                else
                                {
                                    // Removal closes the link synchronously on the message-loop
                                    // thread. Arrival, by contrast, is queued at Background
                                    // priority and awaited, and any exception from it is logged
                                    // instead of being allowed to escape.
                                    mainWindowViewModel.usb_close();
                                }
                            }
                        }
                        break;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Matching is case-sensitive and expects a non-null string. The VID runs from "VID_" to
        /// the next "&amp;", and the PID runs from "PID_" to the next "#" or to the end of the
        /// string. For example, "USB#VID_0D8C&amp;PID_0016#x" yields "0D8C" and "0016" and returns
        /// true.
        /// </summary>
        public bool MatchVIDAndPID(string input)
        {
            int vidIndex = input.IndexOf("VID_");
            if (vidIndex == -1) return false;
            int vidStart = vidIndex + 4;
            int vidEnd = input.IndexOf("&", vidStart);
            // A "VID_" without a following "&" is treated as no match rather than being read to
            // the end of the string.
            if (vidEnd == -1) return false;
            string vidPart = input.Substring(vidStart, vidEnd - vidStart);

            int pidIndex = input.IndexOf("PID_");
            if (pidIndex == -1) return false;
            int pidStart = pidIndex + 4;
            int pidEnd = input.IndexOf("#", pidStart);
            if (pidEnd == -1) pidEnd = input.Length;
            string pidPart = input.Substring(pidStart, pidEnd - pidStart);

            return (vidPart == "0D8C" && pidPart == "0016");
        }

        /// <summary>
        /// Registration is done here because the HwndSource and its handle only exist once the
        /// source has been initialized.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hwndSource = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            // Without an HwndSource there is no handle, so no device notifications are registered
            // and no hook is added.
            if (hwndSource == null) return;

            // 注册设备通知
            DEV_BROADCAST_DEVICEINTERFACE notificationFilter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE)),
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = USB_DEVICE_GUID // ✅ 使用指定的GUID过滤通知
            };

            // The filter is copied into unmanaged memory sized by dbcc_size and released right
            // after the registration call returns.
            IntPtr notificationFilterPtr = Marshal.AllocHGlobal(notificationFilter.dbcc_size);
            Marshal.StructureToPtr(notificationFilter, notificationFilterPtr, false);

            IntPtr ret = RegisterDeviceNotification(hwndSource.Handle, notificationFilterPtr, 0 /* DEVICE_NOTIFY_WINDOW_HANDLE */);
            // On failure, only the Win32 error code is shown. The hook is still added, but device
            // messages filtered by this registration will not arrive.
            if (ret == IntPtr.Zero)
            {
                // ✅ 提示错误代码，便于调试
                int err = Marshal.GetLastWin32Error();
                MessageBox.Show($"注册失败，错误代码: {err}");
            }
            Marshal.FreeHGlobal(notificationFilterPtr);
            hwndSource.AddHook(WndProc);
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Expander_SystemAbout_Expanded(object sender, RoutedEventArgs e)
        {
            // Keeps the About expander open whenever its Expanded event fires.
            Expander_SystemAbout.IsExpanded = true;
        }

        private void Button_SystemSet_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterYellow((Button)sender);
        }

        private void Button_SystemBar_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterBarw((Button)sender);
        }

        private void Button_SystemSet_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseLeaveGray((Button)sender);
        }

        private void Button_Expander_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ExpanderMouseEnterYellow((Expander)sender);
        }

        private void Button_Expander_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ExpanderMouseLeaveGray((Expander)sender);
        }

        private void Expander_SystemSet_MouseEnter(object sender, MouseEventArgs e)
        {
            // Relies on the expander's Header being a Grid whose first child is an Image and whose
            // second child is a TextBlock; any other layout throws InvalidCastException here and
            // in the matching handlers below.
            MouseEnterLeave.SystemMenuMouseEnter((Image)((Grid)((Expander)sender).Header).Children[0], (TextBlock)((Grid)((Expander)sender).Header).Children[1]);
        }

        private void Expander_SystemSet_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.SystemMenuMouseLeave((Image)((Grid)((Expander)sender).Header).Children[0], (TextBlock)((Grid)((Expander)sender).Header).Children[1]);
        }

        private void Expander_DataReport_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.SystemMenuMouseEnter((Image)((Grid)((Expander)sender).Header).Children[0], (TextBlock)((Grid)((Expander)sender).Header).Children[1]);
        }

        private void Button_DataReport_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterLightGray((Button)sender);
        }

        private void Button_DataReport_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseLeave((Button)sender);
        }

        private void Expander_DataReport_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.SystemMenuMouseLeave((Image)((Grid)((Expander)sender).Header).Children[0], (TextBlock)((Grid)((Expander)sender).Header).Children[1]);
        }

        private void Expander_SystemAbout_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.SystemMenuMouseEnter((Image)((Grid)((Expander)sender).Header).Children[0], (TextBlock)((Grid)((Expander)sender).Header).Children[1]);
        }

        private void Expander_SystemAbout_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.SystemMenuMouseLeave((Image)((Grid)((Expander)sender).Header).Children[0], (TextBlock)((Grid)((Expander)sender).Header).Children[1]);
        }

        private void Button_SystemAbout_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterLightGray((Button)sender);
        }

        private void Button_SystemAbout_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseLeave((Button)sender);
        }

        private void Button_Min_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterLightGray((Button)sender);
        }

        private void Button_Min_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseLeave((Button)sender);
        }

        private void Button_Close_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterFirebrick((Button)sender);
        }

        private void Button_Close_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseLeave((Button)sender);
        }

        private void Button_Max_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterLightGray((Button)sender);
        }

        private void Button_Max_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseLeave((Button)sender);
        }

        private void Button_Normal_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseEnterLightGray((Button)sender);
        }

        private void Button_Normal_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseEnterLeave.ButtonMouseLeave((Button)sender);
        }

        private void StackPanel_MessageBoxNotify_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each time the notification panel grows, the viewer scrolls to the bottom so the
            // newest message stays in view.
            ScrollViewer_MessageBoxNotify.ScrollToEnd();
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unsubscribing from the static event keeps SystemEvents from holding this window
            // alive. The logger is then shut down as the window closes.
            SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            Logger.Shutdown();
        }

        private void System_Update_Click(object sender, RoutedEventArgs e)
        {
            // ✅ 在程序目录下存储 Updates 文件夹
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Downloads go into an "Updates" folder under the application directory, which is
            // created if it is missing.
            AutoUpdater.DownloadPath = Path.Combine(baseDir, "Updates");

            // 确保文件夹存在
            if (!Directory.Exists(AutoUpdater.DownloadPath))
            {
                Directory.CreateDirectory(AutoUpdater.DownloadPath);
            }

            // This hard-coded value is the version the update check compares against, whatever the
            // assembly's own version is.
            AutoUpdater.InstalledVersion = new Version("2.0.2.9");
            AutoUpdater.ReportErrors = true;
            AutoUpdater.Mandatory = true;

            // Subscribed before Start so the result is not missed. The handler removes itself, so
            // repeated clicks do not pile up handlers once a check completes.
            AutoUpdater.CheckForUpdateEvent += AutoUpdater_CheckForUpdateCompleted;
            try
            {
                AutoUpdater.Start("http://203.0.113.10:8001/Update/update.xml");
            }
            catch (Exception ex)
            {
                // The relative path resolves against the current working directory, not
                // necessarily the application directory.
                File.AppendAllText("update_log.txt",
                    $"[{DateTime.Now}] Error: {ex.Message}\n");
            }
        }

        /// <summary>
        /// There are three outcomes: an error is appended to the log file, no update shows an
        /// information box, or an available update asks the user before downloading.
        /// </summary>
        private void AutoUpdater_CheckForUpdateCompleted(UpdateInfoEventArgs e)
        {
            AutoUpdater.CheckForUpdateEvent -= AutoUpdater_CheckForUpdateCompleted;

            if (e.Error != null)
            {
                File.AppendAllText("update_log.txt",
                    $"[{DateTime.Now}] Check update error: {e.Error.Message}\n");
            }
            else if (!e.IsUpdateAvailable)
            {
                MessageBox.Show("当前已是最新版本，无需更新。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBoxResult result = MessageBox.Show(
                    "发现新版本" + e.CurrentVersion + "是否更新？",
                    string.Format("V{0}", e.InstalledVersion),
                    MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    if (AutoUpdater.DownloadUpdate(e))
                    {
                        // Environment.Exit ends the process at once, so MainWindow_Closing and its
                        // Logger.Shutdown do not run on this path.
                        Environment.Exit(0);
                    }
                }
            }
        }
    }
}
