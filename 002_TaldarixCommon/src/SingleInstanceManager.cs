using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Taldarix.Common
{
    //----------------------------------------------------------------
    // Implements pattern to ensure just one instance of app is running.
    //---------------------------------------------------------------- 
    public static class SingleInstanceManager
    {
        private static Mutex _singleInstanceMutex;

        //----------------------------------------------------------------
        //Attempts to acquire the mutex for this application. ~n
        //----------------------------------------------------------------
        public static bool TryStart(string appName)
        {
            bool success = false;
            try
            {
                UIHelpers.Invoke(() =>
                {
                    _singleInstanceMutex = CreateMutex(appName);
                    success = _singleInstanceMutex.WaitOne(0, false);
                });
            }
            catch (AbandonedMutexException)
            {
                success = true;
            }

            if (!success)
            {
                _singleInstanceMutex = null;
            }

            return success;
        }

        //----------------------------------------------------------------
        //Release the mutex (new for the start of an allowed session). ~n
        //If it's not locked and some of the process is still running, be
        //sure to detect it before letting another instance of the client
        //start up.
        //----------------------------------------------------------------
        public static void Exit()
        {
            if (_singleInstanceMutex != null)
            {
                UIHelpers.Invoke(() => _singleInstanceMutex.ReleaseMutex());
                _singleInstanceMutex = null;
            }
        }

        //----------------------------------------------------------------
        // Create the mutex.
        //----------------------------------------------------------------
        private static Mutex CreateMutex(string appName)
        {
            // allow one instance of the application when running as a normal user, or elevated
            var mutex = new Mutex(false, @"Global\" + appName);

            // Create a security setting that grants everyone all rights.
            var allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var securitySettings = new MutexSecurity();
            securitySettings.AddAccessRule(allowEveryoneRule);

            // Set the access control on the mutex object.
            mutex.SetAccessControl(securitySettings);

            return mutex;
        }
    }
}
