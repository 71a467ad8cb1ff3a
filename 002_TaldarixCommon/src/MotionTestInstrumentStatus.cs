/*
 * Extends the shared instrument status so that, when the dither-completion-timeout configuration
 * flag is set, Dithering can be set true at any time but cleared only while no method is
 * executing. The constructor subscribes to method state changes to track that.
 */
using Prism.Events;
using Prism.Mvvm;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Helpers;
using System;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
	/// <summary>
	/// Motion test instrument state data that needs to be shared across the instrument.
	/// </summary>
	public class MotionTestInstrumentStatus : InstrumentStatus, IInstrumentStatus
	{
		private IEventAggregator _eventAggregator;
		/// <summary>
		/// Starts true, so clearing is allowed until a method state reports execution.
		/// </summary>
		private bool _allowClearingStates = true;

		public MotionTestInstrumentStatus(IEventAggregator eventAggregator, IStateLock stateLock) : base(eventAggregator, stateLock)
		{
			_eventAggregator = eventAggregator;
			eventAggregator
				.GetEvent<MethodStateChanged>()
				.Subscribe(HandleMethodStateChange);
		}

		public override bool Dithering 
		{
			get
			{
				return base.Dithering;
			}
			set
			{
				if (!InstrumentConfiguration.Taldarix_TestDitherCompletionTimeout || _allowClearingStates || value == true)
				{
					base.Dithering = value;
				}
			}
		}

		private void HandleMethodStateChange(MethodState methodState)
		{
			if(methodState.IsntExecuting())
			{
				_allowClearingStates = true;
			}
			else
			{
				_allowClearingStates = false;
			}
		}
	}
}
