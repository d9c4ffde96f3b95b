// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.TextEditor: a plain editor over a TextBox with the dependency properties the XAML binds.
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: XmlnsPrefix("http://icsharpcode.net/sharpdevelop/avalonedit", "avalonedit")]

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// Shows and edits a TextDocument in a TextBox; SyntaxHighlighting is kept but not drawn.
    /// </summary>
    public class TextEditor : ContentControl
    {
        private readonly TextBox box = new TextBox
        {
            AcceptsReturn = true,
            AcceptsTab = true,
            FontFamily = new System.Windows.Media.FontFamily("Consolas")
        };
        private bool updating;

        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            "Document", typeof(TextDocument), typeof(TextEditor), new FrameworkPropertyMetadata(null, OnDocumentChanged));

        public static readonly DependencyProperty SyntaxHighlightingProperty = DependencyProperty.Register(
            "SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));

        /// <summary>
        /// ShowLineNumbers is only stored and draws nothing in this stub, unlike AvalonEdit, which
        /// adds a line-number margin.
        /// </summary>
        public static readonly DependencyProperty ShowLineNumbersProperty = DependencyProperty.Register(
            "ShowLineNumbers", typeof(bool), typeof(TextEditor), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty WordWrapProperty = DependencyProperty.Register(
            "WordWrap", typeof(bool), typeof(TextEditor),
            new FrameworkPropertyMetadata(false, (d, e) => ((TextEditor)d).box.TextWrapping = (bool)e.NewValue ? TextWrapping.Wrap : TextWrapping.NoWrap));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(TextEditor),
            new FrameworkPropertyMetadata(false, (d, e) => ((TextEditor)d).box.IsReadOnly = (bool)e.NewValue));

        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register(
            "HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(TextEditor),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Visible, (d, e) => ((TextEditor)d).box.HorizontalScrollBarVisibility = (ScrollBarVisibility)e.NewValue));

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register(
            "VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(TextEditor),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Visible, (d, e) => ((TextEditor)d).box.VerticalScrollBarVisibility = (ScrollBarVisibility)e.NewValue));

        public TextEditor()
        {
            box.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            box.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            box.TextChanged += (s, e) =>
            {
                if (updating || Document == null) return;
                updating = true;
                Document.Text = box.Text;
                updating = false;
            };
            Content = box;
            Document = new TextDocument();
        }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        public bool ShowLineNumbers
        {
            get { return (bool)GetValue(ShowLineNumbersProperty); }
            set { SetValue(ShowLineNumbersProperty, value); }
        }

        public bool WordWrap
        {
            get { return (bool)GetValue(WordWrapProperty); }
            set { SetValue(WordWrapProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// The editor's text (the document's).
        /// </summary>
        public string Text
        {
            get { return Document?.Text ?? ""; }
            set { if (Document == null) Document = new TextDocument(); Document.Text = value; }
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            if (e.OldValue is TextDocument old) old.TextChanged -= editor.DocumentTextChanged;
            if (e.NewValue is TextDocument now) now.TextChanged += editor.DocumentTextChanged;
            editor.DocumentTextChanged(null, null);
        }

        private void DocumentTextChanged(object sender, System.EventArgs e)
        {
            if (updating) return;
            updating = true;
            box.Text = Document?.Text ?? "";
            updating = false;
        }
    }
}
