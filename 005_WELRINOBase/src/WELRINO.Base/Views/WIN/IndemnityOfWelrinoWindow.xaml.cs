using System.Windows;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// 赔偿录入 Interaction logic for IndemnityOfWelrinoWindow.xaml
    /// </summary>
    public partial class IndemnityOfWelrinoWindow : Window
    {
        public IndemnityOfWelrinoWindow()
        {
            InitializeComponent();
        }
    }
}
