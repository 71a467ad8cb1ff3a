using System;
using Prism.Mvvm;

namespace Taldarix.SonoLab.UI.ViewModels
{
  public class NameViewModel : BindableBase
  {
    #region Members

    private string _name;
    private bool _isSelected;

    private string _data;

    #endregion Members

    #region Properties

    /// <summary>
    /// Gets/Sets the Name.<para />
    /// </summary>
    public string Name
    {
      get { return _name; }
      set
      {
        if (SetProperty(ref _name, value))
        {
          RaisePropertyChanged("DisplayName");
        }
      }
    }

    /// <summary>
    /// Gets/Sets the IsSelected.<para />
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
    /// Event fired when selection changes.<para />
    /// </summary>
    public event Action OnSelectionChanged;

    /// <summary>
    /// Gets/Sets the Exists.
    /// </summary>
    public bool Exists
    {
      get { return _exists; }
      set
      {
        if (SetProperty(ref _exists, value))
        {
          RaisePropertyChanged("DisplayName");
        }
      }
    }

    /// <summary>
    /// Gets/Sets the Data.
    /// </summary>
    public string Data
    {
      get { return _data; }
      set { SetProperty(ref _data, value); }
    }

    /// <summary>
    /// Gets the display name which is the same as the name with a suffix if the type doesn't exist.
    /// </summary>
    public string DisplayName
    {
      get
      {
        return Exists ? Name : (Name + " (Not Found)");
      }
    }

    #endregion Properties

    private bool _exists = true;

    /// <summary>
    /// Consructs a NameViewModel with a given name, data and selection status.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="data">Data.</param>
    /// <param name="isSelected">IsSelected.</param>
    /// <param name="exists">Whether the item exists or not.</param>
    /// <param name="onSelectionChanged">Selection changed event handler.</param>
    public NameViewModel(string name = null, string data = null, bool isSelected = false, bool exists = true, Action onSelectionChanged = null)
    {
      Name = name;
      Data = data;
      IsSelected = isSelected;
      Exists = exists;

      if (onSelectionChanged != null)
      {
        OnSelectionChanged += onSelectionChanged;
      }
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
