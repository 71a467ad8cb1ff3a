/*
 * Password box for touch screens: the real text is kept in Password and the box shows one
 * asterisk per character. Typing, Backspace and Delete edit Password at the caret, copy, cut and
 * paste are blocked, and every change raises PasswordChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Taldarix.Common.UI
{
    public class TouchablePasswordBox : TouchableBoxBase
    {
        private string _password = string.Empty;

        public event RoutedEventHandler PasswordChanged;

        public TouchablePasswordBox()
        {
            CommandManager.AddPreviewExecutedHandler(this, BlockClipboard);
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value ?? string.Empty;
                Text = new string('*', _password.Length);
                CaretIndex = Text.Length;
                PasswordChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public void ClearSecurePassword()
        {
            Password = string.Empty;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
                return;

            var start = RemoveSelection();
            SetPassword(_password.Insert(start, e.Text), start + e.Text.Length);
            e.Handled = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Space)
                return;

            var selected = SelectionLength > 0;
            var start = RemoveSelection();
            if (e.Key == Key.Space)
                SetPassword(_password.Insert(start, " "), start + 1);
            else if (selected)
                SetPassword(_password, start);
            else if (e.Key == Key.Back && start > 0)
                SetPassword(_password.Remove(start - 1, 1), start - 1);
            else if (e.Key == Key.Delete && start < _password.Length)
                SetPassword(_password.Remove(start, 1), start);
            e.Handled = true;
        }

        private int RemoveSelection()
        {
            var start = System.Math.Min(SelectionStart, _password.Length);
            var length = System.Math.Min(SelectionLength, _password.Length - start);
            if (length > 0)
                _password = _password.Remove(start, length);
            return start;
        }

        private void SetPassword(string password, int caretIndex)
        {
            Password = password;
            CaretIndex = caretIndex;
        }

        private static void BlockClipboard(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
                e.Handled = true;
        }
    }
}
