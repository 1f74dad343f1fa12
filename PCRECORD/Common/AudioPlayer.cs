/*
 * Plays a recording on the default output device through WaveOut and starts a 200 ms
 * DispatcherTimer that reports the position while playing. Play opens the file and the device.
 * Pause and the end of playback both go through Close, which stores the last position and total
 * length and releases the file. Once nothing is open, TotalTime and CurrentPosition fall back to
 * those stored values. _path is kept after Close, so a later Play of the same path resumes from
 * the stored position.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Windows.Threading;

namespace PCRECORD.Common
{
    /// <summary>
    /// 录音回放：在默认输出设备上播放录音文件，播放中定时报告位置，播完发PlaybackStopped。
    /// 在UI线程创建和调用，事件也在UI线程发出。暂停或播完即关闭文件，文件可被删除。
    /// </summary>
    public class AudioPlayer
    {
        private WaveOut _output;
        private AudioFileReader _reader;
        private string _path;
        private TimeSpan _position; // 文件关闭时记下的位置和总长
        private TimeSpan _total;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };

        public event EventHandler<TimeSpan> PositionChanged;
        public event EventHandler PlaybackStopped;

        public AudioPlayer()
        {
            // Ticks only between Play and Close, because Close stops the timer.
            _timer.Tick += (s, e) => PositionChanged?.Invoke(this, CurrentPosition);
        }

        public TimeSpan TotalTime => _reader?.TotalTime ?? _total;

        public TimeSpan CurrentPosition
        {
            get => _reader?.CurrentTime ?? _position;
            set
            {
                // Before any file has been played there is nothing to seek, so the value is
                // dropped and no event is raised.
                if (_path == null) return;
                if (_reader != null) _reader.CurrentTime = value;
                else _position = value;
                PositionChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// 同一文件暂停后从原位置继续，换文件则从头播放；文件不存在返回false。
        /// </summary>
        public bool Play(string path)
        {
            if (!File.Exists(path)) return false;
            // The same path with the device still open keeps the open reader and its position and
            // only calls Play again.
            if (path != _path || _output == null)
            {
                // Worked out before Close, because Close overwrites _position with the open
                // reader's time. A different path starts at zero, and the same path after Pause
                // starts at the stored position.
                TimeSpan start = path == _path ? _position : TimeSpan.Zero;
                Close();
                _reader = new AudioFileReader(path) { CurrentTime = start };
                _output = new WaveOut();
                _output.PlaybackStopped += OnPlaybackStopped;
                _output.Init(_reader);
                _path = path;
            }
            _output.Play();
            _timer.Start();
            return true;
        }

        public void Pause()
        {
            Close();
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (sender != _output) return; // 已换掉的旧播放器
            Close();
            if (e.Exception != null) Logger.Error("录音播放出错：" + e.Exception.Message);
            PlaybackStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 关闭设备和文件，记下位置和总长；同一文件再播时从记下的位置继续。
        /// </summary>
        private void Close()
        {
            if (_reader != null)
            {
                _position = _reader.CurrentTime;
                _total = _reader.TotalTime;
            }
            _timer.Stop();
            if (_output != null)
            {
                // Unsubscribing before Dispose means any stop event raised while disposing this
                // device is not handled as the end of playback.
                _output.PlaybackStopped -= OnPlaybackStopped;
                _output.Dispose();
                _output = null;
            }
            _reader?.Dispose();
            _reader = null;
        }
    }
}
