// Stand-in for Smith.WPF.HtmlEditor.HtmlEditor: edits the HTML source as plain text in a TextBox.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Smith.WPF.HtmlEditor
{
    /// <summary>
    /// An HTML editor whose ContentHtml is the text of its TextBox (two-way).
    /// </summary>
    public class HtmlEditor : UserControl
    {
        public static readonly DependencyProperty ContentHtmlProperty = DependencyProperty.Register(
            "ContentHtml", typeof(string), typeof(HtmlEditor),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public HtmlEditor()
        {
            var box = new TextBox
            {
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            box.SetBinding(TextBox.TextProperty, new Binding("ContentHtml")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            Content = box;
        }

        /// <summary>
        /// 编辑内容(HTML)
        /// </summary>
        public string ContentHtml
        {
            get { return (string)GetValue(ContentHtmlProperty); }
            set { SetValue(ContentHtmlProperty, value); }
        }
    }
}
