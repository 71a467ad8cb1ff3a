/*
 * Holds an observable list of child step view models, of any StepViewModel subtype, so a composite
 * step can present its nested steps.
 */
#region

using System.Collections.ObjectModel;

#endregion

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class CompositeStepViewModel : StepViewModel
    {
        #region Data Members

        /// <summary>
        /// Starts as an empty collection, so a new instance has no children rather than null.
        /// </summary>
        private ObservableCollection<StepViewModel> _stepViewModels = new ObservableCollection<StepViewModel>();

        #endregion

        #region Properties

        public ObservableCollection<StepViewModel> StepViewModels
        {
            get { return _stepViewModels; }
            // Replacing the whole collection goes through the base SetProperty, while adding or
            // removing items raises the collection's own change events.
            set { SetProperty(ref _stepViewModels, value); }
        }

        #endregion
    }
}
