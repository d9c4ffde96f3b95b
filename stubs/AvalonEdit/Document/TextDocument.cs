// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Document.TextDocument: the text of an editor, with a change event.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// The text an editor shows; TextChanged fires when Text is set to something else.
    /// </summary>
    public sealed class TextDocument
    {
        private string text = "";

        public TextDocument() { }

        public TextDocument(string initialText) { text = initialText ?? ""; }

        public string Text
        {
            get { return text; }
            set
            {
                value = value ?? "";
                if (value == text) return;
                text = value;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TextChanged;
    }
}
