// Stand-in for the AutoUpdater.NET package (not served here). Only what MainWindow's update check
// uses: the update XML holds an <item> with <version> and <url> (the url may be relative to the XML).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public bool IsUpdateAvailable { get; set; }
        public string CurrentVersion { get; set; }
        public Version InstalledVersion { get; set; }
        public string DownloadURL { get; set; }
    }

    public static class AutoUpdater
    {
        public static string DownloadPath;   // null: the temp folder
        public static Version InstalledVersion;
        public static bool ReportErrors;     // a failed download is shown in a message box
        public static bool Mandatory;        // for the library's own update form, which the stand-in lacks: callers handle CheckForUpdateEvent

        public static event Action<UpdateInfoEventArgs> CheckForUpdateEvent;

        /// <summary>
        /// Downloads the update XML, compares its version with InstalledVersion and raises
        /// CheckForUpdateEvent on the caller's thread; any failure comes as Error.
        /// </summary>
        public static async void Start(string appCast)
        {
            var args = new UpdateInfoEventArgs { InstalledVersion = InstalledVersion };
            try
            {
                using var http = new HttpClient();
                var item = XDocument.Parse(await http.GetStringAsync(appCast)).Descendants("item").First();
                args.CurrentVersion = (string)item.Element("version");
                args.DownloadURL = new Uri(new Uri(appCast), (string)item.Element("url")).AbsoluteUri;
                args.IsUpdateAvailable = new Version(args.CurrentVersion) > InstalledVersion;
            }
            catch (Exception ex)
            {
                args.Error = ex;
            }
            CheckForUpdateEvent?.Invoke(args);
        }

        /// <summary>
        /// Downloads the update file into DownloadPath and starts it; true once it is started.
        /// </summary>
        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            try
            {
                using var http = new HttpClient();
                var file = Path.Combine(DownloadPath ?? Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
                File.WriteAllBytes(file, Task.Run(() => http.GetByteArrayAsync(args.DownloadURL)).GetAwaiter().GetResult());
                Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                if (ReportErrors)
                    MessageBox.Show(ex.Message, "Update", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }
}
