/*
 * Holds a fixed list of four colour skins and applies one by copying its four brushes into the
 * main window view model's WindowTheme0..3. Each ThemeSkin parses its hex strings into brushes
 * once, when Skins is built, and Skins[0] is the startup theme.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace PCRECORD.Common
{
    /// <summary>
    /// 主题皮肤：WindowTheme0 标题栏/强调色（白字），WindowTheme1 左侧菜单，WindowTheme2 内容背景，WindowTheme3 选中/悬停
    /// </summary>
    public static class SystemThemeSkin
    {
        /// <summary>
        /// Order matters: index 0 is applied at startup, and the theme window lists the skins in
        /// this order.
        /// </summary>
        public static readonly List<ThemeSkin> Skins = new List<ThemeSkin>
        {
            new ThemeSkin("蓝色", "#326CF3", "#1F2D3D", "#F5F7FA", "#E6EEFF"),
            new ThemeSkin("绿色", "#1E9E5A", "#1F3329", "#F5FAF7", "#E3F5EA"),
            new ThemeSkin("红色", "#DB3340", "#3A1F22", "#FBF6F6", "#FBE4E6"),
            new ThemeSkin("灰色", "#3C3F41", "#2B2B2B", "#F4F4F4", "#E2E2E2"),
        };

        /// <summary>
        /// 启动时的主题色（第一个皮肤）
        /// </summary>
        public static void InitSystemSkinColor(MainWindow mainWindow) => ApplySkin(mainWindow, Skins[0]);

        public static void ApplySkin(MainWindow mainWindow, ThemeSkin skin)
        {
            // Assigns the skin's own brush instances, with no copy; the theme window later finds
            // the current skin by comparing Theme0 colours.
            mainWindow.mainWindowViewModel.WindowTheme0 = skin.Theme0;
            mainWindow.mainWindowViewModel.WindowTheme1 = skin.Theme1;
            mainWindow.mainWindowViewModel.WindowTheme2 = skin.Theme2;
            mainWindow.mainWindowViewModel.WindowTheme3 = skin.Theme3;
        }
    }

    public class ThemeSkin
    {
        public string Name { get; }
        public SolidColorBrush Theme0 { get; }
        public SolidColorBrush Theme1 { get; }
        public SolidColorBrush Theme2 { get; }
        public SolidColorBrush Theme3 { get; }

        public ThemeSkin(string name, string theme0, string theme1, string theme2, string theme3)
        {
            Name = name;
            // BrushConverter reads #RRGGBB text such as "#326CF3"; a string it cannot parse throws
            // here while the static Skins list is built.
            Theme0 = (SolidColorBrush)new BrushConverter().ConvertFromString(theme0);
            Theme1 = (SolidColorBrush)new BrushConverter().ConvertFromString(theme1);
            Theme2 = (SolidColorBrush)new BrushConverter().ConvertFromString(theme2);
            Theme3 = (SolidColorBrush)new BrushConverter().ConvertFromString(theme3);
        }
    }
}
