/*
 * Backs a window for editing one call entry's name, number and notes. initData stores a reference
 * to an Auto_Call and copies three of its fields into bindable properties; WindowConfirmCommand
 * writes the edited values back onto that same object, passes it to CommonMothod.UpdateAuCallInfo
 * and closes the window. initData must therefore run before confirm can succeed. The theme and
 * corner-radius properties read live from the MainWindow; their setters discard the value and only
 * raise PropertyChanged, so assigning any value makes bindings re-read.
 */
using Models.DModels;

using HandyControl.Controls;
using BLL;

using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using PCRECORD.Common;

namespace PCRECORD.ViewModels
{
    public class EditContactViewModel : INotifyPropertyChanged
    {
        #region 属性变更处理
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 通知属性进行变更，以消除属性窗口上bind后面{}内附带星号，实际使用是OnPropertyChanged();
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region 窗口操作

        public RelayCommand WindowCloseCommand { get; }
        public RelayCommand WindowMoveCommand { get; }
        public RelayCommand WindowConfirmCommand { get; }
        private string _au_PhoneName;
        private string _au_PhoneNumber;
        private string _au_Notes;
        private readonly MainWindow mainWindow;
        /// <summary>
        /// Null until initData runs, so confirming before that throws a NullReferenceException
        /// inside the command.
        /// </summary>
        private Auto_Call G_Auto_Call;
        public EditContactViewModel(MainWindow mainWindow, MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindow = mainWindow;
            // Each command acts on mainWindow.windowEditContact, so that window must exist on the
            // main window before any command runs.
            WindowCloseCommand = new RelayCommand(() => mainWindow.windowEditContact.Close());
            WindowMoveCommand = new RelayCommand(() =>
            {
                // WPF's DragMove throws InvalidOperationException unless the left mouse button is
                // down; the empty catch keeps a stray invocation from crashing the window.
                try
                {
                    mainWindow.windowEditContact.DragMove();
                }
                catch
                {

                }
            });
            WindowConfirmCommand = new RelayCommand(() =>
            {
                // The values are written into the object received by initData, so any collection
                // holding that same instance sees the edits too. The UI's phone number goes to
                // Au_Number.
                G_Auto_Call.Au_Number = Au_PhoneNumber;
                G_Auto_Call.Au_PhoneName = Au_PhoneName;
                G_Auto_Call.Au_Notes = Au_Notes;

                #region 任务调度
                CommonMothod.UpdateAuCallInfo(G_Auto_Call);
                #endregion

                mainWindow.windowEditContact.Close();
            });
        }

        /// <summary>
        /// Keeps the reference for confirm and fills the three bound properties; each setter raises
        /// PropertyChanged, so the text boxes refresh.
        /// </summary>
        public void initData(Auto_Call auto_Call)
        {
            G_Auto_Call = auto_Call;

            Au_PhoneName = auto_Call.Au_PhoneName;
            // Au_Number feeds the property named Au_PhoneNumber.
            Au_PhoneNumber = auto_Call.Au_Number;
            Au_Notes = auto_Call.Au_Notes;
        }
        #endregion

        #region 属性
        public string Au_PhoneName
        {
            get { return _au_PhoneName; }
            set
            {
                // The setter notifies on every assignment, even when the value is unchanged.
                _au_PhoneName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Au_PhoneName)));
            }
        }
        public string Au_PhoneNumber
        {
            get { return _au_PhoneNumber; }
            set
            {
                _au_PhoneNumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Au_PhoneNumber)));
            }
        }
        public string Au_Notes
        {
            get { return _au_Notes; }
            set
            {
                _au_Notes = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Au_Notes)));
            }
        }
        /// <summary>
        /// 窗口通用CornerRadius主题
        /// </summary>
        public double SystemFrameworkElementCornerRadius
        {
            get { return mainWindow.systemParameters.FrameworkElementCornerRadius; }
            set
            {
                // The value is discarded; assigning anything only forces bound elements to re-read
                // the getter.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadius)));
            }
        }
        /// <summary>
        /// 窗口通用CornerRadius主题 - 关闭按钮最大化时没有圆角
        /// </summary>
        public CornerRadius SystemFrameworkElementCornerRadiusCloseButton
        {
            // Only the top-right corner is rounded, and only while the main window is Normal. With
            // a radius of 8 this gives (0,8,0,0); when maximized or minimized it gives all zeros.
            get { return mainWindow.WindowState == System.Windows.WindowState.Normal ? new CornerRadius(0, mainWindow.systemParameters.FrameworkElementCornerRadius, 0, 0) : new CornerRadius(0); }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadiusCloseButton)));
            }
        }
        /// <summary>
        /// 窗口通用主题色
        /// </summary>
        public SolidColorBrush WindowWorkOrderAddWindowTheme0
        {
            get { return mainWindow.windowThemeParameters.WindowTheme0; }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowWorkOrderAddWindowTheme0)));
            }
        }
        /// <summary>
        /// 窗口通用CornerRadius主题 - 上圆角
        /// </summary>
        public CornerRadius SystemFrameworkElementCornerRadiusTop
        {
            // The top-left and top-right corners both take the shared radius. For example, 8 gives
            // (8,8,0,0).
            get { return new CornerRadius(mainWindow.systemParameters.FrameworkElementCornerRadius, mainWindow.systemParameters.FrameworkElementCornerRadius, 0, 0); }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadiusTop)));
            }
        }
        /// <summary>
        /// 窗口通用主题色（windowTheme2）
        /// </summary>
        public SolidColorBrush WindowWorkOrderAddWindowTheme2
        {
            get { return mainWindow.windowThemeParameters.WindowTheme2; }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowWorkOrderAddWindowTheme2)));
            }
        }
        #endregion
    }
}
