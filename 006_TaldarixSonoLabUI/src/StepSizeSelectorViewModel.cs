/*
 * Keeps a low-to-high list of step sizes and a selected position for a bound view. The up and down
 * commands change only CurrentIndex, whose setter copies the list entry into CurrentValue and
 * re-evaluates both commands, so each button turns off at its end of the list.
 */
using Taldarix.Common;
using Prism.Commands;
using System;
using System.Collections.Generic;

namespace Taldarix.SonoLab.UI
{
	public class StepSizeSelectorViewModel : ViewModelBase
	{
		private List<float> _values;
		private float _currentValue;
		private string _description = string.Empty;
		/// <summary>
		/// Position in _values, which the CurrentIndex setter keeps within 0 to Count - 1.
		/// </summary>
		private int _currentIndex = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="values">list of values, from low to high</param>
		/// <param name="description">one line of descriprion for values</param>
		/// <param name="defaultIndex">index in the values list that should be selected by default</param>
		public StepSizeSelectorViewModel(List<float> values, string description = "Step Size, mm", int defaultIndex = 0)
		{
			if (values == null || values.Count == 0)
			{
				throw new InvalidOperationException("List of input values is null or empty");
			}

			if (string.IsNullOrWhiteSpace(description))
			{
				throw new InvalidOperationException("Valid description for values should be provided");
			}

			_values = values;
			Description = description;

			// The commands must exist before CurrentIndex is first set, because its setter calls
			// RaiseCanExecuteChanged on both.
			MoveUpCommand = new DelegateCommand(MoveUp, CanExecuteMoveUp);
			MoveDownCommand = new DelegateCommand(MoveDown, CanExecuteMoveDown);

			// Any out-of-range default falls back to the first entry: for values {0.5, 1, 5} and
			// defaultIndex 3, index 0 and value 0.5 are selected.
			if (defaultIndex < values.Count && defaultIndex > 0)
			{
				CurrentIndex = defaultIndex;
			}
			else
			{
				CurrentIndex = 0;
			}
		}

		#region Commands

		public DelegateCommand MoveUpCommand { get; private set; }
		public DelegateCommand MoveDownCommand { get; private set; }

		#endregion Commands

		#region Properties

		public float CurrentValue
		{
			get { return _currentValue; }
			set { SetProperty(ref _currentValue, value); }
		}

		public string Description
		{
			get { return _description; }
			set { SetProperty(ref _description, value); }
		}

		/// <summary>
		/// Selected value index
		/// </summary>
		public int CurrentIndex
		{
			get { return _currentIndex; }
			set
			{
				// An out-of-range request is ignored and leaves the index and value unchanged, but
				// both commands are still refreshed.
				if (value < _values.Count && value >= 0)
				{
					_currentIndex = value;
					CurrentValue = _values[_currentIndex];

				}

				MoveUpCommand.RaiseCanExecuteChanged();
				MoveDownCommand.RaiseCanExecuteChanged();
			}
		}

		#endregion Properties

		#region Private Methods

		/// <summary>
		/// Increment step size index
		/// </summary>
		private void MoveUp()
		{
			CurrentIndex++;
		}

		/// <summary>
		/// Decrement step size index
		/// </summary>
		private void MoveDown()
		{
			CurrentIndex--;
		}

		private bool CanExecuteMoveUp()
		{
			// True only while a larger entry remains: with three values, index 2 disables MoveUp.
			return _currentIndex < _values.Count - 1;
		}

		private bool CanExecuteMoveDown()
		{
			return _currentIndex > 0;
		}
		#endregion //Private Methods
	}
}
