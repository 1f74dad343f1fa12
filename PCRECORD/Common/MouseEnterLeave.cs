/*
 * Hover handlers that swap a button's or expander's foreground or background brush, plus a pair
 * for menu headers that also change icon opacity. Every yellow comes from one shared brush, and
 * every gray or white comes from the stock Brushes.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace PCRECORD.Common
{
    /// <summary>
    /// 鼠标悬停颜色：Yellow/Barw/Gray改前景色，LightGray/Firebrick/Leave改背景色
    /// </summary>
    public static class MouseEnterLeave
    {
        /// <summary>
        /// Parsed from hex once and shared by every handler that sets yellow.
        /// </summary>
        private static readonly SolidColorBrush Yellow = (SolidColorBrush)new BrushConverter().ConvertFromString("#E9AF20");

        public static void ButtonMouseEnterYellow(Button button) => button.Foreground = Yellow;

        public static void ButtonMouseEnterBarw(Button button) => button.Foreground = Brushes.White;

        public static void ButtonMouseLeaveGray(Button button) => button.Foreground = Brushes.Gray;

        public static void ExpanderMouseEnterYellow(Expander expander) => expander.Foreground = Yellow;

        public static void ExpanderMouseLeaveGray(Expander expander) => expander.Foreground = Brushes.Gray;

        public static void ButtonMouseEnterLightGray(Button button) => button.Background = Brushes.LightGray;

        public static void ButtonMouseEnterFirebrick(Button button) => button.Background = Brushes.Firebrick;

        /// <summary>
        /// Leaving resets to Transparent, not to the background the button had before the mouse
        /// entered.
        /// </summary>
        public static void ButtonMouseLeave(Button button) => button.Background = Brushes.Transparent;

        // 菜单标题：图标不透明、文字变黄；离开时还原
        public static void SystemMenuMouseEnter(Image image, TextBlock textBlock)
        {
            image.Opacity = 1;
            textBlock.Foreground = Yellow;
        }

        public static void SystemMenuMouseLeave(Image image, TextBlock textBlock)
        {
            // 0.7 is the resting opacity; entering raises it to 1.
            image.Opacity = 0.7;
            textBlock.Foreground = Brushes.Gray;
        }
    }
}
