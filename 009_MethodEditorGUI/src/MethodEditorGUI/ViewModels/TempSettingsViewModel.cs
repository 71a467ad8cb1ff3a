/*
 * Holds the temperature part of a method as text: a setpoint plus lower and upper limit values,
 * all checked against tag limits from TagLookup. Setting the setpoint validates it, reports it to
 * the parent editor view model, then rewrites both limits to defaults set an offset away from it,
 * or blanks them when the setpoint is not Success. The limit checks and prompt texts are computed from
 * the current setpoint, so the allowed limit ranges move whenever the setpoint does. Every edit
 * marks the parent's ChangesMade.
 */
using System;

namespace MethodEditorGUI.ViewModels
{
    using System;
    using Taldarix.Common;
    using Taldarix.Common.Exceptions;
    using Taldarix.Common.Interfaces;

    public class TempSettingsViewModel : MethodEditorMainViewModel
    {
        private readonly float _minSetpoint;
        private readonly float _maxSetpoint;

        private MethodEditorUserControlViewModel _methodEditorUserControlViewModel;

        public override MethodEditorUserControlViewModel MethodEditorUserControlViewModel => this._methodEditorUserControlViewModel;

        private string _tempSetpoint;

        private string _tempMin;

        private string _tempMax;

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public TempSettingsViewModel(MethodEditorUserControlViewModel methodEditorUserControlViewModel)
        {
            // Assigned before TempSetpoint is set below, because the setpoint setter calls into
            // the parent view model.
            this._methodEditorUserControlViewModel = methodEditorUserControlViewModel;

            ITagInformation tagSetpoint = TagLookup.Singleton.GetTag(this, "TempSetpoint");
            this.TempSetpoint = tagSetpoint.FormatDecimal(tagSetpoint.Default);
            // The setpoint's own range is read once here, and SetpointIsOutOfRange compares
            // against it.
            this._minSetpoint = Convert.ToSingle(TagLookup.Singleton.GetMin(this, "TempSetpoint"));
            this._maxSetpoint = Convert.ToSingle(TagLookup.Singleton.GetMax(this, "TempSetpoint"));
        }

        private float MinTempMin => Convert.ToSingle(TagLookup.Singleton.GetTag("Method.TempMin").Min);

        /// <summary>
        /// Highest allowed TempMin is the setpoint less the Method.TempOffsetMin default, but not
        /// below MinTempMin, rounded to one decimal. For example, setpoint 37, offset 5 and
        /// MinTempMin 4 give max(4, 32) = 32.
        /// </summary>
        private float MaxTempMin => (float)Math.Round(Math.Max(this.MinTempMin, this.TempSetpoint.ToSingle(-100f) - Convert.ToSingle(TagLookup.Singleton.GetTag("Method.TempOffsetMin").Default)), 1);

        /// <summary>
        /// Lowest allowed TempMax mirrors MaxTempMin: the setpoint plus the same offset, capped at
        /// MaxTempMax. Together they keep each limit at least that offset away from the setpoint.
        /// </summary>
        private float MinTempMax => (float)Math.Round(Math.Min(this.MaxTempMax, this.TempSetpoint.ToSingle(100f) + Convert.ToSingle(TagLookup.Singleton.GetTag("Method.TempOffsetMin").Default)), 1);

        private float MaxTempMax => Convert.ToSingle(TagLookup.Singleton.GetTag("Method.TempMax").Max);

        /// <summary>
        /// These two give the limit values written when the setpoint changes. They use the
        /// Method.TempOffsetDefault offset instead, with the same clamping and rounding.
        /// </summary>
        private float DefaultTempMin => (float)Math.Round(Math.Max(this.MinTempMin, this.TempSetpoint.ToSingle(-100f) - Convert.ToSingle(TagLookup.Singleton.GetTag("Method.TempOffsetDefault").Default)), 1);

        private float DefaultTempMax => (float)Math.Round(Math.Min(this.MaxTempMax, this.TempSetpoint.ToSingle(100f) + Convert.ToSingle(TagLookup.Singleton.GetTag("Method.TempOffsetDefault").Default)), 1);

        #region TempSetPoint

