/*
 * Shows the current method state and the instrument substate as text. Both are updated from
 * aggregator events, and the method state is shown as "--" when there is no current method.
 */
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
	public class StateViewModel : ViewModelBase
	{
		private const string N_A = "--";

		ICurrentMethodManager _currentMethodManager;
		private string _methodState = N_A;

		private IInstrumentStatus _instrumentStatus;

		InstrumentSubState _substate = InstrumentSubState.None;

		private string _methodStateInfo = string.Empty;

		private string _substateText = string.Empty;

		public StateViewModel( IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager)
		{
			_currentMethodManager = currentMethodManager;
			_instrumentStatus = instrumentStatus;

			_eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
			_eventAggregator.GetEvent<SubstateChanged>().Subscribe(HandleSubstateChanged);
		}

		void HandleMethodStateChanged(MethodState methodState)
		{
			UpdateMethodStateDisplay();
		}

		public void ActivateTab()
		{
		}

		public void DeactivateTab()
		{
		}

		private void UpdateMethodStateDisplay()
		{
			// With no current method, "--" is shown whatever the state. Otherwise the text comes
			// from the instrument status rather than from the event argument.
			if (_currentMethodManager.CurrentMethod == null)
			{
				MethodStateDisplay = N_A;
			}
			else
			{
				MethodState state = _instrumentStatus.CurrentMethodState;
				string description = state.ToDescription();
				MethodStateDisplay = description;
			}
		}

		public string MethodStateInfo
		{
			get { return _methodStateInfo; }
			set { SetProperty(ref _methodStateInfo, value); }
		}

		void HandleSubstateChanged(InstrumentSubState substate)
		{
			Substate = substate;
		}

		InstrumentSubState Substate
		{
			get { return _substate; }
			set
			{
				// Each substate change replaces the displayed text with the description of the new
				// substate.
				_substate = value;
				SubstateText = value.ToDescription();
			}
		}

		public string SubstateText
		{
			get { return _substateText; }
			set { SetProperty(ref _substateText, value); }
		}

		public Visibility SubstateVisibility
		{
			get
			{
				// Visible when substates are configured for display. Otherwise the area is
				// Collapsed while a substate is set and Hidden when it is None.
				return InstrumentConfiguration.Taldarix_DisplaySubStates ? Visibility.Visible :
					Substate != InstrumentSubState.None ? Visibility.Collapsed : Visibility.Hidden;
			}
		}

		public string MethodStateDisplay
		{
			get { return _methodState; }
			set { SetProperty(ref _methodState, value); }
		}
	}
}
