/*
 * Declares the Windows call that registers a command line for restarting this process. The flags
 * exclude restart cases.
 */
using System;
using System.Runtime.InteropServices;

namespace SolriVia.common
{
    class RelaunchHelper
    {
        /// <summary>
        /// Values combine bitwise. For example, RESTART_NO_CRASH | RESTART_NO_REBOOT gives 9.
        /// </summary>
        [Flags]
        internal enum RestartFlags
        {
            NONE = 0,
            RESTART_NO_CRASH = 1,
            RESTART_NO_HANG = 2,
            RESTART_NO_PATCH = 4,
            RESTART_NO_REBOOT = 8
        }
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint RegisterApplicationRestart(string pwzCommandLine, RestartFlags dwFlags);
    }
}
