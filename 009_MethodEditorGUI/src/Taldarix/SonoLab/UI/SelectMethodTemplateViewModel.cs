/*
 * Builds the list of method templates the user may start from, and closes the dialog once one is
 * picked. The constructor reads all method info from the template cache and keeps only methods in
 * the current instrument's family. It wraps each one in a TemplateInfo that points back at this
 * view model. Running a template's SelectTemplateCommand calls SetTemplate, which records the
 * choice, sets DialogResult to true and requests closing.
 */
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI
{
	public class SelectMethodTemplateViewModel : DialogViewModelBase
	{
		private static readonly ILogger _logger = LoggerManager.GetLogger();
		private IMethodAndPlateTemplateInfoCache _methodAndPlateTemplateInfoCache;
		private IPermissionsManager _permissionsManager;

		public TemplateInfo SelectedTemplate { get; private set; }
		public List<TemplateInfo> Templates { get; private set; }
		public Prism.Commands.DelegateCommand CancelCommand { get; private set; }
		
		public SelectMethodTemplateViewModel(IMethodAndPlateTemplateInfoCache methodAndPlateTemplateInfoCache, IPermissionsManager permissionsManager)
		{
			_methodAndPlateTemplateInfoCache = methodAndPlateTemplateInfoCache;
			_permissionsManager = permissionsManager;
			Templates = _methodAndPlateTemplateInfoCache.GetAllMethodInfo()
				.Where(methodInfo => methodInfo.InstrumentType.IsInSameFamily(InstrumentConfiguration.Instrument))
				.Select(methodInfo=>new TemplateInfo()
				{
					Name = methodInfo.Name,
					Description = methodInfo.CreationNotes,
					NewMethodViewModel = this
				}).ToList();
			
			// The blank entry goes at index 0 so it is listed first; callers tell it apart by
			// IsBlankMethod, not by its name.
			Templates.Insert(0, new TemplateInfo() { Name = "Empty", Description = "Default - no predefined steps", NewMethodViewModel = this, IsBlankMethod = true});
			CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);
		}
		
		public void SetTemplate(TemplateInfo template)
		{
			SelectedTemplate = template;
			DialogResult = true;
			RequestClose();
		}
		
		public class TemplateInfo
		{
			public SelectMethodTemplateViewModel NewMethodViewModel { get; set;}
			public string Name { get; set; }

			public string Description { get; set; }
			public bool IsBlankMethod { get; set; }
			public Prism.Commands.DelegateCommand SelectTemplateCommand { get; private set; }


			/// <summary>
			/// The object initializers set NewMethodViewModel after this constructor runs;
			/// HandleTemplateSelected reads it only when the command executes, so it must be set
			/// before then.
			/// </summary>
			public TemplateInfo()
			{
				SelectTemplateCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(HandleTemplateSelected, _logger);
			}
			public override string ToString() => Name;
			private void HandleTemplateSelected()
			{
				NewMethodViewModel.SetTemplate(this);
			}
		}
	}
}
