// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting.IHighlightingDefinition: a named highlighting mode.
namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }
}
