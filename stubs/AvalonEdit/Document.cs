// Stand-in for AvalonEdit's document types (AvalonEdit package), which NuGet does not serve here.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A range of the document text.</summary>
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
    }

    /// <summary>The text an editor shows; TextChanged tells the editor of each change.</summary>
    public class TextDocument
    {
        private string _text;

        public TextDocument(string text)
        {
            _text = text ?? "";
        }

        public string Text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value)
                    return;
                _text = value;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TextChanged;
    }
}
