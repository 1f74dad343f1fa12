using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using HidLibrary;

/// <summary>
/// Opens the first HID device with the target VID/PID and talks to it through GPIO writes. Each
/// command byte goes out as two nibbles, and replies come back as reports that are assembled into
/// CR LF terminated text lines and published through EventBus.DeviceDataReceived.
/// </summary>
public class HidDeviceManager : IDisposable
{
    public HidDevice _hidDevice;
    private const int TargetVendorId = 0xd8c;   // 目标 VID
    private const int TargetProductId = 0x16;  // 目标 PID
    // 事件等待和超时处理
    private ManualResetEvent _responseEvent = new ManualResetEvent(false);
    private bool _isExpectedResponse = false;
    /// <summary>
    /// A report whose first four bytes equal these is taken as the acknowledgement of a GPIO write
    /// and never becomes part of reply text.
    /// </summary>
    private readonly byte[] _commandResponse = { 0x40, 0x00, 0x00, 0xFF };
    private readonly byte[] _commandUsbError = new byte[4];

    // 数据处理相关
    private List<byte> _dataBuffer = new List<byte>();
    private readonly ConcurrentQueue<byte[]> _rawDataQueue = new ConcurrentQueue<byte[]>();
    private readonly AutoResetEvent _dataReadyEvent = new AutoResetEvent(false);
    private CancellationTokenSource _processingCts;
    private Task _processingTask;

    // 指令格式映射
    private static readonly Dictionary<string, string> CommandFormats = new Dictionary<string, string>
    {
        { "init", "aa=1"},
        { "Get_CGMI", "ab=1"},
        { "Get_CGMR", "ac=1"},
        { "Get_IMEI", "ad=1"},
        { "Get_HARD", "ai=1"},
        { "Get_ICCID", "bk=?"},
        { "Get_NETSTAUS", "ag=1"},
        { "Call_Number", "ak={0}"},
        { "Greet", "az={0}"},
        { "EarCall_Number", "cw={0}"},
        { "Hang_Up", "al=1"},
        { "Answer_Pone", "ar=1"},
        { "EarAnswer_Phone", "bx=1"},
        { "Sms_Send", "an={0}"},
        { "Set_DefaultSIM", "bd={0}"},
        { "Set_NumberDisplay", "ap={0}"},
        { "Missed_Calls_total", "23=0"},
        { "Incom_Calls_total", "23=1"},
        { "Outgoing_Calls_total", "23=2"}
    };
    public int _confirmCommandTimeoutCount = 0;
    /// <summary>
    /// Holds the last payload passed to SendCmd, so WriteAndWaitResponse can resend the whole
    /// command after a reset.
    /// </summary>
    byte[] _tempCommand = null;
    public int _templen = 0;
    public bool _reSendCommand = false;
    
    /// <summary>
    /// Stays false until the first data report after opening. That report's four leading bytes are
    /// checked and then dropped; every later report adds only its byte 3. CloseDevice sets it back
    /// to false.
    /// </summary>
    public bool _currentState = false;
    public bool OpenDevice()
    {
        if (_hidDevice?.IsOpen == true)
        {
            Logger.Warning("设备已经处于打开状态，无需重复打开。");
            return true; // 已经处于打开状态就返回成功
        }
        try
        {
            // Releases any earlier processing task and handle before a new device is enumerated.
            CloseDevice();
            // 枚举所有 HID 设备
            var devices = HidDevices.Enumerate(TargetVendorId, TargetProductId);

            // 找到匹配的设备
            _hidDevice = devices.FirstOrDefault();
            if (_hidDevice == null)
            {
                Logger.Warning("未找到匹配的 HID 设备。");
                return false;
            }

            // 打开设备
            _hidDevice.OpenDevice();

            if (!_hidDevice.IsOpen)
            {
                Logger.Warning("设备打开失败。");
                return false;
            }
            // 启动持续监听（确保只启动一次）
            _hidDevice.ReadReport(OnReportReceived);
            _processingCts = new CancellationTokenSource();
            _processingTask = Task.Run(DataProcessingLoop, _processingCts.Token);
            Logger.Warning("设备已成功打开。");
            return true;
        }
        catch (Exception e)
        {
            Logger.Warning($"打开设备时发生异常: {e.Message}");
            CloseDevice();
            return false;
        }
    }

