/*
 * Small right-aligned button showing a gear glyph with horizontal padding.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.Controls
{
    /// <summary>
    /// 表头区域的小按钮(列设置等)
    /// </summary>
    public class HeaderButton : Button
    {
        public HeaderButton()
        {
            // These are local values, which outrank style setters, so a style cannot change this
            // content, alignment or padding.
            Content = "⚙";
            HorizontalAlignment = HorizontalAlignment.Right;
            Padding = new Thickness(6, 0, 6, 0);
        }
    }
}
