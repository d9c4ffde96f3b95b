/*
 * WPF Page code-behind whose constructor only loads the page's XAML markup.
 */
using Common;
using WELRINO.Base.Models;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Common.Services;
using System.Windows.Forms;
using TextBox = System.Windows.Controls.TextBox;

namespace WELRINO.Base.Views.MoscowPack
{
    /// <summary>
    /// MoscowCheckout.xaml 的交互逻辑
    /// </summary>
    public partial class MoscowCheckout : Page
    {
        #region 变量

        public MoscowCheckout()
        {
            // Creates the XAML-declared elements so the page can be shown; nothing else is
            // initialised here.
            InitializeComponent();
        }
        #endregion

    }
}
