/*
 * Answers permission questions as bool, per method, user or screen area; AddMethodToUser is the
 * only member that returns nothing. IsLoginRequired and IsLoggedInOrLoginNotRequired cover the
 * login gate.
 */
namespace Taldarix.Common
{
    public interface IPermissionsManager
    {
        bool CanRunMethod(string methodName);
        bool CanRunMethods();
        bool CanEditMethod(string methodName);
        bool CanCreateMethods();
        void AddMethodToUser(string methodName);
        bool CanControlInstrument();
        bool CanManageUsers();
        bool CanEditUser(User user);
        bool CanDeleteUser(User user);
        bool CanAccessMethod();
        bool CanAccessManField();
        bool CanAccessEngineering();
        bool CanAccessAdmin();
        bool CanAccessAbout();
        bool CanEditSchedule();
        bool CanSignMethod();

        bool IsLoginRequired();
        bool IsLoggedInOrLoginNotRequired();
    }
}
