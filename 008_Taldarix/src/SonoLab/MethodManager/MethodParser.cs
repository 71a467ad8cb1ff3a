/*
 * Turns a method's tree of steps into a flat, ordered list of niblets. Parse takes a lock, resets
 * the per-run fields and, on plate instruments, precomputes how many process passes each plate
 * column will get. ParseSteps then walks the steps recursively and hands each step type to its own
 * handler, which appends niblets. Repeats are unrolled pass by pass, process steps emit a motion
 * niblet per sample location with optional dither start and stop around their inner steps, and
 * scan steps are clamped to the requested positions and the skipped tags. Shared fields carry the
 * dither flag, the current motion niblet, alternating scan directions and the step instance
 * counter between handlers.
 */
namespace Taldarix.SonoLab.MethodManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Common;
    using Common.Exceptions;
    using Common.Interfaces;
    using common = Common;
    using Unity;

    public class MethodParser : IMethodParser
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private Method _method;
        /// <summary>
        /// Per-column count of how many times process steps will visit that column in the fully
        /// expanded method, indexed by column index. It is null when the instrument does not use
        /// plates, which turns off SampleDone niblets.
        /// </summary>
        private List<int> _sampleTotalProcessCount;
        /// <summary>
        /// Per-column count of visits emitted so far. When it reaches the matching total, that
        /// column's visit gets a SampleDoneNiblet.
        /// </summary>
        private List<int> _sampleCurrentProcessCount;
        private NibletList _niblets;
        private List<HolderPosition> _positions;
        private Plate _plate;
        /// <summary>
        /// Running counter for treatment, scan and delay niblets. It is pre-incremented, so the
        /// first numbered niblet gets 1.
        /// </summary>
        private int _stepInstanceNumber;
        /// <summary>
        /// Last location visited by a process step. ParsePromptStep adds it again after a prompt so
        /// that motion back to the sample comes before the restarted dither.
        /// </summary>
        private MotionNiblet _currentMotionNiblet;
        /// <summary>
        /// When true, every repeat is unrolled at most twice, both when counting totals and when
        /// emitting niblets.
        /// </summary>
        private bool _limitIterations;
        /// <summary>
        /// True while a dithering process step's inner steps are being parsed. It tells
        /// ParsePromptStep to stop and restart dither around its prompt.
        /// </summary>
        private bool _dithering = false;
        /// <summary>
        /// Per-step state keyed by step, here the next direction of each alternating scan step. It
        /// is cleared at the start of every Parse.
        /// </summary>
        private Dictionary<Step, object> _stepState = new Dictionary<Step, object>();
        /// <summary>
        /// Guards Parse, because all parse state lives in instance fields shared by the handlers.
        /// </summary>
        private object _lockObject = new object();

        public MethodParser() { }

        /// <summary>
        /// Parse will process a method's steps and produce a list of niblets. It clears the _stepState state. It will process
        /// all steps is the positions argument is null.
        /// </summary>
        public INibletList Parse(IMethod method, List<HolderPosition> positions = null, bool limitIterations = false)
        {
            if (method == null) throw new ArgumentNullException(nameof(method));

            // Started before the lock, so its difference from the inner stopwatch measures the
            // time spent waiting for another Parse to finish.
            var outerStopWatch = new Stopwatch();
            outerStopWatch.Start();

            lock(_lockObject)
            {
                _logger.Info("MethodParser.Parse Started");

                var stopwatch = new Stopwatch();
                stopwatch.Start();

                _stepState.Clear();
                _limitIterations = limitIterations;

                _method = (Method)method;
                // An empty list is treated like null, meaning all positions are processed.
                // FilterScanStepLocations reads the first and last entries of a non-null list.
                _positions = positions != null && positions.Count > 0 ? positions : null;

                // Column counts are built only for plate instruments. Otherwise both lists are
                // null and no SampleDone niblets are emitted.
                if (InstrumentTypeExtensionMethods.UsesPlates(common.InstrumentConfiguration.Instrument))
                {
                    // The cast throws InvalidCastException if the holder is not a Plate. A null
                    // holder passes the cast and is caught by the next check.
                    _plate = (Plate)_method.Holder;
                    if (_plate == null) throw new NullReferenceException($"Null plate returned for method: {_method.Name}");
                    if (!(_plate.NumberOfColumns > 0)) throw new ArgumentOutOfRangeException($"Plate has invalid number of columns: {_plate.NumberOfColumns}");
                    InitializeSampleCurrentProcessCounts();
                    SetSampleTotalProcessCounts();
                }
                else
                {
                    _sampleCurrentProcessCount = null;
                    _sampleTotalProcessCount = null;
                }

                _niblets = new NibletList();
                // The list always starts with a MethodNiblet for the method being parsed.
                _niblets.Add(new MethodNiblet(method));
                _stepInstanceNumber = 0;
                ParseSteps(_method.MethodSteps);
                // After the walk, the counter equals the number of numbered niblets, counting each
                // unrolled repeat pass separately.
                _method.StepInstanceCount = _stepInstanceNumber;

                outerStopWatch.Stop();
                stopwatch.Stop();

                var waitTime = outerStopWatch.Elapsed - stopwatch.Elapsed;

                _logger.Info($"MethodParser.Parse Finished. Had to wait {waitTime}, parsing time = {stopwatch.Elapsed}, method: {method.Name}");

                return _niblets;

            }
        }

        /// <summary>
        /// Returns the step's own SampleLocations when positions is null. Otherwise it returns a
        /// new list of the locations whose position is in positions, kept in SampleLocations order.
        /// </summary>
        public static List<HolderInfo> FilterProcessStepLocations(ProcessStep processStep, List<HolderPosition> positions)
        {
            return positions != null ? processStep.SampleLocations.Where(hi => positions.Contains(hi.Position)).ToList() : processStep.SampleLocations;
        }

        /// <summary>
        /// Narrows a scan step's start and end to the requested positions and the skipped tags,
        /// returning false when nothing is left to scan. Only the first and last entries of
        /// positionsToTreat are compared against the range.
        /// </summary>
        public static bool FilterScanStepLocations(IScanStep scanStep, List<HolderPosition> positionsToTreat, out HolderPosition startPosition, out HolderPosition endPosition)
        {
            startPosition = scanStep.StartPosition;
            endPosition = scanStep.EndPosition;

            if (positionsToTreat != null)
            {
                // Example: a scan from A2 to A8 with positions A4, A5, A6 is narrowed to A4 to A6.
                if (positionsToTreat[0] > startPosition) startPosition = positionsToTreat[0];
                if (positionsToTreat[positionsToTreat.Count - 1] < endPosition) endPosition = positionsToTreat[positionsToTreat.Count - 1];
            }

            // A requested range lying wholly past the scan leaves start after end, so the scan is
            // dropped.
            if (startPosition > endPosition) return false;

            var container = UnityContainerSingleton.Instance;
            var positionsManager = container.Resolve<IPositionsManager>();
            // Without a positions manager or any skipped tags, the clamped range is used as it is.
            if (positionsManager == null) return true;

            var skippedPositions = positionsManager.GetSkippedTags();
            if (skippedPositions == null || skippedPositions.Count == 0) return true;

            var allStepsPositions = HolderPositionHelper.CalcPositionsInRange(startPosition.GetColumnNumber(), endPosition.GetColumnNumber(), 1); // row dosen't matter, we can assume it is the same

            var actualStepPositions = HolderPositionHelper.Subtract(allStepsPositions, skippedPositions); // order doesn't matter, it is already sorted by "IsBefore" when generating from segment

            // Every position in the range is skipped.
            if (actualStepPositions.Count == 0) return false;

            if (actualStepPositions.Count > 1)
            {
                // here it is possible that they are completly skipping steps e.g. if there are some positions in the middle without this methods this is NOT supported only A1-A5,B1-B2 supported
                for (int i = 1; i < actualStepPositions.Count; i++)
                {
                    if (actualStepPositions[i].GetColumnNumber() != actualStepPositions[i - 1].GetColumnNumber() + 1) return false;// we are skipping checking the rows, because all steps generated only have positions from a given col, and we ignored generating the ones skipped before
                }
            }

            // The range is narrowed to the first and last remaining positions. For example,
            // columns 1 to 5 with column 1 skipped leave columns 2 to 5 and the scan starts at
            // column 2, whereas skipping column 3 leaves a gap and the loop above returns false.
            startPosition = actualStepPositions[0];
            endPosition = actualStepPositions[actualStepPositions.Count - 1];
            return true;
        }

        /// <summary>
        /// Adds one zero per effective plate column, indexed by the column index taken from each
        /// position.
        /// </summary>
        private void InitializeSampleCurrentProcessCounts()
        {
            _sampleCurrentProcessCount = new List<int>();
            for (int i = 0; i < _plate.EffectiveNumberOfColumns; i++)
            {
                _sampleCurrentProcessCount.Add(0);
            }
        }

        private void SetSampleTotalProcessCounts()
        {
            _sampleTotalProcessCount = new List<int>();
            for (int i = 0; i < _plate.EffectiveNumberOfColumns; i++)
            {
                _sampleTotalProcessCount.Add(0);
            }

            // The top level starts with multiplier 1, and each repeat multiplies it by its
            // iteration count.
            AddSampleTotalProcessCounts(_method.MethodSteps, 1);
        }

        /// <summary>
        /// For every process step that has inner steps, adds multiplier to the total of each column
        /// it will visit; inner steps of process steps are not descended into. Example: a process
        /// step on A1 inside a repeat of 3 inside a repeat of 2 adds 6 to A1's column.
        /// </summary>
        private void AddSampleTotalProcessCounts(IEnumerable<Step> steps, int multiplier)
        {
            foreach (var step in steps)
            {
                if (step is ProcessStep processStep)
                {
                    if (processStep.InnerSteps.Count() == 0)
                    {
                        //Nothing to count
                        continue;
                    }

                    foreach (var hi in FilterProcessStepLocations(processStep, _positions))
                    {
                        var col = hi.Position.GetColumnIndex();
                        _sampleTotalProcessCount[col] += multiplier;
                    }
                }
                else if (step is RepeatStep repeatStep)
                {
                    // Uses the same cap as ParseRepeatStep, so totals equal the visits actually
                    // emitted and the counts meet at a column's last visit.
                    var iterations = _limitIterations ? Math.Min(2, repeatStep.Iterations) : repeatStep.Iterations;
                    AddSampleTotalProcessCounts(repeatStep.InnerSteps, multiplier * iterations);
                }
            }
        }

        /// <summary>
        /// Dispatches each step to its handler in order. The handlers append to _niblets and
        /// recurse back here for inner steps, and any other step type throws
        /// SonoLabInvalidStateException.
        /// </summary>
        private void ParseSteps(IEnumerable<Step> steps)
        {
            foreach (var step in steps)
            {
                switch (step)
                {
                    case ProcessStep s1:
                        ParseProcessStep(s1);
                        break;
                    case TreatmentStep s2:
                        ParseTreatmentStep(s2);
                        break;
                    case ScanStep s3:
                        ParseScanStep(s3);
                        break;
                    case DelayStep s4:
                        ParseDelayStep(s4);
                        break;
                    case PromptStep s5:
                        ParsePromptStep(s5);
                        break;
                    case RepeatStep s6:
                        ParseRepeatStep(s6);
                        break;
                    default:
                        throw new SonoLabInvalidStateException("Unexpected step type:" + step.GetType().FullName);
                }
            }
        }


        /// <summary>
        /// Same dispatch as the IEnumerable overload. The compiler picks this one when the
        /// argument's static type is List&lt;Step&gt;.
        /// </summary>
        private void ParseSteps(List<Step> steps)
        {
            foreach (var step in steps)
            {
                switch (step)
                {
                    case ProcessStep s1:
                        ParseProcessStep(s1);
                        break;
                    case TreatmentStep s2:
                        ParseTreatmentStep(s2);
                        break;
                    case ScanStep s3:
                        ParseScanStep(s3);
                        break;
                    case DelayStep s4:
                        ParseDelayStep(s4);
                        break;
                    case PromptStep s5:
                        ParsePromptStep(s5);
                        break;
                    case RepeatStep s6:
                        ParseRepeatStep(s6);
                        break;
                    default:
                        throw new SonoLabInvalidStateException("Unexpected step type:" + step.GetType().FullName);
                }
            }
        }

        /// <summary>
        /// Returns true when the location's position equals one of the positions manager's skipped
        /// tags, and false when there is no manager or no tags. The manager is resolved on every
        /// call.
        /// </summary>
        private static bool PositionHasBeenSkipped(common.Interfaces.HolderInfo info)
        {
            var container = UnityContainerSingleton.Instance;
            var positionsManager = container.Resolve<IPositionsManager>();
            if (positionsManager == null) return false;

            var skippedPositions = positionsManager.GetSkippedTags();
            if (skippedPositions == null || skippedPositions.Count == 0) return false;

            foreach (var skippedPosition in skippedPositions)
            {
                if (info.Position == skippedPosition) return true;
            }

            return false;
        }

        /// <summary>
        /// Emits ProcessNiblet, then for each non-skipped location a motion niblet, an optional
        /// dither start, the inner steps' niblets, an optional dither stop and possibly SampleDone,
        /// and finally EndProcessNiblet. Nothing is emitted when there are no inner steps or no
        /// locations after filtering. If every location is skipped, only the process and end
        /// niblets appear.
        /// </summary>
        private void ParseProcessStep(ProcessStep step)
        {

            if (step.InnerSteps.Count() == 0)
            {
                return;
            }

            var processStepLocationsToTreat = FilterProcessStepLocations(step, _positions);
            if (processStepLocationsToTreat == null || processStepLocationsToTreat.Count == 0)
            {
                return;
            }

            // start process
            _niblets.Add(new ProcessNiblet(step.ADitherRadius, step.BDitherRadius, step.CDitherRadius, step.DitherSpeed, step.DitherPauseDuration, step));

            // for each sample
            foreach (var hi in processStepLocationsToTreat)
            {

                // Skipped locations get no niblets and do not advance their column's count.
                if (PositionHasBeenSkipped(hi))
                {
                    continue;
                }

                // go to one location
                _currentMotionNiblet = new MotionNiblet(hi.Position, step);
                _niblets.Add(_currentMotionNiblet);

                // start dither
                if (step.HasDithering)
                {
                    _niblets.Add(new DitherNiblet(true, step));
                    // ParsePromptStep reads this flag while the inner steps are parsed.
                    _dithering = true;
                }

                // ... do inner steps ...
                ParseSteps(step.InnerSteps);

                // stop dither
                if (step.HasDithering)
                {
                    // there is every *reason* to believe that the instrument will stop dithering whenever it stops moving - there is therefore a possibility (low 
                    // but not zero) that the method searcher will have added a 'stop dither' niblet already - if so we can skip adding it here. This situation will
                    // have arisen if we are in a scan step (we know there are no dithering starting *inside* a scan step).
                    if (!FindRedundantDitherNiblets())
                    {
                        // Added only when FindRedundantDitherNiblets removed nothing. If it did
                        // remove something, the start dither and motion niblets for this location
                        // are already gone.
                        _niblets.Add(new DitherNiblet(false, step));
                    }
                    _dithering = false;
                }

                // sample done
                if (_sampleCurrentProcessCount != null && _sampleTotalProcessCount != null)
                {
                    // Counts are kept per column, so rows in the same column share a counter. With
                    // A1 and B1 in one step and a total of 2, A1 brings the count to 1 and B1 to
                    // 2, so SampleDone is emitted once, carrying B1.
                    var col = hi.Position.GetColumnIndex();
                    _sampleCurrentProcessCount[col]++;
                    if (_sampleCurrentProcessCount[col] >= _sampleTotalProcessCount[col])
                    {
                        _niblets.Add(new SampleDoneNiblet(hi.Position, step));
                    }
                }
            }

            // end process
            _niblets.Add(new EndProcessNiblet(step));
        }
        /// <summary>
        /// Unrolls the repeat: each pass is wrapped in a RepeatNiblet and an EndRepeatNiblet
        /// numbered from 1, and its inner steps are parsed again, so numbered niblets inside get
        /// new instance numbers on every pass. With limiting there are at most two passes, and zero
        /// iterations emit nothing.
        /// </summary>
        private void ParseRepeatStep(RepeatStep step)
        {
            if (step.InnerSteps.Count == 0) return;

            // for each iteration of the repeat
            var iterations = _limitIterations ? Math.Min(2, step.Iterations) : step.Iterations;
            for (var i = 0; i < iterations; i++)
            {
                _niblets.Add(new RepeatNiblet(i + 1, step));
                ParseSteps(step.InnerSteps);
                _niblets.Add(new EndRepeatNiblet(i + 1, step));
            }

        }

        private void ParseTreatmentStep(TreatmentStep step)
        {
            var niblet = new TreatmentNiblet(step.PIP, step.DF, step.CPB, step.Duration, step);
            SetStepInstanceNumber(niblet);
            _niblets.Add(niblet);
        }

        /// <summary>
        /// Forward steps always scan forward. An Alternate step reads its next direction from
        /// _stepState, starting at Forward the first time that step is seen in this Parse. Any
        /// other value throws.
        /// </summary>
        private ScanDirection GetScanDirection(ScanStep scanStep)
        {
            if (scanStep.ScanDirection == ScanDirection.Forward) return ScanDirection.Forward;

            if (scanStep.ScanDirection != ScanDirection.Alternate) throw new SonoLabException($"Unexpected value of ScanStep.ScanDirection: {scanStep.ScanDirection}");
            if (!_stepState.TryGetValue(scanStep, out var scanStepDirection))
            {
                scanStepDirection = ScanDirection.Forward;
                _stepState[scanStep] = scanStepDirection;
            }

            return (ScanDirection) scanStepDirection;
        }

        /// <summary>
        /// Flips an Alternate step's stored direction after a scan was emitted, so repeats of the
        /// step scan Forward, Reverse, Forward and so on. It needs GetScanDirection to have stored
        /// the state first, or it throws.
        /// </summary>
        private void UpdateScanDirection(ScanStep scanStep)
        {
            if (scanStep.ScanDirection == ScanDirection.Forward) return;

            if (scanStep.ScanDirection != ScanDirection.Alternate) throw new SonoLabException($"Unexpected value of ScanStep.ScanDirection: {scanStep.ScanDirection}");
            if (!_stepState.TryGetValue(scanStep, out var scanStepDirectionObject)) throw new SonoLabException("Expected _stepState to be populated");
            var scanStepDirection = (ScanDirection)scanStepDirectionObject;
            if (scanStepDirection == ScanDirection.Forward)
            {
                _stepState[scanStep] = ScanDirection.Reverse;
            }
            else if (scanStepDirection == ScanDirection.Reverse)
            {
                _stepState[scanStep] = ScanDirection.Forward;
            }
            else throw new SonoLabException($"Unexpected value of scanStepDirection: {scanStepDirectionObject}");

        }

        /// <summary>
        /// Requires a contiguous positions list. It then emits one scan niblet, or nothing when
        /// FilterScanStepLocations leaves no range, and the direction flips only when a niblet was
        /// emitted.
        /// </summary>
        private void ParseScanStep(ScanStep scanStep)
        {
            ValidatePositionsList();

            if (FilterScanStepLocations(scanStep, _positions, out HolderPosition startPosition, out HolderPosition endPosition))
            {
                var scanDirection = GetScanDirection(scanStep);

                switch (scanDirection)
                {
                    case ScanDirection.Forward:
                        AddScanNiblet(scanStep, startPosition, endPosition, scanDirection);
                        break;
                    case ScanDirection.Reverse:
                        // Reverse swaps the arguments, so the niblet runs from the narrowed end
                        // back to the start.
                        AddScanNiblet(scanStep, endPosition, startPosition, scanDirection);
                        break;
                    default:
                        throw new SonoLabException($"Unexpected value of scanDirection: {scanDirection}");
                }

                UpdateScanDirection(scanStep);
            }
        }

        private void AddScanNiblet(ScanStep step, HolderPosition startPosition, HolderPosition endPosition, ScanDirection scanDirection)
        {
            var niblet = new ScanNiblet(step.PIP, step.DF, step.CPB, step.Speed, step.BDitherRadius, step.DitherSpeed, startPosition, endPosition, scanDirection, step);
            SetStepInstanceNumber(niblet);
            _niblets.Add(niblet);
        }

        /// <summary>
        /// Each entry must be the next column in the same row as the entry before it, for example
        /// A3, A4, A5. Any gap or row change throws, either here or from Enum.Parse in
        /// NextHolderPosition.
        /// </summary>
        private void ValidatePositionsList()
        {
            if (_positions != null)
            {
                for (int i = 1; i < _positions.Count; i++)
                {
                    if (_positions[i] != NextHolderPosition(_positions[i - 1])) throw new SonoLabException("Positions list for Scan must be contiguous");
                }
            }
        }


        /// <summary>
        /// Builds the name of the position one column further by joining the row letter with column
        /// + 1, so A3 gives A4. Enum.Parse throws ArgumentException when no member has that name.
        /// </summary>
        private HolderPosition NextHolderPosition(HolderPosition holderPosition)
        {
            var row = holderPosition.GetRowLetter();
            var col = holderPosition.GetColumnNumber();
            // ReSharper disable once PossibleNullReferenceException
            return (HolderPosition)(Enum.Parse(typeof(HolderPosition), $"{row}{col + 1}"));
        }

        /// <summary>
        /// Inside a dithering process step, the prompt is bracketed: dither stops first, and
        /// afterwards the current location's motion niblet is added again and dither restarts. The
        /// remaining inner steps then follow at the sample with dither on.
        /// </summary>
        private void ParsePromptStep(PromptStep step)
        {
            if (_dithering)
            {
                _niblets.Add(new DitherNiblet(false, step));
            }

            var niblet = new PromptNiblet(step.Message, step);
            _niblets.Add(niblet);
            if (_dithering)
            {
                _niblets.Add(_currentMotionNiblet);
                _niblets.Add(new DitherNiblet(true, step));
            }
        }

        private void ParseDelayStep(DelayStep step)
        {
            var delayniblet = new DelayNiblet(step.Duration, step);
            SetStepInstanceNumber(delayniblet);
            _niblets.Add(delayniblet);
        }

        /// <summary>
        /// Pre-increment numbers niblets 1, 2, 3 and so on in emission order across the whole
        /// Parse.
        /// </summary>
        private void SetStepInstanceNumber(StepInstanceNumberNiblet niblet)
        {
            niblet.StepInstanceNumber = ++_stepInstanceNumber;
        }

        /// <summary>
        /// Called right after a dithering location's inner steps. If the last niblet, or the one
        /// before a trailing EndRepeatNiblet, is a start-dither niblet, it removes that niblet and
        /// any motion niblet just before it, then returns true so no stop niblet is added.
        /// Otherwise it returns false.
        /// </summary>
        private bool FindRedundantDitherNiblets()
        {
            var lastNiblet = _niblets.Last();
            if (lastNiblet is EndRepeatNiblet)
            {
                var index = _niblets.IndexOf(lastNiblet);
                lastNiblet = _niblets[index - 1];
            }
            if (lastNiblet is DitherNiblet ditherNiblet && ditherNiblet.Start)
            {
                var index = _niblets.IndexOf(ditherNiblet);
                _niblets.RemoveAt(index);					// remove the 'start dithering' niblet
                if (_niblets[index - 1] is MotionNiblet)    // shouldn't have to check this but just in case
                {
                    _niblets.RemoveAt(index - 1);			// remove the 'goto location' niblet
                }
                return true;
            }
            return false;
        }
    }
}
