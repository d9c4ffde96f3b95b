/*
 * Code-behind for a WPF Page whose only behaviour is building its XAML-declared content when it is
 * constructed.
 */
using Common;
using Common.Controls;
using WELRINO.Base.Models;
using NPOI.HSSF.Util;
using NPOI.SS.Formula.Functions;
using System.Windows;
using System.Windows.Controls;
using Common.Services;
using Newtonsoft.Json;

namespace WELRINO.Base.Views.DestroyOrder
{
    /// <summary>
    /// OrderDestoryNoticeListPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderDestoryNoticeListPage : Page
    {
        public OrderDestoryNoticeListPage()
        {
            // Builds the controls declared in the page's XAML and wires up its named fields.
            InitializeComponent();
        }
    }
}
