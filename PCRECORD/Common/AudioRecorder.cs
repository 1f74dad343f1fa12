/*
 * Records calls over WASAPI from the capture endpoint whose connected USB device path contains a
 * given VID and PID, writing each call to its own WAV file. The constructor looks up the endpoint
 * once; if it is missing, IsDeviceInitialized stays false and StartRecording refuses.
 * StartRecording builds a recorder and a WaveFileWriter whose DataAvailable handler writes every
 * buffer, and StopRecording disposes them in that order. OnRecordingStopped only reports errors to
 * the main window. FindDevice is shared with ConfirmationManager, which uses it for the render
 * endpoint.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.IO;
using System.Windows;

namespace PCRECORD.Common
{
    /// <summary>
    /// 通话录音：用WASAPI从话机的USB声卡（按VID/PID找到的采集端点）录音，每通电话一个WAV文件。
    /// </summary>
    public class AudioRecorder : IDisposable
    {
        /// <summary>
        /// 录音保存文件夹，默认 文档\Audio_Recordings，config.ini或浏览按钮可改。
        /// </summary>
        public static string RecordingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Audio_Recordings");

        /// <summary>
        /// Changed only by StartRecording and StopRecording; a capture that stops by itself with an
        /// error leaves it as it was.
        /// </summary>
        public bool _isRecording;
        public bool IsDeviceInitialized { get; private set; }
        public string InitErrorMsg { get; private set; }

        private readonly MainWindow _mainWindow;
        private MMDevice _device;
        private WasapiRecorder _recorder;
        private WaveFileWriter _writer;
        private string _filePath;
        private string _fileName;

        public AudioRecorder(MainWindow mainWindow, string vid, string pid)
        {
            _mainWindow = mainWindow;
            try
            {
                _device = FindDevice(DataFlow.Capture, vid, pid);
                IsDeviceInitialized = _device != null;
                // A failed lookup leaves IsDeviceInitialized false and InitErrorMsg set; an
                // exception during the lookup sets only InitErrorMsg.
                if (_device == null) InitErrorMsg = $"未找到 VID_{vid} PID_{pid} 的录音设备";
            }
            catch (Exception ex)
            {
                InitErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// 找出所连USB设备路径含VID/PID的活动端点，找不到返回null。
        /// </summary>
        internal static MMDevice FindDevice(DataFlow flow, string vid, string pid)
        {
            using var enumerator = new MMDeviceEnumerator();
            // Only active endpoints are searched, and the first one whose connector ID holds both
            // IDs is returned.
            foreach (MMDevice device in enumerator.EnumerateAudioEndPoints(flow, DeviceState.Active))
            {
                string id = "";
                try
                {
                    // 端点ID本身不含VID/PID，连接器另一端（声卡）的设备路径才有，如 \\?\usb#vid_0d8c&pid_0016...
                    id = device.DeviceTopology.GetConnector(0).ConnectedToDeviceId ?? "";
                }
                catch (Exception) { } // 虚拟设备没有连接器
                // Both substrings must appear, in any letter case; for example, vid 0D8C matches a
                // path containing vid_0d8c. An endpoint without a connector keeps an empty id and
                // never matches.
                if (id.IndexOf("VID_" + vid, StringComparison.OrdinalIgnoreCase) >= 0 && id.IndexOf("PID_" + pid, StringComparison.OrdinalIgnoreCase) >= 0)
                    return device;
                // Endpoints that do not match are released here; the caller owns and later
                // disposes the one that is returned.
                device.Dispose();
            }
            return null;
        }

        /// <summary>
        /// 开始录音到 RecordingsFolder\号码_时间.wav，失败返回false。
        /// </summary>
        public bool StartRecording(string phoneNumber)
        {
            if (!IsDeviceInitialized) return false;
            try
            {
                Directory.CreateDirectory(RecordingsFolder);
                // The yyyyMMddHHmmss stamp resolves to the second, so two starts for the same
                // number within one second get the same path.
                _fileName = $"{phoneNumber}_{DateTime.Now:yyyyMMddHHmmss}.wav";
                _filePath = Path.Combine(RecordingsFolder, _fileName);
                _recorder = new WasapiRecorderBuilder().WithDevice(_device).Build();
                // The handler captures this local, so it keeps writing to this writer even after
                // _writer is cleared.
                var writer = _writer = new WaveFileWriter(_filePath, _recorder.WaveFormat);
                _recorder.DataAvailable += (buffer, flags, devicePosition, qpcPosition) => writer.Write(buffer);
                _recorder.RecordingStopped += OnRecordingStopped;
                _recorder.StartRecording();
                _isRecording = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("开始录音失败：" + ex.Message);
                // Releases whatever was built before the failure, for example the recorder when
                // the WAV file could not be created.
                StopRecording();
                return false;
            }
        }

        /// <summary>
        /// 录音中途出错（如声卡被拔出）时提示，已录部分在StopRecording时保存。
        /// </summary>
        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            // A normal stop from StopRecording carries no exception and needs no notice.
            if (e.Exception == null) return;
            Logger.Error("录音中断：" + e.Exception.Message);
            // The event may arrive off the UI thread, so the message box is posted to the main
            // window's dispatcher.
            _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                _mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "录音中断，请检查声卡！",
                                                        true, Visibility.Visible, Visibility.Visible,
                                                        "确认", "关闭", true, true, "", true);
            }));
        }

        /// <summary>
        /// Both values are null before the first StartRecording.
        /// </summary>
        public (string filepath, string filename) GetPathAndName() => (_filePath, _fileName);

        /// <summary>
        /// 已写入文件的录音时长。
        /// </summary>
        public TimeSpan GetCurrentRecordingDuration() => _writer?.TotalTime ?? TimeSpan.Zero;

        public void StopRecording()
        {
            _isRecording = false;
            // Dispose等采集线程结束，之后才能关闭WAV文件
            _recorder?.Dispose();
            _recorder = null;
            // Disposing the WaveFileWriter writes the final data length into the WAV header; until
            // then the file is not a complete WAV.
            _writer?.Dispose();
            _writer = null;
        }

        public void Dispose()
        {
            // Stops any recording first, so the file is closed before the endpoint is released.
            StopRecording();
            _device?.Dispose();
            _device = null;
        }
    }
}
