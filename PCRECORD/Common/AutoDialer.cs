/*
 * Works through a list of Auto_Call entries one at a time. Each number goes to the main window
 * view model as a HID dial command, and the next one waits for that view model's HangupReceived
 * event. StartDialing subscribes to that event and awaits DialingLoop, and OnHangupReceived sets
 * the shared ManualResetEventSlim that WaitForHangupOrCancel blocks on. Pause and Resume flip a
 * flag the loop polls, and Stop cancels the token. After each hangup the text from SetNotes is
 * added to the finished entry and saved, and Dispose unsubscribes when the run stops or completes.
 */
using HandyControl.Controls;
using Models.DModels;
using PCRECORD.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PCRECORD.Common
{
    public class AutoDialer
    {
        private ManualResetEventSlim _hangupEvent;
        private CancellationTokenSource _cancellationTokenSource; // 添加取消令牌
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Read only at the top of each pass, so a pause during a call or a hangup wait takes
        /// effect once that number is done.
        /// </summary>
        public bool IsPaused { get; private set; }
        public bool IsCalling = false;

        public int DialInterval { get; set; } = 20000; // 默认拨号间隔20秒
        public int MaxRetries { get; set; } = 3; // 默认最大重试次数
        public int MaxRedial { get; set; } = 2; // 默认最大重播次数
        public int RetryInterval { get; set; } = 1000; // 默认重试间隔1秒

        private ObservableCollection<Auto_Call> _callList;
        /// <summary>
        /// Next entry to dial. The loop moves it past the dialed entry before the hangup wait, and
        /// currentindexadd and currentindexDec let outside code move it while that wait is pending.
        /// </summary>
        private int _currentIndex;
        public int _currentRedialIndex;
        private Task _dialingTask;
        private MainWindowViewModel _mainWindowViewModel; // 主窗口视图模型

        public event Action<string> StatusChanged;
        public event Action<int, int, int> ProgressChanged;
        public event Action<string> LogMessage;

        /// <summary>
        /// Text from SetNotes. It is appended to the finished entry after its hangup and then
        /// cleared, so it never carries over to the next number.
        /// </summary>
        private string Notes = "";
        /// <summary>
        /// Keeps a reference to the caller's collection, not a copy, so status and notes changes
        /// show in that list.
        /// </summary>
        public AutoDialer(ObservableCollection<Auto_Call> callList)
        {
            _callList = callList;
            IsRunning = false;
        }

        /// <summary>
        /// Returns at once if a run is active. Otherwise it completes when the loop ends, either
        /// after the last entry or after Stop cancels, and a cancellation that escapes the loop is
        /// logged instead of rethrown.
        /// </summary>
        public async Task StartDialing(MainWindowViewModel mainWindowViewModel)
        {
            if (IsRunning)
                return;
            // Each run subscribes again, so each run's Dispose must remove it again.
            _disposed = false;
            
            _hangupEvent = new ManualResetEventSlim(false);
            _currentIndex = 0;
            _currentRedialIndex = 0;
            _mainWindowViewModel = mainWindowViewModel;
            _mainWindowViewModel.HangupReceived += OnHangupReceived;
            _mainWindowViewModel.AuCallStatusInfo = "正处于自动拨打流程中！";
            IsRunning = true;
            IsPaused = false;

            _cancellationTokenSource = new CancellationTokenSource(); // 初始化取消令牌
            OnStatusChanged("正在拨号...");
            // The finally runs on every exit and nulls the source, so a later Stop's
            // null-conditional Cancel does nothing.
            try
            {

                await DialingLoop(_cancellationTokenSource.Token); // 将取消令牌传递给拨号循环


            }
            catch (OperationCanceledException)
            {
                OnLogMessage("拨号已被用户取消"); // 捕获取消异常并记录日志
            }
            finally
            {
                
                _cancellationTokenSource.Dispose(); // 释放取消令牌
                _cancellationTokenSource = null; // 清空取消令牌
            }
        }
        /// <summary>
        /// Overwrites rather than appends, so only the last text set before a hangup is saved for
        /// that entry.
        /// </summary>
        public void SetNotes(string notes) {  Notes = notes; }
        public void currentRedialindexInit() { _currentRedialIndex = 0; }
        public void currentindexadd() { _currentIndex += 1;  }
        /// <summary>
        /// Steps back one entry so the loop redials it, and counts the redial; at index zero
        /// nothing changes. Example: while entry 3 is up the index is already 4. This makes it 3,
        /// the notes go to entry 3 after the hangup, and entry 3 is dialed again.
        /// </summary>
        public void currentindexDec() {
            if (_currentIndex > 0)
            {
                _currentIndex -= 1;
                _currentRedialIndex += 1;
            }
        }
        /// <summary>
        /// A hangup that arrives with no wait pending leaves the event set until the loop resets it
        /// before its next wait.
        /// </summary>
        private void OnHangupReceived(object sender, EventArgs e)
        {
            _hangupEvent.Set();
        }
        public void Pause()
        {
            if (!IsRunning)
                return;

            IsPaused = true;
            OnStatusChanged("已暂停");
        }

        public void Resume()
        {
            if (!IsRunning || !IsPaused)
                return;

            IsPaused = false;
            OnStatusChanged("正在拨号...");
        }
        /// <summary>
        /// Clears the view model's auto-call display, cancels, and unsubscribes through Dispose. A
        /// pending hangup wait then throws and the loop breaks. Otherwise the loop finishes its
        /// current step and leaves at the next IsRunning check. Either way it skips its own
        /// end-of-run block.
        /// </summary>
        public void Stop()
        {
            _mainWindowViewModel.AuCallNameInfo = "空";
            _mainWindowViewModel.AuCallNumberInfo = "空";
            _mainWindowViewModel.AuCallProgressInfo = "空";
            _mainWindowViewModel.AuCallStatusInfo = "未处于自动拨打流程";
            _mainWindowViewModel.AuCallstatusInfo = "空";
            _mainWindowViewModel._callDuration = TimeSpan.Zero;
            _mainWindowViewModel.OnPropertyChanged("AuCallTalktimeInfo");
            _cancellationTokenSource?.Cancel();
            IsRunning = false;
            IsPaused = false;
            OnStatusChanged("已停止");
            Dispose();
        }

        private async Task DialingLoop(CancellationToken cancellationToken)
        {
            while (IsRunning && _currentIndex < _callList.Count)
            {
                if (IsPaused)
                {
                    await Task.Delay(1000);
                    continue;
                }

                var currentItem = _callList[_currentIndex];
                string phoneNumber = currentItem.Au_Number;
                OnLogMessage($"正在拨打: {phoneNumber},号码排位:{_currentIndex}");

                
                
                bool success = false;
                int retryCount = 0;

                // An attempt fails when HidCmdSend returns false or throws, and each failure costs
                // a retry and a RetryInterval wait. With the defaults, a number that never goes
                // through gets three attempts and about three seconds of waiting. A MaxRetries of
                // zero or less means no attempt is made.
                while (!success && retryCount < MaxRetries)
                {
                    try
                    {
                       
                            // The earphone check box picks the command name. With it set, the
                            // earphone volume is adjusted before the earphone variant is sent.
                            if (!_mainWindowViewModel.EarphoneCheckBoxIsChecked)
                            {
                                success = _mainWindowViewModel.HidCmdSend("Call_Number", phoneNumber);
                            }
                            else
                            {
                                _mainWindowViewModel.AdjustEarphoneVolume();
                                success = _mainWindowViewModel.HidCmdSend("EarCall_Number", phoneNumber);
                            }
                       
                        // Display fields and status "2" are written after every attempt, failed
                        // ones too. Progress is shown one-based, so the first of ten entries shows
                        // 1 / 10.
                        _mainWindowViewModel.AuCallNameInfo = currentItem.Au_PhoneName;
                        _mainWindowViewModel.AuCallNumberInfo = currentItem.Au_Number;
                        _mainWindowViewModel.AuCallProgressInfo = $"{_currentIndex + 1} /  {_callList.Count}";
                        currentItem.Au_Status = "2";
                        if (!success)
                        {
                            retryCount++;
                            OnLogMessage($"拨打失败，尝试重试 ({retryCount}/{MaxRetries})");
                            await Task.Delay(RetryInterval);
                        }
                    }
                    catch (Exception ex)
                    {
                        OnLogMessage($"拨打异常: {ex.Message}");
                        retryCount++;
                        await Task.Delay(RetryInterval);
                    }
                }

                if (success)
                {
                    OnLogMessage($"拨打成功: {phoneNumber}");
                }
                else
                {
                    
                    OnLogMessage($"拨打失败: {phoneNumber} (已达最大重试次数)");
                }

                _currentIndex++;
                int temp_currentindex = _currentIndex;
                // Truncated: after one of three entries it is 33.
                int progress = (int)((double)_currentIndex / _callList.Count * 100);
                OnProgressChanged(progress, _currentIndex, _callList.Count);
                // Inside the loop the index is at most Count after the increment, so the hangup
                // wait follows every number that was dialed, including the last. A number whose
                // every attempt failed brings no hangup, so the loop goes straight on.
                if (success && _currentIndex <= _callList.Count && IsRunning)
                {
                    // Clears a signal left from an earlier hangup, so the wait below needs a new
                    // one.
                    _hangupEvent.Reset();
                    OnLogMessage($"等待挂机消息...");

                    try
                    {
                        await WaitForHangupOrCancel(cancellationToken); // 将取消令牌传递给等待方法
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                    {
                        OnLogMessage("收到取消请求，正在退出拨号循环");
                        break; // 退出当前循环
                    }

                    //获取本次循环的当前索引添加备注
                    Logger.Warning("添加备注");
                    // temp_currentindex holds the index from before the wait. If currentindexDec
                    // moved it back, the entry at the current index is the one just dialed;
                    // otherwise it is the one before. Either branch appends the notes, sets status
                    // "1" and saves the entry through UpdateAuCallNotes.
                    if (temp_currentindex> _currentIndex)
                    {
                        _callList[_currentIndex].Au_Notes += Notes;
                        _callList[_currentIndex].Au_Status = "1";
                        Logger.Warning("更新数据库");
                        CommonMothod.UpdateAuCallNotes(_callList[_currentIndex], _callList[_currentIndex].Au_Notes);
                    }
                    else
                    {
                        _callList[_currentIndex - 1].Au_Notes += Notes;
                        _callList[_currentIndex -1].Au_Status = "1";
                        Logger.Warning("更新数据库");
                        CommonMothod.UpdateAuCallNotes(_callList[_currentIndex - 1], _callList[_currentIndex - 1].Au_Notes);
                    }
                    
                    Notes = "";



                    OnLogMessage($"收到挂机消息，准备拨打下一个号码");

                    // AuCallTimeInterval is whole seconds plus a fixed 2 s, so "5" waits 7000 ms.
                    // With no valid number (a bad config.ini value leaves it unset) only the 2 s
                    // remain.
                    int.TryParse(_mainWindowViewModel.AuCallTimeInterval, out int interval);
                    await Task.Delay(1000 * interval + 2000);
                }


                



            }
            // Still true only when the list ran out. After Stop it is already false, and Stop has
            // reset the display itself.
            if (IsRunning)
            {
                _mainWindowViewModel.AuCallNameInfo = "空";
                _mainWindowViewModel.AuCallNumberInfo = "空";
                _mainWindowViewModel.AuCallProgressInfo = "空";
                _mainWindowViewModel.AuCallStatusInfo = "未处于自动拨打流程";
                _mainWindowViewModel.AuCallstatusInfo = "空";
                _mainWindowViewModel._callDuration = TimeSpan.Zero;
                _mainWindowViewModel.OnPropertyChanged("AuCallTalktimeInfo");
                IsRunning = false;
                OnStatusChanged("拨号完成");

                Dispose();
            }
        }

        private async Task WaitForHangupOrCancel(CancellationToken cancellationToken)
        {
            
            // Ends only as cancelled, so WhenAny returns on Stop even if the waiting task never
            // runs.
            var cancelTask = Task.Delay(-1, cancellationToken); // 监听取消事件

            var hangupTcs = new TaskCompletionSource<bool>();
             // Wait blocks its thread, so it runs on the thread pool to keep the loop's await
             // free. The completion source reports true for a hangup and false for a cancelled
             // wait.
             var hangupTask = Task.Run(() =>
            {
                try
                {
                    _hangupEvent.Wait(cancellationToken);
                    hangupTcs.SetResult(true);
                }
                catch (OperationCanceledException)
                {
                    hangupTcs.SetResult(false); // 如果被取消，返回 false
                }
            }, cancellationToken);

            await Task.WhenAny(cancelTask, hangupTcs.Task);

            // Read only once completed: a cancel before the task starts skips its body, and the
            // completion source then never gets a result.
            if (hangupTcs.Task.IsCompleted && hangupTcs.Task.Result)
            {
                OnLogMessage("挂机事件触发");
            }
            else
            {
                OnLogMessage("收到取消请求，正在退出拨号循环");
                // Throws on a cancelled token, and the loop catches that and breaks.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        private void OnStatusChanged(string status) => StatusChanged?.Invoke(status);
        private void OnProgressChanged(int percentage, int current, int total) =>
            ProgressChanged?.Invoke(percentage, current, total);
        private void OnLogMessage(string message) => LogMessage?.Invoke(message);


        private bool _disposed = false;
        
        /// <summary>
        /// Releases the subscription and the hangup event once per run. Stop and normal completion
        /// both call it, and the flag makes a second call do nothing.
        /// </summary>
        public  void Dispose()
        {
            if (_disposed)
                return;

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_mainWindowViewModel != null)
                    {
                        _mainWindowViewModel.HangupReceived -= OnHangupReceived;

                    }
                    _hangupEvent?.Dispose();
                }
                _disposed = true;
            }
        }
    }
}
