/*
 * Records how long a method run and each of its timed actions take, and writes one CSV row per
 * action to a log file for that run when timing logging is turned on in configuration.
 * CreateLogFile opens the file and captures the holder, the center and the predicted runtime.
 * StartMethodTimer starts the whole-run clock. TimeAction wraps each action, which may be nested,
 * using two parallel stacks of stopwatches and caller names. StopTiming and ResumeTiming pause and
 * restart every open clock, and EndMethodTiming writes the totals and ends the run by clearing the
 * file reference.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodTimer
    {
        /// <summary>
        /// Null whenever no run is being logged; TimeAction and EndMethodTiming check it before
        /// touching the stacks or the file, so actions before CreateLogFile or after
        /// EndMethodTiming run unlogged.
        /// </summary>
        private FileInfo _outputFile;
        private Holder _holder;
        private ICoordinate _center;
        private IInstrumentStatus _instrumentStatus;
        private readonly Stopwatch _methodTimer = new Stopwatch();
        /// <summary>
        /// One stopwatch per TimeAction still in progress, pushed on entry and popped in its
        /// finally block, so nested actions each get their own duration while the outer ones keep
        /// running.
        /// </summary>
        private readonly Stack<Stopwatch> _timers = new Stack<Stopwatch>();
        /// <summary>
        /// Caller names kept in step with _timers; once a row's own caller is popped, whatever
        /// remains is that row's chain of enclosing callers.
        /// </summary>
        private readonly Stack<string> _callStack = new Stack<string>();
        /// <summary>
        /// Predicted total runtime in milliseconds from StepTimeCalculator, printed beside the
        /// measured time at the end of the run.
        /// </summary>
        private long _calculatedRuntime = 0;

        public MethodTimer(IInstrumentStatus instrumentStatus)
        {
            _instrumentStatus = instrumentStatus;
        }

        public void CreateLogFile(MethodNiblet methodNiblet, ICoordinate center)
        {
            if (InstrumentConfiguration.Logging_LogTimingData)
            {
                var method = methodNiblet.Method;
                // Cluster instruments log into a subfolder, named after the instrument, under the
                // shared logs directory.
                var fileDirectory = InstrumentConfiguration.IsClusterInstrument ? Standards.Instance.SonoLab10LogsDirectory + "\\" + InstrumentConfiguration.ClusterInstrumentName : Standards.Instance.SonoLab10LogsDirectory;
                var dir = Path.Combine(fileDirectory, "Method timing");
                Directory.CreateDirectory(dir);

                // The name is the method name plus the local time to the second, so a run started
                // in another second gets a new file, while one started in the same second appends
                // to the existing file.
                var fileName = Path.Combine(dir, $"{method.Name}_{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.csv");
                _outputFile = new FileInfo(fileName);

                using (var sw = _outputFile.AppendText())
                {
                    sw.WriteLine("Method: " + method.Name);
                    // Each action row fills these nine columns: elapsed time, the four fields from
                    // GetNibletParameterString, the niblet type name, the description, the caller
                    // and the parent calls.
                    sw.WriteLine("Ellapsed time,Step duration,Step speed,Start position,End Position,Step type,Description,Caller,Parent calls");
                }

                var stepTimeCalculator = new StepTimeCalculator(method);
                _calculatedRuntime = stepTimeCalculator.CalculateTotalRunTime();
                // The holder and center are kept for GetNibletParameterString, which uses them to
                // convert scan and motion positions into coordinates.
                _holder = (Holder)method.Holder;
                _center = center;
            }
        }

        public void StartMethodTimer()
        {
            if (InstrumentConfiguration.Logging_LogTimingData)
                _methodTimer.Restart();
        }

        public void TimeAction(Action action, string caller, Niblet niblet = null, string description = "")
        {
            // Built before the action runs, so a motion row's start column shows where the
            // instrument was before the move.
            var nibletParameterString = GetNibletParameterString(niblet);

            try
            {
                if (InstrumentConfiguration.Logging_LogTimingData)
                {
                    if (_outputFile != null)
                    {
                        // The push here and the pop in finally sit behind the same two checks, so
                        // each pushed entry is popped even when the action throws.
                        _callStack.Push(caller);
                        _timers.Push(new Stopwatch());
                        _timers.Peek().Start();
                    }
                }
                
                action();
            }
            finally
            {
                if (InstrumentConfiguration.Logging_LogTimingData)
                {
                    if (_outputFile != null)
                    {
                        var stopwatch = _timers.Pop();
                        stopwatch.Stop();

                        var nibletName = niblet == null ? "None" : niblet.GetType().Name;
                        // Popping this action's caller first leaves only the enclosing callers,
                        // and the stack enumerates from the top. With "Run" and then "Scan" open
                        // around an inner action, the last column reads "Scan<-Run".
                        _callStack.Pop();

                        using (var sw = _outputFile.AppendText())
                        {
                            sw.WriteLine($"{stopwatch.Elapsed},{nibletParameterString},{nibletName},{description},{caller},{String.Join("<-", _callStack)}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the Action overload, but returns the function's result after the finally
        /// block has written the timing row.
        /// </summary>
        public T TimeAction<T>(Func<T> action, string caller, Niblet niblet = null, string description = "")
        {
            var nibletParameterString = GetNibletParameterString(niblet);

            try
            {
                if (InstrumentConfiguration.Logging_LogTimingData)
                {
                    if (_outputFile != null)
                    {
                        _callStack.Push(caller);
                        _timers.Push(new Stopwatch());
                        _timers.Peek().Start();
                    }
                }
                return action();
            }
            finally
            {
                if (InstrumentConfiguration.Logging_LogTimingData)
                {
                    if (_outputFile != null)
                    {
                        var stopwatch = _timers.Pop();
                        stopwatch.Stop();

                        var nibletName = niblet == null ? "None" : niblet.GetType().Name;
                        _callStack.Pop();

                        using (var sw = _outputFile.AppendText())
                        {
                            sw.WriteLine($"{stopwatch.Elapsed},{nibletParameterString},{nibletName},{description},{caller},{String.Join("<-", _callStack)}");
                        }
                    }
                }
            }
        }

        private string GetNibletParameterString(Niblet niblet)
        {
            if (InstrumentConfiguration.Logging_LogTimingData)
            {
                string startCoordinateString;
                string endCoordonateString;

                switch (niblet)
                {
                    case TreatmentNiblet treatmentNiblet:
                        // Only treatment and delay steps have a duration. Speed and positions get
                        // placeholders so that every row keeps exactly four fields here.
                        return $"{treatmentNiblet.Duration},N/A,None,None";

                    case DelayNiblet delayNiblet:
                        return $"{delayNiblet.Duration},N/A,None,None";

                    case ScanNiblet scanNiblet:
                        // A scan counts as forward when its end column is at or past its start
                        // column, and that direction is passed to both coordinate calculations.
                        var isMovingForward = scanNiblet.EndPosition.GetColumnNumber() >= scanNiblet.StartPosition.GetColumnNumber();
                        // Values are joined with "|" rather than commas so that a position stays
                        // in one CSV column.
                        startCoordinateString = String.Join("|", (Coordinate)InstrumentHelpers.CalculateScanStart(scanNiblet.StartPosition, _holder, _center, isMovingForward));
                        endCoordonateString = String.Join("|", (Coordinate)InstrumentHelpers.CalculateScanEnd(scanNiblet.EndPosition, _holder, _center, isMovingForward));
                        return $"N/A,{scanNiblet.Speed},{startCoordinateString},{endCoordonateString}";

                    case MotionNiblet motionNiblet:
                        var xyzCoordinateString = String.Join("|", (Coordinate)InstrumentHelpers.CalculateSampleCoordinate(motionNiblet.Position, _holder, _center));
                        // For a move, the start column holds the instrument's current position and
                        // the end column holds the target sample coordinate; the speed column
                        // lists the configured movement speeds.
                        var instrumentCoordinateString = String.Join("|", _instrumentStatus.Position);
                        var speedSettingString = String.Join("|", InstrumentConfiguration.Motion_MovementSpeeds);
                        return $"N/A,{speedSettingString},{instrumentCoordinateString},{xyzCoordinateString}";

                    default:
                        return $"N/A,N/A,None,None";
                }
            }

            // With logging off, no row is written, so no parameter text is needed.
            return String.Empty;
        }

        public void EndMethodTiming()
        {
            if (InstrumentConfiguration.Logging_LogTimingData)
            {
                if (_outputFile != null)
                {
                    _methodTimer.Stop();
                    using (var sw = _outputFile.AppendText())
                    {
                        sw.WriteLine($"Method run time: {_methodTimer.Elapsed}");

                        // The predicted runtime is stored in milliseconds; 90500, for example,
                        // prints as 00:01:30.5000000.
                        var calculatedRuntimeTimeSpan = TimeSpan.FromMilliseconds(_calculatedRuntime);
                        sw.WriteLine($"Calculated run time: {calculatedRuntimeTimeSpan}");
                    }

                    // Clearing the file ends the run: later TimeAction calls run unlogged until
                    // CreateLogFile is called again.
                    _outputFile = null;
                }
            }
        }

        public void StopTiming()
        {
            if (InstrumentConfiguration.Logging_LogTimingData)
            {
                // The method clock and every open action clock are stopped together, so time
                // between StopTiming and ResumeTiming is left out of all of them.
                foreach (var timer in _timers)
                {
                    timer.Stop();
                }

                _methodTimer.Stop();
            }
        }

        public void ResumeTiming()
        {
            if (InstrumentConfiguration.Logging_LogTimingData)
            {
                // Start continues from the elapsed time already counted instead of resetting it,
                // so paused clocks pick up where they stopped.
                _methodTimer.Start();

                foreach (var timer in _timers)
                {
                    timer.Start();
                }
            }
        }
    }
}
