/*
 * Skips InitializeComponent in the designer, so the window's XAML is only loaded when the
 * application actually runs.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// ReloadCacheWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReloadCacheWindow : Window
    {
        public ReloadCacheWindow()
        {
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
            }
        }
    }
}
