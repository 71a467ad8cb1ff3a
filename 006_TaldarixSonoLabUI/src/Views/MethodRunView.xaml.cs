/*
 * Activates the method view model's handheld view once, the first time this control either
 * receives a MethodViewModel as its DataContext or becomes visible with a DataContext set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
	public partial class MethodRunView : UserControl
	{
		/// <summary>
		/// Both handlers share this flag, so ActivateView is scheduled at most once per control
		/// instance.
		/// </summary>
		private bool _handheldViewModelInitialized = false;

		public MethodRunView()
		{
			InitializeComponent();
			DataContextChanged += MethodRunView_DataContextChanged;
		}

		private void MethodRunView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_handheldViewModelInitialized)
				return;

			if (e.NewValue is MethodViewModel)
			{
				// Queued at ContextIdle, so activation waits until pending higher-priority
				// dispatcher work such as layout and rendering is done.
				Dispatcher.BeginInvoke(() => ((MethodViewModel)DataContext).HandheldViewModel.ActivateView(), DispatcherPriority.ContextIdle);
				_handheldViewModelInitialized = true;
			}
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_handheldViewModelInitialized)
				return;

			// The cast below assumes any non-null DataContext at this point is a MethodViewModel.
			if ((bool)e.NewValue && DataContext != null)
			{
				Dispatcher.BeginInvoke(() => ((MethodViewModel)DataContext).HandheldViewModel.ActivateView(), DispatcherPriority.ContextIdle);
				_handheldViewModelInitialized = true;
			}
		}
	}
}
