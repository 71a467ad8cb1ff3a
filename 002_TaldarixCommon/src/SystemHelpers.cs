/*
 * Static helpers for a WPF desktop application. They cover pumping the dispatcher, naming methods
 * from the call stack, trimming file names, formatting and swapping values, fixing the process
 * culture, building domain-qualified machine and user names, and shutting Windows down. They also
 * read the boot time and time zone, bring another process's window forward, and list running
 * processes by name. The helpers keep no shared state except the culture set once by SetUSCulture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Application=System.Windows.Application;

namespace Taldarix.Common
{
    public static class SystemHelpers
    {
        /// <summary>
        /// Also serves as a done flag: once set, SetUSCulture does nothing more.
        /// </summary>
        private static CultureInfo _usCultureInfo;
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        // Return the number of milliseconds that have elapsed since the system was started.
        [DllImport("Kernel32.dll", SetLastError = false)]
        public static extern long GetTickCount64();

        [DllImport("User32.dll", SetLastError = true)]
        static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// Pushes a nested dispatcher frame and queues ExitFrame at Background priority, so all
        /// pending work of higher priority, such as input and rendering, runs before the frame
        /// ends. It must be called on the dispatcher's thread, and it returns at once when running
        /// as a test application.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            if (UIHelpers.IsTestApplication)
                return;

            DispatcherFrame frame = new DispatcherFrame();
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Setting Continue to false makes the Dispatcher.PushFrame call in DoEvents return.
        /// </summary>
        public static object ExitFrame(object f)
        {
                ((DispatcherFrame)f).Continue = false;
                return null;
        }

        public static string GetCurrentMethodName()
        {
            StackTrace st = new StackTrace();
            // Frame 0 is this method and frame 1 is its caller, so a call from Foo.Bar in
            // namespace N returns "N.Foo.Bar".
            StackFrame sf = st.GetFrame(1);
            return GetFullyQualifiedMethodName(sf.GetMethod());
        }

        public static string GetCallerMethodName()
        {
            StackTrace st = new StackTrace();
            // Frame 2 is the caller of the method that called this one.
            StackFrame sf = st.GetFrame(2);
            return GetFullyQualifiedMethodName(sf.GetMethod());
        }

        public static bool IsCalledFromSystem()
        {
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(2);
            string callerNamespace = sf.GetMethod().DeclaringType.FullName;
            // A plain prefix test, so any namespace whose name begins with the letters "System"
            // also counts.
            return callerNamespace.StartsWith("System");
        }

        public static string GetFullyQualifiedMethodName(MethodBase methodBase)
        {
            return (methodBase.DeclaringType.FullName + "." + methodBase.Name);
        }

        /// <summary>
        /// Example: "C:\data\run.csv" with "csv" becomes ".csv", loses its directory to give
        /// "run.csv", then loses the extension to give "run". The extension must not be empty
        /// because its first character is read unguarded, and the ending test is case-sensitive, so
        /// "RUN.CSV" keeps ".CSV".
        /// </summary>
        public static string GetFileNameWithoutExtension(string filename, string extension)
        {
            //  Add a leading "." if it is missing
            if (extension[0] != '.')
            {
                extension = "." + extension;
            }

            //  Remove directory path, if present
            string directoryName = Path.GetDirectoryName(filename);
            if (!String.IsNullOrEmpty(directoryName))
            {
                char lastChar = directoryName[directoryName.Length - 1];
                bool endsWithSeparator = lastChar == Path.DirectorySeparatorChar || lastChar == Path.AltDirectorySeparatorChar;
                filename = filename.Substring(directoryName.Length + (endsWithSeparator ? 0 : 1));
            }
            //  Remove extension, if present
            if (filename.EndsWith(extension))
            {
                filename = filename.Substring(0, filename.Length - extension.Length);
            }
            return filename;
        }

        public static string FormatTimespan(TimeSpan span)
        {
            // Hours are truncated and not wrapped at 24, so 26 hours 5 minutes 3 seconds formats
            // as "26:05:03".
            return String.Format("{0:D2}:{1:00}:{2:00}", (Int32)span.TotalHours, span.Minutes, span.Seconds);
        }

        public static void SwapValues<T>(ref T v1, ref T v2)
        {
            T temp = v1;
            v1 = v2;
            v2 = temp;
        }

        public static void SwapValuesIf<T>(bool condition, ref T v1, ref T v2)
        {
            if (condition)
            {
                SwapValues(ref v1, ref v2);
            }
        }

        /// <summary>
        /// Sets the current thread and the default for threads created later; threads that already
        /// exist keep their own culture, and calls after the first change nothing.
        /// </summary>
        public static void SetUSCulture()
        {
            if (_usCultureInfo == null)
            {
                _usCultureInfo = new CultureInfo("en-US");           // Default

                Thread.CurrentThread.CurrentCulture = _usCultureInfo;
                Thread.CurrentThread.CurrentUICulture = _usCultureInfo;
                CultureInfo.DefaultThreadCurrentCulture = _usCultureInfo;
                CultureInfo.DefaultThreadCurrentUICulture = _usCultureInfo;

            }
        }

        public static string GetFullyQualifiedComputerName()
        {
            string domainName = "";
            ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
            {
                // Empty when the machine is not in a domain; if the lookup throws, the machine
                // name is returned alone, and otherwise the result looks like DOMAIN\MACHINE.
                domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                if (!string.IsNullOrEmpty(domainName))
                {
                    domainName = domainName + @"\";
                }
            }, true);

            return domainName + Environment.MachineName;
        }

        public static string GetFullyQualifiedUserName()
        {
            string domainName = "";
            ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
            {
                if (!string.IsNullOrEmpty(Environment.UserDomainName))
                {
                    domainName = Environment.UserDomainName + @"\";
                }
            }, true);
            return domainName + Environment.UserName;
        }

        public static void ShutdownWindows(int waitTimeInSeconds = 2)
        {
            // Runs shutdown.exe with the delay in seconds and no window; the method returns
            // without waiting for the shutdown.
            System.Diagnostics.ProcessStartInfo psi =
                new System.Diagnostics.ProcessStartInfo("shutdown", $"/s /t {waitTimeInSeconds}");
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            System.Diagnostics.Process.Start(psi);
        }

        public static DateTime GetWindowsBootupDateTime()
        {
            // Example: at 10:00 local time with a tick count of 3,600,000 ms, the result is 09:00
            // local time.
            return DateTime.Now - TimeSpan.FromMilliseconds(GetTickCount64());
        }

        public static void SwitchToProcess(System.Diagnostics.Process thisProcess)
        {
            IntPtr handle = thisProcess.MainWindowHandle;
            SwitchToThisWindow(handle, true);
        }

        public static string GetWindowsTimeZoneName()
        {
            TimeZone localZone = TimeZone.CurrentTimeZone;
            // Always the standard-time name, even during daylight saving; GetIsDaylightSavingTime
            // reports that state separately.
            return localZone.StandardName;
        }

        public static bool GetIsDaylightSavingTime()
        {
            TimeZone localZone = TimeZone.CurrentTimeZone;
            return localZone.IsDaylightSavingTime(System.DateTime.Now);
        }

        public static List<Process> FindSonoLabInstances()
        {
            string query = "SELECT ProcessId, CommandLine FROM Win32_Process";
            using (var searcher = new ManagementObjectSearcher(query))
            using (ManagementObjectCollection result = searcher.Get())
            {
                // Selects running processes by a process-name prefix; the caller receives live
                // Process objects and is responsible for disposing them.
                var allSonoLabs = from prcs in Process.GetProcesses()
                    where prcs.ProcessName.StartsWith("SonoLab_10")
                    select prcs;

                return allSonoLabs.ToList();
            }
        }
    }
}
