using System;
using System.Threading;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;
using System.IO;

namespace Taldarix.Common.Helpers
{
    public class ThreadTimer
    {
        private Timer _timer;
        private Action _functionToRun;
        private string _fullFileName;
        private DateTime _lastTimeStamp;
        private static string _reportFilePath = Standards.Instance.SonoLab10LogsDirectory;
        private readonly ILogger _logger = LoggerManager.GetLogger();

        public int DelayBeforeCallback { get; set; }
        public int TimeBetweenCallbacks { get; set; }
        public bool IsRunning { get; set; } = false;

        private string _functionToRunName = null;

        //Used to restart or pause the timer safely as multiple threads may access the timer at any time.
        private object _lockObject = new object();

        public ThreadTimer(Action functionToRun, int delayBeforeCallback = 1000, int timeBetweenCallbacks = 1000, string functionToRunName = null)
        {
            _functionToRun = functionToRun;
            DelayBeforeCallback = delayBeforeCallback;
            TimeBetweenCallbacks = timeBetweenCallbacks;
            _functionToRunName = functionToRunName;

            _reportFilePath = InstrumentConfiguration.IsClusterInstrument ? Standards.Instance.SonoLab10LogsDirectory + "\\" + InstrumentConfiguration.ClusterInstrumentName : Standards.Instance.SonoLab10LogsDirectory;
        }

        public void Start()
        {
            lock (_lockObject)
            {
                if (!IsRunning)
                {
                    if (_timer == null)
                    {
                        _timer = new Timer(TimerCallback, null, DelayBeforeCallback, TimeBetweenCallbacks);
                    }
                    else
                    {
                        _timer.Change(DelayBeforeCallback, TimeBetweenCallbacks);
                    }
                    IsRunning = true;
                }
            }
        }

        public void Stop()
        {
            lock (_lockObject)
            {
                if (IsRunning)
                {
                    _timer.Change(-1, -1);
                    IsRunning = false;
                }
            }
        }

        //Used to change the timer delays without creating a new ThreadTimer object
        public void ChangeInterval(int newInterval, int? newDelay = null)
        {
            TimeBetweenCallbacks = newInterval;
            //If newDelay isn't provided then set it equal to newInterval
            DelayBeforeCallback = newDelay == null ? newInterval : (int)newDelay;

            if (_timer == null)
            {
                _timer = new Timer(TimerCallback, null, DelayBeforeCallback, TimeBetweenCallbacks);
            }
            else
            {
                _timer.Change(DelayBeforeCallback, TimeBetweenCallbacks);
            }
        }

        //runs the _functionToRun and puts this behind a lock so that timer callbacks aren't firing on multiple threads at once
        //Use the IsRunning boolean to determine if the function should ba running
        private void TimerCallback(object ignoredState)
        {
            if (IsRunning)
            {
                //pause until function finishes
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    Pause();

                    if (_functionToRunName != null)
                    {
                        Thread.CurrentThread.Name = string.Format("{0} ({1})", _functionToRunName, Thread.CurrentThread.ManagedThreadId);
                    }

                    ExceptionHandler.ExecuteAndLogException(() => _functionToRun(), _logger);

                }, _logger);

                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    Restart();
                }, _logger);
            }
        }

        //re-initialize the timer at the finish of the function
        private void Restart()
        {
            //only change the interval if the timer is running (it could've been stopped while the _functionToRun was running)
            lock (_lockObject)
            {
                if (IsRunning)
                {
                    _timer.Change(DelayBeforeCallback, TimeBetweenCallbacks);
                }
            }
        }
        //Pause the call to _functionToRun while it's being executed
        private void Pause()
        {
            //only change the interval if the timer is running (it could've been stopped while the _functionToRun was running)
            lock (_lockObject)
            {
                if (IsRunning)
                {
                    _timer.Change(-1, -1);
                }
            }
        }

        private void CreateTimerLogFile()
        {
            string fileName = string.Format("{0}_Timer_Log{1:MM_dd_yyyy-HH-mm-ss}.txt", _functionToRunName, DateTime.Now);
            _fullFileName = Path.Combine(_reportFilePath, fileName);
            using (StreamWriter sw = File.CreateText(_fullFileName))
            {
                sw.WriteLine(fileName);
            }
        }

        private void LogTimerCallback()
        {
            using (StreamWriter sw = File.AppendText(_fullFileName))
            {
                DateTime timeStamp = DateTime.UtcNow;
                sw.WriteLine(string.Format("Interval = |{0}| from last {1} run", timeStamp.Subtract(_lastTimeStamp).TotalMilliseconds, _functionToRunName));
                _lastTimeStamp = timeStamp;
            }
        }
    }

}
