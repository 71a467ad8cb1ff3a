/*
 * Backs a dialog that edits one or more schedule settings at once, such as several days sharing
 * the same times. Fields start from the first setting in the list. Each edit goes through Changed,
 * which sets a dirty flag and re-queries SaveCommand. Save copies the shared values into every
 * setting, persists through the schedule repository and closes the dialog with a true result.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Scheduler;
using log4net;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.SonoLab.UI.ViewModels {
	public class ScheduleSettingsViewModel : DialogViewModelBase {
		#region Local Variables
		private IScheduleRepository _scheduleRepository;
		private List<ScheduleSetting> _scheduleSettings;
		private ScheduleSetting _originalScheduleSetting;
		private IMethodRepository _methodRepository;
		private bool _isDirty;
		private string _days;
		private TimeSpan _readyTime;
		private TimeSpan _offTime;
		private bool _readyEnabled;
		private bool _offEnabled;
		private string _selectedMethodName;
		private bool _periodicFillEnabled;
		private bool _canEditFillSettings;
		#endregion

		#region Binding Properties
		public string Days {
			get => _days;
			set => SetProperty(ref _days, value);
		}

		/// <summary>
		/// Changed runs even when SetProperty finds an equal value, so any assignment marks the
		/// dialog dirty.
		/// </summary>
		public TimeSpan ReadyTime {
			get => _readyTime;
			set {
				SetProperty(ref _readyTime, value);
				Changed();
				UpdateErrorMessage();
			}
		}

		public TimeSpan OffTime {
			get => _offTime;
			set {
				SetProperty(ref _offTime, value);
				Changed();
				UpdateErrorMessage();
			}
		}

		public bool ReadyEnabled {
			get => _readyEnabled;
			set {
				SetProperty(ref _readyEnabled, value);
				// Fill settings are editable only while Ready is enabled and the instrument
				// supports auto-fill.
				CanEditFillSettings = InstrumentConfiguration.Water_AutoFillIsSupported && ReadyEnabled;
				Changed();
				UpdateErrorMessage();
			}
		}

		public bool OffEnabled {
			get => _offEnabled;
			set {
				SetProperty(ref _offEnabled, value);
				Changed();
				UpdateErrorMessage();
			}
		}

		/// <summary>
		/// An invalid name is rejected. The previous value stays and a message box is shown. Null
		/// or empty is checked as NoMethod, so it is accepted only if NoMethod counts as valid.
		/// </summary>
		public string SelectedMethodName {
			get => _selectedMethodName;
			set {
				var methodValidationResult = MethodValidationResult.NoMethod;
				if (!string.IsNullOrEmpty(value)) {
					methodValidationResult = _methodRepository.GetMethod(value, out _, false);
				}

				if (methodValidationResult.IsValid()) {
					SetProperty(ref _selectedMethodName, value);
					Changed();
				} else {
					string message = "Invalid method: " + methodValidationResult.ToDescription()
						+ "\n\nPlease select a different method";
					StaticDialogBoxManager.ShowMessage(message, "Invalid Method");
				}

				UpdateErrorMessage();
			}
		}

		public bool PeriodicFillEnabled {
			get => _periodicFillEnabled;
			set {
				SetProperty(ref _periodicFillEnabled, value);
				Changed();
			}
		}

		public bool CanEditFillSettings {
			get => _canEditFillSettings;
			set => SetProperty(ref _canEditFillSettings, value);
		}

		public List<TimeSpan> TimeList {
			get;
			private set;
		}

		public List<string> MethodNames {
			get;
			private set;
		}

		private string _errorMessage = "";
		public string ErrorMessage {
			get => _errorMessage;
			set => SetProperty(ref _errorMessage, value);
		}
		#endregion

		#region Commands
		public DelegateCommand SaveCommand {
			get;
			private set;
		}

		public DelegateCommand CancelCommand {
			get;
			private set;
		}

		#endregion

		#region Constructor

		/// <summary>
		/// The settings list must be non-empty because element 0 supplies the initial values. If
		/// the stored method name is invalid, the SelectedMethodName setter shows its message box
		/// during construction and leaves the name unset.
		/// </summary>
		public ScheduleSettingsViewModel(List<ScheduleSetting> scheduleSettings, List<string> methodNames,
			                             IScheduleRepository scheduleRepository, IMethodRepository methodRepository) {
			_scheduleSettings = scheduleSettings;
			_scheduleRepository = scheduleRepository;
			_methodRepository = methodRepository;

			var daysOfTheWeek = _scheduleSettings.Select(ssvm => ssvm.DayOfTheWeek.ToString());
			Days = String.Join(", ", daysOfTheWeek);
			_originalScheduleSetting = _scheduleSettings[0];
			ReadyTime = _originalScheduleSetting.ReadyTime;
			OffTime = _originalScheduleSetting.OffTime;
			ReadyEnabled = _originalScheduleSetting.ReadyEnabled;
			OffEnabled = _originalScheduleSetting.OffEnabled;
			MethodNames = methodNames;
			SelectedMethodName = _originalScheduleSetting.MethodName;
			PeriodicFillEnabled = _originalScheduleSetting.EnablePeriodicFill;

			// Gives 96 entries, from 00:00 to 23:45 in 15-minute steps. The loop stops before
			// 24:00.
			TimeList = new List<TimeSpan>();
			TimeSpan aDay = new TimeSpan(24, 0, 0);
			TimeSpan fifteenMinutes = new TimeSpan(0, 15, 0);
			TimeSpan timeToAdd = new TimeSpan(0, 0, 0);
			while (timeToAdd < aDay) {
				TimeList.Add(timeToAdd);
				timeToAdd = timeToAdd + fifteenMinutes;
			}

			SaveCommand = new DelegateCommand(Save, CanSave);
			CancelCommand = new DelegateCommand(Cancel);

			CanEditFillSettings = InstrumentConfiguration.Water_AutoFillIsSupported && ReadyEnabled;

			// The setters above call Changed, so the flag is cleared here to open the dialog
			// clean.
			_isDirty = false;
		}

		/// <summary>
		/// The same values are written into every edited setting. Periodic fill is stored as off
		/// whenever Ready is off, whatever the checkbox shows.
		/// </summary>
		private void Save() {
			foreach (var ss in _scheduleSettings) {
				ss.ReadyEnabled = ReadyEnabled;
				ss.OffEnabled = OffEnabled;
				ss.ReadyTime = ReadyTime;
				ss.OffTime = OffTime;
				ss.MethodName = SelectedMethodName;
				ss.EnablePeriodicFill = ReadyEnabled && PeriodicFillEnabled;
			}
			_scheduleRepository.SaveSchedule();
			_isDirty = false;
			DialogResult = true;
			RequestClose();
		}

		/// <summary>
		/// Save needs an edit, a method whenever Ready is on, and a valid gap between Ready and
		/// Off.
		/// </summary>
		private bool CanSave() {
			if (!_isDirty) return false;
			if (ReadyMethodIsNotSpecified()) return false;
			if (ReadyIsAfterOff()) return false;
			return true;
		}
		#endregion Constructor

		/// <summary>
		/// SaveCommand is still null during the constructor's early assignments, hence the null
		/// check.
		/// </summary>
		private void Changed() {
			_isDirty = true;
			SaveCommand?.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Checked only when both times are enabled. Ready 20:00 with Off 06:00 gives -14:00, which
		/// fails against any non-negative minimum. Ready 08:00 with Off 10:00 gives 2:00, which
		/// passes only if it meets the minimum.
		/// </summary>
		private bool ReadyIsAfterOff() {
			if (!(ReadyEnabled && OffEnabled)) return false;
			return (OffTime - ReadyTime) < ScheduleSetting.MIN_TIME_BETWEEN_READY_AND_OFF;
		}

		private bool ReadyMethodIsNotSpecified() {
			if (!ReadyEnabled) return false;
			return string.IsNullOrEmpty(SelectedMethodName);
		}

		/// <summary>
		/// Only one message is shown at a time, and a missing method takes priority over the timing
		/// check.
		/// </summary>
		private void UpdateErrorMessage() {
			if (ReadyMethodIsNotSpecified())
				ErrorMessage = "Method not specified";
			else if (ReadyIsAfterOff())
				ErrorMessage = "Off time must be at least 1 hour after Ready time";
			else
				ErrorMessage = "";
		}
	}
}
