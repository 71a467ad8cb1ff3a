// Stand-in for AvalonEdit's highlighting types (AvalonEdit package), which NuGet does not serve here.
// The plain editor draws no colours: a definition holds the name its XSHD file gives.
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    /// <summary>The shared place that highlighting definitions are resolved from.</summary>
    public class HighlightingManager
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        private class Definition : IHighlightingDefinition
        {
            public string Name { get; set; }
        }

        /// <summary>Reads an XSHD SyntaxDefinition; throws XmlException on anything else.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            reader.MoveToContent();
            if (reader.LocalName != "SyntaxDefinition")
                throw new XmlException("Not an XSHD SyntaxDefinition: " + reader.LocalName);
            return new Definition { Name = reader.GetAttribute("name") };
        }
    }
}
