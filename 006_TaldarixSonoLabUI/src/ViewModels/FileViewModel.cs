using Prism.Mvvm;
using Taldarix.Common.FileSystem;
using System;

namespace Taldarix.SonoLab.UI.ViewModels
{
  /// <summary>
  /// View model for a file, used in File Browser, prefer to FolderViewModel a file selection only.
  /// </summary>
  public class FileViewModel : BindableBase
  {
    #region Properties

    private bool _isSelected;

    /// <summary>
    /// Gets the file.
    /// </summary>
    public IFile File { get; private set; }

    /// <summary>
    /// Gets the file path.
    /// </summary>
    public string Path => File.Path;

    /// <summary>
    /// Gets the file name.
    /// </summary>
    public string Filename => File.Filename;

    /// <summary>
    /// Gets file name.
    /// </summary>
    public string Name => File.Name;

    /// <summary>
    /// Gets og sets whether the file is currently selected.
    /// </summary>
    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        SetProperty(ref _isSelected, value);

        OnSelectionChanged?.Invoke(this);
      }
    }

    /// <summary>
    /// Event fired when selection changes.
    /// </summary>
    public event Action<FileViewModel> OnSelectionChanged;

    #endregion Properties


    /// <summary>
    /// Initializes a new instance of the <see cref="FileViewModel" /> class.
    /// </summary>
    /// <param name="file">File.</param>
    /// <param name="onSelectionChanged">OnSelectionChanged handler.</param>
    public FileViewModel(IFile file, Action<FileViewModel> onSelectionChanged = null)
    {
      File = file;

      OnSelectionChanged = onSelectionChanged;
    }

    /// <summary>
    /// Gets the object as a string.
    /// </summary>
    /// <returns>Object as a string.</returns>
    public override string ToString() => Path;
  }
}
