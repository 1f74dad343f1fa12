/*
 * Passes string commands and device messages between components through a static event bus.
 * PublishCommand and PublishDeviceData wrap their arguments in event-args objects and raise the
 * matching static event with a null sender. Nothing happens when no handler is attached.
 */
using System;

public class DeviceCommandEventArgs : EventArgs
{
    public string Command { get; }
    public object[] Args { get; }

    /// <summary>
    /// Because of params, callers can pass arguments inline, and Args holds the resulting array.
    /// </summary>
    public DeviceCommandEventArgs(string command, params object[] args)
    {
        Command = command;
        Args = args;
    }
}

public class DataReceivedEventArgs : EventArgs
{
    public string Message { get; }
    public DataReceivedEventArgs(string message)
    {
        Message = message;
    }
}

public static class EventBus
{
    // 定义命令事件（如发送短信）
    public static event EventHandler<DeviceCommandEventArgs> CommandRequested;
    // 设备决数据接收事件
    public static event EventHandler<DataReceivedEventArgs> DeviceDataReceived;

    // 触发命令事件
    public static void PublishCommand(string command, params object[] args)
    {
        CommandRequested?.Invoke(null, new DeviceCommandEventArgs(command, args));
    }

    public static void PublishDeviceData(string message)
    {
        DeviceDataReceived?.Invoke(null, new DataReceivedEventArgs(message));
    }
}
