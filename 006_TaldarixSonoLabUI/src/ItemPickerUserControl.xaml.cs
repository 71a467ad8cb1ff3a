/*
 * A button control that opens the pick-one-string dialog. A click on either button measures every
 * string in ItemsSource in the list font at the control's current DPI. It then builds an
 * ItemPickerDialogViewModel from the widest width, DialogTitle, InitialSelection and
 * SelectionPrompt, and shows it through StaticDialogBoxManager. The chosen string is written to
 * SelectedItem only when the dialog returns true. The DPI scale is captured at construction and
 * refreshed whenever the control's display scale changes.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using log4net.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Taldarix.SonoLab.UI
{
    /// <summary>
    /// Interaction logic for ItemPickerUserControl.xaml
    /// This displays a simple button that when clicked opens up a dialog that allows the user to select
    /// one string (property) object from a list of strings. Colors the background of the button to the color 
    /// provided by the calling routine.
    /// 
    /// When instantiating the ItemPicker the following should be set:
    ///     ItemPicker.ItemsSource = your source of items
    ///     ItemPicker.SelectedItem = Your selectedItem
    ///     ItemPicker.SelectionPrompt = A label that is displayed next to the current selection value supplied above
    /// </summary>
    public partial class ItemPickerUserControl : UserControl
    {
        /// <summary>
        /// SelectionPrompt is handed to the dialog as the label shown before the current pick, and
        /// DialogTitle becomes the dialog's title.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(ItemPickerUserControl),
            new PropertyMetadata("Pick Item"));

        public static readonly DependencyProperty DialogTitleProperty =
            DependencyProperty.Register("DialogTitle", typeof(string), typeof(ItemPickerUserControl),
            new PropertyMetadata("Pick Item"));

        public static readonly DependencyProperty SelectionPromptProperty =
            DependencyProperty.Register("SelectionPrompt", typeof(string), typeof(ItemPickerUserControl),
            new PropertyMetadata("Current Selection"));

        /// <summary>
        /// Registered without metadata, so ItemsSource starts as null until it is set.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<String>), typeof(ItemPickerUserControl),
            null);

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(string), typeof(ItemPickerUserControl),
            new PropertyMetadata(null));

        /// <summary>
        /// InitialSelection is only the dialog's starting pick and is never updated from the
        /// result, so SelectedItem and InitialSelection can differ after a pick.
        /// </summary>
        public static readonly DependencyProperty InitialSelectionProperty =
            DependencyProperty.Register("InitialSelection", typeof(string), typeof(ItemPickerUserControl),
            null);

        private readonly FontFamily DEFAULT_ITEM_LIST_FONT_FAMILY = new FontFamily("Segoe UI");
        private FontStyle DEFAULT_ITEM_LIST_FONT_STYLE = FontStyles.Normal;
        private FontWeight DEFAULT_ITEM_LIST_FONT_WEIGHT = FontWeights.Bold;
        private FontStretch DEFAULT_ITEM_LIST_FONT_STRETCH = FontStretches.Normal;
        /// <summary>
        /// Chosen once per instance from the touch-screen setting: 20 on touch screens and 12
        /// otherwise.
        /// </summary>
        private int DEFAULT_ITEM_LIST_FONT_SIZE = InstrumentConfiguration.Instrument_IsTouchScreen ? 20 : 12;

        private static ILogger _logger = Common.LoggerManager.GetLogger();
        private DpiScale _pixelsPerDpi;

        public ItemPickerUserControl()
        {
            InitializeComponent();
            // The DPI is read once here, and OnDpiChanged replaces it later.
            _pixelsPerDpi = VisualTreeHelper.GetDpi(this);
        }

        public String ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public String DialogTitle
        {
            get { return (string)GetValue(DialogTitleProperty); }
            set { SetValue(DialogTitleProperty, value); }
        }

        public String SelectionPrompt
        {
            get { return (string)GetValue(SelectionPromptProperty); }
            set { SetValue(SelectionPromptProperty, value); }
        }

        public IEnumerable<String> ItemsSource
        {
            get { return (IEnumerable<String>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public String SelectedItem
        {
            get
            {
                // Every read and write through these accessors is logged. Bindings set the
                // dependency property directly, so they bypass this logging.
                _logger.Info("retrieving SelectedItem");
                return (String)GetValue(SelectedItemProperty);
            }
            set
            {
                _logger.Info("SelectedItem = " + value);
                SetValue(SelectedItemProperty, value);
            }
        }

        public string InitialSelection
        {
            get
            {
                return (string)GetValue(InitialSelectionProperty);
            }
            set
            {
                SetValue(InitialSelectionProperty, value);
            }
        }

        /// <summary>
        /// Measures one line in the list font. Passing PixelsPerDip from the stored DpiScale
        /// matches the display-mode layout to the monitor's scale, for example 1.5 at 144 DPI.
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
                _pixelsPerDpi.PixelsPerDip);

            return new Size(formattedText.Width, formattedText.Height);
        }

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            // Keeping the new scale means later clicks measure with the current monitor's DPI.
            _pixelsPerDpi = newDpi;
        }

        private void PickItem_Click(object sender, RoutedEventArgs e)
        {
            // double.MinValue remains only when ItemsSource is empty or null, and it then becomes the
            // int.MinValue no-width value for the dialog.
            double lengthOfLongestItemFound = double.MinValue;
            foreach (var item in ItemsSource ?? new String[0])
            {
                var measurement = MeasureString(item);
                if (measurement.Width > lengthOfLongestItemFound)
                {
                    lengthOfLongestItemFound = measurement.Width;
                }
            }

            // The widest width is rounded to a whole number, so 233.7 becomes 234. The dialog then
            // clamps it to three quarters of the screen width.
            var pickerDialog = new ItemPickerDialogViewModel(DialogTitle, ItemsSource, lengthOfLongestItemFound == double.MinValue ? int.MinValue : Convert.ToInt32(lengthOfLongestItemFound), InitialSelection, SelectionPrompt);

            var result = StaticDialogBoxManager.ShowDialog(pickerDialog);
            // A cancel, or an accept refused because of a null pick, leaves SelectedItem at its
            // previous value.
            if (result == true)
            {
                SelectedItem = pickerDialog.SelectedItem;
            }
        }
    }
}
