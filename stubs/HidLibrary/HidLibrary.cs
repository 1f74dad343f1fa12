// Stand-in for the HidLibrary package (Windows-only, not served here) and for the USB phone it
// talks to (VID 0x0D8C, PID 0x0016), which these machines lack. Only the members HidDeviceManager
// calls. The stand-in phone takes one byte per GPIO report as two nibbles, acknowledges each, and
// answers each "xx=value" line with "xx:value", one byte per report.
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
        private static readonly byte[] Acknowledgement = { 0x40, 0x00, 0x00, 0xFF };
        private BlockingCollection<HidReport> _reports = new BlockingCollection<HidReport>();
        private CancellationTokenSource _closing = new CancellationTokenSource();
        private readonly List<byte> _line = new List<byte>();

        public bool IsOpen { get; private set; }

        public void OpenDevice()
        {
            if (IsOpen) return;
            _reports = new BlockingCollection<HidReport>();
            _closing = new CancellationTokenSource();
            _line.Clear();
            IsOpen = true;
        }

        public void CloseDevice()
        {
            IsOpen = false;
            _closing.Cancel();
        }

        /// <summary>
        /// Hands the next report to the callback on another thread; one report per call.
        /// </summary>
        public void ReadReport(Action<HidReport> callback)
        {
            var reports = _reports;
            var token = _closing.Token;
            Task.Run(() =>
            {
                try
                {
                    callback(reports.Take(token));
                }
                catch (OperationCanceledException)
                {
                }
            });
        }

        public bool Write(byte[] data)
        {
            if (!IsOpen || data == null || data.Length < 4) return false;
            if (data[2] == 0xFF && data[3] == 0xFF) return true; // the probe before each byte
            if ((data[3] & 0xF0) != 0xF0) return false;

            byte value = (byte)((data[2] << 4) | (data[3] & 0x0F));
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
                {
                    foreach (byte b in Encoding.ASCII.GetBytes(line.Substring(0, equals) + ":" + line.Substring(equals + 1) + "\r\n"))
                        _reports.Add(new HidReport(new byte[] { 0x00, 0x00, 0x00, b }));
                }
            }
            return true;
        }

        public void Dispose()
        {
            CloseDevice();
        }
    }
}
