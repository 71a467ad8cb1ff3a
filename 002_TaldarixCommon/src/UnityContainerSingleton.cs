/*
 * Creates one Unity container for the whole process, with the Diagnostic extension, on first
 * access; the lock makes all concurrent first accesses get the same instance.
 */
using System.Diagnostics;
using Unity;
using Unity.Extension;

namespace Taldarix.Common
{
    public static class UnityContainerSingleton
    {
        private static object _lockObj = new object();
        private static IUnityContainer _instance;

        public static IUnityContainer Instance
        {
            get
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        Trace.WriteLine("----- Creating IUnityContainer.Instance");
                        _instance = new UnityContainer();

                        _instance.AddExtension(new Diagnostic());
                    }
                    return _instance;
                }
            }
        }

        public static void Initialize()
        {
            // Drops the container, so the next Instance access builds a new, empty one and all
            // earlier registrations are lost.
            _instance = null;
        }
    }
}
