/*
 * Builds the new-contact window, binds it to the main window's shared windowWorkOrderAddViewModel,
 * and resets that view model's title each time the window is loaded.
 */
using System.Windows;

namespace PCRECORD.Views
{
    /// <summary>
    /// 新建联系人窗口
    /// </summary>
    public partial class WindowWorkOrderAdd : Window
    {
        public WindowWorkOrderAdd(MainWindow mainWindow)
        {
            InitializeComponent();
            DataContext = mainWindow.windowWorkOrderAddViewModel;
            // 标题取自mainWindow.windowWorkOrderAdd，它在本窗口创建后才指向本窗口，故显示时刷新
            Loaded += (s, e) => mainWindow.windowWorkOrderAddViewModel.WindowWorkOrderAddSystemTitle = "";
        }
    }
}
