/*
 * Decides whether the current method can run and, if not, why, caching the answer until something
 * it depends on changes. CheckIfMethodWillRun runs under one lock. It reuses LastEvalResult unless
 * that is NotDetermined; otherwise it parses the position restrictions, checks which positions
 * survive skipped tags, parses the method lazily through LastParseResult and stores the first
 * reason that applies. Changes to the current method, the position restrictions or the scanned
 * tags arrive as events. Each goes through IndicateReevaluationNeeded, which clears both cached
 * parse results and resets the answer so the next check recomputes it.
 */
using System;
using System.Collections.Generic;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIServer;
using Taldarix.SonoLab.APIClient.Interfaces;
using System.Linq;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodWillRunChecker : IMethodWillRunChecker
    {
        readonly ILogger _logger = LoggerManager.GetLogger();
        readonly object _lock = new object();

        ICurrentMethodManager _currentMethodManager;
        IPositionsManager _positionsManager;
        IMethodParser _methodParser;
        IEventAggregator _eventAggregator;
        INibletList _lastParseResult = null; //always access via LastParseResult
        /// <summary>
        /// NotDetermined marks the cached answer as stale; any other value is returned as it is.
        /// </summary>
        MethodWillNotRunReason _lastEvalResult = MethodWillNotRunReason.NotDetermined;

        private MethodWillNotRunReason LastEvalResult
        {
            get { return _lastEvalResult; }
            set
            {
                // Monitor locks are reentrant, so callers that already hold _lock can set this;
                // only real changes are logged.
                lock (_lock)
                {
                    if (_lastEvalResult != value)
                    {
                        _logger.Info($"Changing MethodWillNotRunReason LastEvalResult from {_lastEvalResult} to {value}");
                        _lastEvalResult = value;
                    }
                }
            }
        }

        private string _positionRestrictions;

        private PositionsParserResult _lastPositionsParseResult;

        public MethodWillRunChecker(IEventAggregator eventAggregator, IMethodParser methodParser,
            ICurrentMethodManager currentMethodManager, IPositionsManager positionsManager)
        {
            _methodParser = methodParser;
            _currentMethodManager = currentMethodManager;
            _positionsManager = positionsManager;

            _eventAggregator = eventAggregator;
            // The subscriptions are made in the constructor, so invalidation works from the moment
            // the checker exists.
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(HandleCurrentMethodChanged);
            _eventAggregator.GetEvent<PositionRestrictionsChanged>().Subscribe(HandlePositionRestrictionsChanged);
            _eventAggregator.GetEvent<StatusScannedTagsChanged>().Subscribe(HandleScannedTagsChanged);
        }

        public MethodWillNotRunReason CheckIfMethodWillRun()
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
                {
                    lock (_lock)
                    {
                        // Fast path: a cached reason is returned without any parsing.
                        if (LastEvalResult != MethodWillNotRunReason.NotDetermined) return LastEvalResult;

                        IMethod currentMethod = _currentMethodManager.CurrentMethod;

                        if (currentMethod == null)
                        {
                            // With no current method, the check reports that the method will run.
                            LastEvalResult = MethodWillNotRunReason.MethodWillRun;
                            return LastEvalResult;
                        }

                        // Filled only when the positions are parsed during this call; if the
                        // positions result is already cached, it stays empty.
                        var skippedPositions = new List<HolderPosition>();
                        if (_lastPositionsParseResult == null)
                        {
                            List<HolderPosition> positionsToTreat;
                            StatusCode positionParseCode =
                                MethodPositionsParser.TryParseMethodPositions(PositionRestrictions, currentMethod,
                                    out positionsToTreat);
                            skippedPositions = _positionsManager.GetPositionsSkippedByRestrictions(
                                positionsToTreat);
                            _lastPositionsParseResult = new PositionsParserResult(positionParseCode, positionsToTreat);
                        }

                        // The position-parse codes listed here end the check early; any other code
                        // falls through to the checks below.
                        switch (_lastPositionsParseResult.Code)
                        {
                            case StatusCode.UserAuthorizationFailure:
                                LastEvalResult = MethodWillNotRunReason.NotUnlocked;
                                return LastEvalResult;
                            case StatusCode.IncompleteScan:
                                LastEvalResult = MethodWillNotRunReason.PlateNotFullyScanned;
                                return LastEvalResult;
                            case StatusCode.MissingOperatorTags:
                                LastEvalResult = MethodWillNotRunReason.MissingOperatorTags;
                                return LastEvalResult;
                            case StatusCode.NicletIsBroken:
                            case StatusCode.NicletsExpected:
                            case StatusCode.EmptySoftWells:
                                LastEvalResult = MethodWillNotRunReason.OtherParsingProblem;
                                return LastEvalResult;
                        }

                        // The combination of restrictions and skipped tags is blamed only when the
                        // restrictions selected some positions and some were skipped because of
                        // them.
                        bool restrictedStateIsImpossible = _lastPositionsParseResult.PositionsToTreat.Count != 0 &&
                                                           skippedPositions.Count > 0;

                        // Counts any skipped tag, whether or not restrictions are involved.
                        bool positionsWereSkipped = _positionsManager.GetSkippedTags().Count > 0;

                        // Don't do this check unless it's an instrument type which actually uses a plate
                        if (InstrumentConfiguration.Instrument.UsesPlates())
                        {
                            List<HolderPosition> treatedPositions = _positionsManager.CalcTreatedPositions(PositionRestrictions);
                            // When nothing is left to treat, the reason depends on the flag above.
                            // For example, three positions selected with one skipped by
                            // restrictions gives the combination reason; no restriction-skipped
                            // positions gives the skipped-tags-only reason.
                            if (treatedPositions.Count == 0)
                            {
                                LastEvalResult = restrictedStateIsImpossible
                                    ? MethodWillNotRunReason.AllPositionsEliminatedByCombinationOfPositionRestrictionsAndSkippedTags
                                    : MethodWillNotRunReason.AllPositionsEliminatedSolelyBySkippedTags;
                                return LastEvalResult;
                            }
                        }

                        // This triggers the lazy method parse. A null result means parsing failed,
                        // and the method's own validation result then picks the reason.
                        var parseResult = LastParseResult;
                        if (parseResult == null)
                        {
                            MethodValidationResult validationResult = currentMethod.MethodValidationResult;
                            if (validationResult == MethodValidationResult.InvalidMethodFile)
                            {
                                LastEvalResult = MethodWillNotRunReason.MethodWithObsoleteDevicesNotSupported;
                                return LastEvalResult;
                            }
                            if (validationResult == MethodValidationResult.CannotLoadMethodFile)
                            {
                                LastEvalResult = MethodWillNotRunReason.MethodWithBadFormatNotSupported;
                                return LastEvalResult;
                            }

                            // The method is neither invalid nor unloadable, yet the parser still
                            // produced no result.
                            LastEvalResult = MethodWillNotRunReason.OtherParsingProblem;
                            return LastEvalResult;
                        }

                        // Can only check for micertube scans if the instrument uses plates
                        if (InstrumentConfiguration.Instrument.UsesPlates() && parseResult.ProcessScanCount == 0)
                        {
                            LastEvalResult = MethodWillNotRunReason.AllScanStepsEliminatedBySkippingTags;
                            return LastEvalResult;
                        }

                        // Non-short-circuit OR on two values already computed, so it gives the
                        // same result as ||.
                        if (restrictedStateIsImpossible | positionsWereSkipped)
                        {
                            LastEvalResult = MethodWillNotRunReason.MethodWillRunButSomePositionsUntreated;
                            return LastEvalResult;
                        }

                        // Reached only when no earlier check produced a reason.
                        LastEvalResult = MethodWillNotRunReason.MethodWillRun;
                        return LastEvalResult;
                    }
                },
                "MethodWillRunChecker.CheckIfMethodWillRun", _logger);
        }

        private void IndicateReevaluationNeeded()
        {
            lock (_lock)
            {
                _lastParseResult = null;
                _lastPositionsParseResult = null;
                // Resetting through the property, not the field, logs the change back to
                // NotDetermined.
                LastEvalResult = MethodWillNotRunReason.NotDetermined;
            }
        }

        private void HandlePositionRestrictionsChanged(string newRestrictions)
        {
            lock (_lock)
            {
                // Logged before the assignment so both the old and the new restrictions appear.
                _logger.Info("Position restrictions changed from " + PositionRestrictions + " to " + newRestrictions);
                PositionRestrictions = newRestrictions;
                IndicateReevaluationNeeded();
            }
        }

        private void HandleCurrentMethodChanged(IMethod newMethod)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
                {
                    IndicateReevaluationNeeded();
                },
                "MethodWillRunChecker.HandleCurrentMethodChanged", _logger);
        }

        private void HandleScannedTagsChanged(List<IScannedTag> currentScanResults)
        {
            IndicateReevaluationNeeded();
        }

        private INibletList LastParseResult
        {
            get
            {
                // Parsed at most once per invalidation. A failed parse leaves the field null, so
                // it is tried again on the next access.
                if (_lastParseResult == null)
                {
                    List<HolderPosition> positionsToTreat;
                    // The position parse is repeated here, using the raw field, only to get the
                    // positions to treat for the method parser; its status code is ignored.
                    MethodPositionsParser.TryParseMethodPositions(_positionRestrictions, _currentMethodManager.CurrentMethod,
                        out positionsToTreat);
                    try
                    {
                        _lastParseResult = _methodParser.Parse(_currentMethodManager.CurrentMethod, positionsToTreat, true);
                    }
                    catch (Exception ex)
                    {
                        // Parser exceptions are logged and turned into a null result, which
                        // CheckIfMethodWillRun reports as a reason instead of passing the
                        // exception on.
                        _logger.Info($"Method parser failed while parsing the current method: {ex}");
                        _lastParseResult = null;
                    }
                }
                return _lastParseResult;
            }
        }

        public string PositionRestrictions
        {
            get { return _positionRestrictions; }
            // Stored trimmed of surrounding whitespace; the value must not be null, since Trim is
            // called on it.
            set { _positionRestrictions = value.Trim(); }
        }

        /// <summary>
        /// Null until a positions parse has happened since the last invalidation.
        /// </summary>
        public string LastParseCodeDescription => _lastPositionsParseResult?.Code.ToDescription();
    }
}
