/*
 * Shows one picture: Source reads and writes the Source of the image element declared in the XAML,
 * and the window keeps no copy of its own.
 */
using System.Windows;
using System.Windows.Media;

namespace Common.Views
{
    /// <summary>
    /// 图片查看窗口
    /// </summary>
    public partial class ImageWindow : Window
    {
        public ImageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示的图片
        /// </summary>
        public ImageSource Source
        {
            get { return image.Source; }
            set { image.Source = value; }
        }
    }
}
