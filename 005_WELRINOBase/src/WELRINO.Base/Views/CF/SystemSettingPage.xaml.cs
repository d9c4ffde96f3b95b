/*
 * Code-behind for a settings page that pairs a navigation tree with an embedded frame: picking a
 * tree item loads the page whose address is stored in that item's Tag into innerFrame. The page is
 * its own DataContext, and a set of static visibility properties decide, mostly from the current
 * user's permissions, which setting entries are shown.
 */
using Common;
using Common.Services;
using Common.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.Views.CF
{
    /// <summary>
    /// SystemSettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingPage : Page
    {

        /// <summary>
        /// 语音设置按钮可见性
        /// </summary>
        private static Visibility SpeechSetVisible
        {
            get
            {
                // Unconditional: the speech and balance entries are visible to every user, unlike
                // the permission-gated properties below.
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 余额设置按钮可见性
        /// </summary>
        private static Visibility BalanceSetVisible
        {
            get
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 追踪号设置可见性
        /// </summary>
        private static Visibility AutoAddTrackVisible
        {
            get
            {
                // Each gated property follows this pattern: one permission code maps to Visible
                // when granted, otherwise Collapsed, which also removes the element from layout
                // instead of leaving a gap. The check runs again on every read of the property.
                if (UserPermition.HasPermition("R_AutoTrackingConfig"))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 追踪状态设置可见性
        /// </summary>
        private static Visibility TrackSetVisible
        {
            get
            {
                if (UserPermition.HasPermition("R_TrackingStatusConfig"))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 扣费类型设置可见性
        /// </summary>
        private static Visibility DeductionVisible
        {
            get
            {
                if (UserPermition.HasPermition("R_Deduction"))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 汇率设置可见性
        /// </summary>
        private static Visibility ExchangeRateVisible
        {
            get
            {
                if (UserPermition.HasPermition("R_ExchangeRate"))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }


        /// <summary>
        /// 构造方法
        /// </summary>
        public SystemSettingPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so bindings in the page's XAML resolve against this
            // page instance.
            this.DataContext = this;
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        private void innerFrame_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 选中导航菜单
        /// </summary>
        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Navigation is skipped while innerFrame is still null, so a selection change raised
            // before the frame exists does nothing.
            if (null != innerFrame)
            {
                TreeViewItem selectedTreeViewItem = tree.SelectedItem as TreeViewItem;
                // Each tree item's Tag must hold a page address; RelativeOrAbsolute accepts both a
                // relative path, such as a XAML page inside the assembly, and a full URI.
                innerFrame.Source = new Uri(selectedTreeViewItem.Tag.ToString(), UriKind.RelativeOrAbsolute);
            }
        }
    }
}