    /// <summary>
    /// Runs on the HID read callback. ReadReport delivers one report per call, and only the two
    /// branches below re-arm it; after an early return no further reports arrive until the device
    /// is reopened. Acknowledgements wake the waiting writer, and everything else is queued so one
    /// thread parses it in order. The field is read once when re-arming, so a device closed on
    /// another thread meanwhile is simply not re-armed.
    /// </summary>
    private void OnReportReceived(HidReport report)
    {
        if (_hidDevice == null) return;
        if (report?.Data == null) return;

        byte[] data = report.Data;

        // 快速前缀检查（4字节）
        if (IsCommandResponse(data))
        {
            _isExpectedResponse = true;
            _responseEvent.Set();            
            _hidDevice?.ReadReport(OnReportReceived);
        }
        else
        {
            byte[] copy = new byte[data.Length];
            Array.Copy(data, copy, copy.Length);
            _rawDataQueue.Enqueue(copy);
            _dataReadyEvent.Set();
            _hidDevice?.ReadReport(OnReportReceived);
        }
    }
    private bool IsCommandResponse(byte[] data)
    {
        // Both sides are read with the same byte order, so the result does not depend on
        // endianness. Reports shorter than four bytes never match.
        return data.Length >= 4 &&
            BitConverter.ToUInt32(data, 0) == BitConverter.ToUInt32(_commandResponse, 0);
    }
    private bool IsUSBErrore(byte[] data)
    {
        return data.Length >= 4 &&
        BitConverter.ToUInt32(data, 0) == BitConverter.ToUInt32(_commandUsbError, 0);
    }

