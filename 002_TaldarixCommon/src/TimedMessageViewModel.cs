/*
 * Shows a message that closes itself after a set number of seconds. The constructor stores the
 * seconds, and OnLoaded fixes an end time and starts a half-second thread-pool timer that
 * recomputes the remaining seconds. When the time is used up, the timer requests close on the UI
 * thread.
 */
using System;
using System.Threading;

namespace Taldarix.Common
{
    public class TimedMessageViewModel : DialogViewModelBase
    {
        string _message;
        public string Message
        {
            get { return _message; }
            set { this.SetProperty(ref _message, value); }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            if (CountdownSecondsRemaining > 0)
            {
                _countdownEndTime = DateTime.Now.Add(new TimeSpan(0, 0, CountdownSecondsRemaining));
                _countdownTimer = new Timer(CountdownTimerCallback, null, 500, 500);
            }
        }

        private DateTime _countdownEndTime;
        private System.Threading.Timer _countdownTimer;

        private void CountdownTimerCallback(object state)
        {
            // The value is truncated toward zero, so a 3-second countdown reads 2 after half a
            // second and reaches 0 once less than one second remains.
            if (_countdownTimer == null)
                return;

            CountdownSecondsRemaining = (int)(_countdownEndTime - DateTime.Now).TotalSeconds;

            if (CountdownSecondsRemaining <= 0)
            {
                _countdownTimer.Dispose();
                _countdownTimer = null;

                UIHelpers.InvokeAsync(() => { RequestClose(); });
            }
        }

        protected override void RequestClose()
        {
            Interlocked.Exchange(ref _countdownTimer, null)?.Dispose();
            base.RequestClose();
        }

        public TimedMessageViewModel(string message, int countdownTime)
        {
            Message = message;
            CountdownSecondsRemaining = countdownTime;
        }
    }
}
