using System.Windows;

namespace PCRECORD
{
    public partial class App : Application
    {
    }
}
