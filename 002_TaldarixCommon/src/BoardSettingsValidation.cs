/*
 * Keeps a per-instrument XML backup of board settings (serial numbers, center position, transducer
 * and acoustic calibration values) and uses it to validate or restore the connected instrument.
 * The constructor picks the file path and creates an empty Instruments root only when the file is
 * missing. Otherwise LoadValidationFile must run before any lookup, because the public readers
 * throw while no document is loaded. SaveBoardSettingsToFile snapshots the live instrument into
 * one Instrument element keyed by model and serial number, and SaveBoardSetting updates a single
 * entry. ValidateSettings and RestoreAllSettings first parse the matching element into the shared
 * _boardSettings snapshot, then compare it with the instrument or copy it onto it. The
 * failure-history methods key a list of dates in the settings repository by the model and serial
 * number in that snapshot, so they depend on an earlier load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Events;
using Unity;

namespace Taldarix.Common
{
    /// <summary>
    /// Implements IBoardSettingsValidation over one XML document held in memory; every method that
    /// changes the document saves it to disk before returning.
    /// </summary>
    public class BoardSettingsValidation : IBoardSettingsValidation
    {
        /// <summary>
        /// Combined with the board settings directory in the constructor to form _fullFilename.
        /// </summary>
        private const string BOARD_SETTINGS_FILE_NAME = "BoardSettings.xml";
        /// <summary>
        /// Window in whole days: once three failures are recorded, they count as repeating when the
        /// first and last of them are fewer than this many days apart.
        /// </summary>
        private const int MIN_ALLOWED_DAYS_BETWEEN_FAIULURES = 360;
        private const string INSTRUMENTS_ELEMENT_NAME = "Instruments";
        private const string INSTRUMENT_ELEMENT_NAME = "Instrument";
        /// <summary>
        /// Each setting is stored as a BoardSetting child of an Instrument element; its Name
        /// attribute holds the BoardSettingEnum name and its Value attribute holds the text.
        /// </summary>
        private const string BOARDSETTING_ELEMENT_NAME = "BoardSetting";
        private const string BOARDSETTING_NAME_ATTRIBUTE = "Name";
        private const string BOARDSETTING_VALUE_ATTRIBUTE = "Value";
        /// <summary>
        /// Tells the factory copy of a setting from the current copy; AddInstument writes both
        /// copies only for CenterPosition, and lookups always match on this flag as well as on the
        /// name.
        /// </summary>
        private const string BOARDSETTING_FACTORY_ATTRIBUTE = "Factory";
        private const string BOARDSETTING_LASTUPDATED_ATTRIBUTE = "LastUpdated";
        /// <summary>
        /// Only CenterPosition elements carry this attribute; it records the transducer serial
        /// number that was fitted when the position was written.
        /// </summary>
        private const string BOARDSETTING_TRANSDUCERSN_ATTRIBUTE = "TransducerSN";
        /// <summary>
        /// Used with MIN_ALLOWED_DAYS_BETWEEN_FAIULURES: three failures within that window are
        /// treated as repeating.
        /// </summary>
        private const int BOARDSETTING_FAILURES_LIMIT = 3;
        /// <summary>
        /// Minimum length of a serial number after trimming; shorter numbers fail
        /// ValidSerialNumber.
        /// </summary>
        private const int MINIMAL_LENGTH_OF_INSTRUMENT_SN = 3;
        /// <summary>
        /// Message of the SonoLabException thrown by the public readers when _boardSettingsFile has
        /// not been assigned yet.
        /// </summary>
        private const string BOARD_LOAD_ERROR = "Could not load the Board Settings validation backup file.";

        #region Member variables

        /// <summary>
        /// Set once in the constructor; every load and save uses this path.
        /// </summary>
        private string _fullFilename;
        private readonly IInstrument _instrument;
        private readonly IInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Holds the failure-history dictionary, keyed by instrument model plus serial number, that
        /// the failure methods read and write back.
        /// </summary>
        private ISonoLabSettingsRepository _sonoLabSettingsRepository;
        /// <summary>
        /// Used only to publish BoardSettingsChanged after RestoreAllSettings has copied values
        /// onto the instrument.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Null until CreateBoardSettingsFile or LoadValidationFile assigns it; each of them
        /// resolves a fresh document from the container, replacing any earlier in-memory state.
        /// </summary>
        private IXDocument _boardSettingsFile;
        private readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Static, so every instance shares it; LogMessage fetches it again if it is null.
        /// </summary>
        private static ILogger _boardSettingsLog = LoggerManager.GetLogger("BoardSettingsLog");
        /// <summary>
        /// Snapshot of the stored values for the current instrument; GetStoredBoardSettings
        /// replaces it on every call, and the failure-history methods build their key from its
        /// model and serial number.
        /// </summary>
        private BoardSettings _boardSettings = new BoardSettings();

        #endregion

        #region Constructor

        public BoardSettingsValidation(IInstrument instrument, IInstrumentStatus instrumentStatus, ISonoLabSettingsRepository sonoLabSettingsRepository, IEventAggregator eventAggregator)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _sonoLabSettingsRepository = sonoLabSettingsRepository;
            _eventAggregator = eventAggregator;
            // Cluster instruments get their own subdirectory, so each one keeps a separate file;
            // for example directory D and cluster name N give D\N\BoardSettings.xml.
            string settingslocation = Standards.Instance.SonoLab10BoardSettingsDirectory;
            if (InstrumentConfiguration.IsClusterInstrument)
            {
                settingslocation = Standards.Instance.SonoLab10BoardSettingsDirectory + "\\" + InstrumentConfiguration.ClusterInstrumentName;   
            }
            _fullFilename = Path.Combine(settingslocation, BOARD_SETTINGS_FILE_NAME);
            // Only creates the file when it is missing; an existing file is not loaded here, so
            // callers must call LoadValidationFile before reading.
            if (!File.Exists(_fullFilename))
            {
                CreateBoardSettingsFile();
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Returns the Value attribute of the first BoardSetting child whose name and factory flag
        /// both match; when none matches, a null element is passed to the XDocSupport helper, which
        /// decides what comes back.
        /// </summary>
        private string GetSettingValue(XElement instrument,
            BoardSettingEnum boardSetting, bool isFactorySetting = false)
        {
            // The comparison ignores case because bool.ToString() gives "True" or "False", while
            // an XAttribute built from a bool stores "true" or "false".
            XElement boardSettingInFile = instrument.Elements(BOARDSETTING_ELEMENT_NAME)
                .Where(e => (string)e.Attribute(BOARDSETTING_NAME_ATTRIBUTE) == boardSetting.ToString()
                            && ((string)e.Attribute(BOARDSETTING_FACTORY_ATTRIBUTE)).Equals(isFactorySetting.ToString(), StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();

            return XDocSupport.GetAttributeLocalValue(boardSettingInFile, BOARDSETTING_VALUE_ATTRIBUTE, true);
        }

        /// <summary>
        /// Builds a detached BoardSetting element that the caller must add; LastUpdated is the
        /// local time formatted with the current culture.
        /// </summary>
        private XElement AddBoardSetting(BoardSettingEnum setting, string value, bool isFactorySetting = false)
        {
            XElement boardSettingElement;

            // Only CenterPosition also stamps the current transducer serial number, which
            // GetFactoryTransducerSN later reads back from the factory copy.
            if (setting != BoardSettingEnum.CenterPosition)
            {
                boardSettingElement =
                    new XElement(BOARDSETTING_ELEMENT_NAME,
                        new XAttribute(BOARDSETTING_LASTUPDATED_ATTRIBUTE, DateTime.Now.ToString()),
                        new XAttribute(BOARDSETTING_NAME_ATTRIBUTE, setting.ToString()),
                        new XAttribute(BOARDSETTING_VALUE_ATTRIBUTE, value),
                        new XAttribute(BOARDSETTING_FACTORY_ATTRIBUTE, isFactorySetting));
            }
            else
            {
                boardSettingElement =
                    new XElement(BOARDSETTING_ELEMENT_NAME,
                        new XAttribute(BOARDSETTING_LASTUPDATED_ATTRIBUTE, DateTime.Now.ToString()),
                        new XAttribute(BOARDSETTING_NAME_ATTRIBUTE, setting.ToString()),
                        new XAttribute(BOARDSETTING_VALUE_ATTRIBUTE, value),
                        new XAttribute(BOARDSETTING_FACTORY_ATTRIBUTE, isFactorySetting),
                        new XAttribute(BOARDSETTING_TRANSDUCERSN_ATTRIBUTE, _instrument.TransducerSerialNumber));
            }
            return boardSettingElement;
        }

        /// <summary>
        /// Appends ten calibration values, plus the two input power values on 220-type instruments,
        /// all written with default formatting; GetStoredAcousticsSettings reads them back and
        /// ValidateAcousticSettings compares them.
        /// </summary>
        private void AddAcousticSettingsToInstument(XElement instrument)
        {
            instrument.Add(AddBoardSetting(BoardSettingEnum.IntensityScaleGain, $"{_instrument.IntensityScaleGain}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.IntensityScaleOffset, $"{_instrument.IntensityScaleOffset}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.VoltageAdjustDacGain, $"{_instrument.VoltageAdjustDacGain}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.VoltageAdjustDacOffset, $"{_instrument.VoltageAdjustDacOffset}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.ISquaredADCGain, $"{_instrument.ISquaredADCGain}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.ISquaredADCOffset, $"{_instrument.ISquaredADCOffset}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.VoltageAdjustAdcGain, $"{_instrument.VoltageAdjustAdcGain}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.VoltageAdjustAdcOffset, $"{_instrument.VoltageAdjustAdcOffset}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.RfPowerADCGain, $"{_instrument.RfPowerADCGain}"));
            instrument.Add(AddBoardSetting(BoardSettingEnum.RfPowerADCOffset, $"{_instrument.RfPowerADCOffset}"));
            // This condition has to match the same Is220Type checks in GetStoredAcousticsSettings,
            // RestoreAcousticSettings and ValidateAcousticSettings; a value written under one
            // condition and read under another would be looked up in vain.
            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                instrument.Add(AddBoardSetting(BoardSettingEnum.InputPowerAdcGain, $"{_instrument.InputPowerAdcGain}"));
                instrument.Add(AddBoardSetting(BoardSettingEnum.InputPowerAdcOffset, $"{_instrument.InputPowerAdcOffset}"));
            }
        }

        /// <summary>
        /// Builds a complete Instrument element from the live instrument; model and serial number
        /// become attributes named after the enum values, and every lookup in this class matches on
        /// exactly these two attributes.
        /// </summary>
        private XElement AddInstument(string model, string serialNumber)
        {
            XElement element =
                new XElement(INSTRUMENT_ELEMENT_NAME,
                    new XAttribute(BoardSettingEnum.InstrumentModel.ToString(), model),
                    new XAttribute(BoardSettingEnum.InstrumentSN.ToString(), serialNumber));
            element.Add(AddBoardSetting(BoardSettingEnum.ControllerBoardSN, _instrument.ControllerSerialNumber));
            element.Add(AddBoardSetting(BoardSettingEnum.DegasPumpSN, _instrument.DegasPumpSerialNumber));
            // CenterPosition is written twice from the same current value, once as the factory
            // copy and once as the current copy; G9 keeps enough digits for a float to survive the
            // text round trip.
            element.Add(AddBoardSetting(BoardSettingEnum.CenterPosition, $"{_instrument.CenterPosition:G9}", true));
            element.Add(AddBoardSetting(BoardSettingEnum.CenterPosition, $"{_instrument.CenterPosition:G9}"));
            element.Add(AddBoardSetting(BoardSettingEnum.TransducerSN, _instrument.TransducerSerialNumber));
            element.Add(AddBoardSetting(BoardSettingEnum.TransducerCenterFrequency, _instrument.TransducerCenterFrequency.ToString()));
            element.Add(AddBoardSetting(BoardSettingEnum.TransducerImpedance, _instrument.TransducerImpedance.ToString()));
            element.Add(AddBoardSetting(BoardSettingEnum.TransducerAcousticEfficiency, _instrument.TransducerAcousticEfficiency.ToString()));
            element.Add(AddBoardSetting(BoardSettingEnum.CalibrationImpedance, _instrument.CalibrationImpedance.ToString()));
            // G4 keeps four significant digits; ValidateSettings compares these two values with 4
            // as the digits argument so that the rounding done while writing does not cause a
            // mismatch.
            element.Add(AddBoardSetting(BoardSettingEnum.FreqHoppingPeriod, $"{_instrument.FreqHoppingPeriod:G4}"));
            element.Add(AddBoardSetting(BoardSettingEnum.FreqHoppingExcursion, $"{_instrument.FreqHoppingExcursion:G4}"));
            // The set of settings written depends on the instrument type; GetStoredBoardSettings,
            // RestoreAllSettings and ValidateSettings apply the same checks.
            if (InstrumentConfiguration.Instrument.Is230Type())
            {
                element.Add(AddBoardSetting(BoardSettingEnum.FreqHoppingMultiStepped, $"{_instrument.FreqHoppingMultiStepped}"));
            }
            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                element.Add(AddBoardSetting(BoardSettingEnum.PowerBoardSN, _instrument.PowerBoardSerialNumber));
            }
            AddAcousticSettingsToInstument(element);
            return element;
        }

        /// <summary>
        /// Resolves a new IXDocument from the container, adds an empty Instruments root with two
        /// xmlns declarations and saves it at once, replacing whatever _boardSettingsFile held
        /// before.
        /// </summary>
        private void CreateBoardSettingsFile()
        {
            _boardSettingsFile = UnityContainerSingleton.Instance.Resolve<IXDocument>();

            XNamespace xsi1 = "http://www.w3.org/2001/XMLSchema-instance\\";
            XNamespace xsi2 = "http://www.w3.org/2001/XMLSchema-instance\\";
            XElement instrumentsElement =
                new XElement(INSTRUMENTS_ELEMENT_NAME,
                    new XAttribute(XNamespace.Xmlns + "xsi1", xsi1.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "xsi2", xsi2.NamespaceName));

            _boardSettingsFile.Add(instrumentsElement);
            SaveFile();
        }

        private void SaveFile()
        {
            // Writes the whole document; each method that changes it ends here, so the file always
            // matches the in-memory copy after a change.
            _boardSettingsFile.Save(_fullFilename);
        }

        /// <summary>
        /// With no motion system the positions count as equal. Otherwise axes 0 and 1 are always
        /// compared, axis 2 only on four-axis systems and axis 3 only when a fourth center axis is
        /// supported, each by exact equality. On a mismatch both coordinates are logged as G9
        /// lists.
        /// </summary>
        private bool CompareCenterPositions(ICoordinate fileValue, ICoordinate instrumentValue)
        {
            if (InstrumentConfiguration.Motion_System == MotionSystem.None)
                return true;

            bool isEqual = true;
            isEqual =
                fileValue[0] == instrumentValue[0]
                && fileValue[1] == instrumentValue[1];

            if (InstrumentConfiguration.Motion_System.IsFourAxisSystem())
            {
                isEqual = isEqual && (fileValue[2] == instrumentValue[2]);
            }

            if (InstrumentConfiguration.Motion_System.CenterPosFourthAxisSupported())
            {
                isEqual = isEqual && (fileValue[3] == instrumentValue[3]);
            }
            if (!isEqual)
            {
                // Log the center positions
                var strInstrumentValue = "[" + string.Join(", ", instrumentValue.Select(x => string.Format("{0:G9}", x))) + "]";
                var strFileValue = "[" + string.Join(", ", fileValue.Select(x => string.Format("{0:G9}", x))) + "]";
                LogMessage($"Board Setting Validation: [Center Position] The instrument value {strInstrumentValue} is different than the saved value {strFileValue}");
            }
            return isEqual;
        }

        /// <summary>
        /// Returns false at once when the two boxed values have different runtime types. Float,
        /// bool and string get their own rules, and a value of any other type compares as equal.
        /// Every mismatch is logged with both values.
        /// </summary>
        private bool CompareSetting(string parmName, object fileValue, object instrumentValue, int significantDigits = -1)
        {
            bool isEqual = true;

            // The check uses the boxed runtime types, so a float from the file against a double
            // from the instrument counts as a mismatch even if the numbers agree.
            if(fileValue.GetType() != instrumentValue.GetType())
            {
                LogMessage($"Board Setting Validation: [{parmName}] The instrument value and the saved value {fileValue} are of different types");
                return false;
            }

            if (fileValue.GetType().Equals(typeof(float)))
            {
                float left;
                if(!Conversions.TryToSingle(fileValue, out left))
                {
                    isEqual = false;
                }
                else
                {
                    float right;
                    if (!Conversions.TryToSingle(instrumentValue, out right))
                    {
                        isEqual = false;
                    }

                    else
                    {
                        // A digits argument of -1 means exact float equality with no rounding.
                        if (significantDigits == -1)
                        {
                            isEqual = (left == right);
                        }
                        else
                        {
                            // Reduce precision to "significantDigits".
                            //    This is needed because we write these values out with 9 digits of precision
                            //    and then read them back in to compare them against what is in the instrument.
                            var left_rounded =  NumberHelpers.RoundToSignificantDigits(left, significantDigits);
                            var right_rounded = NumberHelpers.RoundToSignificantDigits(right, significantDigits);

                            // Log the Gain and Offset values
                            var severity = left_rounded == right_rounded ? LogAction.Info : LogAction.Warn;
                            // Logged at Info when the rounded floats already match and at Warn
                            // otherwise, before the string comparison below makes the final
                            // decision.
                            LogMessage($"CompareSetting({parmName}): value from file = {left_rounded:F10}\tvalue from instrument = {right_rounded:F10}", severity);

                            // With significantDigits = 4 the format string becomes "{0:F4}", so a
                            // rounded 12.35 prints as "12.3500"; equality is decided on these
                            // formatted strings, not on the floats.
                            var f = $"F{significantDigits}";
                            var v = $"{{0:{f}}}";
                            var left_rounded_s = string.Format(v, left_rounded);
                            var right_rounded_s = string.Format(v, right_rounded);

                            isEqual = (String.Compare(left_rounded_s, right_rounded_s) == 0);
                            string isEqual_str = isEqual ? "equal" : "not equal";
                            var isEqual_severity = isEqual ? LogAction.Info : LogAction.Warn;
                            LogMessage("CompareSetting(" + parmName + "): " + left_rounded_s + " and " + right_rounded_s + " are " + isEqual_str, isEqual_severity);
                        }
                    }
                }
            }
            else if (fileValue.GetType().Equals(typeof(bool)))
            {
                // Either conversion failing makes the result false; the two values are compared
                // only when the second conversion succeeds.
                bool left;
                if(!Conversions.TryToBool(fileValue, out left))
                {
                    isEqual = false;
                }
                bool right;
                if(!Conversions.TryToBool(instrumentValue, out right))
                {
                    isEqual = false;
                }
                else if (!left.Equals(right))
                {
                    isEqual = false;
                }
            }
            else if (fileValue.GetType().Equals(typeof(string)))
            {
                //want to validate the strings
                if (!string.Equals(Convert.ToString(fileValue) ,Convert.ToString(instrumentValue)))
                {
                    isEqual = false;
                }
            }
            // This summary message is logged in addition to the detailed messages from the float
            // branch.
            if (!isEqual)
            {
                string message = $"Board Setting Validation: [{parmName}] The instrument value {instrumentValue} is different than the saved value {fileValue}";
                LogMessage(message);
            }
            return isEqual;
        }


        /// <summary>
        /// Sends each message to both the class logger and the dedicated board settings log; the
        /// default severity is Warn, so plain progress messages such as the backup notice are also
        /// logged as warnings.
        /// </summary>
        private void LogMessage(string logMsg, LogAction logAction = LogAction.Warn)
        {
            if (null == _boardSettingsLog)
            {
                _boardSettingsLog = LoggerManager.GetLogger("BoardSettingsLog");
            }
            _logger.Log(logAction, logMsg);
            _boardSettingsLog.Log(logAction, logMsg);
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Must be called before any lookup when the file already existed at construction. It
        /// resolves a fresh document and loads the file into it, discarding any in-memory state
        /// that was not saved.
        /// </summary>
        public void LoadValidationFile()
        {
            _boardSettingsFile = UnityContainerSingleton.Instance.Resolve<IXDocument>();
            _boardSettingsFile.Load(_fullFilename);
        }

        /// <summary>
        /// Finds the Instrument element matching the live instrument's model and serial number,
        /// throws if the document isn't loaded or no element matches, and returns the Value of the
        /// first setting with the given name and factory flag.
        /// </summary>
        public string GetBoardSetting(BoardSettingEnum setting, bool isFactorySetting = false)
        {
            if (null == _boardSettingsFile)
                throw new SonoLabException(BOARD_LOAD_ERROR);

            XElement instrument = _boardSettingsFile.Descendants(INSTRUMENT_ELEMENT_NAME)
                .Where(e => (string)e.Attribute(BoardSettingEnum.InstrumentModel
                                .ToString()) == _instrument.InstrumentModel &&
                            (string)e.Attribute(BoardSettingEnum.InstrumentSN.ToString()) == _instrument
                                .InstrumentSerialNumber).FirstOrDefault();

            if (null == instrument)
            {
                throw new SonoLabException($"Error getting board setting {setting} from backup file for Model=[{_instrument.InstrumentModel}] SN=[{_instrument.InstrumentSerialNumber}]");
            }

            return GetSettingValue(instrument, setting, isFactorySetting);
        }

        /// <summary>
        /// Returns the TransducerSN attribute of the factory CenterPosition copy, that is the
        /// transducer fitted when the factory position was last written; it matches the literal
        /// "true" rather than bool.ToString().
        /// </summary>
        public string GetFactoryTransducerSN()
        {
            if (null == _boardSettingsFile)
                throw new SonoLabException(BOARD_LOAD_ERROR);

            XElement instrument = _boardSettingsFile.Descendants(INSTRUMENT_ELEMENT_NAME)
                .Where(e => (string)e.Attribute(BoardSettingEnum.InstrumentModel
                                .ToString()) == _instrument.InstrumentModel &&
                            (string)e.Attribute(BoardSettingEnum.InstrumentSN.ToString()) == _instrument
                                .InstrumentSerialNumber).FirstOrDefault();

            if (null == instrument)
            {
                throw new SonoLabException($"Error getting Factory Transducer SN setting from backup file for Model=[{_instrument.InstrumentModel}] SN=[{_instrument.InstrumentSerialNumber}]");
            }

            XElement boardSetting = instrument.Elements(BOARDSETTING_ELEMENT_NAME)
                .Where(e => (string)e.Attribute(BOARDSETTING_NAME_ATTRIBUTE) == BoardSettingEnum.CenterPosition.ToString()
                            && ((string)e.Attribute(BOARDSETTING_FACTORY_ATTRIBUTE)).Equals("true", StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();

            return XDocSupport.GetAttributeLocalValue(boardSetting, BOARDSETTING_TRANSDUCERSN_ATTRIBUTE, true);
        }


        /// <summary>
        /// Updates a matching element in place (LastUpdated, Value, and for CenterPosition also
        /// TransducerSN) or appends a new one, then saves. Throws if the document isn't loaded or
        /// the instrument has no element yet, so SaveBoardSettingsToFile must have run for this
        /// instrument first.
        /// </summary>
        public void SaveBoardSetting(BoardSettingEnum setting, string value, bool isFactorySetting = false)
        {
            if (null == _boardSettingsFile)
                throw new SonoLabException(BOARD_LOAD_ERROR);

            XElement instrument = _boardSettingsFile.Descendants(INSTRUMENT_ELEMENT_NAME)
                .Where(e => (string)e.Attribute(BoardSettingEnum.InstrumentModel
                                .ToString()) == _instrument.InstrumentModel &&
                            (string)e.Attribute(BoardSettingEnum.InstrumentSN.ToString()) == _instrument
                                .InstrumentSerialNumber).FirstOrDefault();

            if (null == instrument)
            {
                throw new SonoLabException($"Error writing board setting {setting} to backup file for {_instrument.InstrumentModel}, Serial Number: {_instrument.InstrumentSerialNumber}");
            }

            XElement boardSetting = instrument.Descendants(BOARDSETTING_ELEMENT_NAME)
                .Where(e => (string)e.Attribute(BOARDSETTING_NAME_ATTRIBUTE) == setting.ToString()
                            && ((string)e.Attribute(BOARDSETTING_FACTORY_ATTRIBUTE)).Equals(isFactorySetting.ToString(), StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();

            // For example, saving CenterPosition with isFactorySetting true overwrites the factory
            // copy and stamps it with the currently fitted transducer serial number.
            if (null != boardSetting)
            {
                XDocSupport.SetAttributeLocalValue(boardSetting, BOARDSETTING_LASTUPDATED_ATTRIBUTE, System.DateTime.Now.ToString(), true);
                XDocSupport.SetAttributeLocalValue(boardSetting, BOARDSETTING_VALUE_ATTRIBUTE, value, true);
                if (setting == BoardSettingEnum.CenterPosition)
                {
                    XDocSupport.SetAttributeLocalValue(boardSetting, BOARDSETTING_TRANSDUCERSN_ATTRIBUTE, _instrument.TransducerSerialNumber, true);
                }
            }
            else
            {
                XElement boardSettingElement = AddBoardSetting(setting, value, isFactorySetting);
                instrument.Add(boardSettingElement);
            }

            SaveFile();
        }

        /// <summary>
        /// Skips instruments whose serial number fails ValidSerialNumber, which also logs the
        /// rejection. It recreates the file if it was deleted since construction, builds the full
        /// element from live values, and replaces any element with the same model and serial
        /// number, so a saved factory CenterPosition is overwritten with the current position.
        /// </summary>
        public void SaveBoardSettingsToFile()
        {
            if (!ValidSerialNumber(_instrument.InstrumentSerialNumber))
            {
                LogMessage("Skipped backing up board settings for new instrument Model=[" + _instrument.InstrumentModel + "] SN=[" + _instrument.InstrumentSerialNumber + "] because the serial number is not valid.", LogAction.Warn);
                return;
            }

            LogMessage("Backing up board settings for new instrument Model=[" + _instrument.InstrumentModel + "] SN=[" + _instrument.InstrumentSerialNumber + "]");

            if (!File.Exists(_fullFilename))
            {
                CreateBoardSettingsFile();
            }

            var instrumentElement = AddInstument(_instrument.InstrumentModel, _instrument.InstrumentSerialNumber);

            //if setting for instrument already exists, replace it
            XElement oldSetting = _boardSettingsFile
                .Descendants(INSTRUMENT_ELEMENT_NAME)
                .Where(e => (string) e.Attribute(BoardSettingEnum.InstrumentModel.ToString()) == _instrument.InstrumentModel
                            && (string) e.Attribute(BoardSettingEnum.InstrumentSN.ToString()) == _instrument.InstrumentSerialNumber
                            )
                .FirstOrDefault();

            if (null != oldSetting)
            {
                // ReplaceWith keeps the new element at the old element's position in the document.
                oldSetting.ReplaceWith(instrumentElement);
            }
            else
            {
                // Add this instrument to the file
                _boardSettingsFile.Element(INSTRUMENTS_ELEMENT_NAME).Add(instrumentElement);
            }

            SaveFile();
        }

        /// <summary>
        /// Resets _boardSettings and fills it from the matching element, returning false and
        /// leaving the fresh object when none exists. Model and serial number are copied from the
        /// arguments rather than the file, and each parsed number is stored whether or not parsing
        /// succeeded.
        /// </summary>
        private bool GetStoredBoardSettings(string instrumentModel, string instrumentSN)
        {
            bool foundStoredBoardSetttings = true;
            _boardSettings = new BoardSettings();

            XElement instrumentInFile = CheckForBackupSet();
            if (null != instrumentInFile)
            {
                _boardSettings.InstrumentModel = instrumentModel;
                _boardSettings.InstrumentSN = instrumentSN;

                _boardSettings.DegasPumpSN = GetSettingValue(instrumentInFile, BoardSettingEnum.DegasPumpSN);
                _boardSettings.ControllerBoardSN = GetSettingValue(instrumentInFile, BoardSettingEnum.ControllerBoardSN);

                // Both center positions are read only when the motion system supports motion; each
                // is built as a Coordinate from the stored text.
                if (InstrumentConfiguration.Instrument.GetMotionSystem().IsMotionSupported())
                {
                    _boardSettings.CenterPosition = new Coordinate(GetSettingValue(instrumentInFile,
                        BoardSettingEnum.CenterPosition));
                    _boardSettings.FactoryCenterPosition =
                        new Coordinate(GetSettingValue(instrumentInFile, BoardSettingEnum.CenterPosition, true));
                }

                _boardSettings.TransducerSN = GetSettingValue(instrumentInFile, BoardSettingEnum.TransducerSN);

                // The success flag of TryToSingle is ignored; the out value is assigned to the
                // snapshot whatever the outcome.
                Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.TransducerCenterFrequency),
                    out float transducerCenterFrequency);
                _boardSettings.TransducerCenterFrequency = transducerCenterFrequency;

                Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.TransducerImpedance),
                    out float transducerImpedance);
                _boardSettings.TransducerImpedance = transducerImpedance;

                Conversions.TryToSingle(
                    GetSettingValue(instrumentInFile, BoardSettingEnum.TransducerAcousticEfficiency),
                    out float transducerAcousticEfficiency);
                _boardSettings.TransducerAcousticEfficiency = transducerAcousticEfficiency;

                Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.CalibrationImpedance),
                    out float calibrationImpedance);
                _boardSettings.CalibrationImpedance = calibrationImpedance;

                Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.FreqHoppingPeriod),
                    out float freqHoppingPeriod);
                _boardSettings.FreqHoppingPeriod = freqHoppingPeriod;

                Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.FreqHoppingExcursion),
                    out float freqHoppingExcursion);
                _boardSettings.FreqHoppingExcursion = freqHoppingExcursion;

                // Read under the same type checks used when AddInstument wrote the element.
                if (InstrumentConfiguration.Instrument.Is230Type())
                {
                    Conversions.TryToBool(
                        GetSettingValue(instrumentInFile, BoardSettingEnum.FreqHoppingMultiStepped),
                        out bool freqHoppingMultiStepped);
                    _boardSettings.FreqHoppingMultiStepped = freqHoppingMultiStepped;
                }

                if (InstrumentConfiguration.Instrument.Is220Type())
                {
                    _boardSettings.PowerBoardSN = GetSettingValue(instrumentInFile,
                        BoardSettingEnum.PowerBoardSN);
                }

                GetStoredAcousticsSettings(_boardSettings, instrumentInFile);
            }
            else
            {
                foundStoredBoardSetttings = false;
            }

            return foundStoredBoardSetttings;
        }

        /// <summary>
        /// True when an element with the live instrument's model and serial number exists; throws
        /// if the document isn't loaded.
        /// </summary>
        public bool FoundBackupBoardSettings()
        {
            return (null != CheckForBackupSet());
        }

        /// <summary>
        /// Same model-and-serial-number lookup as the public readers; if the file holds duplicates,
        /// the first match wins.
        /// </summary>
        private XElement CheckForBackupSet()
        {
            if (null == _boardSettingsFile)
                throw new SonoLabException(BOARD_LOAD_ERROR);

            return _boardSettingsFile.Descendants(INSTRUMENT_ELEMENT_NAME)
                .Where(e => (string)e.Attribute(BoardSettingEnum.InstrumentModel
                                .ToString()) == _instrument.InstrumentModel &&
                            (string)e.Attribute(BoardSettingEnum.InstrumentSN.ToString()) == _instrument
                                .InstrumentSerialNumber).FirstOrDefault();
        }

        /// <summary>
        /// Counts Instrument elements anywhere in the document, for any model; throws if the
        /// document isn't loaded.
        /// </summary>
        public bool HasInstruments()
        {
            if (null == _boardSettingsFile)
                throw new SonoLabException(BOARD_LOAD_ERROR);

            return (_boardSettingsFile.Descendants(INSTRUMENT_ELEMENT_NAME).Count() > 0);
        }

        /// <summary>
        /// Records a failure at the current time and reports whether failures repeat. Once the
        /// history holds at least three entries it keeps the last three and compares the days
        /// between the oldest and the newest. Example: failures on days 0, 100 and 200 span 200
        /// days, fewer than 360, so the result is true; days 0, 200 and 400 span 400, so it is
        /// false. The list is always written back.
        /// </summary>
        public bool SettingFailuresAreRepeating()
        {
          bool repeatingFailures = false;
          // The key comes from _boardSettings, so GetStoredBoardSettings (through ValidateSettings
          // or RestoreAllSettings) must have run for this instrument first.
          var instrumentModelSN = (_boardSettings.InstrumentModel + _boardSettings.InstrumentSN);
          // A missing dictionary is replaced by an empty one, which is then stored in the
          // repository at the end.
          var lastErrors = _sonoLabSettingsRepository.LastBoardSettingFailures ?? new Dictionary<string, List<DateTime>>();
          if (!lastErrors.TryGetValue(instrumentModelSN, out var historyThisInstrument)) historyThisInstrument = new List<DateTime>();


            historyThisInstrument.Add(DateTime.Now);
            var strHistory = string.Join(",", historyThisInstrument.Select(x => string.Format(" {0:G}", x)));
            LogMessage("Board settings failures incidents so far: " + strHistory);

            if (historyThisInstrument.Count >= BOARDSETTING_FAILURES_LIMIT)
            {
              // Trimming caps the stored history at three entries once the limit is reached, so
              // later calls keep comparing only the latest three failures.
              historyThisInstrument = historyThisInstrument.TakeLast(BOARDSETTING_FAILURES_LIMIT).ToList();
              // TimeSpan.Days drops the fractional day, so a span of 359 days and 23 hours counts
              // as 359.
              var days = (historyThisInstrument.Last() - historyThisInstrument.First()).Days;
              if (days < MIN_ALLOWED_DAYS_BETWEEN_FAIULURES)
                {
                    repeatingFailures = true;
                    LogMessage("Board settings failures have reached critical threshold of 3 in 360 days.");
                }
            }

          //Update error history
          lastErrors[instrumentModelSN] = historyThisInstrument;
          _sonoLabSettingsRepository.LastBoardSettingFailures = lastErrors;

          return repeatingFailures;
        }

        /// <summary>
        /// Read-only check that adds no entry: true only when the stored list has exactly three
        /// entries whose oldest and newest are fewer than 360 days apart; a missing dictionary or
        /// key gives false.
        /// </summary>
        public bool HasRepeatSettingsFailures()
        {
            bool repeatingFailures = false;
            var instrumentModelSN = (_boardSettings.InstrumentModel + _boardSettings.InstrumentSN);

            var lastErrors = _sonoLabSettingsRepository.LastBoardSettingFailures;
            if (null != lastErrors)
            {
                lastErrors.TryGetValue(instrumentModelSN, out var historyThisInstrument);
                if (null != historyThisInstrument && historyThisInstrument.Count == BOARDSETTING_FAILURES_LIMIT
                    && (historyThisInstrument.Last() - historyThisInstrument.First()).Days < MIN_ALLOWED_DAYS_BETWEEN_FAIULURES)
                {
                    repeatingFailures = true;
                }
            }

            return repeatingFailures;
        }

        /// <summary>
        /// Replaces this instrument's list with an empty one rather than removing the key; nothing
        /// is written when the repository has no dictionary, but the message is logged either way.
        /// </summary>
        public void ClearBoardSettingFailures()
        {
            var instrumentModelSN = (_boardSettings.InstrumentModel + _boardSettings.InstrumentSN);
            var lastErrors = _sonoLabSettingsRepository.LastBoardSettingFailures;
            if(null != lastErrors)
            {
                lastErrors[instrumentModelSN] = new List<DateTime>();
                _sonoLabSettingsRepository.LastBoardSettingFailures = lastErrors;
            }
            LogMessage("Board settings failures have been cleared.");
        }

        /// <summary>
        /// Trims, then requires only digits (or letters and digits when alphanumeric serials are
        /// allowed) and at least three characters. Examples: " 12345 " passes, "12" fails on
        /// length, "AB123" passes only when alphanumeric serials are allowed, and "12-34" fails
        /// either way. Invalid numbers are logged.
        /// </summary>
        public bool ValidSerialNumber(string sn)
        {
            sn = sn.Trim();
            var regexPattern = @"^[0-9]+$";
            if (InstrumentConfiguration.Instrument_AllowAlphaNumericSN)
            {
                regexPattern = @"^[a-zA-Z0-9]+$";
            }

            Match m = Regex.Match(sn, regexPattern);
            bool result = (m.Success && !(sn.Count() < MINIMAL_LENGTH_OF_INSTRUMENT_SN));
            if (!result)
            {
                LogMessage("Connected to an instrument with an invalid serial number [SN = \"" + sn + "\"].");
            }
            return result;
        }

        /// <summary>
        /// Parses the calibration values into the _boardSettings field, under the same Is220Type
        /// condition that AddAcousticSettingsToInstument used when writing them.
        /// </summary>
        private void GetStoredAcousticsSettings(BoardSettings boardSettings, XElement instrumentInFile)
        {
            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.IntensityScaleGain),
                out float intensityScaleGain);
            _boardSettings.IntensityScaleGain = intensityScaleGain;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.IntensityScaleOffset),
                out float intensityScaleOffset);
            _boardSettings.IntensityScaleOffset = intensityScaleOffset;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.VoltageAdjustDacGain),
                out float voltageAdjustDacGain);
            _boardSettings.VoltageAdjustDacGain = voltageAdjustDacGain;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.VoltageAdjustDacOffset),
                out float voltageAdjustDacOffset);
            _boardSettings.VoltageAdjustDacOffset = voltageAdjustDacOffset;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.ISquaredADCGain),
                out float iSquaredAdcGain);
            _boardSettings.ISquaredADCGain = iSquaredAdcGain;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.ISquaredADCOffset),
                out float iSquaredAdcOffset);
            _boardSettings.ISquaredADCOffset = iSquaredAdcOffset;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.VoltageAdjustAdcGain),
                out float voltageAdjustAdcGain);
            _boardSettings.VoltageAdjustAdcGain = voltageAdjustAdcGain;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.VoltageAdjustAdcOffset),
                out float voltageAdjustAdcOffset);
            _boardSettings.VoltageAdjustAdcOffset = voltageAdjustAdcOffset;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.RfPowerADCGain),
                out float rfPowerAdcGain);
            _boardSettings.RfPowerADCGain = rfPowerAdcGain;

            Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.RfPowerADCOffset),
                out float rfPowerAdcOffset);
            _boardSettings.RfPowerADCOffset = rfPowerAdcOffset;

            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.InputPowerAdcGain),
                    out float inputPowerAdcGain);
                _boardSettings.InputPowerAdcGain = inputPowerAdcGain;

                Conversions.TryToSingle(GetSettingValue(instrumentInFile, BoardSettingEnum.InputPowerAdcOffset),
                    out float inputPowerAdcOffset);
                _boardSettings.InputPowerAdcOffset = inputPowerAdcOffset;
            }
        }


        /// <summary>
        /// Reloads the snapshot and copies it onto the instrument, then publishes
        /// BoardSettingsChanged. It runs whether or not a matching element was found, copying
        /// whatever GetStoredBoardSettings left in _boardSettings.
        /// </summary>
        public void RestoreAllSettings()
        {
            LogMessage("Restoring instrument settings from the ones saved in BoardSettings.xml for Model=" +
                       _instrument.InstrumentModel + " SN=" + _instrument.InstrumentSerialNumber);
            GetStoredBoardSettings(_instrument.InstrumentModel, _instrument.InstrumentSerialNumber);

            _instrument.InstrumentModel = _boardSettings.InstrumentModel;
            _instrument.InstrumentSerialNumber = _boardSettings.InstrumentSN;
            _instrument.DegasPumpSerialNumber = _boardSettings.DegasPumpSN;
            _instrument.ControllerSerialNumber = _boardSettings.ControllerBoardSN;
            // Only the current center position is restored; the factory copy stays in the file.
            if (InstrumentConfiguration.Instrument.GetMotionSystem().IsMotionSupported())
            {
                _instrument.CenterPosition = _boardSettings.CenterPosition;
            }

            _instrument.TransducerSerialNumber = _boardSettings.TransducerSN;
            _instrument.TransducerCenterFrequency = _boardSettings.TransducerCenterFrequency;
            _instrument.TransducerImpedance = _boardSettings.TransducerImpedance;
            _instrument.TransducerAcousticEfficiency = _boardSettings.TransducerAcousticEfficiency;
            _instrument.CalibrationImpedance = _boardSettings.CalibrationImpedance;
            _instrument.FreqHoppingPeriod = _boardSettings.FreqHoppingPeriod;
            _instrument.FreqHoppingExcursion = _boardSettings.FreqHoppingExcursion;
            if (InstrumentConfiguration.Instrument.Is230Type())
            {
                _instrument.FreqHoppingMultiStepped = _boardSettings.FreqHoppingMultiStepped;
            }
            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                _instrument.PowerBoardSerialNumber = _boardSettings.PowerBoardSN;
            }

            // Calibration values are restored last, just before the change event is published.
            RestoreAcousticSettings();

            //notify that board settings changed so it can be saved.
            _eventAggregator.GetEvent<BoardSettingsChanged>().Publish();
        }

        /// <summary>
        /// Copies the snapshot's calibration values onto the instrument under the same type
        /// condition used to write and read them.
        /// </summary>
        private void RestoreAcousticSettings()
        {
            _instrument.IntensityScaleGain = _boardSettings.IntensityScaleGain;
            _instrument.IntensityScaleOffset = _boardSettings.IntensityScaleOffset;
            _instrument.VoltageAdjustDacGain = _boardSettings.VoltageAdjustDacGain;
            _instrument.VoltageAdjustDacOffset = _boardSettings.VoltageAdjustDacOffset;
            _instrument.ISquaredADCGain = _boardSettings.ISquaredADCGain;
            _instrument.ISquaredADCOffset = _boardSettings.ISquaredADCOffset;
            _instrument.VoltageAdjustAdcGain = _boardSettings.VoltageAdjustAdcGain;
            _instrument.VoltageAdjustAdcOffset = _boardSettings.VoltageAdjustAdcOffset;
            _instrument.RfPowerADCGain = _boardSettings.RfPowerADCGain;
            _instrument.RfPowerADCOffset = _boardSettings.RfPowerADCOffset;
            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                _instrument.InputPowerAdcGain = _boardSettings.InputPowerAdcGain;
                _instrument.InputPowerAdcOffset = _boardSettings.InputPowerAdcOffset;
            }
        }

        /// <summary>
        /// Each comparison is called before "&amp;&amp; isEqual", so every setting is compared and
        /// logged even after the first mismatch; swapping the operands would short-circuit and skip
        /// the later comparisons and their log lines. The result is true only when all of them
        /// pass.
        /// </summary>
        public bool ValidateSettings()
        {
            _logger.Info("Validating instrument settings against the ones saved in BoardSettings.xml for Model=" +
                         _instrument.InstrumentModel + " SN=" + _instrument.InstrumentSerialNumber);
            GetStoredBoardSettings(_instrument.InstrumentModel, _instrument.InstrumentSerialNumber);

            bool isEqual = true;

            isEqual = CompareSetting("DegasPumpSerialNumber", _boardSettings.DegasPumpSN, _instrument.DegasPumpSerialNumber) && isEqual;
            isEqual = CompareSetting("ControllerSerialNumber", _boardSettings.ControllerBoardSN, _instrument.ControllerSerialNumber) && isEqual;

            if (InstrumentConfiguration.Instrument.GetMotionSystem().IsMotionSupported())
            {
                isEqual = CompareCenterPositions(_boardSettings.CenterPosition, _instrument.CenterPosition) && isEqual;
            }

            isEqual = CompareSetting("TransducerSerialNumber", _boardSettings.TransducerSN, _instrument.TransducerSerialNumber) && isEqual;
            isEqual = CompareSetting("TransducerCenterFrequency", _boardSettings.TransducerCenterFrequency, _instrument.TransducerCenterFrequency)  && isEqual;
            isEqual = CompareSetting("TransducerImpedance", _boardSettings.TransducerImpedance, _instrument.TransducerImpedance) && isEqual;
            isEqual = CompareSetting("TransducerAcousticEfficiency", _boardSettings.TransducerAcousticEfficiency, _instrument.TransducerAcousticEfficiency) && isEqual;
            isEqual = CompareSetting("CalibrationImpedance", _boardSettings.CalibrationImpedance, _instrument.CalibrationImpedance) && isEqual;
            // These two are compared at four digits, matching the G4 format used when AddInstument
            // wrote them.
            isEqual = CompareSetting("FreqHoppingPeriod", _boardSettings.FreqHoppingPeriod, _instrument.FreqHoppingPeriod, 4) && isEqual;
            isEqual = CompareSetting("FreqHoppingExcursion", _boardSettings.FreqHoppingExcursion, _instrument.FreqHoppingExcursion, 4) && isEqual;
            if (InstrumentConfiguration.Instrument.Is230Type())
            {
                isEqual = CompareSetting("FreqHoppingMultiStepped", _boardSettings.FreqHoppingMultiStepped,
                              _instrument.FreqHoppingMultiStepped) && isEqual;
            }

            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                isEqual = CompareSetting("PowerBoardSerialNumber", _boardSettings.PowerBoardSN,
                              _instrument.PowerBoardSerialNumber) && isEqual;
            }

            // Calibration values are checked last, with their own rounding rules.
            isEqual = ValidateAcousticSettings() && isEqual;

            if (!isEqual)
            {
                LogMessage("Board settings validation failed");
            }

            return isEqual;
        }

        /// <summary>
        /// Compares the ten calibration values at the configured number of significant digits; on
        /// 220-type instruments the input power pair is compared with the default -1, that is by
        /// exact float equality.
        /// </summary>
        private bool ValidateAcousticSettings()
        {
            bool acousticSettingsAreValid = true;

            acousticSettingsAreValid = CompareSetting("IntensityScaleGain", _boardSettings.IntensityScaleGain,
                _instrument.IntensityScaleGain, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;
            acousticSettingsAreValid = CompareSetting("IntensityScaleOffset", _boardSettings.IntensityScaleOffset,
                _instrument.IntensityScaleOffset, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;

            acousticSettingsAreValid = CompareSetting("VoltageAdjustDacGain", _boardSettings.VoltageAdjustDacGain,
                _instrument.VoltageAdjustDacGain, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;
            acousticSettingsAreValid = CompareSetting("VoltageAdjustDacOffset", _boardSettings.VoltageAdjustDacOffset,
                _instrument.VoltageAdjustDacOffset, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;

            acousticSettingsAreValid = CompareSetting("ISquaredADCGain", _boardSettings.ISquaredADCGain,
                _instrument.ISquaredADCGain, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;
            acousticSettingsAreValid =
                CompareSetting("ISquaredADCOffset", _boardSettings.ISquaredADCOffset, _instrument.ISquaredADCOffset, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) &&
                acousticSettingsAreValid;

            acousticSettingsAreValid = CompareSetting("VoltageAdjustAdcGain", _boardSettings.VoltageAdjustAdcGain,
                _instrument.VoltageAdjustAdcGain, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;
            acousticSettingsAreValid = CompareSetting("VoltageAdjustAdcOffset", _boardSettings.VoltageAdjustAdcOffset,
                _instrument.VoltageAdjustAdcOffset, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;

            acousticSettingsAreValid = CompareSetting("RfPowerADCGain", _boardSettings.RfPowerADCGain,
                _instrument.RfPowerADCGain, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;
            acousticSettingsAreValid = CompareSetting("RfPowerADCOffset", _boardSettings.RfPowerADCOffset,
                _instrument.RfPowerADCOffset, InstrumentConfiguration.Taldarix_AcousticCalibrationSignificantDigits) && acousticSettingsAreValid;

            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                acousticSettingsAreValid = CompareSetting("InputPowerAdcGain", _boardSettings.InputPowerAdcGain,
                    _instrument.InputPowerAdcGain) && acousticSettingsAreValid;
                acousticSettingsAreValid = CompareSetting("InputPowerAdcOffset", _boardSettings.InputPowerAdcOffset,
                    _instrument.InputPowerAdcOffset) && acousticSettingsAreValid;
            }

            return acousticSettingsAreValid;
        }
        #endregion
    }
}
