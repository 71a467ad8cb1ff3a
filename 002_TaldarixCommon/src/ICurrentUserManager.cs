/*
 * Holds who is logged in and changes it. Login, user switching and the checks report their outcome
 * as bool, while the name properties read the current user's details.
 */
namespace Taldarix.Common
{
    public interface ICurrentUserManager
    {
        User CurrentUser { get; }
        string CurrentUsername { get; }
        string CurrentUserFirstName { get; }
        string CurrentUserLastName { get; }
        bool IsLoggedIn { get; }

        bool Login(string username, string password);
        bool SwitchUser(string username);
        bool CanLogin(string username, string password);
        bool MustSetPassword(string username);
        void Logout();
    }
}
