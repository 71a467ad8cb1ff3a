/*
 * Backs a pick button with bindable text, size and prompt properties. Running PickItemCommand
 * measures every entry of ItemsSource in the list font, opens an ItemPickerDialogViewModel sized
 * to the widest entry through StaticDialogBoxManager, and copies the outcome into Selection.
 * ItemsSource and DefaultSelection must be set before the command runs, because both are read only
 * at that moment. Selection holds the picked text after an accepted dialog and null after any
 * other result.
 */
using Taldarix.SonoLab.UI;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Taldarix.Common.UI
{
    public class ItemPickerViewModel : DialogViewModelBase
    {
        private const int DEFAULT_BUTTON_FONT_SIZE = 12;
        private const int DEFAULT_BUTTON_HEIGHT = 26;
        private const int DEFAULT_DPI = 96;
        /// <summary>
        /// These font settings are used only by MeasureString, so changing any of them changes the
        /// width handed to the dialog. The bold weight measures wider than normal weight would.
        /// </summary>
        private readonly FontFamily DEFAULT_ITEM_LIST_FONT_FAMILY = new FontFamily("Segoe UI");
        private FontStyle DEFAULT_ITEM_LIST_FONT_STYLE = FontStyles.Normal;
        private FontWeight DEFAULT_ITEM_LIST_FONT_WEIGHT = FontWeights.Bold;
        private FontStretch DEFAULT_ITEM_LIST_FONT_STRETCH = FontStretches.Normal;
        /// <summary>
        /// Read once when the view model is built, so a later change to the touch-screen setting
        /// does not affect an existing instance. Touch screens measure at 20 and others at 12.
        /// </summary>
        private readonly int DEFAULT_ITEM_LIST_FONT_SIZE = InstrumentConfiguration.Instrument_IsTouchScreen ? 20 : 12;
        private const string DEFAULT_BUTTON_TEXT = "Pick Item";
        private const string DEFAULT_DIALOG_TITLE = "Select Item";
        private const string DEFAULT_SELECTION_PROMPT = "Select Item";

        private string _title;

        /// <summary>
        /// ViewModel constructor
        /// </summary>
        public ItemPickerViewModel(string title, string buttonText = DEFAULT_BUTTON_TEXT, string selectionPrompt = DEFAULT_SELECTION_PROMPT)
        {
            // _title is what the dialog shows as its title. DialogTitle is a separate bindable
            // property and is not passed to the dialog.
            _title = title;
            ButtonText = buttonText;
            SelectionPrompt = selectionPrompt;
            PickItemCommand = new DelegateCommand(Exec_PickItemCommand);
        }

        private string _defaultSelection = string.Empty;
        private string _buttonText = DEFAULT_BUTTON_TEXT;
        private int _buttonFontSize = DEFAULT_BUTTON_FONT_SIZE;
        private string _dialogTitle = DEFAULT_DIALOG_TITLE;
        private string _selectionPrompt = DEFAULT_SELECTION_PROMPT;
        private int _buttonHeight = DEFAULT_BUTTON_HEIGHT;

        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                SetProperty(ref _dialogTitle, value);
            }
        }

        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                SetProperty(ref _buttonText, value);
            }
        }

        public int ButtonFontSize
        {
            get
            {
                return _buttonFontSize;
            }
            set
            {
                SetProperty(ref _buttonFontSize, value);
            }
        }

        public int ButtonHeight
        {
            get
            {
                return _buttonHeight;
            }
            set
            {
                SetProperty(ref _buttonHeight, value);
            }
        }

        public bool IsTouchScreenUI
        {
            get
            {
                return InstrumentConfiguration.Instrument_IsTouchScreen;
            }
        }

        public IEnumerable<string> ItemsSource { get; set; }

        public string DefaultSelection
        {
            get
            {
                return _defaultSelection;
            }
            set
            {
                SetProperty(ref _defaultSelection, value);
            }
        }

        public string SelectionPrompt
        {
            get
            {
                return _selectionPrompt;
            }
            set
            {
                SetProperty(ref _selectionPrompt, value);
            }
        }

        public string Selection { get; set; }

        /// <summary>
        /// Returns the laid-out width and height of one line of text in the list font, using
        /// display-mode formatting. The command uses only the width.
        /// </summary>
        private Size MeasureString(string candidate)
        {
            var formattedText = new FormattedText(
                candidate,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(DEFAULT_ITEM_LIST_FONT_FAMILY, DEFAULT_ITEM_LIST_FONT_STYLE, DEFAULT_ITEM_LIST_FONT_WEIGHT, DEFAULT_ITEM_LIST_FONT_STRETCH),
                DEFAULT_ITEM_LIST_FONT_SIZE,
                Brushes.Black,
                new NumberSubstitution(),
                TextFormattingMode.Display,
                DEFAULT_DPI);

            return new Size(formattedText.Width, formattedText.Height);
        }

        public DelegateCommand PickItemCommand { get; private set; }
        private void Exec_PickItemCommand()
        {
            // double.MinValue marks that no item was measured, and it survives only when
            // ItemsSource is empty.
            double lengthOfLongestItemFound = double.MinValue;
            foreach (var item in this.ItemsSource)
            {
                var measurement = MeasureString(item);
                if (measurement.Width > lengthOfLongestItemFound)
                {
                    lengthOfLongestItemFound = measurement.Width;
                }
            }

            // Convert.ToInt32 rounds to the nearest whole unit, so widths 80.4 and 120.6 give 121.
            // An empty list sends int.MinValue, which the dialog takes as no width given.
            // DefaultSelection becomes the dialog's starting pick and SelectionPrompt becomes its
            // selected-item label.
            var pickerDialog = new ItemPickerDialogViewModel(_title, this.ItemsSource, lengthOfLongestItemFound == double.MinValue ? int.MinValue : Convert.ToInt32(lengthOfLongestItemFound), this.DefaultSelection, this.SelectionPrompt);

            var result = StaticDialogBoxManager.ShowDialog(pickerDialog);

            // Any result other than true, such as a cancel, clears Selection instead of keeping
            // the previous pick.
            if (result == true)
            {
                this.Selection = pickerDialog.SelectedItem;
            }
            else
            {
                this.Selection = null;
            }
        }

    }
}
