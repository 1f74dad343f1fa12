/*
 * Backs the new-contact window. Its text properties read and write straight through to
 * mainWindow.phoneBook, so the form edits that shared object directly. The confirm command first
 * requires a name, then at least one phone number. Each failed check adds its message once to
 * ListToolTipMsg, rebuilds ToolTipMsg from the list and shows it. When both pass, it builds a
 * fresh Phone_books, saves it through PhoneBookBLL.AddPhoneBookGetId, and on a positive result
 * inserts it into the supplied list, re-runs the main report query, closes and notifies.
 * SubWindowIsActived is true while confirm runs and is set back to false on every exit path.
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
using System.Collections.ObjectModel;
using System.Collections.Generic;


namespace PCRECORD.ViewModels
{
    public class WindowWorkOrderAddViewModel : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// No local field: every getter returns the current value on mainWindow.phoneBook, and
        /// every setter writes there before notifying.
        /// </summary>
        public string PhoneNmae { get { return mainWindow.phoneBook.PhoneNmae; } set { mainWindow.phoneBook.PhoneNmae = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PhoneNmae))); } }
        public string Mobile_Number { get { return mainWindow.phoneBook.Mobile_Number; } set { mainWindow.phoneBook.Mobile_Number = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Mobile_Number))); } }
        public string Office_Number { get { return mainWindow.phoneBook.Office_Number; } set { mainWindow.phoneBook.Office_Number = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Office_Number))); } }
        public string Relation { get { return mainWindow.phoneBook.Relation; } set { mainWindow.phoneBook.Relation = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Relation))); } }
        public string Notes { get { return mainWindow.phoneBook.Notes; } set { mainWindow.phoneBook.Notes = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Notes))); } }
        public string Company_Name { get { return mainWindow.phoneBook.Company_Name; } set { mainWindow.phoneBook.Company_Name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Company_Name))); } }
        public string Company_web { get { return mainWindow.phoneBook.Company_web; } set { mainWindow.phoneBook.Company_web = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Company_web))); } }
        public string Company_email { get { return mainWindow.phoneBook.Company_email; } set { mainWindow.phoneBook.Company_email = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Company_email))); } }
        public string Birthday { get { return mainWindow.phoneBook.Birthday; } set { mainWindow.phoneBook.Birthday = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Birthday))); } }
        /// <summary>
        /// Used only by the confirm command, to store the new contact.
        /// </summary>
        private BLL.PhoneBookBLL PhoneBLL = new BLL.PhoneBookBLL();
        private List<string> listToolTipMsg = new List<string>();
        /// <summary>
        /// This setter raises no PropertyChanged; the list is surfaced through ToolTipMsg instead.
        /// </summary>
        public List<string> ListToolTipMsg
        {
            get { return listToolTipMsg; }
            set
            {
                listToolTipMsg = value;
            }
        }
        private string toolTipMsg = "";
        public string ToolTipMsg
        {
            get { return toolTipMsg; }
            // The assigned value is ignored and the text is rebuilt by joining every list entry
            // with no separator. For example, the list [phone message, name message] gives
            // "移动电话或固定电话不能为空！姓名不能为空！".
            set
            {
                string strTmp = "";
                foreach (var item in ListToolTipMsg)
                {
                    strTmp += item;
                }
                toolTipMsg = strTmp;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipMsg)));
            }
        }
        /// <summary>
        /// These two instances are what Contains and Remove compare against, so one message can
        /// never appear twice in the list.
        /// </summary>
        private string toolTipMsg1 = "姓名不能为空！";
        private string toolTipMsg2 = "移动电话或固定电话不能为空！";
        /// <summary>
        /// Hidden until a validation message is added.
        /// </summary>
        private Visibility toolTipMsgVisibility = Visibility.Collapsed;
        /// <summary>
        /// 窗口错误提示的Visibility
        /// </summary>
        public Visibility ToolTipMsgVisibility
        {
            get { return toolTipMsgVisibility; }
            set
            {
                toolTipMsgVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipMsgVisibility)));
            }
        }
        /// <summary>
        /// Raised to true at the start of confirm; every path in the command lowers it again.
        /// </summary>
        private bool subWndowIsActived = false;
        /// <summary>
        /// 子弹窗是否激活
        /// </summary>
        public bool SubWindowIsActived
        {
            get => subWndowIsActived;
            set
            {
                subWndowIsActived = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SubWindowIsActived)));
            }
        }
        #endregion
        #region 窗口操作
        public event PropertyChangedEventHandler PropertyChanged;

        public RelayCommand WindowConfirmCommand { get; }
        public RelayCommand WindowCloseCommand { get; }
        public RelayCommand WindowMoveCommand { get; }
        private readonly MainWindow mainWindow;
        /// <summary>
        /// storeList is the collection that receives a successfully stored contact at its front.
        /// </summary>
        public WindowWorkOrderAddViewModel(MainWindow mainWindow, ObservableCollection<Phone_books> storeList)
        {
            this.mainWindow = mainWindow;

            #region 点击OK按键进行判断否则给出不允许做法
            WindowCloseCommand = new RelayCommand(() =>
            {
                mainWindow.windowWorkOrderAdd.Close();
            });
            WindowMoveCommand = new RelayCommand(() =>
            {
                try
                {
                    mainWindow.windowWorkOrderAdd.DragMove();
                }
                catch
                {
                }
            });
            WindowConfirmCommand = new RelayCommand(() =>
            {
                SubWindowIsActived = true;
                // The name is checked first. If it is empty, the phone check is skipped, so a
                // phone message left from an earlier attempt stays visible alongside it.
                if (PhoneNmae == "")
                {
                    SubWindowIsActived = false;
                    if (!ListToolTipMsg.Contains(toolTipMsg1))
                    {
                        listToolTipMsg.Add(toolTipMsg1);
                    }
                    // Assigning "" just triggers the rebuild from ListToolTipMsg; the value itself
                    // is discarded.
                    ToolTipMsg = "";
                    // The error area is shown only while at least one message remains.
                    ToolTipMsgVisibility = ListToolTipMsg.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
                }
                else
                {
                    // Remove does nothing if the message is absent, so this is harmless on a first
                    // attempt.
                    listToolTipMsg.Remove(toolTipMsg1);
                    ToolTipMsg = "";
                    ToolTipMsgVisibility = ListToolTipMsg.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
                    // Only one of the two numbers is required. For example, an empty mobile number
                    // with office number "123" passes.
                    if (Mobile_Number == "" && Office_Number == "")
                    {
                        SubWindowIsActived = false;
                        if (!ListToolTipMsg.Contains(toolTipMsg2))
                        {
                            listToolTipMsg.Add(toolTipMsg2);
                        }
                        ToolTipMsg = "";
                        ToolTipMsgVisibility = ListToolTipMsg.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        listToolTipMsg.Remove(toolTipMsg2);
                        ToolTipMsg = "";
                        ToolTipMsgVisibility = ListToolTipMsg.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
                        #region 新建数据
                        // A separate object is built rather than storing mainWindow.phoneBook, so
                        // the list entry is not the instance the form keeps editing. PhoneNmae
                        // feeds PhoneName here.
                        Phone_books phone_Books = new Phone_books
                        {
                            PhoneName = PhoneNmae,
                            Mobile_number = Mobile_Number,
                            Office_number = Office_Number,
                            Relation = Relation,
                            Company_Name = Company_Name,
                            Company_web = Company_web,
                            Company_email = Company_email,
                            Birthday = Birthday,
                            Notes = Notes,
                        };
                        // Only a result greater than zero counts as success; zero or a negative
                        // value takes the failure branch below.
                        var status = PhoneBLL.AddPhoneBookGetId(phone_Books);
                        // Inserted at index 0 so the new contact is first in the bound list. Only a
                        // stored contact is listed and the report queried again.
                        if (status > 0)
                        {
                            storeList.Insert(0, phone_Books);
                            // The command runs with an empty string as its parameter.
                            mainWindow.mainWindowViewModel.WindowDataReportQueryCommand.Execute("");
                        }
                        #endregion
                        #region 状态栏
                        if (status > 0)
                        {
                            // The window closes before the success notification is shown.
                            mainWindow.windowWorkOrderAdd.Close();
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "联系人新建成功。");
                        }
                        else
                        {
                            // On failure the window stays open with its entered values, so the
                            // user can try again.
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "联系人新建失败。");
                            SubWindowIsActived = false;
                            return;
                        }
                        // Reached only after a successful save, since the failure branch returns
                        // early.
                        SubWindowIsActived = false;
                        #endregion
                    }
                }
            });
            #endregion
        }
        #endregion
        #region 属性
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
            // Reads the live window title and falls back to "" if it is null; the setter only
            // notifies.
            get { return mainWindow.windowWorkOrderAdd.Title ?? ""; }
            set
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowWorkOrderAddSystemTitle)));
            }
        }
        #endregion
    }
}
