/*
 * Holds the state of the pick-one-string dialog. It copies the offered strings, chooses the
 * starting pick, and exposes layout sizes derived from the screen size and the touch-screen
 * setting. Setting SelectedItem also sets IsAcceptEnabled. The accept and cancel commands set
 * DialogResult before calling RequestClose, so the caller should read SelectedItem only after the
 * dialog returns true.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Taldarix.SonoLab.UI
{
    public class ItemPickerDialogViewModel : DialogViewModelBase
    {
        private static ILogger _logger = Common.LoggerManager.GetLogger();
        /// <summary>
        /// Stays 0 unless the constructor receives a real width.
        /// </summary>
        private int _widthOfLongestItem;
        /// <summary>
        /// Button height is 50 on touch screens and 40 otherwise, and it is fixed at construction.
        /// </summary>
        private readonly int _buttonHeight = InstrumentConfiguration.Instrument_IsTouchScreen ? 50 : 40;
        private readonly int _scrollerWidth = InstrumentConfiguration.Instrument_IsTouchScreen ?
            Convert.ToInt32(SystemParameters.VerticalScrollBarWidth) : Convert.ToInt32(SystemParameters.VerticalScrollBarWidth);
        private List<string> _itemsToPickFrom = new List<string>();
        private string _selectedItemLabel = "Selected:";
        private string _selectedItemText = string.Empty;
        private bool _isAcceptEnabled = false;
        private readonly Thickness DEFAULT_BUTTON_MARGIN = new Thickness { Left = 0, Right = 0, Top = 5, Bottom = 5 };
        /// <summary>
        /// Three quarters of the primary screen width, so 1920 gives 1440. This is the largest
        /// value WidthOfLongestItem will hold.
        /// </summary>
        private readonly int _maxDialogWidth = Convert.ToInt32(.75 * SystemParameters.PrimaryScreenWidth);

        public ItemPickerDialogViewModel(
            string title,
            IEnumerable<string> itemsToPickFrom,
            int widthOfLongestItem = int.MinValue,
            string initialSelection = null,
            string selectedItemLabel = null)
        {
            Title = title;
            // int.MinValue means the caller measured nothing, so the width is left at 0.
            if (widthOfLongestItem != int.MinValue)
            {
                this.WidthOfLongestItem = widthOfLongestItem;
            }

            // With null items the SelectedItem setter never runs, so IsAcceptEnabled stays false
            // and the label keeps its default.
            if (itemsToPickFrom != null)
            {
                // The items are copied into a new list, so later changes to the caller's
                // collection are not seen by the dialog.
                _itemsToPickFrom.AddRange(itemsToPickFrom);
                // An initial selection that is null, empty or not among the items is replaced by
                // the first item. With an empty list the else branch stores initialSelection as
                // given, so a null there leaves Accept disabled.
                if ((String.IsNullOrEmpty(initialSelection) || !itemsToPickFrom.Contains(initialSelection)) && _itemsToPickFrom.Count > 0)
                {
                    // No initial selection or provided initial selection
                    // is not in the items to pick from - select the first item
                    SelectedItem = _itemsToPickFrom[0];
                }
                else
                {
                    SelectedItem = initialSelection;
                }
                // The label keeps its default text unless a non-empty one is given.
                if (!String.IsNullOrEmpty(selectedItemLabel))
                {
                    SelectedItemLabel = selectedItemLabel;
                }
            }

            AcceptPickCommand = new DelegateCommand(Exec_AcceptPickCommand);
            CancelPickCommand = new DelegateCommand(Exec_CancelPickCommand);
        }

        public DelegateCommand CancelPickCommand { get; private set; }
        private void Exec_CancelPickCommand()
        {
            // Cancel always reports false, whatever is selected.
            DialogResult = false;
            RequestClose();
        }

        public DelegateCommand AcceptPickCommand { get; private set; }
        private void Exec_AcceptPickCommand()
        {
            DialogResult = (SelectedItem != null); //Return false if the selected item is null.
            RequestClose();
        }


        public IEnumerable<String> ItemsToPickFrom { get { return _itemsToPickFrom; } }

        public string SelectedItem
        {
            get
            {
                return _selectedItemText;
            }
            set
            {
                this.SetProperty(ref _selectedItemText, value);
                // Only null disables Accept; an empty string still counts as a pick.
                IsAcceptEnabled = (SelectedItem != null);
            }
        }

        public int ButtonHeight
        {
            get
            {
                _logger.Info($"ButtonHeight is {_buttonHeight}");
                return _buttonHeight;
            }
        }

        public Thickness ButtonMargin
        {
            get
            {
                return DEFAULT_BUTTON_MARGIN;
            }
        }

        public int ButtonRowHeight
        {
            get
            {
                // Adds button height, top and bottom margins, and 10. That gives 50 + 5 + 5 + 10 =
                // 70 on a touch screen and 60 otherwise.
                int buttonRowHeight = ButtonHeight + Convert.ToInt32(ButtonMargin.Top + ButtonMargin.Bottom) + 10;
                _logger.Info($"ButtonRowHeight is {buttonRowHeight}");
                return buttonRowHeight;
            }
        }

        public int MaxItemListHeight
        {
            get
            {
                // Half the primary screen height, read again on each get, so 1080 gives 540.
                var listHeight = Convert.ToInt32(0.5 * SystemParameters.PrimaryScreenHeight);
                _logger.Info($"MaxHeight of picker list is {listHeight}");
                return listHeight;
            }
        }
        public int WidthOfLongestItem
        {
            get
            {
                return _widthOfLongestItem;
            }
            set
            {
                // Clamps the width, so a measured 1600 on a 1920-wide screen is stored as 1440.
                // SetProperty raises change notification only when the stored value actually
                // differs.
                if (value > _maxDialogWidth)
                {
                    SetProperty(ref _widthOfLongestItem, _maxDialogWidth);
                }
                else
                {
                    SetProperty(ref _widthOfLongestItem, value);
                }
            }
        }
        public int ScrollerWidth { get { return this._scrollerWidth; } }

        public string SelectedItemLabel
        {
            get { return _selectedItemLabel; }
            set { SetProperty(ref _selectedItemLabel, value); }
        }

        public bool IsAcceptEnabled
        {
            get { return _isAcceptEnabled; }
            set { SetProperty(ref _isAcceptEnabled, value); }
        }

        public String Title { get; private set; }

    }
}
