using System;
using System.Windows.Controls;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
  /// <summary>
  /// View model class for a user.
  /// </summary>
  public class UserViewModel : ViewModelBase
  {
    #region Members

    private User _user;

    private string _username;
    private string _firstName;
    private string _lastName;
    private Role _role;
    private string _methods;

    private bool _isSelected;

    #endregion Members

    #region Properties

    /// <summary>
    /// Gets/Sets the username
    /// </summary>
    public string Username
    {
      get { return _username; }
      set { SetProperty(ref _username, value); }
    }

    /// <summary>
    /// Gets/Sets the first name
    /// </summary>
    public string FirstName
    {
      get { return _firstName; }
      set { SetProperty(ref _firstName, value); }
    }

    /// <summary>
    /// Gets/Sets the last name
    /// </summary>
    public string LastName
    {
      get { return _lastName; }
      set { SetProperty(ref _lastName, value); }
    }

    /// <summary>
    /// Gets/Sets the role
    /// </summary>
    public Role Role
    {
      get { return _role; }
      set { SetProperty(ref _role, value); }
    }

    /// <summary>
    /// Gets/Sets the methods
    /// </summary>
    public string Methods
    {
      get { return _methods; }
      set { SetProperty(ref _methods, value); }
    }

    /// <summary>
    /// Gets/Sets whether the user is selected
    /// </summary>
    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        SetProperty(ref _isSelected, value);
      }
    }


    /// <summary>
    /// Gets whether the user is default username (Service, Administrator, Operator)
    /// </summary>
    public bool IsDefaultUser
    {
      // could be computed here, too...
      get { return Common.Authentication.UserRepository.IsDefaultUsername(Username); } 
    }

    /// <summary>
    /// Gets whether this user can be deleted.<para />
    /// </summary>
    public bool CanDelete { get; private set; }


    #endregion Properties

    /// <summary>
    /// Constructs a UserViewModel from a user data class.
    /// </summary>
    /// <param name="user">User.</param>
    public UserViewModel(User user)
    {
      _user = user;

      Username = user.Username;
      FirstName = user.FirstName;
      LastName = user.LastName;
      Role = user.Role;
      Methods = user.AllMethods ? "All" : string.Format("{0}", user.MethodNames.Count);
      CanDelete = user.CanDelete;
    }
  }
}
