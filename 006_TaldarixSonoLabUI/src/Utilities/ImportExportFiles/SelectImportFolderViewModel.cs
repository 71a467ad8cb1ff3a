/*
 * Import-wizard step in which the user picks a source folder and which counts the method and
 * plate-definition files found there. The chosen path is written through to the key-value
 * repository under ImportFilePath and reused as the starting folder next time. Path changes from
 * the embedded folder picker flow through HandlePropertyChanged into SetSourceFolder, which
 * rescans the folder, and then into Update, which enables Next once any file is found.
 */
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI.Wizard;
using Taldarix.SonoLab.UI.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
	public class SelectImportFolderViewModel : WizardStepViewModelBase
	{
		private const string DEFAULT_SOURCE_PATH = @"C:\";

		private StringWriteThroughCache _sourcePathWriteThroughCache;
		private IFolder _sourceFolder;
		private string _methodsText;
		private string _plateDefsText;
		/// <summary>
		/// Candidate subfolder names, tried in order; the first one holding a matching file wins.
		/// </summary>
		private readonly string[] METHOD_SUBFOLDER_NAMES = { "Methods" };
		private readonly string[] PLATE_SUBFOLDER_NAMES = { "Plate Definitions", "Plates" };

		private ILogger _logger = LoggerManager.GetLogger();

		public List<IFile> MethodFiles { get; private set; } = new List<IFile>();
		public List<IFile> PlateDefFiles { get; private set; } = new List<IFile>();

		public SelectFolderViewModel SelectFolderVM { get; private set; }

		private ImportWizardViewModel ImportWizardVM => (ImportWizardViewModel)_wizardViewModel;
		public IFolder SourceFolder 
		{
			get => _sourceFolder;
			set
			{
				_sourceFolder = value;
				RaisePropertyChanged(nameof(SourcePath));
			}
		}
		/// <summary>
		/// Precondition: SourceFolder must be set, as Initialize does, before this is read, since
		/// it is not null-checked.
		/// </summary>
		public string SourcePath => SourceFolder.Path;
		public string MethodsText
		{
			get => _methodsText;
			set => SetProperty(ref _methodsText, value);
		}
		public string PlateDefsText
		{
			get => _plateDefsText;
			set => SetProperty(ref _plateDefsText, value);
		}

		public DelegateCommand SelectFolderCommand { get; private set; }

		public SelectImportFolderViewModel(WizardViewModelBase wizardViewModel, IKeyValueRepository keyValueRepository)
			: base(wizardViewModel)
		{
			_sourcePathWriteThroughCache = new StringWriteThroughCache(keyValueRepository, DatabaseKey.ImportFilePath);
			// Falls back to the drive root when no path has been stored yet.
			var folderPath = _sourcePathWriteThroughCache.Value ?? DEFAULT_SOURCE_PATH;
			var folder = FileSystemHelpers.CreateFolder(folderPath, true);
			SelectFolderVM = new SelectFolderViewModel(folder);
			SelectFolderVM.PropertyChanged += HandlePropertyChanged;
		}

		private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SelectFolderViewModel.Path))
			{
				SetSourceFolder(SelectFolderVM.Folder);
				Update();
			}
		}

		public override void Initialize()
		{
			var folderPath = _sourcePathWriteThroughCache.Value ?? DEFAULT_SOURCE_PATH;
			var folder = FileSystemHelpers.CreateFolder(folderPath, true);
			// A stored path may no longer exist, so the default is used instead of pointing the
			// picker at a missing folder.
			if (!folder.Exists())
			{
				// fallback to default path
				folder = new Folder(DEFAULT_SOURCE_PATH, true);
			}
			SetSourceFolder(folder);
			SelectFolderVM.OnLoaded();
			base.Initialize();
		}

		public override void Update()
		{
			ImportWizardVM.Subtitle = "Select Import Folder";
			// Back is always off; this is treated as the first step of the import wizard.
			ImportWizardVM.CanMoveBack = false;
			ImportWizardVM.CanMoveNext = MethodFiles.Count > 0 || PlateDefFiles.Count > 0;
			ImportWizardVM.CanFinish = false;

			MethodsText = MethodFiles.Count == 0
				? "No method files found"
				: $"{MethodFiles.Count} method files found";
			PlateDefsText = PlateDefFiles.Count == 0
				? "No plate definition files found"
				: $"{PlateDefFiles.Count} plate definition files found";

			base.Update();
		}

		/// <summary>
		/// Re-selecting an equal folder returns early, which skips the rescan and the cache write.
		/// SourceFolder is assigned before SelectFolderVM.Folder, so if that assignment raises a
		/// Path change, the re-entrant call stops at the equality check.
		/// </summary>
		private void SetSourceFolder(IFolder folder)
		{
			if (SourceFolder != null && SourceFolder.Equals(folder))
				return;
			
			SourceFolder = folder;
			_sourcePathWriteThroughCache.Value = folder.Path;
			SelectFolderVM.Folder = folder;
			MethodFiles.Clear();
			PlateDefFiles.Clear();
			// If the folder itself holds any method or plate file, only its direct files are used
			// and the subfolders are ignored.
			if (SourceFolder.HasFile(iFile =>
				iFile.HasExtension(Standards.Instance.MethodExtension) || iFile.HasExtension(Standards.Instance.PlateExtension)))
			{
				var folderChildren = SourceFolder.GetChildFiles();
				foreach (var child in folderChildren)
				{
					if (child.HasExtension(Standards.Instance.MethodExtension))
					{
						MethodFiles.Add(child);
					}
					else if (child.HasExtension(Standards.Instance.PlateExtension))
					{
						PlateDefFiles.Add(child);
					}
				}
			}
			else
			{
				// Used only when the chosen folder has no such files directly; subfolder names are
				// compared case-insensitively.
				foreach (var methodFolderName in METHOD_SUBFOLDER_NAMES)
				{
					var methodsFolder = SourceFolder.GetChildFolder(iFolder => iFolder.Name.CaseInsensitiveEquals(methodFolderName));
					if (methodsFolder != null)
					{
						if (methodsFolder.HasFile(iFile => iFile.HasExtension(Standards.Instance.MethodExtension)))
						{
							var methodChildren = methodsFolder.GetChildFiles();
							foreach (var methodChild in methodChildren)
							{
								if (methodChild.HasExtension(Standards.Instance.MethodExtension))
								{
									MethodFiles.Add(methodChild);
								}
							}
							break;
						}
					}
				}
				// Because of the break below, a folder with both "Plate Definitions" and "Plates"
				// subfolders contributes files only from "Plate Definitions" when that one has
				// plate files.
				foreach (var plateFolderName in PLATE_SUBFOLDER_NAMES)
				{
					var plateFolder = SourceFolder.GetChildFolder(iFolder => iFolder.Name.CaseInsensitiveEquals(plateFolderName));
					if (plateFolder != null)
					{
						if (plateFolder.HasFile(iFile => iFile.HasExtension(Standards.Instance.PlateExtension)))
						{
							var plateChildren = plateFolder.GetChildFiles();
							foreach (var plateChild in plateChildren)
							{
								if (plateChild.HasExtension(Standards.Instance.PlateExtension))
								{
									PlateDefFiles.Add(plateChild);
								}
							}
							break;
						}
					}
				}
			}
		}
	}
}
