/*
 * WPF Page code-behind that, like MoscowCheckout in the same namespace, only loads its XAML markup
 * when it is constructed.
 */
using Common;
using WELRINO.Base.Models;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Common.Services;
using System.Windows.Forms;
using TextBox = System.Windows.Controls.TextBox;
using Newtonsoft.Json;

namespace WELRINO.Base.Views.MoscowPack
{
    /// <summary>
    /// MoscowHandover.xaml 的交互逻辑
    /// </summary>
    public partial class MoscowHandover : Page
    {
        #region 变量

        public MoscowHandover()
        {
            // Builds the page's visual tree from XAML.
            InitializeComponent();
        }
        #endregion
    }
}