        [Parameter("Method.TempSetpoint")]
        public string TempSetpoint
        {
            get => this._tempSetpoint;
            set
            {
                Action action = delegate
                {
                    value = value.TrimIfNotNull();
                    var result = ValidateParameter(value, nameof(this.TempSetpoint));
                    if (SetProperty(ref this._tempSetpoint, value))
                    {
                        this.MethodEditorUserControlViewModel.ChangesMade = true;
                        this.MethodEditorUserControlViewModel.TempSetpointChanged(this._tempSetpoint);
                    }

                    // Limits are regenerated on every assignment that validates Success, even when the
                    // setpoint text is unchanged, so limits typed in by hand are replaced.
                    if (result == ParameterValidationResult.Success)
                    {
                        this.TempMin = TagLookup.Singleton.GetTag(this, nameof(this.TempMin)).FormatDecimal(Math.Max(this.DefaultTempMin, this.MinTempMin));
                        this.TempMax = TagLookup.Singleton.GetTag(this, nameof(this.TempMax)).FormatDecimal(Math.Min(this.DefaultTempMax, this.MaxTempMax));
                    }
                    else
                    {
                        // Blanking the limits also goes through their setters, which mark
                        // ChangesMade when the text changes.
                        this.TempMin = this.TempMax = "";
                    }

                    // Only a Failure setpoint raises the parent's ValidationError, and the flag
                    // is rewritten on every assignment.
                    this.MethodEditorUserControlViewModel.ValidationError = result == ParameterValidationResult.Failure;
                };

                ExceptionHandler.ExecuteLogAndDisplayException(action, _logger);
            }
        }
        #endregion TempSetpoint

        #region TempMin
        [Parameter("Method.TempMin")]
        public string TempMin
        {
            get => this._tempMin;
            set
            {
                Action action = delegate
                {
                    value = value.TrimIfNotNull();
                    // Validation and ChangesMade run only when the trimmed text differs from the
                    // stored value.
                    if (SetProperty(ref _tempMin, value))
                    {
                        ValidateParameter(value);
                        this.MethodEditorUserControlViewModel.ChangesMade = true;
                    }
                };

                ExceptionHandler.ExecuteLogAndDisplayException(action, _logger);
            }
        }

        #endregion TempMin

        #region TempMax

        [Parameter("Method.TempMax")]
        public string TempMax
        {
            get => this._tempMax;
            set
            {
                Action action = delegate
                {
                    value = value.TrimIfNotNull();

                    if (this.SetProperty(ref this._tempMax, value))
                    {
                        ValidateParameter(value);
                        this.MethodEditorUserControlViewModel.ChangesMade = true;
                    }
                };

                ExceptionHandler.ExecuteLogAndDisplayException(action, _logger);
            }
        }

        #endregion TempMax

        public override ParameterValidationResult ComputeParameterValidation(string tagName, object value)
        {
            var valueString = (string)value;
            
            switch (tagName)
            {
                case "Method.TempMin":
                    // float.MaxValue is passed to ToSingle here. A value that comes back as
                    // float.MaxValue lies above MaxTempMin and so is Failure.
                    var valueFloat = valueString.ToSingle(float.MaxValue);
                    // The range is inclusive at both ends. With the numbers above, 32 is Success and
                    // 32.1 is Failure.
                    return valueFloat >= this.MinTempMin && valueFloat <= this.MaxTempMin ? ParameterValidationResult.Success : ParameterValidationResult.Failure;

                case "Method.TempMax":
                    valueFloat = valueString.ToSingle(float.MaxValue);
                    return valueFloat >= this.MinTempMax && valueFloat <= this.MaxTempMax ? ParameterValidationResult.Success : ParameterValidationResult.Failure;
            }

            return base.ComputeParameterValidation(tagName, value);
        }

        public override string ComputePromptMessage(ITagInformation tagInfo)
        {
            switch (tagInfo.Name)
            {
                case "Method.TempMin":
                    // While the setpoint lies outside its own range, the setpoint-derived bounds
                    // would be misleading, so the base prompt is shown instead.
                    return SetpointIsOutOfRange() ? base.ComputePromptMessage(tagInfo) : $"Min Temp must be between {this.MinTempMin:F1} and {this.MaxTempMin:F1}";

                case "Method.TempMax":
                    return this.SetpointIsOutOfRange() ? base.ComputePromptMessage(tagInfo) : $"Max Temp must be between {this.MinTempMax:F1} and {this.MaxTempMax:F1}";
            }

            return base.ComputePromptMessage(tagInfo);
        }

        public void Initialize()
        {
            // Resets to the tag default through the same setter, so both limits are regenerated
            // too.
            this.TempSetpoint = TagLookup.Singleton.GetTag("Method.TempSetpoint").Default.ToString();
        }

        private bool SetpointIsOutOfRange()
        {
            // Each test passes a different value to ToSingle: MinValue for the lower test and
            // MaxValue for the upper. Text that yields that argument therefore counts as out of
            // range.
            return this.TempSetpoint.ToSingle(Single.MinValue) < this._minSetpoint || this.TempSetpoint.ToSingle(Single.MaxValue) > this._maxSetpoint;
        }
    }
}
