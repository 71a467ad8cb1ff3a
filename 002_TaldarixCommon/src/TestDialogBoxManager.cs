/*
 * Replaces normal dialog display in test runs. ShowDialog wraps the view model in an event
 * argument, publishes it on the Prism event aggregator so the UI can show it inside itself, and
 * returns whatever result a subscriber stored in that argument.
 */
using System;
using Prism.Events;
using Unity;
using Taldarix.Common.Interfaces;
using Unity.Resolution;


namespace Taldarix.Common
{
	// TestDialogBoxManager is used during coded UI tests. Instead of opening separate dialog windows,
	// dialogs are handed over to the UI, which shows them within itself.
	public class TestDialogBoxManager : DialogBoxManager
	{
		private IEventAggregator _eventAggregator;

		public TestDialogBoxManager(IEventAggregator eventAggregator)
		{
			var unityContainer = UnityContainerSingleton.Instance;
			_eventAggregator = unityContainer?.Resolve(typeof(IEventAggregator)) as IEventAggregator;
		}

		public override bool? ShowDialog(string title, IDialogViewModel viewModel, Type viewType = null, bool setOwner = true, bool noFrame = false)
		{
			var arguments = new Common.NonUIShowDialogArg { ViewModel = viewModel };
			// NonUIShowDialogArg is a hijack of the DialogBoxManager. It allows UI to take over the job and show the dialog in itself.
			// EventAggregator is an event system that allows UI to listen for requests for dialog shows and handle it itself.
			_eventAggregator.GetEvent<Events.NonUIShowDialog>().Publish(arguments);
			// Result is read as soon as Publish returns, so it holds only what a handler set while
			// Publish ran; title, viewType, setOwner and noFrame are not passed on.
			return arguments.Result;
		}
	}
}
