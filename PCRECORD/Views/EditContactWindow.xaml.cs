/*
 * Builds the contact-editing window and binds it to the main window's shared editContactViewModel.
 */
using System.Windows;

namespace PCRECORD.Views
{
    /// <summary>
    /// 编辑自动拨打联系人窗口
    /// </summary>
    public partial class EditContactWindow : Window
    {
        public EditContactWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            DataContext = mainWindow.editContactViewModel;
        }
    }
}
