/*
 * Base view model for one method step: it tracks whether the step is the active one, which Clear
 * resets, and exposes the configuration's multi-column flag for bindings.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public abstract class StepViewModel : UserControlViewModelBase
    {
        private bool _isSelected = false;

        protected StepViewModel()
        {
        }

        /// <summary>
        /// Overrides that skip the base call leave IsSelected set.
        /// </summary>
        public virtual void Clear()
        {
            IsSelected = false;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool HasMultipleColumns => InstrumentConfiguration.HasMultipleColumns;
    }
}
