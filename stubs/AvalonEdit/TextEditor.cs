// Stand-in for AvalonEdit's TextEditor (AvalonEdit package), which NuGet does not serve here:
// a WPF control that shows and edits its Document through a plain TextBox.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditorOptions
    {
        public bool EnableImeSupport { get; set; } = true;
        public bool ShowBoxForControlCharacters { get; set; } = true;
        public bool ShowSpaces { get; set; }
        public bool ShowTabs { get; set; }
        public bool ShowEndOfLine { get; set; }
    }

    public class TextEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(TextDocument), typeof(TextEditor),
                new FrameworkPropertyMetadata(null, (d, e) => ((TextEditor)d).OnDocumentChanged((TextDocument)e.OldValue, (TextDocument)e.NewValue)));

        public static readonly DependencyProperty OptionsProperty =
            DependencyProperty.Register("Options", typeof(TextEditorOptions), typeof(TextEditor), new FrameworkPropertyMetadata(null));

        private bool _updatingTextBox;

        public TextEditor()
        {
            TextArea = new TextArea();
            AddVisualChild(TextArea);
            TextArea.TextBox.TextChanged += (s, e) =>
            {
                if (!_updatingTextBox && Document != null)
                    Document.Text = TextArea.TextBox.Text;
            };
            SetCurrentValue(DocumentProperty, new TextDocument(""));
        }

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public TextEditorOptions Options
        {
            get { return (TextEditorOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        /// <summary>Raised after each change of the document text.</summary>
        public event EventHandler TextChanged;

        private void OnDocumentChanged(TextDocument oldDocument, TextDocument newDocument)
        {
            if (oldDocument != null)
                oldDocument.TextChanged -= Document_TextChanged;
            if (newDocument != null)
                newDocument.TextChanged += Document_TextChanged;
            Document_TextChanged(newDocument, EventArgs.Empty);
        }

        private void Document_TextChanged(object sender, EventArgs e)
        {
            var text = Document?.Text ?? "";
            if (TextArea.TextBox.Text != text)
            {
                _updatingTextBox = true;
                TextArea.TextBox.Text = text;
                _updatingTextBox = false;
            }
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => TextArea;

        protected override Size MeasureOverride(Size constraint)
        {
            TextArea.Measure(constraint);
            return TextArea.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TextArea.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
