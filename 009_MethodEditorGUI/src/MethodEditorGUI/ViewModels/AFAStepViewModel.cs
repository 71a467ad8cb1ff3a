/*
 * Holds the text of four acoustic treatment settings for a step, and trims, validates and marks
 * each edit as a change. Editing PIP or DF recalculates AIP as PIP times DF over 100 and writes
 * the result through the AIP setter, so the derived value is handled the same way as a typed one.
 * PIP and AIP are checked against the limits of the current holder. Other tags use the base rules.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace MethodEditorGUI.ViewModels
{

    public abstract class AFAStepViewModel : StepViewModel
    {
        private string _aip;
        private string _pip;
        private string _df;
        private string _cpb;
        [Parameter("AFA.AIP")]
        public string AIP
        {
            get => _aip;
            set => ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Trimming before SetProperty means an entry that differs only in surrounding
                // spaces is not treated as a change.
                value = value.TrimIfNotNull();
                if (SetProperty(ref _aip, value))
                {
                    // SetAIP writes an empty AIP when PIP or DF cannot be read, and an empty AIP
                    // skips validation and leaves ChangesMade untouched.
                    if (!String.IsNullOrEmpty(value))
                    {
                        ValidateParameter(value);
                        ChangesMade = true;
                    }
                }
            },
            _logger,
            "SonoLab Error",
            LogAction.Error);
        }

        [Parameter("AFA.PIP")]
        public string PIP
        {
            get => _pip;
            set => ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                ParameterValidationResult result = ValidateParameter(value);
                value = value.TrimIfNotNull();
                if (SetProperty(ref _pip, value))
                {
                    // AIP is recalculated from the new PIP before PIP is validated again. For
                    // example, PIP 200 and DF 10 give AIP 20.
                    SetAIP();
                    result = ValidateParameter(value);
                    ChangesMade = true;
                }
            },
            _logger,
            "SonoLab Error",
            LogAction.Error);
        }

        private void SetAIP()
        {
            // NaN is the fallback for each input, so a missing or non-numeric PIP or DF gives an
            // empty AIP rather than a wrong number.
            float pip = PIP.ToSingle(Single.NaN);
            float df = DF.ToSingle(Single.NaN);
            // The value is assigned through the AIP property, so it is trimmed, validated and
            // flagged there, and the AIP tag sets its decimal format.
            AIP = !Single.IsNaN(pip) && !Single.IsNaN(df) ? TagLookup.Singleton.GetTag(this, "AIP").FormatDecimal(pip * df / 100f) : "";
        }

        [Parameter("AFA.DF")]
        public string DF
        {
            get => _df;
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _df, value))
                    {
                        // DF is the other factor of AIP, so any change to DF recalculates AIP
                        // before DF is validated.
                        SetAIP();
                        ValidateParameter(value);
                        ChangesMade = true;
                    }
                },
                _logger,
                "SonoLab Error",
                LogAction.Error);
            }
        }

        [Parameter("AFA.CPB")]
        public string CPB
        {
            get => _cpb;
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _cpb, value))
                    {
                        ValidateParameter(value);
                        ChangesMade = true;
                    }
                },
                _logger,
                "SonoLab Error",
                LogAction.Error);
            }
        }

        public AFAStepViewModel(CompositeStepViewModel parent) : base(parent) { }

        /// <summary>
        /// The PIP and AIP limits depend on the holder currently selected in the editor, so both
        /// tags use checks that take the holder.
        /// </summary>
        public override ParameterValidationResult ComputeParameterValidation(string tagName, Object value)
        {
            switch (tagName)
            {
                case "AFA.PIP":
                    return ParameterValidation.ValidatePIP(MethodEditorUserControlViewModel.CurrentHolder, value, tagName);
                case "AFA.AIP":
                    return ParameterValidation.ValidateAIP(MethodEditorUserControlViewModel.CurrentHolder, value, tagName);
                default:
                    return base.ComputeParameterValidation(tagName, value);
            }
        }

        /// <summary>
        /// For PIP and AIP, the keyboard prompt carries the holder's maximum, which may be null.
        /// Other tags get the base prompt.
        /// </summary>
        public override string ComputePromptMessage(ITagInformation tagInfo)
        {
            float? maxPIP;
            float? maxAIP;
            switch (tagInfo.Name)
            {
                case "AFA.PIP":
                    maxPIP = ParameterValidation.GetMaxPIP(tagInfo, MethodEditorUserControlViewModel.CurrentHolder);
                    return TagLookup.Singleton.GetKeyboardPrompt(tagInfo, null, maxPIP);
                case "AFA.AIP":
                    maxAIP = ParameterValidation.GetMaxAIP(tagInfo, MethodEditorUserControlViewModel.CurrentHolder);
                    return TagLookup.Singleton.GetKeyboardPrompt(tagInfo, null, maxAIP);
                default:
                    return base.ComputePromptMessage(tagInfo);
            }
        }
    
        private static readonly ILogger _logger = LoggerManager.GetLogger();
    }
}
