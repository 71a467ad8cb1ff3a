/*
 * Gives the text box keyboard focus once the view has loaded, unless the instrument configuration
 * reports a touch screen. On the first text change only, it puts the caret after the text.
 */
using Taldarix.Common;
using System.Windows;
using System.Windows.Controls;

namespace MethodEditorGUI.Views
{
    /// <summary>
    /// Interaction logic for InputMessageDialogView.xaml
    /// </summary>
    public partial class InputMessageDialogView : UserControlViewBase
    {
        /// <summary>
        /// Set at the first TextChanged and never cleared, so later typing or pasting leaves the
        /// caret where the user put it.
        /// </summary>
        private bool _isInitialized = false;

        public InputMessageDialogView()
        {
            InitializeComponent();
            Loaded += InputMessageDialogView_Loaded;
            textBox.TextChanged += TextBox_TextChanged;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                textBox.CaretIndex = textBox.Text.Length;
            }
        }

        private void InputMessageDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set here, not in the constructor, because the box must be in the loaded
            // visual tree to take keyboard focus.
            if (!InstrumentConfiguration.Instrument_IsTouchScreen)
                textBox.Focus();
        }
    }
}
