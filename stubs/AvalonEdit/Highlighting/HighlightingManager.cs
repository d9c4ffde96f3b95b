// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting.HighlightingManager: looks up the built-in modes by name (colours are not drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>
    /// The highlighting modes AvalonEdit ships with, found by their case-sensitive name.
    /// </summary>
    public class HighlightingManager
    {
        private sealed class Definition : IHighlightingDefinition
        {
            public Definition(string name) { Name = name; }
            public string Name { get; }
            public override string ToString() => Name;
        }

        private readonly Dictionary<string, IHighlightingDefinition> definitions;

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        private HighlightingManager()
        {
            definitions = new[] { "XmlDoc", "C#", "JavaScript", "HTML", "ASP/XHTML", "Boo", "Coco", "CSS", "C++", "Java", "Patch", "PowerShell", "PHP", "TeX", "VB", "XML", "MarkDown", "TSQL" }
                .ToDictionary(n => n, n => (IHighlightingDefinition)new Definition(n), StringComparer.Ordinal);
        }

        public IEnumerable<IHighlightingDefinition> HighlightingDefinitions => definitions.Values;

        /// <summary>
        /// The mode with this name, or null.
        /// </summary>
        public IHighlightingDefinition GetDefinition(string name)
        {
            if (name == null) return null;
            definitions.TryGetValue(name, out var definition);
            return definition;
        }
    }
}
