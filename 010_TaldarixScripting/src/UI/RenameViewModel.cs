/*
 * View model for the rename dialog. FileName starts as the name it was built with and is two-way
 * observable, and the OK command only closes the dialog. The caller reads FileName after the
 * dialog returns.
 */
using Taldarix.Common;
using Prism.Commands;

namespace Taldarix.Scripting.UI
{
	public class RenameViewModel : DialogViewModelBase
	{
		public RenameView parent;
		private string fileName;

		public RenameViewModel(string fileName)
		{
			FileName = fileName;
			OKCommand = new DelegateCommand(OKAction);
		}

		public DelegateCommand OKCommand { get; private set; }

		public string FileName
		{
			get { return fileName; }
			set
			{
				fileName = value;
				RaisePropertyChanged("FileName");
			}
		}

		private void OKAction()
		{
			RequestClose();
		}
	}
}
