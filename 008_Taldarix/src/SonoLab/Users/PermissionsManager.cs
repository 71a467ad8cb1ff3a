using System;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Permissions
{
    /// <summary>
    /// What the current user may do, by role: Operator runs the methods given to him; the roles between Operator and
    /// Administrator also edit methods and the schedule; Administrator also manages users; Taldarix also reaches
    /// ManField and Engineering, which ManField standalone mode (behind its lock screen) opens to everyone. When no login is required, everything an Administrator may do is allowed.
    /// </summary>
    public class PermissionsManager : IPermissionsManager
    {
        private readonly ICurrentUserManager _currentUserManager;
        private readonly IUserRepository _userRepository;
        private readonly ISonoLabSettingsRepository _sonoLabSettingsRepository;

        public PermissionsManager(ICurrentUserManager currentUserManager, IUserRepository userRepository, ISonoLabSettingsRepository sonoLabSettingsRepository)
        {
            _currentUserManager = currentUserManager;
            _userRepository = userRepository;
            _sonoLabSettingsRepository = sonoLabSettingsRepository;
        }

        private static int Rank(Role role)
        {
            switch (role)
            {
                case Role.Invalid: return 0;
                case Role.Operator: return 1;
                case Role.Administrator: return 3;
                case Role.Taldarix: return 4;
                default: return 2;
            }
        }

        private User User => _currentUserManager.CurrentUser;
        private int CurrentRank => User == null ? 0 : Rank(User.Role);
        private bool HasRank(int rank) => IsLoggedInOrLoginNotRequired() && CurrentRank >= rank;

        public bool IsLoginRequired() => _sonoLabSettingsRepository.LoginRequired;
        public bool IsLoggedInOrLoginNotRequired() => !IsLoginRequired() || _currentUserManager.IsLoggedIn;

        public bool CanRunMethod(string methodName) =>
            HasRank(1) && (User.AllMethods || CurrentRank >= 2 || User.MethodNames.Any(m => m.Equals(methodName, StringComparison.OrdinalIgnoreCase)));
        public bool CanRunMethods() => HasRank(1) && (User.AllMethods || CurrentRank >= 2 || User.MethodNames.Count > 0);

        public bool CanEditMethod(string methodName) => HasRank(2);
        public bool CanCreateMethods() => HasRank(2);
        public bool CanSignMethod() => HasRank(2);
        public bool CanEditSchedule() => HasRank(2);

        /// <summary>
        /// Gives the current user the method he has just made.
        /// </summary>
        public void AddMethodToUser(string methodName)
        {
            User user = _userRepository.FindUser(_currentUserManager.CurrentUsername);
            if (user == null || user.AllMethods || user.MethodNames.Any(m => m.Equals(methodName, StringComparison.OrdinalIgnoreCase)))
                return;
            user.MethodNames.Add(methodName);
            _userRepository.Save();
        }

        public bool CanControlInstrument() => HasRank(1);
        public bool CanAccessMethod() => HasRank(1);
        public bool CanAccessAbout() => true;

        public bool CanManageUsers() => HasRank(3);
        public bool CanAccessAdmin() => HasRank(3);
        public bool CanEditUser(User user) => CanManageUsers() && Rank(user.Role) <= CurrentRank;
        public bool CanDeleteUser(User user) => CanEditUser(user) && user.CanDelete && user.Username != _currentUserManager.CurrentUsername;

        public bool CanAccessManField() => InstrumentConfiguration.Taldarix_ManField_Standalone || HasRank(4);
        public bool CanAccessEngineering() => InstrumentConfiguration.Taldarix_ManField_Standalone || HasRank(4);
    }
}
