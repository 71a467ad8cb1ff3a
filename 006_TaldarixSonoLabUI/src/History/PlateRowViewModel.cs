/*
 * Holds one plate row's checked and enabled flags as bindable properties; both setters store their
 * value through the inherited SetProperty helper.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.History
{
    public class PlateRowViewModel : ViewModelBase
    {
        #region Private Fields

        private bool _isChecked;
        private bool _isEnabled;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// IsEnabled is never set here, so a new row starts with it false until a caller sets it.
        /// </summary>
        public PlateRowViewModel(bool isChecked)
        {
            IsChecked = isChecked;
        }

        #endregion Constructors

        #region Public Properties

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetProperty(ref _isChecked, value);
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                SetProperty(ref _isEnabled, value);
            }
        }

        #endregion Public Properties
    }
}
