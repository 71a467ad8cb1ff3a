/*
 * Hides the Windows taskbar through shell app-bar messages and can later put it back. The startup
 * state is read once by a static initializer. AutoHideTaskBar switches to auto-hide only when the
 * configuration flag is on, outside the test application, and when the taskbar is not already
 * auto-hidden. After switching, it marks the taskbar for restore. RestoreTaskBarState writes the
 * startup state back only when that mark is set.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using Taldarix.Common;

namespace Taldarix.SonoLab
{
    public class TaskBarManager
    {
        /// <summary>
        /// Field order and sizes must match the native structure that SHAppBarMessage reads.
        /// </summary>
        public struct APPBARDATA
        {
            public uint cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public Rectangle rc;
            public int lParam;
        }

        public enum AppBarState
        {
            AutoHide = 1,
            AlwaysOnTop = 2
        }

        public enum AppBarMessages
        {
            New = 0x00,
            Remove = 0x01,
            QueryPos = 0x02,
            SetPos = 0x03,
            GetState = 0x04,
            GetTaskBarPos = 0x05,
            Activate = 0x06,
            GetAutoHideBar = 0x07,
            SetAutoHideBar = 0x08,
            WindowPosChanged = 0x09,
            SetState = 0x0a
        }
        
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("Shell32.dll")]
        public static extern uint SHAppBarMessage(uint dwMessage, ref APPBARDATA pData);

        /// <summary>
        /// Runs when the type is first used, so it captures the state before AutoHideTaskBar
        /// changes it.
        /// </summary>
        private static AppBarState _stateOnStartup = GetTaskbarState();
        /// <summary>
        /// Stays false unless this class changed the taskbar, so an untouched taskbar is never
        /// overwritten on restore.
        /// </summary>
        private static bool _needToRestoreTaskbar = false;

        
        public static void AutoHideTaskBar()
        {
            if (InstrumentConfiguration.Taldarix_AutoHideTaskbar)
            {
                if (!UIHelpers.IsTestApplication)
                {
                    if (GetTaskbarState() != AppBarState.AutoHide)
                    {
                        SetTaskbarState(AppBarState.AutoHide);
                        _needToRestoreTaskbar = true;
                    }
                }
            }
        }

        public static void RestoreTaskBarState()
        {
            if (_needToRestoreTaskbar)
            {
                SetTaskbarState(_stateOnStartup);
            }
        }

        private static void SetTaskbarState(AppBarState option)
        {
            APPBARDATA abd = new APPBARDATA();
            abd.cbSize = (uint)(Marshal.SizeOf(abd));
            abd.hWnd = FindWindow("Shell_TrayWnd", null);
            // lParam carries the requested state flags: AutoHide sends 1.
            abd.lParam = (int)option;
            SHAppBarMessage((uint)AppBarMessages.SetState, ref abd);
        }

        private static AppBarState GetTaskbarState()
        {
            APPBARDATA abd = new APPBARDATA();
            abd.cbSize = (uint)(Marshal.SizeOf(abd));
            abd.hWnd = FindWindow("Shell_TrayWnd", null);
            // GetState returns the state bitmask directly. A value of 3 (auto-hide plus
            // always-on-top) does not equal AutoHide, so AutoHideTaskBar would still set the
            // state.
            return (AppBarState)SHAppBarMessage((uint)AppBarMessages.GetState, ref abd);
        }
    }
}
