/*
 * A log4net appender that hands every event it receives to the static NewLogLine callback, so a
 * user interface can show log lines as they arrive. It also exposes a Notification string that
 * raises PropertyChanged for binding, and a static lookup that finds the configured instance.
 */
using System;
using System.ComponentModel;
using log4net;
using log4net.Appender;
using log4net.Core;

namespace Taldarix.Common
{
    public class NotifyAppender : AppenderSkeleton, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the value is shared by all instances, while PropertyChanged subscribers
        /// belong to the instance whose setter ran.
        /// </summary>
        private static string _notification;
        public static Action<LoggingEvent> NewLogLine;

        public NotifyAppender() : base() { }

        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public string Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                if (_notification != value)
                {
                    _notification = value;
                    OnChange();
                }
            }
        }

        private void OnChange()
        {
            var eventhandler = _propertyChanged;
            // An empty property name tells WPF bindings that every property of this object may
            // have changed.
            if (eventhandler != null)
                eventhandler(this, new PropertyChangedEventArgs(string.Empty));
        }

        public static NotifyAppender Appender
        {
            get
            {
                // Searches the repositories of all current loggers and returns the first
                // NotifyAppender found, or null when none is configured.
                foreach (ILog logger in LogManager.GetCurrentLoggers())
                {
                    foreach (IAppender appender in logger.Logger.Repository.GetAppenders())
                    {
                        if (appender is NotifyAppender)
                        {
                            return appender as NotifyAppender;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The callback runs on whatever thread log4net appends on; for FileLogger entries that is
        /// its queue worker, so handlers that touch WPF elements must dispatch to the UI thread.
        /// </summary>
        protected override void Append(LoggingEvent loggingEvent)
        {
            if (NewLogLine != null)
                NewLogLine(loggingEvent);
        }
    }
}
