/*
 * Wraps one ScheduleSetting as a display row, exposing its values through read-only properties
 * that read the wrapped setting on every get. MethodDisplayName and MethodIsInvalid depend on
 * ValidationResult, which is assigned from outside and never refreshed here. TempSetpoint instead
 * asks the method repository on each read. None of these getters raise change notifications, so
 * RaisePropertyChangedEvents must be called after the setting or ValidationResult changes.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Scheduler;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace Taldarix.SonoLab.UI.ViewModels {
	public class ScheduleSettingViewModel : ViewModelBase {
		private IMethodRepository _methodRepository;
		public ScheduleSetting ScheduleSetting {
			get;
			private set;
		}

		private bool _isSelected;
		public bool IsSelected {
			get => _isSelected;
			set {
				SetProperty(ref _isSelected, value);
			}
		}

		public string Day {
			get => ScheduleSetting.DayOfTheWeek.ToString();
		}

		public TimeSpan ReadyTime {
			get => ScheduleSetting.ReadyTime;
		}

		public TimeSpan OffTime {
			get => ScheduleSetting.OffTime;
		}

		public bool ReadyEnabled {
			get => ScheduleSetting.ReadyEnabled;
		}

		public bool OffEnabled {
			get => ScheduleSetting.OffEnabled;
		}

		public string MethodName {
			get => ScheduleSetting.MethodName;
		}

		/// <summary>
		/// Uses the stored ValidationResult rather than a new lookup. For example,
		/// MissingMethodFile with method "A" gives "NOT FOUND - A", and any other invalid result
		/// gives "INVALID - A".
		/// </summary>
		public string MethodDisplayName {
			get {
				if (!ReadyEnabled) return null;

				string postName = "";
				var methodValidationResult = ValidationResult;
				if (methodValidationResult == MethodValidationResult.MissingMethodFile) {
					postName = "NOT FOUND - ";
				} else if (!methodValidationResult.IsValid()) {
					postName = "INVALID - ";
				}
				return postName + MethodName;
			}
		}

		public bool MethodIsInvalid {
			get => !ValidationResult.IsValid();
		}

		public bool ReadyAndOffTimesAreInvalid {
			get => ScheduleSetting.ReadyAndOffTimesAreInvalid;
		}

		/// <summary>
		/// Returns null when no method is named, Ready is off, or the lookup is invalid; otherwise
		/// formats with one decimal, e.g. 37 becomes "37.0".
		/// </summary>
		public string TempSetpoint {
			get {
				if (string.IsNullOrEmpty(MethodName)) return null;
				if (!ReadyEnabled) return null;

				var methodValidationResult = _methodRepository.GetMethod(MethodName, out var method, false);
				return methodValidationResult.IsValid() ? method.TempSetpoint.ToString("n1") : null;
			}
		}

		internal MethodValidationResult ValidationResult {
			get; set;
		}
		public ScheduleSettingViewModel(ScheduleSetting scheduleSetting, IMethodRepository methodRepository) {
			ScheduleSetting = scheduleSetting;
			_methodRepository = methodRepository;
		}

		/// <summary>
		/// Day, MethodName and IsSelected are not raised here.
		/// </summary>
		public void RaisePropertyChangedEvents() {
			RaisePropertyChanged("ReadyTime");
			RaisePropertyChanged("OffTime");
			RaisePropertyChanged("ReadyEnabled");
			RaisePropertyChanged("OffEnabled");
			RaisePropertyChanged("MethodDisplayName");
			RaisePropertyChanged("MethodIsInvalid");
			RaisePropertyChanged("TempSetpoint");
			RaisePropertyChanged("ReadyAndOffTimesAreInvalid");
		}
	}
}
