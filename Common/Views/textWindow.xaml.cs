/*
 * A WPF window that displays text in an AvalonEdit document, with line numbers, word wrap,
 * editability and syntax highlighting held as dependency properties. The constructor makes the
 * window its own data context, so bindings without an explicit source resolve against these
 * properties. Text and TextLanguage are plain wrappers: Text goes through the current document,
 * and TextLanguage maps a highlighting name to a definition. Copy puts the document text on the
 * clipboard, and the two closing buttons set DialogResult to report the outcome.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using System;
using System.Windows;

namespace Common.Views
{
    /// <summary>
    /// 通用文本查看窗口
    /// </summary>
    public partial class TextWindow : Window
    {
        /// <summary>
        /// Registered with no default metadata, so the value stays null until the constructor
        /// assigns a fresh document.
        /// </summary>
        public static readonly DependencyProperty TextDocumentProperty = DependencyProperty.Register("TextDocument", typeof(ICSharpCode.AvalonEdit.Document.TextDocument), typeof(TextWindow));

        /// <summary>
        /// Private registration: outside code changes highlighting only through TextLanguage.
        /// </summary>
        private static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition),
                                        typeof(TextWindow));

        /// <summary>
        /// 行号显示开关
        /// </summary>
        public static readonly DependencyProperty ShowLineNumbersProperty =
            DependencyProperty.Register("ShowLineNumbers", typeof(Boolean),
                                        typeof(TextWindow), new PropertyMetadata(false));

        /// <summary>
        /// 界面显示内容自动换行
        /// </summary>
        public static readonly DependencyProperty WordWrapProperty =
            DependencyProperty.Register("WordWrap", typeof(Boolean),
                                        typeof(TextWindow), new PropertyMetadata(false));

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool),
                                        typeof(TextWindow), new PropertyMetadata(false));

        /// <summary>
        /// Holds "Visible" or "Collapsed" as a string; the default "Collapsed" matches the
        /// IsEditable default of false.
        /// </summary>
        private static readonly DependencyProperty IsEditableVisibleProperty = DependencyProperty.Register("IsEditableVisible", typeof(string),
                                        typeof(TextWindow), new PropertyMetadata("Collapsed"));

        public TextWindow()
        {
            InitializeComponent();
            // Bindings with no source set resolve against this window's own properties.
            this.DataContext = this;

            // Initial document
            TextDocument = new ICSharpCode.AvalonEdit.Document.TextDocument();
        }

        /// <summary>
        /// 文档内容
        /// </summary>
        public ICSharpCode.AvalonEdit.Document.TextDocument TextDocument
        {
            get { return (ICSharpCode.AvalonEdit.Document.TextDocument)GetValue(TextDocumentProperty); }
            set { SetValue(TextDocumentProperty, value); }
        }

        /// <summary>
        /// 语法高亮模式(Xml, C++ ,C# , C,C++ Header ,Java, Javascript ,Patch ,PowerShell ,PHP and VB是官方支持的其他模式)
        /// 注意，要区分大小写
        /// </summary>
        private IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        /// <summary>
        /// 语言，利用语言，可以获取文本的格式，比如SQL格式
        /// </summary>
        public String TextLanguage
        {
            get { return SyntaxHighlighting?.Name; }
            // An unrecognized name makes GetDefinition return null, so SyntaxHighlighting becomes
            // null and the getter then returns null.
            set { SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.GetDefinition(value); }
        }

        /// <summary>
        /// 是否显示行号
        /// </summary>
        public Boolean ShowLineNumbers
        {
            get { return (Boolean)GetValue(ShowLineNumbersProperty); }
            set { SetValue(ShowLineNumbersProperty, value); }
        }

        /// <summary>
        /// 文本内容
        /// </summary>
        public String Text
        {
            // Reads and writes go through whatever document TextDocument holds at the time, so
            // replacing TextDocument changes what Text returns.
            get { return TextDocument.Text; }
            // Null is stored as an empty string.
            set { TextDocument.Text = value ?? ""; }
        }

        /// <summary>
        /// 是否自动换行
        /// </summary>
        public Boolean WordWrap
        {
            get { return (Boolean)GetValue(WordWrapProperty); }
            set { SetValue(WordWrapProperty, value); }
        }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set
            {
                // Only this CLR setter keeps IsEditableVisible in step; a binding or SetValue on
                // IsEditableProperty skips it and leaves the visibility string unchanged.
                if (value)
                    SetValue(IsEditableVisibleProperty, "Visible");
                else
                    SetValue(IsEditableVisibleProperty, "Collapsed");
                SetValue(IsEditableProperty, value);
            }
        }

        private string IsEditableVisible
        {
            get { return (string)GetValue(IsEditableVisibleProperty); }
            set { SetValue(IsEditableVisibleProperty, value); }
        }

        #region 方法

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from the clipboard are swallowed, so a failed copy leaves the window
                // open with no message.
                Clipboard.SetText(TextDocument.Text);
            }
            catch (Exception)
            {
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is valid only when the window was opened with ShowDialog, which
            // then returns false.
            this.DialogResult = false;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns true to the caller, which can then read Text for the accepted
            // content.
            this.DialogResult = true;
            this.Close();
        }
        #endregion
    }
}