    // 数据处理主循环（单线程按序处理）
    private void DataProcessingLoop()
    {
        try
        {
            var token = _processingCts?.Token;
            if (token == null) return;
            while (!token.Value.IsCancellationRequested)
            {
                // Blocks with no timeout. CloseDevice sets this event after cancelling, so the
                // loop wakes and sees the token. Several Set calls collapse into one wake-up,
                // which is why the inner loop drains the whole queue.
                _dataReadyEvent.WaitOne();
                
                while (_rawDataQueue.TryDequeue(out var reportData))
                {
                    // Reports must be at least four bytes long. A shorter one throws, and the
                    // catch below ends the loop until the device is reopened.
                    if(!_currentState)
                    {
                        _dataBuffer.Clear();
                        _dataBuffer.Add(reportData[0]);
                        _dataBuffer.Add(reportData[1]);
                        _dataBuffer.Add(reportData[2]);
                        _dataBuffer.Add(reportData[3]);
                        CheckDataBuffer();
                        _dataBuffer.Clear();
                        _currentState = true;
                    }
                    else
                    {
                        byte cmdByte = reportData[3];
                        _dataBuffer.Add(cmdByte);
                        CheckDataBuffer();
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
            Logger.Warning("数据处理循环已取消");
        }
        catch (Exception ex)
        {
            Logger.Warning($"数据处理循环异常: {ex.Message}");
        }
    }

    /// <summary>检查命令缓冲区是否完整</summary>
    private void CheckDataBuffer()
    {
        // A line is complete when it ends in CR LF. For example, "+HANGUP:OK" followed by 0x0D
        // 0x0A publishes "+HANGUP:OK" and empties the buffer. Subscribers run on this thread and
        // hold up parsing while they work.
        if (_dataBuffer.Count >= 2 &&
            _dataBuffer[_dataBuffer.Count - 2] == 0x0D &&
            _dataBuffer[_dataBuffer.Count - 1] == 0x0A)
        {
            // 提取完整命令
            byte[] buffer = new byte[_dataBuffer.Count - 2];
            Array.Copy(_dataBuffer.ToArray(), 0, buffer, 0, buffer.Length);

            string command = Encoding.ASCII.GetString(buffer);
            Logger.Warning($"收到命令: {command}");
            EventBus.PublishDeviceData($"{command}");
            _dataBuffer.Clear();
        }
    }

    /// <summary>发送字节数组数据</summary>
    public bool SendCmd(byte[] data, int len)
    {
        // Each byte costs one SetGpioOutPlus call plus 10 ms, then CR and LF cost 5 ms each. For
        // example, "ak=123" makes 8 calls and 70 ms of sleeps, plus up to 500 ms of
        // acknowledgement wait per call. Per-byte results are not checked, so the return value
        // only reports that the device was open.
        if (_hidDevice == null || !_hidDevice.IsOpen)
        {
            Logger.Warning("设备未打开。");
            return false;
        }
        // Stored before sending, so a reset triggered partway through can resend the command from
        // its first byte.
        _tempCommand = data;
        _templen = len;
        // A reset clears _reSendCommand and resends the whole command, CR LF included, so this
        // send stops there instead of adding the rest of its bytes.
        bool canReset = _reSendCommand;
        for (int i = 0; i < len; i++)
        {
            SetGpioOutPlus(data[i]);
            Thread.Sleep(10);
            if (canReset && !_reSendCommand) return true;
        }
        SetGpioOutPlus(0x0d);
        Thread.Sleep(5);
        if (canReset && !_reSendCommand) return true;
        SetGpioOutPlus(0x0a);
        Thread.Sleep(5);

        return true;
    }
    public bool SendResetCmd(byte[] data, int len)
    {
        if (_hidDevice == null || !_hidDevice.IsOpen)
        {
            Logger.Warning("设备未打开。");
            return false;
        }
        for (int i = 0; i < len; i++)
        {
            SetGpioOutPlus(data[i]);
            Thread.Sleep(10);
        }
        return true;
    }
    private bool WriteAndWaitResponse(byte[] data)
    {
        // 重置等待对象
        _responseEvent.Reset();
        // Event and flag are reset before writing, so an acknowledgement left over from an earlier
        // write is not taken for this one.
        _isExpectedResponse = false;

        bool writeSuccess = _hidDevice.Write(data);
        if (!writeSuccess)
        {
            Logger.Warning("数据发送失败");
            return false;
        }

        // 等待响应或超时（例如500ms超时）
        int timeoutMs = 50; // 每50ms检测一次，总超时500ms
        // Ten waits of 50 ms give the 500 ms total.
        int totalChecks = 10; // 10次检测
        for (int i = 0; i < totalChecks; i++)
        {
            bool signaled = _responseEvent.WaitOne(timeoutMs);
            if (signaled)
            {
                return _isExpectedResponse;
            }
        }
        Logger.Warning($"等待设备响应超时");
        // Timeouts accumulate across all bytes of one command; SendRawCommand zeroes the count.
        _confirmCommandTimeoutCount++;
        if (_confirmCommandTimeoutCount >= 5)
        {
            if (_reSendCommand==true)
            {
                // Cleared first, so timeouts during the reset and the resend below cannot start
                // another reset. This allows at most one reset per command.
                _reSendCommand = false;
                _confirmCommandTimeoutCount = 0;
                Logger.Error("响应指令超时5次，将发送复位指令");
                SendResetCommand(new byte[] { 0xff });
                Thread.Sleep(4000);
                _dataBuffer.Clear();
                Logger.Warning("再次发送命令：" + System.Text.Encoding.ASCII.GetString(_tempCommand));
                // The resend runs inside the outer SendCmd loop, which then stops, as it sees
                // _reSendCommand cleared.
                SendCmd(_tempCommand, _templen);
                return true;
            }
        }
        return false; // 超时
    }

    // 设置 GPIO 输出
    public int SetGpioOutPlus(byte piUcData)
    {
        // Sends one byte as two writes: a fixed 0xFF 0xFF report, then the nibbles. Returns 1 when
        // the second write is acknowledged or a resend was made, otherwise -1.
        try
        {
            // 检查设备是否已初始化
            if (_hidDevice == null)
            {
                Logger.Warning("HID设备未初始化或已断开连接");
                return -1;
            }

            // 拆分 piUcData 为高低4位
            byte highNibble = (byte)(piUcData >> 4);    // 高4位
            // For example, 0x61 puts 0x06 and 0xF1 into bytes 2 and 3.
            byte lowNibble = (byte)(piUcData & 0x0F);   // 低4位

            // 阶段1：发送状态探测指令（写入0xFF）
            byte[] preCommand = new byte[]
            {
                0x00,       // 报告ID
                0x00,       // 保留位
                0xFF,       // 通用写入值
                0xFF,       // 通用写入值
                0x00        // 保留位
            };

            _hidDevice.Write(preCommand);
            // 阶段2：发送实际控制指令
            byte[] mainCommand = new byte[]
            {
                0x00,   // 报告ID（固定）
                0x00,   // 保留位
                (byte)(0x0F & highNibble), // 高4位
                (byte)(0xF0 | lowNibble), // 低4位
                0x00   // 保留位
            };

            // 发送指令并检查响应
            if (!WriteAndWaitResponse(mainCommand))
            {
                return -1;
            }
            return 1;
        }
        catch (Exception ex)
        {
            Logger.Warning($"操作失败: {ex.Message}");
            return -1;
        }
    }
    /// <summary>使用命令别名发送
    /// 
    /// 
    /// Get_CGMI	        AT+CGMI 制造商型号命令	            "ab=1"	                "制造商:Unisoc"
    /// Get_CGMR	        AT+CGMR 固件版本命令	            "ac=1"	                "固件版本:SA6529_EVB_MP1_REV_K1.3.0_UIS8811"
    /// Get_IMEI	        AT+IMEI 设备IMEI命令	            "ad=1"	                "000000000000000"
    /// Get_HARD	        AT+HARD 硬件版本命令	            "ai=1"	                "硬件版本:8811_4L_TCP_REV_E1.9"
    /// Get_ICCID	        AT+ICCID SIM卡号查询命令	        "bk=?"	                "+ICCID:\"00000000000000000000\""
    /// Get_NETSTAUS	    AT+NETSTAUS 设备网络状态查询命令	"ag=1"	                "+NETSTAUS:Waiting"
    /// Call_Number	        AT+CALLIN 指定电话号码拨打电话命令	 "ak={0}"	            "+CALLIN:OK"
    /// Greet	            AT+Greet 指定文本进行TTS问候命令	"az={0}"	            "<Greet=1>hello</Greet>"
    /// EarCall_Number	    AT+EARCALL 通过第3方听筒使用电话号码直接拨打电话命令	"cw={0}"	        "+EARCALL:OK"
    /// Hang_Up	            AT+HANGUP 电话挂断命令	            "al=1"	                "+HANGUP:OK"
    /// Answer_Pone	        AT+ANSWER 电话接听命令	            "ar=1"	                "+ANSWER:OK"
    /// EarAnswer_Phone	    AT+EARANSWER 通过第3方听筒接听电话命令	"bx=1"	            "+EARANSWER:OK"
    /// Sms_Send	        AT+SEND 短信下发命令	            "an={0}"	            "10086|你的校园卡余额不足|UCS2"
    /// Set_DefaultSIM	    AT+SETSIM 设置摘到卡槽命令	        "bd={0}"	            "+SETSIM:OK"
    /// Set_NumberDisplay	AT+DISPLAYNUMBER 设置去电显示号码命令 "ap={0}"	            "+DISPLAYNUMBER:OK"
    /// Missed_Calls_total	AT+READ 未接电话总条数	            "23=0"	                "<READ Total="6"></READ>"
    /// Incom_Calls_total 	AT+READ 来电电话总条数	            "23=1"	                "<READ Total="6"></READ>"
    /// Outgoing_Calls_total AT+READ 去电电话总条数	            "23=2"	                "<READ Total="7"></READ>"
    /// 
    /// 
    /// </summary>
    /// <param name="alias"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public bool SendCommand(string alias, params object[] args)
    {
        // An unknown alias throws instead of returning false. A template with {0} needs an
        // argument, or string.Format throws; extra arguments are ignored. For example,
        // ("Call_Number", "123") sends "ak=123".
        if (!CommandFormats.TryGetValue(alias, out var commandTemplate))
            throw new KeyNotFoundException($"命令 '{alias}' 不存在");
        string command = string.Format(commandTemplate, args);
        Logger.Warning($"发送命令: {command}");
        _dataBuffer.Clear();
        return SendRawCommand(command);
    }
    // 重载支持无参数调用
    public bool SendCommand(string alias) => SendCommand(alias, Array.Empty<object>());

    /// <summary>发送格式化指令</summary>
    /// <param name="command">要发送的指令字符串（自动添加换行符）</param>
    private bool SendRawCommand(string command)
    {
        // Allows one reset-and-resend for this command and restarts its timeout count.
        _reSendCommand = true;
        _confirmCommandTimeoutCount = 0;
        byte[] data = Encoding.ASCII.GetBytes(command);
        return SendCmd(data, data.Length);
    }
    public bool SendRawCommand(byte[] data)
    {
        _reSendCommand = true;
        _confirmCommandTimeoutCount = 0;
        Logger.Debug($"发送原始数据({data.Length}字节): {BitConverter.ToString(data)}");
        return SendCmd(data, data.Length);
    }
    public bool SendResetCommand(byte[] data)
    {
        Logger.Debug($"发送原始数据({data.Length}字节): {BitConverter.ToString(data)}");
        return SendResetCmd(data, data.Length);
    }
    #region CloseDevice
    public void CloseDevice()
    {
        try
        {
            // Order matters: cancel, wake the loop through the event, wait up to one second for it
            // to exit, then dispose the token source.
            var cts = _processingCts;
            if (cts != null)
            {
                cts.Cancel();
                _dataReadyEvent.Set();
                _processingTask?.Wait(1000);
                cts.Dispose();
            }

            if (_hidDevice?.IsOpen == true)
            {
                _hidDevice.CloseDevice();
                Logger.Warning("设备已关闭");
            }
        }
        catch (Exception e)
        {
            Logger.Warning($"关闭设备时发生异常: {e.Message}");
        }
        finally
        {
            // Cleared even when closing throws, so the next OpenDevice starts fresh and its first
            // report goes through the first-report branch again.
            _processingCts = null;
            _processingTask = null;
            _hidDevice = null;
            _currentState = false;
        }
    }
    public void Dispose()
    {
        // CloseDevice also ends the processing task and clears the field, so the device is kept
        // to be disposed after it.
        var device = _hidDevice;
        CloseDevice();
        device?.Dispose();
        _responseEvent.Dispose();
        _dataReadyEvent.Dispose();
    }

    #endregion

}
