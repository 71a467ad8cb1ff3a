// Stand-in for AvalonEdit's TextArea (AvalonEdit package), which NuGet does not serve here:
// a plain WPF TextBox that edits the text and asks the read-only section provider before an insert.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>Tells which parts of the document may be edited.</summary>
    public interface IReadOnlySectionProvider
    {
        bool CanInsert(int offset);
        IEnumerable<ISegment> GetDeletableSegments(ISegment segment);
    }

    /// <summary>The editing surface of a TextEditor.</summary>
    public class TextArea : Decorator
    {
        internal readonly TextBox TextBox = new TextBox
        {
            AcceptsReturn = true,
            AcceptsTab = true,
            FontFamily = new FontFamily("Consolas"),
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        public TextArea()
        {
            Child = TextBox;
            TextBox.PreviewTextInput += (s, e) => e.Handled = ReadOnlySectionProvider != null && !ReadOnlySectionProvider.CanInsert(TextBox.CaretIndex);
        }

        public IReadOnlySectionProvider ReadOnlySectionProvider { get; set; }
    }
}
