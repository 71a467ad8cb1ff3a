/*
 * Extends the AvalonEdit text editor with a two-way bindable Source string that mirrors the
 * document text, and with Python color coding read from an embedded XSHD resource. A change from a
 * binding goes through OnSourceChanged into the document. An edit goes back through the
 * TextChanged handler into Source, and the _applying flag stops each direction from starting the
 * other. The constructor sets editor options and makes all text editable; OnInitialized then
 * attaches the text handler and the highlighting.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Taldarix.Scripting.Core;


namespace Taldarix.Scripting.UI
{
    public class EditorAugment : TextEditor
    {
        /// <summary>
        /// Two-way by default, so a binding to a view model string both fills the editor and
        /// receives each edit without setting Mode.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(EditorAugment),
                                        new FrameworkPropertyMetadata(null,
                                            FrameworkPropertyMetadataOptions.AffectsRender |
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                            OnSourceChanged));
        
        /// <summary>
        /// Used to prevent the source changed and text changed events from both perpetuating back and forth
        /// </summary>
        private bool _applying = false;

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EditorAugment aug)
                aug.OnSource(e);
        }

        private void OnSource(DependencyPropertyChangedEventArgs e)
        {
            // Set only while EditorAugment_TextChanged pushes the document text into Source.
            // Returning here stops that push from writing the same text back into the document,
            // which would raise TextChanged again.
            if (_applying)
            {
                return;
            }

            var text = (string)e.NewValue;
            
            // A null Source leaves the current document text in place rather than clearing it.
            if (text == null)
            {
                return;
            }
            
            var document = Document;
            if (document == null)
            {
                var newDocument = new TextDocument(text);
                // SetCurrentValue keeps any binding on the Document property in place.
                SetCurrentValue(DocumentProperty, newDocument);
            }
            else
            {
                document.Text = text;
            }
        }

        private void EditorAugment_TextChanged(object sender, System.EventArgs e)
        {
            var document = Document;
            // The flag is raised and lowered around this one SetCurrentValue call, so OnSource
            // skips only that call's change notification.
            _applying = true;
            SetCurrentValue(SourceProperty, document.Text);
            _applying = false;
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // sign up to get our own version of the event
            TextChanged += EditorAugment_TextChanged;
            SyntaxHighlighting = LoadPythonHighlighting();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }


        /// <summary>
        /// Load the highlighting definition so that Python/iron python scripts will be color coded.
        /// </summary>
        private IHighlightingDefinition LoadPythonHighlighting()
        {
            using(Stream s = GetType().Assembly.GetManifestResourceStream("Taldarix.Scripting.Resources.ICSharpCode.PythonBinding.Resources.Python.xshd"))
            using(XmlTextReader reader = new XmlTextReader(s))
            {
                // Builds the definition from the XSHD rules and resolves any referenced
                // definitions through the shared HighlightingManager.
                return HighlightingLoader.Load(reader, HighlightingManager.Instance);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public EditorAugment()
        {
            // It is bug from AvalonEdit that CJK IME's composition string will not be rendered.
            // Fix it with reinstalling IME support.
            var options = new TextEditorOptions
            {
                EnableImeSupport = false
            };
            // The same options object is also assigned to Options below, so both references share
            // one set of settings.
            TextArea.SetCurrentValue(OptionsProperty, options);

            // Have to allow edit of all text in the document
            TextArea.ReadOnlySectionProvider = NoReadOnlySections.Instance;

            // Setting options differently keeps bug as of from occurring
            Options = options;

        }

        public string Source
        {
            set { SetValue(SourceProperty, value); }
            get { return (string)GetValue(SourceProperty); }
        }

    }
}
