using System.Windows;

namespace WELRINO.Base
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App:Application
    {
    }
}
