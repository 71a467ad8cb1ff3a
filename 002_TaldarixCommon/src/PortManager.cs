/*
 * Caches the serial port names reported by the system and keeps a per-port in-use flag for this
 * application. Reading SystemPorts re-queries the system; when the list differs from the cache, it
 * replaces the cache and rebuilds the usage map so every port starts free. PortUsage builds its
 * map from SystemPorts, and ResetPorts rebuilds it again and re-arms the one-time port log.
 * IsValidPort checks only the cached list, so it sees new ports only after SystemPorts has been
 * read.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Linq;
using System.Text;

namespace Taldarix.Common
{
    // keep track of what ports are in use by this app only, no
    // monitoring of ports in use by other apps is performed
    public class PortManager
    {
        #region system ports

        // code to track system ports on the computer, including 
        // detecting when the ports change (rarely, if ever...)

        private static ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Makes LogSystemPorts write only once; ResetPorts clears it so the next read logs again.
        /// </summary>
        private static bool _systemPortsLogged = false;

        private static string[] _systemPorts = ThreadsafePort.GetPortNames();

        public static string[] SystemPorts
        {
            get
            {
                // Logs the cached list before refreshing it, so the first log shows the snapshot
                // taken when the class was first used.
                LogSystemPorts();

                var currPorts = ThreadsafePort.GetPortNames();
                var portsChanged = CheckIfPortNamesHaveChanged(currPorts);
                if (portsChanged)
                {
                    _systemPorts = currPorts;
                    PortInUse.HandleNewPortsDetected();
                }

                return _systemPorts;
            }
        }

        /// <summary>
        /// The comparison goes position by position and ignores case, so the same names in a
        /// different order count as a change.
        /// </summary>
        private static bool CheckIfPortNamesHaveChanged(string[] currPorts)
        {
            if (currPorts.Length != _systemPorts.Length)
            {
                return true;
            }

            for (int index = 0; index < currPorts.Length; index++)
            {
                if (string.Compare(currPorts[index], _systemPorts[index], ignoreCase: true) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static void LogSystemPorts()
        {
            if (_systemPortsLogged)
            {
                return;
            }

            if (_systemPorts.Length == 0)
            {
                _logger.Warn("There are no serial ports reported by the system");
            }
            else
            {
                StringBuilder sb = new StringBuilder("PortManager: ports discovered on system include ");
                // Example: COM1 and COM3 build "...include COM1, COM3, ", and the final two
                // characters are then removed.
                foreach (var port in _systemPorts)
                {
                    sb.Append($"{port}, ");
                }

                // remove trailing space & comma
                sb.Remove(sb.Length - 2, 2);

                _logger.Info(sb.ToString());
            }

            _systemPortsLogged = true;
        }

        public static bool IsValidPort(string port)
        {
            if (string.IsNullOrEmpty(port))
            {
                return false;
            }

            // Matches case-insensitively against the cached list only; a mismatch logs the known
            // ports, separated by spaces.
            var isValid = _systemPorts.Any(p => string.Compare(p, port, true) == 0);
            if (!isValid)
            {
                var sb = new StringBuilder();
                foreach (var systemPort in _systemPorts)
                {
                    sb.Append(systemPort + " ");
                }
                _logger.Info(port + " is not a valid port: ports detected = " + sb.ToString().TrimEnd());
            }
            return isValid;
        }


        #endregion

        #region port usage

        // code to track ports in use within this application

        private static PortUsage _portsInUse = new PortUsage();

        public static PortUsage PortInUse { get; } = _portsInUse;

        #endregion

        public static void ResetPorts()
        {
            _systemPortsLogged = false;
            PortInUse.HandleNewPortsDetected();
        }
    }

    /// <summary>
    /// Tracks which port names this application has marked as in use; untracked names read as not
    /// in use.
    /// </summary>
    public class PortUsage
    {
        #region ports in use

        /// <summary>
        /// The dictionary uses the default case-sensitive key comparison, unlike the
        /// case-insensitive checks in PortManager, so "com1" and "COM1" are separate entries.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, bool> _portInUse = new System.Collections.Generic.Dictionary<string, bool>();

        internal PortUsage()
        {
            HandleNewPortsDetected();
        }

        internal void MarkNoPortsInUse()
        {
            // clear all ports, allowing a re-try that may have failed
            foreach (var port in _portInUse.Keys.ToList())
            {
                // Keys are copied with ToList first, so the loop does not write to the dictionary
                // while enumerating its live key collection.
                _portInUse[port] = false;
            }
        }

        internal void HandleNewPortsDetected()
        {
            // Builds a fresh map from SystemPorts, discarding all earlier in-use flags.
            _portInUse = new System.Collections.Generic.Dictionary<string, bool>();
            foreach (var port in PortManager.SystemPorts)
            {
                _portInUse[port] = false;
            }
        }

        public bool IsPortUsageTracked(string port)
        {
            if (string.IsNullOrEmpty(port))
            {
                return false;
            }
            // Uses an exact, case-sensitive key lookup; null or empty names are never tracked.
            return _portInUse.Keys.Contains(port);
        }

        /// <summary>
        /// Reading an untracked port returns false. Setting adds the port if it is absent, and null
        /// or empty names are ignored on set.
        /// </summary>
        public bool this[string port]
        {
            get
            {
                if (_portInUse.Keys.Contains(port))
                {
                    return _portInUse[port];
                }
                return false;
            }
            set
            {
                if (!string.IsNullOrEmpty(port))
                {
                    _portInUse[port] = value;
                }
            }
        }

        #endregion
    }
}
