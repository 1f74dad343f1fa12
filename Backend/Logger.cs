/*
 * Writes timestamped, level-tagged messages both to the console, in a colour per level, and to a
 * per-day file named after the current date in a log folder beside the application. The static
 * constructor opens the day's file for appending, starts a timer that flushes buffered output
 * every five seconds, and hooks process exit and Ctrl+C to Shutdown. Each write checks whether the
 * date has changed and, if it has, reopens the writer on a new file. Writes, flushes and shutdown
 * share one lock, and after Shutdown every entry point returns at once.
 */
using System;
using System.IO;
using System.Threading;

/// <summary>
/// 日志记录系统主类
/// </summary>
public static class Logger
{
    private static StreamWriter _logWriter;     // 日志文件写入器
    private static readonly object _lockObject = new object();  // 线程安全锁对象
    private static string _currentLogFilePath;  // 当前日志文件路径
    private static readonly Timer _flushTimer;       // 定时刷新日志的计时器
    /// <summary>
    /// Set only by Shutdown and never cleared; the public entry points return early once it is
    /// true.
    /// </summary>
    private static bool _isDisposed = false;     // 是否已经释放资源

    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Levels only choose the console colour and the upper-cased tag; no level filters any
        /// message out.
        /// </summary>
        Info = 0,
        Warning = 1,
        Error = 2,
        Debug = 3
    }

    #region Initialization

    /// <summary>
    /// 静态构造函数，初始化日志系统
    /// </summary>
    static Logger()
    {
        // Failures here are only reported on the console, so later calls still run but may reach
        // only the console.
        try
        {
            // 创建日志目录
            string logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // 初始化日志文件
            _currentLogFilePath = Path.Combine(logDirectory, $"{DateTime.Now:yyyy-MM-dd}.log");
            // The writer exists before the timer starts; the timer's first tick fires at once and
            // later ones every five seconds.
            InitializeLogWriter();

            // 初始化定时刷新
            _flushTimer = new Timer(
                _ => FlushLog(),
                null,
                TimeSpan.Zero,
                TimeSpan.FromSeconds(5));
            // 增加应用程序退出时的处理
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Shutdown();
            // Ctrl+C also goes to Shutdown, which returns early if it has already run.
            Console.CancelKeyPress += (sender, e) => Shutdown(); // 处理控制台Ctrl+C事件
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[FATAL] Failed to initialize logger: {ex.Message}");
        }
    }

    /// <summary>
    /// 初始化或重新初始化日志写入器
    /// </summary>
    private static void InitializeLogWriter()
    {
        // 关闭旧写入器
        if (_logWriter != null)
        {
            // Disposing the old writer flushes its buffered lines before the new file is opened.
            _logWriter.Dispose();
        }

        // 创建新写入器（追加模式）
        _logWriter = new StreamWriter(_currentLogFilePath, append: true)
        {
            AutoFlush = false  // 禁用自动刷新，由定时器统一刷新
        };

        // 写入会话启动标记
        _logWriter.WriteLine($"[LOG WRITER INITIALIZED] {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
    }

    #endregion

    #region Core logging method

    /// <summary>
    /// 核心日志记录方法
    /// </summary>
    /// <param name="message">日志消息内容</param>
    /// <param name="level">日志级别（默认为Info）</param>
    public static void Log(string message, LogLevel level = LogLevel.Info)
    {
        if (_isDisposed) return;

        try
        {
            // 获取当前时间（精确到毫秒）
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            // 保存原始控制台颜色
            var originalColor = Console.ForegroundColor;

            // 根据日志级别设置控制台颜色
            switch (level)
            {
                case LogLevel.Info:     // 信息日志 - 白色
                    Console.ForegroundColor = ConsoleColor.White;
                    break;
                case LogLevel.Warning:  // 警告日志 - 黄色
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    break;
                case LogLevel.Error:    // 错误日志 - 红色
                    Console.ForegroundColor = ConsoleColor.Red;
                    break;
                case LogLevel.Debug:    // 调试日志 - 灰色
                    Console.ForegroundColor = ConsoleColor.Gray;
                    break;
            }

            // 格式化日志消息
            string logEntry = $"[{timestamp}][{level.ToString().ToUpper()}] {message}";

            // 控制台输出
            Console.WriteLine(logEntry);

            // 恢复控制台颜色
            Console.ForegroundColor = originalColor;

            // 写入文件
            WriteLogToFile(logEntry);
        }
        catch (Exception ex)
        {
            // 记录失败时的错误处理
            Console.ForegroundColor = ConsoleColor.DarkRed;
            // ResetColor restores the console default, not the colour that was in use before the
            // failure.
            Console.WriteLine($"[CRITICAL] Failed to log message: {ex.Message}");
            Console.ResetColor();
        }
    }

    /// <summary>
    /// 将日志写入文件（线程安全）
    /// </summary>
    private static void WriteLogToFile(string logMessage)
    {

        if (_isDisposed) return;

        try
        {
            // 检查是否需要切换日志文件（日期变更）
            string newFilePath = Path.Combine(
                Path.GetDirectoryName(_currentLogFilePath),
                $"{DateTime.Now:yyyy-MM-dd}.log");

            // The path is compared outside the lock to avoid locking on every call, then again
            // inside, so only one thread switches the file when several see the date change at
            // once.
            if (newFilePath != _currentLogFilePath)
            {
                lock (_lockObject)
                {
                    if (newFilePath != _currentLogFilePath)
                    {
                        _currentLogFilePath = newFilePath;
                        // The lock is held here, so no write reaches the writer while it is being
                        // replaced.
                        InitializeLogWriter();
                        _logWriter.WriteLine($"[LOG FILE SWITCHED] {_currentLogFilePath}");
                    }
                }
            }

            // 线程安全写入文件
            lock (_lockObject)
            {
                // Shutdown may have nulled the writer after the early disposed check, so both are
                // checked again under the lock.
                if (_logWriter != null && !_isDisposed)
                {
                    _logWriter.WriteLine(logMessage);
                }
            }
        }
        catch (Exception ex)
        {

            Console.ForegroundColor = ConsoleColor.DarkRed;
            // A failed file write still leaves the entry on the console, because Log prints it
            // before calling this method.
            Console.WriteLine($"[ERROR] Failed to write log to file: {ex.Message}");
            Console.ResetColor();
        }
    }

    /// <summary>
    /// 手动刷新日志到文件
    /// </summary>
    public static void Flush()
    {

        if (_isDisposed) return;

        try
        {
            lock (_lockObject)
            {
                _logWriter?.Flush();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[ERROR] Failed to flush log: {ex.Message}");
        }
    }

    /// <summary>
    /// 定时刷新回调方法
    /// </summary>
    private static void FlushLog() => Flush();

    /// <summary>
    /// 关闭日志系统
    /// </summary>
    public static void Shutdown()
    {
        if (_isDisposed) return;

        try
        {
            // The flag is set before the writer is closed, so new log calls stop at their early
            // check.
            _isDisposed = true;
            _flushTimer?.Dispose();

            lock (_lockObject)
            {
                _logWriter?.Flush();
                _logWriter?.Dispose();
                _logWriter = null;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[ERROR] Failed to shutdown logger: {ex.Message}");
        }
    }

    #endregion

    #region Convenience method

    /// <summary>记录信息日志 (白色)</summary>
    public static void Info(string message) => Log(message, LogLevel.Info);

    /// <summary>记录警告日志 (黄色)</summary>
    public static void Warning(string message) => Log(message, LogLevel.Warning);

    /// <summary>记录错误日志 (红色)</summary>
    public static void Error(string message) => Log(message, LogLevel.Error);

    /// <summary>记录调试日志 (灰色)</summary>
    public static void Debug(string message) => Log(message, LogLevel.Debug);

    /// <summary>记录异常信息 (自动包含完整堆栈跟踪)</summary>
    public static void Error(Exception ex, string message = null) =>
        Log(message != null ? $"{message}: {ex}" : ex.ToString(), LogLevel.Error);

    #endregion
}
