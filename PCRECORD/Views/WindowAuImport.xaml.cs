/*
 * Builds the number-import window, using the main window's shared windowAuImportViewModel as its
 * DataContext.
 */
using System.Windows;

namespace PCRECORD.Views
{
    /// <summary>
    /// 导入自动拨打/自动短信号码的窗口
    /// </summary>
    public partial class WindowAuImport : Window
    {
        public WindowAuImport(MainWindow mainWindow)
        {
            InitializeComponent();
            DataContext = mainWindow.windowAuImportViewModel;
        }
    }
}
