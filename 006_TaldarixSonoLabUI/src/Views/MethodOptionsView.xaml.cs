/*
 * Copies the position-restrictions text box's content into the bound MethodOptionsViewModel on
 * every edit, through ExceptionHandler, so a failure is logged with this view's logger and
 * displayed.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.ViewModels;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
	public partial class MethodOptionsView : UserControlViewBase
	{
		public MethodOptionsView()
		{
			InitializeComponent();
		}
		#region Logger

		private readonly ILogger _logger = LoggerManager.GetLogger();
		#endregion

		private void PositionRestrictions_TextChanged(object sender, TextChangedEventArgs e)
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				MethodOptionsViewModel viewModel = (MethodOptionsViewModel)this.DataContext;
				// A null DataContext, such as before binding, makes the edit a no-op.
				if (viewModel != null)
				{
					TextBox tb = (TextBox)sender;
					viewModel.PositionRestrictions = tb.Text;
				}
			}, _logger);
		}
	}
}
