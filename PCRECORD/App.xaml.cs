/*
 * Registers code-page encodings such as GB2312 when the WPF application object is constructed.
 */
using System.Text;
using System.Windows;

namespace PCRECORD
{
    public partial class App : Application
    {
        public App()
        {
            // GB2312 导入需要代码页编码
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
