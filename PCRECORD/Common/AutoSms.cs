/*
 * Sends one text to every number in a list of Auto_Messages, passing each to the main window view
 * model's SendSms and waiting for its SendSMSCompleted event before the next. StartSMS subscribes
 * to that event and awaits SMSLoop, and the handler sets the ManualResetEventSlim that
 * WaitForHangupOrCancel blocks on. Pause and Resume flip a flag the loop polls, and Stop cancels
 * the token. Dispose unsubscribes and releases the event when the run stops or completes.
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
    public class AutoSms
    {
        private ManualResetEventSlim _hangupEvent;
        private CancellationTokenSource _cancellationTokenSource; // 添加取消令牌
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Polled every 100 ms at the top of each pass, with a warning logged on each poll, so a
        /// pause writes about ten lines a second.
        /// </summary>
        public bool IsPaused { get; private set; }
       
        public int MaxRetries { get; set; } = 3; // 默认最大重试次数
     
        public int RetryInterval { get; set; } = 1000; // 默认重试间隔1秒

        private ObservableCollection<Auto_Messages> _messageList;
        private int _currentIndex;
        private Task _dialingTask;
        private MainWindowViewModel _mainWindowViewModel; // 主窗口视图模型

        public event Action<string> StatusChanged;
        public event Action<int, int, int> ProgressChanged;
        public event Action<string> LogMessage;


        /// <summary>
        /// The one text sent to every number in the run, set by StartSMS.
        /// </summary>
        private string _messageContent;
        public AutoSms(ObservableCollection<Auto_Messages> MessageList)
        {
            _messageList = MessageList;
            IsRunning = false;
        }

        /// <summary>
        /// Returns at once if a run is active. Otherwise it completes when the list is done or Stop
        /// cancels, logs an escaping cancellation instead of rethrowing it, and always releases the
        /// token source.
        /// </summary>
        public async Task StartSMS(MainWindowViewModel mainWindowViewModel, string messageContent)
        {
            if (IsRunning)
                return;
            // Each run subscribes again, so each run's Dispose must remove it again.
            _disposed = false;

            _hangupEvent = new ManualResetEventSlim(false);
            _currentIndex = 0;
            _mainWindowViewModel = mainWindowViewModel;
            _mainWindowViewModel.SendSMSCompleted += OnHangupReceived;
            _messageContent = messageContent;
            IsRunning = true;
            IsPaused = false;

            _cancellationTokenSource = new CancellationTokenSource(); // 初始化取消令牌
            OnStatusChanged("正在发短信...");
            try
            {

                await SMSLoop(_cancellationTokenSource.Token); // 将取消令牌传递给拨号循环


            }
            catch (OperationCanceledException)
            {
                OnLogMessage("发短信已被用户取消"); // 捕获取消异常并记录日志
            }
            finally
            {

                _cancellationTokenSource.Dispose(); // 释放取消令牌
                _cancellationTokenSource = null; // 清空取消令牌
            }
        }

        /// <summary>
        /// A completion raised with no wait pending leaves the event set until the loop resets it
        /// before its next wait.
        /// </summary>
        private void OnHangupReceived(object sender, EventArgs e)
        {
            Logger.Warning("重置事件，准备下一次等待");
            _hangupEvent.Set();
            Logger.Warning("重置成功");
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
            OnStatusChanged("结束暂停...");
        }

        /// <summary>
        /// Leaves the view model's display fields as they are. A pending wait then throws and the
        /// loop breaks. Otherwise the loop finishes its current step and stops at the next
        /// IsRunning check, skipping its end-of-run block.
        /// </summary>
        public void Stop()
        {
            _cancellationTokenSource?.Cancel();
            IsRunning = false;
            IsPaused = false;
            OnStatusChanged("已停止");
            Dispose();
        }

        /// <summary>
        /// Each pass sends to one entry with up to MaxRetries attempts and reports progress. There
        /// is no fixed gap between entries, only the wait for the completion event.
        /// </summary>
        private async Task SMSLoop(CancellationToken cancellationToken)
        {
            while (IsRunning && _currentIndex < _messageList.Count)
            {
               
                if (IsPaused)
                {
                    await Task.Delay(100);
                    Logger.Warning("正在暂停中");
                    continue;
                }

                var currentItem = _messageList[_currentIndex];
                string phoneNumber = currentItem.Au_Number;
                OnLogMessage($"正在发短信: {phoneNumber},排位:{_currentIndex}");



                bool success = false;
                int retryCount = 0;

                // A false result or an exception each costs a retry and a RetryInterval wait. With
                // the defaults, a number that never goes through gets three attempts.
                while (!success && retryCount < MaxRetries)
                {
                    try
                    {
                        success = await _mainWindowViewModel.SendSms(phoneNumber,_messageContent);
                        // Runs after each attempt that returns, success or not, so a number sent
                        // on its second attempt is recorded twice. An attempt that throws is not
                        // recorded.
                        CommonMothod.DataMessageInsert(phoneNumber, _messageContent);
                        if (!success)
                        {
                            retryCount++;
                            OnLogMessage($"发短信失败，尝试重试 ({retryCount}/{MaxRetries})");
                            await Task.Delay(RetryInterval);
                        }
                    }
                    catch (Exception ex)
                    {
                        OnLogMessage($"发短信异常: {ex.Message}");
                        retryCount++;
                        await Task.Delay(RetryInterval);
                        continue;
                    }
                }

                if (success)
                {
                    OnLogMessage($"发短信成功: {phoneNumber}");
                }
                else
                {

                    OnLogMessage($"发短信失败: {phoneNumber} (已达最大重试次数)");
                }

                _currentIndex++;
                // Truncated: 2 of 3 gives 66.
                int progress = (int)((double)_currentIndex / _messageList.Count * 100);
                OnProgressChanged(progress, _currentIndex, _messageList.Count);
                // Strict less-than, so there is no wait after the last message. The dialer waits
                // after its last number. A message whose every attempt failed brings no
                // send-completed event, so the loop goes straight on.
                if (success && _currentIndex < _messageList.Count && IsRunning)
                {
                    Logger.Warning("进入阻塞");
                    // Clears a completion left from the previous send, so the wait needs a new
                    // event.
                    _hangupEvent.Reset();
                    OnLogMessage($"等待发短信结果...");

                    try
                    {
                        await WaitForHangupOrCancel(cancellationToken); // 将取消令牌传递给等待方法
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                    {
                        OnLogMessage("收到取消请求，正在退出拨号循环");
                        break; // 退出当前循环
                    }


                    OnLogMessage($"收到发短信消息，准备发下一个短信码");

                   
                }






            }
            // Still true only when the list ran out. After Stop the flag is already false.
            if (IsRunning)
            {
                IsRunning = false;
                OnStatusChanged("发短信全部完成");

                Dispose();
            }
        }


        private async Task WaitForHangupOrCancel(CancellationToken cancellationToken)
        {
            
            // Ends only as cancelled, so WhenAny returns on Stop even if the waiting task never
            // starts.
            var cancelTask = Task.Delay(-1, cancellationToken); // 监听取消事件

            var hangupTcs = new TaskCompletionSource<bool>();
            // Wait blocks its thread, so it runs on the thread pool. The completion source reports
            // true for a completion event and false for a cancelled wait.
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

            // Read only once completed: a cancel before the task starts skips its body, and a
            // wait on the event that Stop disposed throws; either way no result comes.
            if (hangupTcs.Task.IsCompleted && hangupTcs.Task.Result)
            {
                OnLogMessage("收到发短信结果事件触发");
            }
            else
            {
                OnLogMessage("收到取消请求，正在退出拨号循环");
                // Throws on a cancelled token, which the loop turns into a break.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        private void OnStatusChanged(string status) => StatusChanged?.Invoke(status);
        private void OnProgressChanged(int percentage, int current, int total) =>
            ProgressChanged?.Invoke(percentage, current, total);
        private void OnLogMessage(string message) => LogMessage?.Invoke(message);


        private bool _disposed = false;

        /// <summary>
        /// Releases the subscription and the event once per run. Stop and normal completion both
        /// call it, and StartSMS clears the flag so the next run can release them again.
        /// </summary>
        public void Dispose()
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
                        _mainWindowViewModel.SendSMSCompleted -= OnHangupReceived;
                    }
                    _hangupEvent?.Dispose();
                }
                _disposed = true;
            }
        }
    }

}
