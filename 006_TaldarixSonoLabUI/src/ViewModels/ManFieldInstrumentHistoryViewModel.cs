/*
 * Shows the transducer dose history kept in the injected dosage repository, and tells bindings to
 * re-read it whenever a method-state event reports a stopped method.
 */
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.InstrumentHistory;
using System.Collections.Generic;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldInstrumentHistoryViewModel : ViewModelBase
    {
        private IDosageRepository _dosageRepository;
        public ManFieldInstrumentHistoryViewModel(IDosageRepository dosageRespoitory)
        {
            _dosageRepository = dosageRespoitory;
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
        }

        private void HandleMethodStateChanged(MethodState state)
        {
            if (state.IsStopped())
                RaisePropertyChanged("DoseHistory");
        }

        /// <summary>
        /// Read straight from the repository on each access, so a raised change always yields the
        /// repository's current data.
        /// </summary>
        public IEnumerable<TransducerDosageHistory> DoseHistory => _dosageRepository.DoseHistory;        
    }
}
