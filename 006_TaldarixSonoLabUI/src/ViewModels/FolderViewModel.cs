using System;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;

namespace Taldarix.SonoLab.UI.ViewModels
{
  /// <summary>
  /// View model for a folder, used in File Browser, prefer to FileViewModel a technical selection.
  /// </summary>
  public class FolderViewModel : ViewModelBase
  {
    #region Members

    private IFolder _folder;
    private bool _isSelected;

    #endregion Members

    #region Properties

    /// <summary>
    /// Gets/Sets the IFolder object.
    /// </summary>
    public IFolder Folder
    {
      get { return _folder; }
      set
      {
        SetProperty(ref _folder, value);

        RaisePropertyChanged("Name");
        RaisePropertyChanged("Path");
      }
    }

    /// <summary>
    /// Gets the folder name.
    /// </summary>
    public string Name => Folder.Name;

    /// <summary>
    /// Gets the folder path.
    /// </summary>
    public string Path => Folder.Path;

    /// <summary>
    /// Gets whether it is a Zip file view model or not.
    /// </summary>
    public bool IsZipFile
    {
      get { return Folder is ZipFolder; }
    }

    /// <summary>
    /// Gets og sets whether the folder is currently selected.
    /// </summary>
    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        SetProperty(ref _isSelected, value);

        OnSelectionChanged?.Invoke();
      }
    }

    /// <summary>
    /// Gets the Image filename to show for the folder or drive (zip, etc.)
    /// </summary>
    public string Image { get; private set; }

    /// <summary>
    /// Event fired when selection changes.
    /// </summary>
    public event Action OnSelectionChanged;

    #endregion Properties

    /// <summary>
    /// Initializes a new instance of the <see cref="FolderViewModel" /> class.
    /// </summary>
    /// <param name="iFolder">Folder or Drives object.</param>
    /// <param name="isSelected">Indicates whether the folder is selected or not.</param>
    /// <param name="onSelectionChanged">OnSelectionChanged handler.</param>
    public FolderViewModel(IFolder iFolder, bool isSelected = false, Action onSelectionChanged = null)
    {
      if (iFolder == null) throw new ArgumentNullException(nameof(iFolder));
      Folder = iFolder;

      IsSelected = isSelected;

      if (onSelectionChanged != null)
      {
        OnSelectionChanged += onSelectionChanged;
      }

      if (iFolder.Name == "Go Up")
      {
        Image = "../Resources/Images/arrow_up_24.png";
      }
      else if (iFolder is Folder folder)
      {
        if (folder.IsPathRoot())
        {
          if (folder.DriveType == System.IO.DriveType.Removable)
          {
            Image = "../Resources/Images/flashDrive_24.png";
          }
          else
          {
            Image = "../Resources/Images/disk_24.png";
          }
        }
        else
        {
          Image = "../Resources/Images/folder_24.png";
        }
      }
      else if (iFolder is Drives)
      {
        Image = "../Resources/Images/disk_24.png";
      }
      else if (iFolder is ZipFolder)
      {
        Image = "../Resources/Images/zipFolder_24.png";
      }
      else throw new SonoLabInvalidStateException();
    }

    /// <summary>
    /// Gets the object as a string.
    /// </summary>
    /// <returns>Object as a string.</returns>
    public override string ToString() => Path;
  }
}
