/*
 * Measures wall-clock duration with start, pause, resume and stop, computing elapsed time as now
 * minus a start moment that each resume shifts forward by the paused span. A one-second
 * System.Timers.Timer refreshes a cached elapsed value that is returned while paused. Stop returns
 * the total and clears all state.
 */
using System;
using System.Timers;

public class CallTimer
{
    // 使用 System.Timers.Timer 确保横跨天数计时
    private Timer timer;
    private TimeSpan elapsedTime = TimeSpan.Zero;
    private DateTime? startTime = null;
    private DateTime? pauseTime = null;
    private bool isPaused = false;

    // 构造函数，初始化定时器
    public CallTimer()
    {
        timer = new Timer(1000); // 每秒触发一次
        timer.Elapsed += Timer_Elapsed; // 每次触发时更新进度
        timer.AutoReset = true; // 自动重置
    }

    // 开始计时
    public void Start()
    {
        if (isPaused)  // 如果之前是暂停状态，继续计时
        {
            // Started at 10:00, paused at 10:05 and resumed at 10:07 gives a start of 10:02, so
            // the 5 minutes already counted stay counted.
            startTime = startTime.Value.Add(DateTime.Now - pauseTime.Value); // 恢复暂停前的时间
            isPaused = false;
            pauseTime = null;
        }
        else if (!timer.Enabled)  // 如果计时器没有启用，重新开始计时
        {
            // Only a fresh start resets the clock; calling Start while it is already running just
            // re-enables the timer.
            startTime = DateTime.Now;  // 记录开始时间
            elapsedTime = TimeSpan.Zero;  // 重置已用时间
        }

        timer.Start();  // 启用定时器（继续计时）
    }

    // 暂停计时
    public void Pause()
    {
        if (timer.Enabled && !isPaused)
        {
            timer.Stop();  // 停止定时器（暂停计时）
            pauseTime = DateTime.Now;  // 记录暂停时间
            isPaused = true;  // 设置为暂停状态
        }
    }

    // 停止计时并重置状态
    public TimeSpan Stop()
    {
        timer.Stop();  // 停止定时器
        var result = GetElapsedTime();  // 获取当前的计时结果
        Reset();  // 强制重置状态
        return result;
    }

    // 获取当前已用时间
    public TimeSpan GetElapsedTime()
    {
        if (!startTime.HasValue)
            return TimeSpan.Zero;  // 如果没有开始时间，返回零

        if (isPaused)  // 如果是暂停状态，返回暂停时的时间
        {
            // This is the value stored by the last one-second tick before Pause.
            return elapsedTime;
        }

        return DateTime.Now - startTime.Value;  // 返回当前的总计时
    }

    // 获取当前计时是否在进行
    public bool IsRunning => timer.Enabled && !isPaused;

    // 获取计时器是否暂停
    public bool IsPaused => isPaused;

    // 重置已用时间、暂停和开始时间
    private void Reset()
    {
        elapsedTime = TimeSpan.Zero;
        startTime = null;
        pauseTime = null;
        isPaused = false;  // 重置暂停标志
    }

    // 定时器的事件，持续更新已用时间
    private void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // Elapsed fires on a thread-pool thread and stops updating once Pause sets isPaused.
        if (startTime.HasValue && !isPaused)
        {
            elapsedTime = DateTime.Now - startTime.Value;  // 计算当前的总计时
        }
    }
}
