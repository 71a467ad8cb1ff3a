/*
 * Polls a condition every sleepTime ms until it becomes false or timeout ms pass, and returns true
 * only if time ran out.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Taldarix.Common.Helpers
{
    public static class CodeHelpers
    {

        /// <summary>
        /// With the defaults, a condition that turns false after 30 ms gives false.
        /// </summary>
        public static bool LoopWhileTrueWithTimeout(Func<bool> loopWhileTrue, int timeout = 5000, int sleepTime = 10)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (loopWhileTrue() && sw.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(sleepTime);
            }
            sw.Stop();

            return sw.ElapsedMilliseconds >= timeout;
        }



    }
}
