/*
 * Finds users by name, lists them, saves them and resets its user cache.
 */
using System.Collections.Generic;

namespace Taldarix.Common
{
    public interface IUserRepository
    {
        User FindUser(string username);
        List<User> Users { get; }
        void Save();
        void ResetUsersCache();
    }
}
