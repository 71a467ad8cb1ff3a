/*
 * Edits the motion system's load position, with one text field per axis and up to four axes. Axis
 * names and the current position come from InstrumentConfiguration when the dialog is built, and
 * the position is read again each time its view loads. Each coordinate setter keeps the typed text
 * for binding and copies it into a matching double only when it parses and passes validation; Save
 * reads only those doubles. Save builds a Coordinate whose axis count depends on the instrument
 * type, stores it in InstrumentConfiguration and the custom config file, logs it, publishes
 * StatusMotionLoadPositionChanged and closes the dialog.
 */
using Taldarix.Common;
using Events = Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class EditLoadPositionViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        #region Axis names
        private string _firstAxisName;
        public string FirstAxisName
        {
            get { return _firstAxisName; }
            set { SetProperty(ref _firstAxisName, value); }
        }

        private string _secondAxisName;
        public string SecondAxisName
        {
            get { return _secondAxisName; }
            set { SetProperty(ref _secondAxisName, value); }
        }

        private string _thirdAxisName;
        public string ThirdAxisName
        {
            get { return _thirdAxisName; }
            set { SetProperty(ref _thirdAxisName, value); }
        }

        private string _fourthAxisName;
        public string FourthAxisName
        {
            get { return _fourthAxisName; }
            set { SetProperty(ref _fourthAxisName, value); }
        }
        #endregion

        #region Axis coordinates
        /// <summary>
        /// Text shown in the field; it may be unparsable or out of range.
        /// </summary>
        private string _firstAxisCoordinateString = string.Empty;
        /// <summary>
        /// Last value that parsed and validated, starting at 0; for example, typing "12.5" then
        /// "abc" leaves 12.5 here while the text reads "abc".
        /// </summary>
        private double _firstAxisCoordinate = 0;
        [Parameter("Admin.General.LoadPosition.A")]
        public string FirstAxisCoordinate
        {
            get { return _firstAxisCoordinateString; }
            set
            {
                if (SetProperty(ref _firstAxisCoordinateString, value))
                {
                    // double.TryParse uses the current culture; empty or unparsable text is
                    // validated as the raw string, so the field still gets a validation result.
                    if (!string.IsNullOrEmpty(value) && double.TryParse(value, out double coordinate))
                    {
                        ParameterValidationResult validationResult = ValidateParameter(coordinate);
                        // A value that parses but fails validation leaves the stored double
                        // unchanged.
                        if (validationResult == ParameterValidationResult.Success)
                        {
                            _firstAxisCoordinate = coordinate;
                        }
                    }
                    else
                    {
                        ValidateParameter(value);
                    }
                    // Runs after every real change, valid or not, so CanSave re-reads HasErrors.
                    SaveLoadPositionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string _secondAxisCoordinateString = string.Empty;
        private double _secondAxisCoordinate = 0;
        /// <summary>
        /// Same parse, validate and store pattern as FirstAxisCoordinate, feeding
        /// _secondAxisCoordinate.
        /// </summary>
        [Parameter("Admin.General.LoadPosition.B")]
        public string SecondAxisCoordinate
        {
            get { return _secondAxisCoordinateString; }
            set
            {
                if (SetProperty(ref _secondAxisCoordinateString, value))
                {
                    if (!string.IsNullOrEmpty(value) && double.TryParse(value, out double coordinate))
                    {
                        ParameterValidationResult validationResult = ValidateParameter(coordinate);
                        if (validationResult == ParameterValidationResult.Success)
                        {
                            _secondAxisCoordinate = coordinate;
                        }
                    }
                    else
                    {
                        ValidateParameter(value);
                    }
                    SaveLoadPositionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string _thirdAxisCoordinateString = string.Empty;
        private double _thirdAxisCoordinate = 0;
        /// <summary>
        /// Same pattern, feeding _thirdAxisCoordinate; it is assigned from configuration only when
        /// the third axis is supported.
        /// </summary>
        [Parameter("Admin.General.LoadPosition.C")]
        public string ThirdAxisCoordinate
        {
            get { return _thirdAxisCoordinateString; }
            set
            {
                if (SetProperty(ref _thirdAxisCoordinateString, value))
                {
                    if (!string.IsNullOrEmpty(value) && double.TryParse(value, out double coordinate))
                    {
                        ParameterValidationResult validationResult = ValidateParameter(coordinate);
                        if (validationResult == ParameterValidationResult.Success)
                        {
                            _thirdAxisCoordinate = coordinate;
                        }
                    }
                    else
                    {
                        ValidateParameter(value);
                    }
                    SaveLoadPositionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string _fourthAxisCoordinateString = string.Empty;
        private double _fourthAxisCoordinate = 0;
        /// <summary>
        /// Same pattern, feeding _fourthAxisCoordinate; it is assigned from configuration only when
        /// the fourth axis is shown.
        /// </summary>
        [Parameter("Admin.General.LoadPosition.D")]
        public string FourthAxisCoordinate
        {
            get { return _fourthAxisCoordinateString; }
            set
            {
                if (SetProperty(ref _fourthAxisCoordinateString, value))
                {
                    if (!string.IsNullOrEmpty(value) && double.TryParse(value, out double coordinate))
                    {
                        ParameterValidationResult validationResult = ValidateParameter(coordinate);
                        if (validationResult == ParameterValidationResult.Success)
                        {
                            _fourthAxisCoordinate = coordinate;
                        }
                    }
                    else
                    {
                        ValidateParameter(value);
                    }
                    SaveLoadPositionCommand.RaiseCanExecuteChanged();
                }
            }
        }
        #endregion

        #region visibility booleans
        /// <summary>
        /// Both axis flags are set to true only by GetLoadPosition and are never reset to false in
        /// this class.
        /// </summary>
        private bool _hasThirdAxis = false;
        public bool HasThirdAxis
        {
            get { return _hasThirdAxis; }
            set { SetProperty(ref _hasThirdAxis, value); }
        }

        private bool _hasFourthAxis = false;
        public bool HasFourthAxis
        {
            get { return _hasFourthAxis; }
            set { SetProperty(ref _hasFourthAxis, value); }
        }
        #endregion

        #region commands
        public DelegateCommand SaveLoadPositionCommand { get; private set; }

        public DelegateCommand CancelLoadPositionCommand { get; private set; }
        #endregion

        /// <summary>
        /// Commands are created before GetLoadPosition runs, because every coordinate setter calls
        /// SaveLoadPositionCommand.RaiseCanExecuteChanged.
        /// </summary>
        public EditLoadPositionViewModel()
        {
            SaveLoadPositionCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SaveLoadPosition, CanSave, _logger);
            CancelLoadPositionCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);

            // Names are copied from configuration once, here; OnLoaded refreshes only the
            // coordinates.
            FirstAxisName = InstrumentConfiguration.Motion_FirstAxisName;
            SecondAxisName = InstrumentConfiguration.Motion_SecondAxisName;
            ThirdAxisName = InstrumentConfiguration.Motion_ThirdAxisName;
            FourthAxisName = InstrumentConfiguration.Motion_FourthAxisName;
            GetLoadPosition();
        }

        /// <summary>
        /// Values are formatted with "F1", so the setters parse back a rounded number: a stored
        /// 12.34 becomes the text "12.3" and the double 12.3, which is what a later Save writes.
        /// </summary>
        private void GetLoadPosition()
        {
            FirstAxisCoordinate = InstrumentConfiguration.Motion_LoadPosition[0].ToString("F1");
            SecondAxisCoordinate = InstrumentConfiguration.Motion_LoadPosition[1].ToString("F1");
            // When the third axis is unsupported, its text and double keep their initial empty and
            // 0 values.
            if (InstrumentConfiguration.Motion_System.ThirdAxisSupported())
            {
                ThirdAxisCoordinate = InstrumentConfiguration.Motion_LoadPosition[2].ToString("F1");
                HasThirdAxis = true;
            }
            // The fourth axis is shown only when it is supported and the cover cannot be opened
            // remotely.
            if (InstrumentConfiguration.Motion_System.FourthAxisSupported() && InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() == false)
            {
                FourthAxisCoordinate = InstrumentConfiguration.Motion_LoadPosition[3].ToString("F1");
                HasFourthAxis = true;
            }
        }

        private bool CanSave()
        {
            // Depends only on validation errors, not on whether any coordinate changed.
            return HasErrors == false;
        }

        private void SaveLoadPosition()
        {
            var customConfigFile = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);

            // Without the config file nothing is saved and the dialog stays open; only a log entry
            // is written.
            if (customConfigFile == null)
            {
                _logger.Error($"Unable to open custom configuration file: {Standards.Instance.SonoLab10ConfigFile}");
                return;
            }

            Coordinate loadPosition;
            // Axis count follows the instrument type, not HasThirdAxis or HasFourthAxis. Four-axis
            // types take all four doubles, so an axis never loaded contributes 0; R230 models take
            // three, ML230 takes two, and any other type throws.
            switch (InstrumentConfiguration.Instrument)
            {
                case InstrumentType.LE220P:
                case InstrumentType.LE220PR:
                case InstrumentType.LE220PRSC:
                case InstrumentType.LE220PRSCO:
                case InstrumentType.E220PR:
                case InstrumentType.E220X:
                case InstrumentType.E220P:
                    loadPosition = new Coordinate(_firstAxisCoordinate, _secondAxisCoordinate, _thirdAxisCoordinate, _fourthAxisCoordinate);
                    break;
                case InstrumentType.R230:
                case InstrumentType.R230X:
                    loadPosition = new Coordinate(_firstAxisCoordinate, _secondAxisCoordinate, _thirdAxisCoordinate);
                    break;
                case InstrumentType.ML230:
                    loadPosition = new Coordinate(_firstAxisCoordinate, _secondAxisCoordinate);
                    break;
                default:
                    throw new InvalidOperationException($"Load position is not valid for instrument type {InstrumentConfiguration.Instrument}");
            }
            // Updates the in-memory configuration first, then writes the same value to the file as
            // Coordinate.ToString().
            InstrumentConfiguration.Motion_LoadPosition = loadPosition;
            customConfigFile.UpdateSetting("Motion_LoadPosition", loadPosition.ToString());
            UILogger.LogValue(UICommand.SaveNewLoadPosition, loadPosition);

            // Listeners are told the load position changed before the dialog closes with
            // DialogResult true.
            _eventAggregator.GetEvent<Events.StatusMotionLoadPositionChanged>().Publish();
            DialogResult = true;
            RequestClose();
        }

        /// <summary>
        /// Reloads coordinates each time the view loads; a field whose text is unchanged is not
        /// re-parsed or re-validated, because SetProperty reports no change.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            GetLoadPosition();
        }

    }
}
