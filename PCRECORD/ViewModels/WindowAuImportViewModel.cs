/*
 * Backs an import window. MergeData flattens call-history rows and/or phone-book rows into one
 * Auto_Merge list and records which import kind ("call" or "message") was requested. When
 * confirmed, the command uses that tag to pick CommonMothod.ImportAuCallInfo or
 * ImportAuMessageInfo. It passes the merged list and the matching list from the main view model,
 * then closes the window. MergeData has to run before confirm; otherwise Tag is null and nothing
 * is imported. The theme properties read live from the MainWindow, and their setters only raise
 * PropertyChanged.
 */
using Models.DModels;

using HandyControl.Controls;
using BLL;

using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using PCRECORD.Common;

namespace PCRECORD.ViewModels
{
    public class WindowAuImportViewModel : INotifyPropertyChanged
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
        /// <summary>
        /// mainWindowViewModel is captured by the confirm lambda, so its auCallList or
        /// auMessageList is read at confirm time, not at construction.
        /// </summary>
        public WindowAuImportViewModel(MainWindow mainWindow, MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindow = mainWindow;
            // Created once here; MergeData clears and refills this same instance instead of
            // replacing it, so bindings keep the collection they were given.
            auMergeList = new ObservableCollection<Auto_Merge>();
            WindowCloseCommand = new RelayCommand(() => mainWindow.windowAuImport.Close());
            WindowMoveCommand = new RelayCommand(() =>
            {
                // DragMove throws unless the left mouse button is pressed; the exception is
                // swallowed so a stray call does nothing.
                try
                {
                    mainWindow.windowAuImport.DragMove();
                }
                catch
                {

                }
            });
            WindowConfirmCommand = new RelayCommand(() =>
            {
                // A null Tag (MergeData never called) or an unknown value falls to default.
                // Switching on a null string does not throw in C#.
                switch (Tag)
                {
                    case "call":
                        CommonMothod.ImportAuCallInfo(mainWindow, auMergeList, mainWindowViewModel.auCallList);
                        break;
                    case "message":
                        CommonMothod.ImportAuMessageInfo(mainWindow, auMergeList, mainWindowViewModel.auMessageList);
                        break;
                    default:
                        break;
                }
                // The window closes whether or not an import ran.
                mainWindow.windowAuImport.Close();
            });
        }
        private readonly MainWindow mainWindow;
        /// <summary>
        /// Set only by MergeData and read by the confirm command.
        /// </summary>
        private string Tag;
        /// <summary>
        /// 合并数据
        /// </summary>
        /// <param name="DataTag">导入类型（call/message）</param>
        /// <param name="callHistoryItems">通话记录</param>
        /// <param name="phoneBookItems">联系人</param>
        public void MergeData(string DataTag, ObservableCollection<Call_historys_extend> callHistoryItems = null, ObservableCollection<Phone_books> phoneBookItems = null)
        {
            // Clearing first means repeated calls replace the rows rather than accumulate them.
            auMergeList.Clear();
            // Both sources may be given. For example, 3 call rows and 2 contacts yield 5 entries,
            // with calls first. If both are null, the list ends up empty.
            if (callHistoryItems != null)
            {
                foreach (var item in callHistoryItems)
                {
                    // Maps CallID, Number and PhoneName into an Auto_Merge; every row starts with
                    // false as its fourth argument.
                    auMergeList.Add(new Auto_Merge(item.CallID, item.Number, item.PhoneName, false));
                }
            }
            if (phoneBookItems != null)
            {
                foreach (var item in phoneBookItems)
                {
                    // Contacts contribute PeopleID and Mobile_number in the same positions as the
                    // call fields.
                    auMergeList.Add(new Auto_Merge(item.PeopleID, item.Mobile_number, item.PhoneName, false));
                }
            }
            // The tag is stored even when no rows were added, so confirm still calls the chosen
            // import with an empty list.
            Tag = DataTag;
        }
        private ObservableCollection<Auto_Merge> _auMergeList;
        public ObservableCollection<Auto_Merge> auMergeList
        {
            get => _auMergeList;
            set
            {
                // Uses reference equality; assigning the same instance raises no notification.
                if (_auMergeList == value)
                    return;
                _auMergeList = value;
                OnPropertyChanged("auMergeList");
            }
        }
        #endregion
        #region 属性
        /// <summary>
        /// 窗口通用CornerRadius主题 - 下圆角
        /// </summary>
        public CornerRadius SystemFrameworkElementCornerRadiusBottom
        {
            // CornerRadius takes topLeft, topRight, bottomRight and bottomLeft in that order, so
            // only the bottom-right corner is rounded. A radius of 8 gives (0,0,8,0) while the
            // main window is Normal, and all zeros otherwise.
            get { return mainWindow.WindowState == System.Windows.WindowState.Normal ? new CornerRadius(0, 0, mainWindow.systemParameters.FrameworkElementCornerRadius, 0) : new CornerRadius(0); }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadiusBottom)));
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
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SystemFrameworkElementCornerRadius)));
            }
        }
        /// <summary>
        /// 窗口通用CornerRadius主题 - 关闭按钮最大化时没有圆角
        /// </summary>
        public CornerRadius SystemFrameworkElementCornerRadiusCloseButton
        {
            // Mirrors the bottom case on the top-right corner; for example, 8 gives (0,8,0,0) when
            // Normal.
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
            // Both top corners take the shared radius; for example, 8 gives (8,8,0,0).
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
        /// <summary>
        /// 窗口标题
        /// </summary>
        public string WindowWorkOrderAddSystemTitle
        {
            get { 
                // The title is fixed; the setter only notifies and never changes it.
                return "导入";
            }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowWorkOrderAddSystemTitle)));
            }
        }
        #endregion
    }
}
