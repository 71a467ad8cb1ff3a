/*
 * Backs a dialog of up to three large buttons, each with its text, a description and a bold
 * description beneath it. Pressing a button records its number (1 to 3) in SelectedButton and
 * closes the dialog; closing it any other way leaves SelectedButton at 0. The icon is the message
 * box image handed to the constructor.
 */
using Prism.Commands;
using System.Windows;

namespace Taldarix.Common.UI
{
    public class BigButtonsViewModel : DialogViewModelBase
    {
        public BigButtonsViewModel(MessageBoxImage image)
        {
            Image = image;
            ButtonCommand = new DelegateCommand<string>(SelectButton);
        }

        public MessageBoxImage Image { get; }

        public string Title { get; set; }

        public string Text1 { get; set; }
        public string Description1 { get; set; }
        public string BoldDescription1 { get; set; }

        public string Text2 { get; set; }
        public string Description2 { get; set; }
        public string BoldDescription2 { get; set; }

        public string Text3 { get; set; }
        public string Description3 { get; set; }

        public bool IsButton3Visible => !string.IsNullOrEmpty(Text3);

        /// <summary>
        /// The number of the button pressed, 1 to 3; 0 while none has been.
        /// </summary>
        public int SelectedButton { get; private set; }

        /// <summary>
        /// Takes the button number ("1", "2" or "3") as its parameter.
        /// </summary>
        public DelegateCommand<string> ButtonCommand { get; private set; }

        private void SelectButton(string buttonNumber)
        {
            SelectedButton = int.Parse(buttonNumber);
            DialogResult = true;
            RequestClose();
        }
    }
}
