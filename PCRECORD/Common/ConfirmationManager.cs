/*
 * Plays a greeting file to the render endpoint of the USB sound card with a fixed VID and PID, and
 * shows a small topmost window offering to stop it. One session at a time is held in _player,
 * _reader, _window and _onComplete. CloseConfirmation tears down whatever is held and invokes the
 * stored callback once, whether it is reached from the button, from the end of playback or from a
 * new ShowConfirmation. Instance replaces the singleton while the endpoint is not found, so access
 * after CleanupPreviousSession retries the lookup.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PCRECORD.Common
{
    /// <summary>
    /// 问候语：把问候语文件播放到话机USB声卡的播放端点，同时弹出小窗口询问是否结束播放转人工。
    /// 播放完或被停止时调用onComplete。ShowConfirmation/CloseConfirmation在UI线程调用。
    /// </summary>
    public class ConfirmationManager
    {
        private static ConfirmationManager _instance;
        /// <summary>
        /// 单例；播放端点还没找到（或USB拔出后）再取时重新查找。
        /// </summary>
        public static ConfirmationManager Instance
        {
            get
            {
                // A failed lookup is retried on each access, for example after the card is plugged
                // back in; the new instance starts with no session.
                if (_instance == null || !_instance.IsInitialized)
                    _instance = new ConfirmationManager();
                return _instance;
            }
        }

        public bool IsInitialized { get; private set; }
        public string InitErrorMsg { get; private set; }

        private MMDevice _device;
        private WasapiPlayer _player;
        private AudioFileReader _reader;
        private Window _window;
        private Action _onComplete;

        private ConfirmationManager()
        {
            try
            {
                _device = AudioRecorder.FindDevice(DataFlow.Render, "0D8C", "0016");
                IsInitialized = _device != null;
                if (_device == null) InitErrorMsg = "未找到 VID_0D8C PID_0016 的播放设备";
            }
            catch (Exception ex)
            {
                InitErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// 播放问候语并显示确认窗口；点按钮则停止播放。播放失败时直接调用onComplete。
        /// </summary>
        public void ShowConfirmation(string mediaSource, string confirmMessage, Action onComplete)
        {
            // Ends any earlier session first, which runs that session's onComplete before the new
            // one is stored.
            CloseConfirmation();
            _onComplete = onComplete;
            try
            {
                // Throwing sends the missing-device case into the same catch, so onComplete still
                // runs.
                if (!IsInitialized) throw new InvalidOperationException(InitErrorMsg);
                _reader = new AudioFileReader(mediaSource);
                _player = new WasapiPlayerBuilder().WithDevice(_device).Build();
                _player.PlaybackStopped += OnPlaybackStopped;
                _player.Init(_reader);
                _player.Play();
            }
            catch (Exception ex)
            {
                Logger.Error("问候语播放失败：" + ex.Message);
                // Because _onComplete is already set, this calls it at once, and no window is
                // shown.
                CloseConfirmation();
                return;
            }

            var button = new Button { Content = "结束播放，人工介入", Margin = new Thickness(0, 16, 0, 0), Padding = new Thickness(16, 4, 16, 4), HorizontalAlignment = HorizontalAlignment.Center };
            // Ending early through the button still runs onComplete through CloseConfirmation.
            button.Click += (s, e) => CloseConfirmation();
            var panel = new StackPanel { Margin = new Thickness(24) };
            panel.Children.Add(new TextBlock { Text = confirmMessage, TextWrapping = TextWrapping.Wrap, MaxWidth = 320 });
            panel.Children.Add(button);
            _window = new Window
            {
                Title = "问候语",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                Topmost = true
            };
            // 直接关窗口只是不介入，问候语继续播完
            _window.Closed += (s, e) => { if (_window == s) _window = null; };
            _window.Show();
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (sender != _player) return; // 已结束的旧会话
            if (e.Exception != null) Logger.Error("问候语播放中断：" + e.Exception.Message);
            // Reached when the greeting ends by itself or fails; it closes the window and runs
            // onComplete.
            CloseConfirmation();
        }

        /// <summary>
        /// 停止播放、关闭窗口，有会话时调用其onComplete；没有会话时什么也不做。
        /// </summary>
        public void CloseConfirmation()
        {
            if (_player != null)
            {
                // Unsubscribing first keeps the stop caused by Dispose from re-entering
                // OnPlaybackStopped.
                _player.PlaybackStopped -= OnPlaybackStopped;
                _player.Dispose();
                _player = null;
            }
            _reader?.Dispose();
            _reader = null;
            // The fields are cleared before Close and Invoke, so the Closed handler and any
            // re-entrant call from the callback find no session and do nothing.
            var window = _window;
            _window = null;
            window?.Close();
            var onComplete = _onComplete;
            _onComplete = null;
            onComplete?.Invoke();
        }

        /// <summary>
        /// 设置话机播放端点的系统音量，level 0–1。
        /// </summary>
        public void SetdeviceVolumelevel(float level)
        {
            try
            {
                // The scalar runs from 0.0 to 1.0. If no endpoint was found, _device is null and
                // the resulting exception is only logged.
                _device.AudioEndpointVolume.MasterVolumeLevelScalar = level;
            }
            catch (Exception ex)
            {
                Logger.Error("设置问候语音量失败：" + ex.Message);
            }
        }

        /// <summary>
        /// USB拔出时：结束当前会话并释放端点，下次取Instance重新查找设备。
        /// </summary>
        public void CleanupPreviousSession()
        {
            // Invoke runs the teardown synchronously on the UI thread, so the player is released
            // before the endpoint is disposed.
            Application.Current.Dispatcher.Invoke(CloseConfirmation);
            _device?.Dispose();
            _device = null;
            // Makes the next access to Instance build a new manager and search again.
            IsInitialized = false;
        }
    }
}
