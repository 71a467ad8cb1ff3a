/*
 * Drives a message dialog's icon: assigning IconType sets the four visibility flags so that at
 * most one is true, and each flag's setter notifies bound views. A new instance has every flag
 * false and the type None, so it shows no icon until a type is assigned.
 */
using Prism.Mvvm;
using System.Windows;

namespace Taldarix.Common
{
    public class MessageBoxIconViewModel : BindableBase
    {
        private bool _errorIconVisible;
        public bool ErrorIconVisible
        {
            get { return _errorIconVisible; }
            // SetProperty raises PropertyChanged only when the value differs, so assigning the
            // same type again sends no notifications for flags that stay unchanged.
            set { SetProperty(ref _errorIconVisible, value); }
        }

        private bool _warningIconVisible;
        public bool WarningIconVisible
        {
            get { return _warningIconVisible; }
            set { SetProperty(ref _warningIconVisible, value); }
        }

        private bool _questionIconVisible;
        public bool QuestionIconVisible
        {
            get { return _questionIconVisible; }
            set { SetProperty(ref _questionIconVisible, value); }
        }

        private bool _infoIconVisible;
        public bool InfoIconVisible
        {
            get { return _infoIconVisible; }
            set { SetProperty(ref _infoIconVisible, value); }
        }

        /// <summary>
        /// None as the default matches the initial state of all four flags being false.
        /// </summary>
        private MessageBoxImage _iconType = MessageBoxImage.None;
        public MessageBoxImage IconType
        {
            get { return _iconType; }
            set
            {
                // The getter returns this raw value, even if it is an alias or outside the cases
                // below.
                _iconType = value;
                // MessageBoxImage aliases share values, so Hand and Stop reach the Error case,
                // Exclamation reaches Warning, and Asterisk reaches Information.
                switch (value)
                {
                    case MessageBoxImage.Error:
                        ErrorIconVisible = true;
                        WarningIconVisible = false;
                        QuestionIconVisible = false;
                        InfoIconVisible = false;
                        break;
                    case MessageBoxImage.Warning:
                        ErrorIconVisible = false;
                        WarningIconVisible = true;
                        QuestionIconVisible = false;
                        InfoIconVisible = false;
                        break;
                    case MessageBoxImage.Question:
                        ErrorIconVisible = false;
                        WarningIconVisible = false;
                        QuestionIconVisible = true;
                        InfoIconVisible = false;
                        break;
                    case MessageBoxImage.Information:
                        ErrorIconVisible = false;
                        WarningIconVisible = false;
                        QuestionIconVisible = false;
                        InfoIconVisible = true;
                        break;
                    // None and any undefined enum value hide every icon.
                    default:
                        ErrorIconVisible = false;
                        WarningIconVisible = false;
                        QuestionIconVisible = false;
                        InfoIconVisible = false;
                        break;
                }
            }
        }


    }
}
