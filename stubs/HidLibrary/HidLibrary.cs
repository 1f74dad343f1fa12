// Stand-in for the HidLibrary package (Windows-only, not served here) and for the USB phone it
// talks to (VID 0x0D8C, PID 0x0016), which these machines lack. Only the members HidDeviceManager
// calls. The stand-in phone takes one byte per GPIO report as two nibbles and acknowledges each.
// On opening it sends one greeting report. It answers each "xx=value" line as the phone does,
// one byte per report: the handshake, its two SIM cards, the default slot, a dial that rings and
// connects, a hang-up, an SMS and its own identity; any other line comes back as "xx:value". It
// never rings or reports a SIM change by itself.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HidLibrary
{
    public static class HidDevices
    {
        public static IEnumerable<HidDevice> Enumerate(int vendorId, int productId)
        {
            if (vendorId == 0x0D8C && productId == 0x0016)
                yield return new HidDevice();
        }
    }

    public class HidReport
    {
        public byte[] Data { get; }

        public HidReport(byte[] data)
        {
            Data = data;
        }
    }

    public class HidDevice : IDisposable
    {
        // The stand-in phone's own identity: its two SIM cards, and what it answers to "xx=1" for
        // its manufacturer, firmware version, hardware version, IMEI and network status.
        private const string Iccid1 = "89860000000000000011";
        private const string Iccid2 = "89860000000000000022";
        private static readonly Dictionary<string, string> Identity = new Dictionary<string, string>
        {
            { "ab", "StandIn" }, { "ac", "STANDIN-FW-1.0" }, { "ai", "STANDIN-HW-1.0" },
            { "ad", "860000000000001" }, { "ag", "Registered" }
        };
        private const int RingMilliseconds = 1500;
        private const int SmsMilliseconds = 1000;

        private static readonly byte[] Acknowledgement = { 0x40, 0x00, 0x00, 0xFF };
        private static readonly byte[] Greeting = { 0x01, 0x00, 0x00, 0x00 };
        private readonly object _lock = new object();
        private BlockingCollection<HidReport> _reports = new BlockingCollection<HidReport>();
        private CancellationTokenSource _closing = new CancellationTokenSource();
        private readonly List<byte> _line = new List<byte>();
        private string _defaultSlot = "0";
        private string _dialCommand;
        private CancellationTokenSource _ringing;

        public bool IsOpen { get; private set; }

        public void OpenDevice()
        {
            if (IsOpen) return;
            _reports = new BlockingCollection<HidReport>();
            _closing = new CancellationTokenSource();
            _line.Clear();
            _dialCommand = null;
            _reports.Add(new HidReport((byte[])Greeting.Clone()));
            IsOpen = true;
        }

        public void CloseDevice()
        {
            IsOpen = false;
            _closing.Cancel();
        }

        /// <summary>
        /// Hands the next report to the callback on a thread of its own, as a device read does not
        /// wait for the thread pool; one report per call.
        /// </summary>
        public void ReadReport(Action<HidReport> callback)
        {
            var reports = _reports;
            var token = _closing.Token;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    callback(reports.Take(token));
                }
                catch (OperationCanceledException)
                {
                }
            }, TaskCreationOptions.LongRunning);
        }

        public bool Write(byte[] data)
        {
            if (!IsOpen || data == null || data.Length < 4) return false;
            if (data[2] == 0xFF && data[3] == 0xFF) return true; // the probe before each byte
            if ((data[3] & 0xF0) != 0xF0) return false;

            byte value = (byte)((data[2] << 4) | (data[3] & 0x0F));
            lock (_lock)
            {
                _reports.Add(new HidReport((byte[])Acknowledgement.Clone()));
                if (value == 0xFF)
                {
                    _line.Clear();
                    return true;
                }
                _line.Add(value);
                int count = _line.Count;
                if (count >= 2 && _line[count - 2] == 0x0D && _line[count - 1] == 0x0A)
                {
                    string line = Encoding.ASCII.GetString(_line.ToArray(), 0, count - 2);
                    _line.Clear();
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                        Answer(line.Substring(0, equals), line.Substring(equals + 1));
                }
            }
            return true;
        }

        /// <summary>
        /// Queues the phone's reply to one command line; called under the lock.
        /// </summary>
        private void Answer(string command, string value)
        {
            switch (command)
            {
                case "bk" when value == "?":
                    Send("bk:" + Iccid1 + "," + Iccid2);
                    break;
                case "bd":
                    if (value != "?") _defaultSlot = value;
                    Send("bd:" + _defaultSlot);
                    break;
                case "ak":
                case "cw":
                    _ringing?.Cancel();
                    _ringing = new CancellationTokenSource();
                    _dialCommand = command;
                    Send("bj:0," + value);
                    Send(command + ":1");
                    Send(command + ":2");
                    Later(RingMilliseconds, command + ":3", _ringing.Token);
                    break;
                case "al" when value == "1":
                    _ringing?.Cancel();
                    Send(_dialCommand != null ? "au:1" : "al:1");
                    _dialCommand = null;
                    break;
                case "an":
                    Later(SmsMilliseconds, "an:1", CancellationToken.None);
                    break;
                default:
                    Send(command + ":" + (value == "1" && Identity.TryGetValue(command, out string own) ? own : value));
                    break;
            }
        }

        /// <summary>
        /// Queues a reply after the write that asked for it has returned, unless the device is
        /// closed or the token is cancelled first.
        /// </summary>
        private void Later(int milliseconds, string reply, CancellationToken cancel)
        {
            var closing = _closing.Token;
            Task.Delay(milliseconds, closing).ContinueWith(delay =>
            {
                lock (_lock)
                {
                    if (!delay.IsCanceled && !cancel.IsCancellationRequested && !closing.IsCancellationRequested)
                        Send(reply);
                }
            });
        }

        private void Send(string reply)
        {
            foreach (byte b in Encoding.ASCII.GetBytes(reply + "\r\n"))
                _reports.Add(new HidReport(new byte[] { 0x00, 0x00, 0x00, b }));
        }

        public void Dispose()
        {
            CloseDevice();
        }
    }
}
