/*
 * Builds the skin-picker window and binds it to the main window's shared windowThemeViewModel.
 */
using System.Windows;

namespace PCRECORD.Views
{
    /// <summary>
    /// 主题皮肤窗口
    /// </summary>
    public partial class WindowTheme : Window
    {
        public WindowTheme(MainWindow mainWindow)
        {
            InitializeComponent();
            DataContext = mainWindow.windowThemeViewModel;
        }
    }
}
