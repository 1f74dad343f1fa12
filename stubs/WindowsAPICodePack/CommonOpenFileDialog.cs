// Stand-in for the WindowsAPICodePack package's CommonOpenFileDialog (not served here), as the
// recordings folder picker uses it: it hands on to WPF's Microsoft.Win32.OpenFolderDialog.
using System.Windows;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { Ok, Cancel }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }
        // OpenFolderDialog always picks an existing file-system folder, which is what these ask for.
        public bool IsFolderPicker { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool AllowNonFileSystemItems { get; set; }

        public CommonFileDialogResult ShowDialog(Window ownerWindow)
        {
            var dialog = new OpenFolderDialog { Title = Title, InitialDirectory = InitialDirectory };
            if (dialog.ShowDialog(ownerWindow) != true)
                return CommonFileDialogResult.Cancel;
            FileName = dialog.FolderName;
            return CommonFileDialogResult.Ok;
        }
    }
}
