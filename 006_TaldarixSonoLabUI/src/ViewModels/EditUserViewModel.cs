/*
 * Backs the dialog for creating or editing a user. InitializeNew or InitializeEdit must run first:
 * each fills the fields and both method lists, then clears the dirty flag that every setter and
 * list move raises through ChangeMade. The view moves selected methods between AvailableMethods
 * and AssignedMethods through the add and remove commands, calling SelectionChanged so their
 * enabled state follows the selection. Save trims the names and, for a new user, rejects duplicate
 * or rule-breaking usernames. It then copies the fields onto the stored or new User, saves the
 * repository, and publishes the user when it matches the signed-in username.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class EditUserViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Static readonly, so the limits shown are the configuration values read when the type is
        /// first initialized; they are the same settings IsValidUsername checks against.
        /// </summary>
        private
        static readonly string USERNAME_RULES_TEXT =
            $"Username must be between {InstrumentConfiguration.UserManagement_MinimumUsernameLength} and {InstrumentConfiguration.UserManagement_MaximumUsernameLength} characters,\n" +
            "and can contain only letters, numbers, and these symbols: " +
            $"{InstrumentConfiguration.UserManagement_ValidUsernameSymbols}" +
            "\n\nPlease choose a different username.";

        /// <summary>
        /// Role choices handed out by Roles; the next list adds one more role and is offered only
        /// when the signed-in user already holds that role.
        /// </summary>
        private List<Role> _standardRoles = new List<Role> { Role.Operator, Role.Editor, Role.Administrator };
        private List<Role> _taldarixRoles = new List<Role> { Role.Operator, Role.Editor, Role.Administrator, Role.Taldarix };
        /// <summary>
        /// Copied to and from the User record; InitializeNew sets it true, InitializeEdit takes the
        /// stored value.
        /// </summary>
        public bool CanDelete { get; set; } = false;

        private const string NEW_USER_TITLE = "New User";
        private const string EDIT_USER_TITLE = "Edit User";

        private IUserRepository _userRepository;
        private ICurrentUserManager _currentUserManager;
        private IMethodRepository _methodRepository;
        private IMethodQueries _methodQueries;
        /// <summary>
        /// Dirty flag gating CanSave; the Initialize methods clear it last because their own
        /// property assignments set it through ChangeMade.
        /// </summary>
        private bool _changesMade = false;
        private bool _canChangeMethodOption;

        /// <summary>
        /// Items are moved between the two collections, not copied, so each NameViewModel keeps its
        /// IsSelected and Exists state as it travels.
        /// </summary>
        public ObservableCollection<NameViewModel> AvailableMethods { get; private set; } = new ObservableCollection<NameViewModel>();
        public ObservableCollection<NameViewModel> AssignedMethods { get; private set; } = new ObservableCollection<NameViewModel>();

        private static ILogger _logger = LoggerManager.GetLogger();

        private bool _isNew = false;
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                SetProperty(ref _isNew, value);
                Title = _isNew ? NEW_USER_TITLE : EDIT_USER_TITLE;
            }
        }

        public bool CanChangeMethodOption
        {
            get { return _canChangeMethodOption; }
            set { SetProperty(ref _canChangeMethodOption, value); }
        }

        private string _title = EDIT_USER_TITLE;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private string _username;
        public string Username
        {
            get { return _username; }
            set
            {
                SetProperty(ref _username, value);
                // Every setter marks the dialog dirty, including assignments made while
                // initializing.
                ChangeMade();
            }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                SetProperty(ref _firstName, value);
                ChangeMade();
            }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set
            {
                SetProperty(ref _lastName, value);
                ChangeMade();
            }
        }

        public List<Role> Roles
        {
            // Chosen by the role of the signed-in user, not the user being edited, so only someone
            // already holding the extra role can grant it.
            get { return _currentUserManager.CurrentUser.Role == Role.Taldarix ? _taldarixRoles : _standardRoles; }
        }

        private Role _role;
        public Role Role
        {
            get { return _role; }
            set
            {
                SetProperty(ref _role, value);
                // Administrator and the extra role are forced to all methods with the option
                // locked; switching back to a lower role unlocks it but leaves AllMethods true.
                if (Role == Role.Administrator || Role == Role.Taldarix)
                {
                    AllMethods = true;
                    CanChangeMethodOption = false;
                }
                else
                {
                    CanChangeMethodOption = true;
                }
                ChangeMade();
            }
        }

        public bool CanChangeRole
        {
            // New users may always pick a role; an existing user with a built-in username keeps
            // the role it has.
            get { return _isNew || (!Common.Authentication.UserRepository.IsBuiltInUsername(Username)); }
        }

        private bool _allMethods;
        public bool AllMethods
        {
            get { return _allMethods; }
            set
            {
                SetProperty(ref _allMethods, value);
                ChangeMade();
            }
        }

        private bool _cbmsAlwaysOn;
        public bool CBMSAlwaysOn
        {
            get { return _cbmsAlwaysOn; }
            set
            {
                SetProperty(ref _cbmsAlwaysOn, value);
                ChangeMade();
            }
        }

        private bool _cbmsAlwaysOff;
        public bool CBMSAlwaysOff
        {
            get { return _cbmsAlwaysOff; }
            set
            {
                SetProperty(ref _cbmsAlwaysOff, value);
                ChangeMade();
            }
        }

        private bool _cbmsOptional;
        public bool CBMSOptional
        {
            get { return _cbmsOptional; }
            set
            {
                SetProperty(ref _cbmsOptional, value);
                ChangeMade();
            }
        }

        public bool DisplayConsumableBasedMethodSelection
        {
            get { return InstrumentConfiguration.Method_ConsumableBasedMethodSelectionSupported; }
        }

        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand AddMethodCommand { get; private set; }
        public DelegateCommand RemoveMethodCommand { get; private set; }

        public EditUserViewModel(IUserRepository userRepository, ICurrentUserManager currentUserManager, IMethodRepository methodRepository
            , IMethodQueries methodQueries)
        {
            _userRepository = userRepository;
            _currentUserManager = currentUserManager;
            _methodRepository = methodRepository;
            _methodQueries = methodQueries;

            // Save, add and remove have CanExecute predicates that are only re-evaluated when
            // RaiseCanExecuteChanged is called, as ChangeMade and SelectionChanged do.
            SaveCommand = new DelegateCommand(Save, CanSave);
            CancelCommand = new DelegateCommand(Cancel);
            AddMethodCommand = new DelegateCommand(AddMethods, CanAddMethods);
            RemoveMethodCommand = new DelegateCommand(RemoveAssignedMethods, CanRemoveMethods);
        }

        /// <summary>
        /// The commands do not observe IsSelected on the list items, so the view must call this
        /// after each selection change.
        /// </summary>
        public void SelectionChanged()
        {
            AddMethodCommand.RaiseCanExecuteChanged();
            RemoveMethodCommand.RaiseCanExecuteChanged();
        }

        public void AddMethods()
        {
            // ToArray snapshots the selection first, because removing from AvailableMethods while
            // enumerating the Where query would throw InvalidOperationException. Exists is
            // rechecked against the method repository as each item moves.
            NameViewModel[] models = AvailableMethods.Where(mnvm => mnvm.IsSelected).ToArray();
            foreach (NameViewModel model in models)
            {
                model.IsSelected = false;
                AvailableMethods.Remove(model);
                model.Exists = _methodRepository.Exists(model.Name);
                AssignedMethods.Add(model);
            }
            Sort(AssignedMethods);
            ChangeMade();
        }

        private bool CanAddMethods()
        {
            return HasSelection(AvailableMethods);
        }

        public void RemoveAssignedMethods()
        {
            NameViewModel[] models = AssignedMethods.Where(mnvm => mnvm.IsSelected).ToArray();
            foreach (NameViewModel model in models)
            {
                model.IsSelected = false;
                AssignedMethods.Remove(model);
                // Only methods that still exist return to the available list. An assigned name
                // whose method is gone ends up in neither list and is not written by Save.
                if (model.Exists)
                {
                    AvailableMethods.Add(model);
                }
            }
            Sort(AvailableMethods);
            ChangeMade();
        }

        private bool CanRemoveMethods()
        {
            return HasSelection(AssignedMethods);
        }

        private bool HasSelection(ObservableCollection<NameViewModel> observableCollection)
        {
            return observableCollection.Any(mnvm => mnvm.IsSelected);
        }

        private void Sort(ObservableCollection<NameViewModel> observableCollection)
        {
            // Rebuilds the collection in name order by clearing it and re-adding, so bound views
            // show the new order.
            NameViewModel[] models = observableCollection.OrderBy(mnvm => mnvm.Name).ToArray();
            observableCollection.Clear();
            foreach (NameViewModel model in models)
            {
                observableCollection.Add(model);
            }
        }

        private void UnselectAll(ObservableCollection<NameViewModel> observableCollection)
        {
            foreach (NameViewModel model in observableCollection)
            {
                model.IsSelected = false;
            }
        }

        public void InitializeNew()
        {
            // Role is set before AllMethods so the Operator role unlocks the method option before
            // all methods is chosen as the default.
            IsNew = true;
            Username = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Role = Role.Operator;
            CanDelete = true;
            AllMethods = true;
            CBMSAlwaysOn = false;
            CBMSAlwaysOff = false;
            CBMSOptional = true;
            PopulateAvailableMethods();
            AssignedMethods.Clear();
            _changesMade = false;
        }

        public void InitializeEdit(string username)
        {
            User user = _userRepository.FindUser(username);
            IsNew = false;
            Username = user.Username;
            FirstName = user.FirstName;
            LastName = user.LastName;
            // Role is assigned before AllMethods so the stored AllMethods value is the one that
            // remains after the Role setter has run.
            Role = user.Role;
            CanDelete = user.CanDelete;
            AllMethods = user.AllMethods;
            CBMSAlwaysOn = (user.ConsumableBasedMethodSelection == ConsumableBasedMethodSelection.AlwaysOn);
            CBMSAlwaysOff = (user.ConsumableBasedMethodSelection == ConsumableBasedMethodSelection.AlwaysOff);
            CBMSOptional = (user.ConsumableBasedMethodSelection == ConsumableBasedMethodSelection.Optional);
            // Available methods must be loaded before assigned ones, because
            // PopulateAssignedMethods takes assigned names back out of AvailableMethods.
            PopulateAvailableMethods();
            AssignedMethods.Clear();
            if (!user.AllMethods)
            {
                PopulateAssignedMethods(new HashSet<string>(user.MethodNames));
            }
            _changesMade = false;
        }

        public void ChangeMade()
        {
            _changesMade = true;
            SaveCommand.RaiseCanExecuteChanged();
        }

        private void PopulateAssignedMethods(HashSet<string> methodNames)
        {
            foreach (string methodName in methodNames)
            {
                // An assigned name the current user can also run is removed from the available
                // list, so it shows in one list only. Every assigned name gets a fresh item whose
                // Exists comes from the repository; a method that was deleted still appears,
                // marked as not existing.
                NameViewModel model = AvailableMethods.SingleOrDefault(mnvm => mnvm.Name == methodName);
                if (model != null)
                {
                    AvailableMethods.Remove(model);
                }
                AssignedMethods.Add(new NameViewModel(methodName, null, false, _methodRepository.Exists(methodName)));
            }
        }

        private void PopulateAvailableMethods()
        {
            AvailableMethods.Clear();
            // Every entry here comes from the current user's runnable methods, so each is created
            // with Exists set to true.
            AvailableMethods.AddRange(_methodQueries.GetMethodsAvailableToCurrentUser().Select(methodName => new NameViewModel(methodName, null, false, true)));
        }

        private void Save()
        {
            // The save work runs as a lambda passed with the logger and a caption; the validation
            // returns inside it leave only the lambda, so the dialog stays open.
            ExceptionHandler.ExecuteLogAndDisplayException(
                () =>
                {
                    // Values are stored trimmed, and the duplicate lookup uses the trimmed name;
                    // for example, " jdoe " is checked and saved as "jdoe".
                    string username = Username.Trim();
                    string firstName = FirstName.Trim();
                    string lastName = LastName.Trim();

                    // When editing, the record found here is changed in place; its Username is
                    // never rewritten.
                    User user = _userRepository.FindUser(username);
                    if (IsNew)
                    {
                        // The duplicate check comes before the rules check, so a taken name gets
                        // the "exists" message even if it also breaks the rules.
                        if (user != null)
                        {
                            StaticDialogBoxManager.ShowMessage($"Username {username} already exists.\n\nPlease choose a different username.", "Username Exists",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            return;
                        }
                        else if (!IsValidUsername(username))
                        {
                            StaticDialogBoxManager.ShowMessage(USERNAME_RULES_TEXT, "Invalid Username",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            return;
                        }
                        user = new User() { Username = username };
                    }

                    user.FirstName = firstName;
                    user.LastName = lastName;
                    user.Role = Role;
                    user.ConsumableBasedMethodSelection = GetConsumableBasedMethodSelection();
                    user.AllMethods = AllMethods;
                    // MethodNames is emptied every time and refilled only for a restricted user,
                    // so a user with all methods stores an empty set.
                    user.MethodNames.Clear();
                    if (!AllMethods)
                    {
                        foreach (NameViewModel model in AssignedMethods)
                        {
                            user.MethodNames.Add(model.Name);
                        }
                    }
                    user.CanDelete = CanDelete;

                    // Only new users are appended; an edited user is already the object held in
                    // Users.
                    if (IsNew)
                    {
                        _userRepository.Users.Add(user);
                    }
                    _userRepository.Save();

                    //set current user to this user if same username
                    if (_currentUserManager.CurrentUser != null && _currentUserManager.CurrentUser.Username.Equals(user.Username, StringComparison.OrdinalIgnoreCase))
                    {
                        _eventAggregator.GetEvent<Taldarix.Common.Events.UserCurrentUserChanged>().Publish(user);
                    }

                    // Set only after a successful save; every earlier return leaves DialogResult
                    // unset.
                    DialogResult = true;
                    RequestClose(); // added this so that the EditUseerView would close after save
                }, _logger, "SonoLab Error");
        }

        private ConsumableBasedMethodSelection GetConsumableBasedMethodSelection()
        {
            // The checks run in order, so AlwaysOn wins over AlwaysOff, and Optional is returned
            // both when it is chosen and when no flag is set.
            if (CBMSAlwaysOn) return ConsumableBasedMethodSelection.AlwaysOn;
            if (CBMSAlwaysOff) return ConsumableBasedMethodSelection.AlwaysOff;
            return ConsumableBasedMethodSelection.Optional;
        }

        private bool IsValidUsername(string username)
        {
            // Both length bounds are inclusive; for example, with limits of 3 and 20, "ab" fails,
            // while "abc" and a 20-character name pass.
            return username.Length >= InstrumentConfiguration.UserManagement_MinimumUsernameLength
                && username.Length <= InstrumentConfiguration.UserManagement_MaximumUsernameLength
                && username.All(ch => IsValidUsernameCharacter(ch));
        }

        private bool IsValidUsernameCharacter(char ch)
        {
            // char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII, so "é"
            // passes. A space fails unless the configured symbol set contains it.
            return char.IsLetterOrDigit(ch)
                || InstrumentConfiguration.UserManagement_ValidUsernameSymbols.Contains(ch);
        }

        private bool CanSave()
        {
            // Whitespace-only names fail here after trimming; username rules and duplicates are
            // checked only when Save runs.
            return _changesMade
                && !string.IsNullOrEmpty(Username.Trim())
                && !string.IsNullOrEmpty(FirstName.Trim())
                && !string.IsNullOrEmpty(LastName.Trim());
        }
    }
}
