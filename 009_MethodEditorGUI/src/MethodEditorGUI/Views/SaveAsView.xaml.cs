/*
 * Chooses where keyboard focus lands when the save-as view appears or first gets text. Becoming
 * visible queues ApplyInitialFocus at Render priority, and the first TextChanged calls it
 * directly. On touchscreen instruments it focuses the text box only when that box is empty, and
 * otherwise focuses the helper field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Taldarix.Common;

namespace MethodEditorGUI.Views
{
    /// <summary>
    /// Interaction logic for SaveAsView.xaml
    /// </summary>
    public partial class SaveAsView : UserControlViewBase
    {
        /// <summary>
        /// Set by the first TextChanged, so caret placement and focus happen only once and later
        /// edits leave focus alone.
        /// </summary>
        private bool _isInitialized = false;


        public SaveAsView()
        {
            InitializeComponent();
            textBox.TextChanged += TextBox_TextChanged;
        }


        private void SaveAsViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The helper field is enabled and shown only on touchscreen instruments, where it
            // takes focus in place of a non-empty text box.
            firstTabStop.IsEnabled = InstrumentConfiguration.Instrument_IsTouchScreen;
            firstTabStop.Visibility = InstrumentConfiguration.Instrument_IsTouchScreen ? Visibility.Visible : Visibility.Hidden;
        }


        private void UserControlViewBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(System.Convert.ToBoolean(e.NewValue))
            {
                // Queued on the dispatcher instead of focusing from inside the visibility-change
                // handler itself.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action(() => ApplyInitialFocus()));
            }
        }


        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isInitialized == false)
            {
                _isInitialized = true;

                // Moves the caret past any existing text: with five characters, the caret goes to
                // index 5.
                textBox.CaretIndex = textBox.Text.Length;
                ApplyInitialFocus();
            }
        }


        private void ApplyInitialFocus()
        {
            if (InstrumentConfiguration.Instrument_IsTouchScreen)
            {
                // The keyboard will pop up automatically if the TextBox gets focus.
                // However, only set focus if the text is empty, as this prevents the
                // cursor from jumping to the front of the text when the user clicks into the
                // middle of the or the end of the text.
                {
                    if (textBox.Text.Equals(string.Empty))
                    {
                        textBox.Focus();
                    }
                    else
                    {
                        firstTabStop.Focus();
                    }
                }
            }
            else
            {
                textBox.Focus();
            }
        }
    }
}
