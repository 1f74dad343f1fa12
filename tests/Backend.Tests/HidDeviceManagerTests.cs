/*
 * Drives HidDeviceManager against the HidDevice class in the HidLibrary namespace. One command
 * goes out and its reply line is caught from EventBus.DeviceDataReceived, and the alias lookup is
 * checked with no device open.
 */
using System.Collections.Concurrent;

namespace Backend.Tests;

/// <summary>
/// HidDeviceManager against the stand-in phone of stubs/HidLibrary.
/// </summary>
public class HidDeviceManagerTests
{
    [Fact]
    public void ACommandComesBackAsThePhonesLine()
    {
        var lines = new BlockingCollection<string>();
        EventHandler<DataReceivedEventArgs> received = (_, e) => lines.Add(e.Message);
        EventBus.DeviceDataReceived += received;
        var manager = new HidDeviceManager();
        try
        {
            Assert.True(manager.OpenDevice());
            // The phone's greeting, the first report after opening, is dropped; the reply is whole.
            Assert.True(manager.SendCommand("init"));
            // HidDevice echoes any line it has no case for with a colon, so "aa:1" shows that init
            // went out as "aa=1". The wait is bounded at 5000 ms.
            Assert.True(lines.TryTake(out string line, 5000));
            Assert.Equal("aa:1", line);
            Assert.Equal(0, manager._confirmCommandTimeoutCount);
        }
        finally
        {
            EventBus.DeviceDataReceived -= received;
            manager.CloseDevice();
        }
    }

    [Fact]
    public void UnknownAliasThrowsAndNoOpenDeviceSendsNothing()
    {
        var manager = new HidDeviceManager();
        // An unknown alias throws even with no device open, while a known alias just returns
        // false.
        Assert.Throws<KeyNotFoundException>(() => manager.SendCommand("Dial"));
        Assert.False(manager.SendCommand("Hang_Up"));
    }
}
