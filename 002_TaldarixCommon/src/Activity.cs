/*
 * Activity holds an activity's type, origin, state, free-text sub-state and its list of threads.
 * Setting State through the internal setter publishes ActivityStateChanged with the new state on
 * the injected Prism event aggregator. The extension class sorts ActivityState values into
 * running, ended, abortable and aborting.
 */
using System;
using System.Collections.Generic;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.Common
{
    public class Activity 
    {
        public ActivityType Type { get; private set; }
        public ActivityState State 
        { 
            get { return _state; } 
            internal set
            {
                // The equality check means that assigning the current state again publishes
                // nothing, so subscribers see only real transitions; the field is updated before
                // publishing, so a handler that reads State gets the new value.
                if (_state != value)
                {
                    _state = value;
                    _eventAggregator.GetEvent<ActivityStateChanged>().Publish(_state);
                }
            }
        }
        public ActivityOrigin Origin { get; private set; }
        public string SubState { get; set; }
        internal List<ActivityThread> ActivityThreads { get; private set; }

        /// <summary>
        /// Starts at None, and no event is raised for this initial value because the field is set
        /// directly rather than through the setter.
        /// </summary>
        private ActivityState _state = ActivityState.None;
        private IEventAggregator _eventAggregator;

        internal Activity(ActivityType type, ActivityOrigin origin, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            Type = type;
            Origin = origin;

            ActivityThreads = new List<ActivityThread>();
        }

        public override string ToString()
        {
            return $"Type: {Type}, State: {State}, Origin: {Origin}, SubState: {SubState}, # threads: {ActivityThreads.Count}";
        }
    }

    public static class ActivityStateExtensionMethods
    {
        public static bool IsRunning(this ActivityState state)
        {
            return state == ActivityState.Running;
        }

        public static bool HasEnded(this ActivityState state)
        {
            // Both Completed and Aborted count as ended, while Aborting does not, so an activity
            // that is still aborting has not ended.
            return state == ActivityState.Completed || state == ActivityState.Aborted;
        }

        public static bool CanAbort(this ActivityState state)
        {
            // Only Running can be aborted, which makes this the same test as IsRunning; an
            // Aborting state returns false here.
            return state == ActivityState.Running;
        }

        public static bool IsAborting(this ActivityState state)
        {
            return state == ActivityState.Aborting;
        }
    }
}
