using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Taldarix.Common;
using Taldarix.Common.Database;

namespace Taldarix.Common.Authentication
{
    /// <summary>
    /// The SonoLab users, kept as one JSON list under DatabaseKey.Users in the key/value store.
    /// The built-in "Default" user (the user when nobody is logged in) is added when the store holds no users.
    /// </summary>
    public class UserRepository : IUserRepository
    {
        public const string DEFAULT_BUILTIN_USERNAME = "Default";

        private readonly IKeyValueRepository _keyValueRepository;
        private readonly object _lock = new object();
        private List<User> _users;

        /// <summary>Whether <paramref name="username"/> names the built-in "Default" user.</summary>
        public static bool IsDefaultUsername(string username) => string.Equals(username?.Trim(), DEFAULT_BUILTIN_USERNAME, StringComparison.OrdinalIgnoreCase);

        /// <summary>Whether <paramref name="username"/> names a built-in user; "Default" is the only one.</summary>
        public static bool IsBuiltInUsername(string username) => IsDefaultUsername(username);

        public UserRepository(IKeyValueRepository keyValueRepository)
        {
            _keyValueRepository = keyValueRepository;
        }

        public List<User> Users
        {
            get
            {
                lock (_lock)
                {
                    if (_users == null)
                    {
                        string json = _keyValueRepository.GetValue(DatabaseKey.Users);
                        _users = string.IsNullOrEmpty(json) ? new List<User>() : JsonConvert.DeserializeObject<List<User>>(json);
                        if (!_users.Any(u => u.Username.Equals(DEFAULT_BUILTIN_USERNAME, StringComparison.OrdinalIgnoreCase)))
                        {
                            _users.Insert(0, new User { Username = DEFAULT_BUILTIN_USERNAME, Role = Role.Administrator, AllMethods = true, CanDelete = false });
                        }
                    }
                    return _users;
                }
            }
        }

        public User FindUser(string username)
        {
            if (string.IsNullOrWhiteSpace(username))
                return null;
            return Users.FirstOrDefault(u => u.Username.Equals(username.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public void Save()
        {
            lock (_lock)
            {
                _keyValueRepository.SetValue(DatabaseKey.Users, JsonConvert.SerializeObject(Users));
            }
        }

        /// <summary>
        /// Drops the users held in memory, so that the next use reads them from the store again.
        /// </summary>
        public void ResetUsersCache()
        {
            lock (_lock)
            {
                _users = null;
            }
        }
    }
}
