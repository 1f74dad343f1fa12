/*
 * Small helpers that minimise, maximise, restore, close or drag the main window. The enum is
 * written as System.Windows.WindowState because this class's name hides it.
 */
using System.Windows.Input;

namespace PCRECORD.Common
{
    /// <summary>
    /// 主窗口的最小化、最大化、还原、关闭和拖动
    /// </summary>
    public static class WindowState
    {
        public static void WindowStateMin(MainWindow mainWindow) => mainWindow.WindowState = System.Windows.WindowState.Minimized;

        public static void WindowStateMax(MainWindow mainWindow) => mainWindow.WindowState = System.Windows.WindowState.Maximized;

        public static void WindowStateNormal(MainWindow mainWindow) => mainWindow.WindowState = System.Windows.WindowState.Normal;

        public static void WindowColse(MainWindow mainWindow) => mainWindow.Close();

        // DragMove只能在左键按下时调用
        public static void WindowDragMove(MainWindow mainWindow)
        {
            // Calling DragMove without the left button held makes WPF throw
            // InvalidOperationException.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                mainWindow.DragMove();
        }
    }
}
