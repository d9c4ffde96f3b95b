/*
 * Code-behind for a permission-info maintenance window. Once the window is loaded, it runs the
 * data context's LoadedCommand. It also turns wheel input on the tree element into vertical
 * scrolling of the first ScrollViewer found beneath the tree's parent. The wheel handler is added
 * with handledEventsToo set, so it still runs when the tree has already marked the event handled.
 */
#nullable disable
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WELRINO.Base.Views.CF;

/// <summary>
/// PermitionInfoMaintainWindow.xaml 的交互逻辑
/// </summary>
public partial class PermitionInfoMaintainWindow : Window
{
    public PermitionInfoMaintainWindow()
    {
        this.InitializeComponent();
        treeElement.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(treeview_MouseWheel), true);//添加子树滚动事件
        Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CF.PermitionInfoMaintainViewmodel).LoadedCommand.Execute();
    }

    /// <summary>
    /// Depth-first search over the descendants of parent, never parent itself. A branch without a
    /// match returns null, and the loop moves on to the next child.
    /// </summary>
    private T GetVisualChild<T>(DependencyObject parent) where T : Visual
    {
        T t = default(T);//声明泛型
        int num = VisualTreeHelper.GetChildrenCount(parent);//获取父控件中子控件的数量
        for (int index = 0; index < num; ++index)//遍历父控件中子控件的数量
        {
            Visual v = (Visual)VisualTreeHelper.GetChild(parent, index);//通过父控件得到子控件
            t = v as T;
            if (t == null)
            {
                t = this.GetVisualChild<T>((DependencyObject)v);//如果子节点类型不匹配则递归验证子节点是否吻合泛型
            }
            if (t != null)
                break;//如果和泛型类型相匹配则跳出循环
        }
        return t;//返回匹配的控件
    }

    private void treeview_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        try
        {
            ScrollViewer child = this.GetVisualChild<ScrollViewer>(this.treeElement.Parent as ScrollViewer);//查找父控件中的滚动视图
            if (child != null)
            {
                // A Delta of 120 (wheel rolled up) lowers the offset by 120, moving the view
                // toward the top.
                child.ScrollToVerticalOffset(child.VerticalOffset - (double)e.Delta);//设置滚动
            }
        }
        catch (System.Exception)
        {
        }
    }
}
