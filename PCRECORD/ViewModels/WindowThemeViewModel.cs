/*
 * Backs the theme window. It exposes the shared skin list and marks the skin whose title colour
 * matches the current theme. On selection it applies that skin to the main window and closes the
 * theme window. The commands reach the window through mainWindow.windowTheme, so that field must
 * refer to the open theme window when they run.
 */
using CommunityToolkit.Mvvm.Input;
using PCRECORD.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace PCRECORD.ViewModels
{
    /// <summary>
    /// 主题窗口：列出皮肤，选中一个即设置主窗口的WindowTheme0..3并关闭
    /// </summary>
    public class WindowThemeViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public List<ThemeSkin> ThemeSkins => SystemThemeSkin.Skins;

        private ThemeSkin currentSkin;
        /// <summary>
        /// 当前使用的皮肤
        /// </summary>
        public ThemeSkin CurrentSkin
        {
            get => currentSkin;
            set
            {
                currentSkin = value;
                // Raised on every set, even when the same skin is set again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentSkin)));
            }
        }

        public RelayCommand<ThemeSkin> WindowThemeSelectCommand { get; }
        public RelayCommand WindowCloseCommand { get; }
        public RelayCommand WindowMoveCommand { get; }
        private readonly MainWindow mainWindow;

        public WindowThemeViewModel(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            WindowThemeSelectCommand = new RelayCommand<ThemeSkin>(skin =>
            {
                // The skin is applied before the window closes; a null parameter throws inside
                // ApplySkin.
                SystemThemeSkin.ApplySkin(mainWindow, skin);
                mainWindow.windowTheme.Close();
            });
            WindowCloseCommand = new RelayCommand(() => mainWindow.windowTheme.Close());
            WindowMoveCommand = new RelayCommand(() =>
            {
                // DragMove throws unless the left button is down, hence the check.
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                    mainWindow.windowTheme.DragMove();
            });
        }

        /// <summary>
        /// 打开主题窗口前标出当前皮肤
        /// </summary>
        public void InitWindowTheme()
        {
            // Matches by Color value, not by brush instance; for example, a WindowTheme0 of
            // #1E9E5A selects the green skin. No match, or no WindowTheme0 set, leaves CurrentSkin
            // null.
            CurrentSkin = ThemeSkins.Find(skin => skin.Theme0.Color == mainWindow.windowThemeParameters.WindowTheme0?.Color);
        }
    }
}
