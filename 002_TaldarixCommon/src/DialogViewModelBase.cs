/*
 * Base for dialog view models: holds the three-state DialogResult and raises CloseRequested for
 * the owning DialogViewBase. It can also close the dialog by itself after a countdown. Setting
 * CountdownSecondsRemaining above zero before OnLoaded starts a half-second timer. When time runs
 * out, the timer sets CountdownReachedZero and requests close on the UI thread, which lets callers
 * tell a timeout from a user choice.
 */
using Taldarix.Common.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Taldarix.Common
{
    public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel
    {
        public DialogViewModelBase()
            : base()
        {
        }

        [DebuggerStepThrough]
        public virtual void VerifyPropertyName(string propertyName)
        {
            // Looks the name up among the object's properties through TypeDescriptor.
            // ThrowOnInvalidPropertyName stays false unless a subclass overrides it, so a bad name
            // normally only reaches Debug.Fail, which acts in Debug builds alone.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
                else
                    Debug.Fail(msg);
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }


        bool? _dialogResult;
        public bool? DialogResult
        {
            get { return _dialogResult; }
            protected set { _dialogResult = value; }
        }

        public event EventHandler CloseRequested;

        int _countdownSecondsRemaining = 0;
        public int CountdownSecondsRemaining
        {
            get { return _countdownSecondsRemaining; }
            set
            {
                this.SetProperty(ref _countdownSecondsRemaining, value);
            }
        }

        public bool CountdownReachedZero { get; set; }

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
            // Runs on a thread-pool thread; the remaining time is truncated, so 2.7 seconds shows
            // as 2, and closing starts at the first tick with under one second left.
            if (_countdownTimer == null)
                return;

            CountdownSecondsRemaining = (int)(_countdownEndTime - DateTime.Now).TotalSeconds;

            if (CountdownSecondsRemaining <= 0)
            {
                _countdownTimer?.Dispose();
                _countdownTimer = null;

                CountdownReachedZero = true;

                UIHelpers.InvokeAsync(() => { RequestClose(); });
            }
        }

        /// <summary>
        /// Does nothing when no view has subscribed.
        /// </summary>
        protected virtual void RequestClose()
        {
            Interlocked.Exchange(ref _countdownTimer, null)?.Dispose();
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Cancel()
        {
            // Make sure to set DialogResult to null which indicates cancel
            DialogResult = null;
            RequestClose();
        }
    }
}
