/*
 * Blocks the calling thread, polling device status until the method stops executing, the water is
 * circulating or off, or the instrument can move. Each wait calls the optional waitFunction, polls
 * once, then repeats a wait of about five seconds and a new poll until its condition on the latest
 * DeviceStatus holds, and returns that last Reply. During each wait the waitFunction also runs
 * about once a second.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.APIClient
{
    public static class WaitHelpers
    {
        /// <summary>
        /// The poll interval, covered in one-second sleeps, so each wait lasts at least 5000 ms.
        /// </summary>
        private const int WAIT_MILLISECONDS_BETWEEN_GET_DEVICE_STATUS = 5000;
        /// <summary>
        /// How long consecutive Unknown polls may last before WaitUntilMethodIsDone throws.
        /// </summary>
        private const long MAX_UNKNOWN_METHOD_STATE_MILLISECONDS = 60000;

        public static Reply WaitUntilMethodIsDone(Action waitFunction = null, bool returnIfPaused = false)
        {
            waitFunction?.Invoke();

            Reply result = null;

            try
            {
                result = GetDeviceStatus();
                DeviceStatus ds = result.DeviceStatus;
                MethodState methodState = ds.MethodState;
                MethodState prevMethodState = MethodState.Unknown;

                var unknownStateTimer = new Stopwatch();
                // Returns at once with the first status if the method is not executing; Unknown
                // keeps the loop going, and Paused ends it only when returnIfPaused is set.
                while (methodState.IsExecuting())
                {
                    if (returnIfPaused && methodState.IsPaused())
                    {
                        break;
                    }

                    waitFunction?.Invoke();
                    SleepBetweenGetDeviceStatus(waitFunction);
                    result = GetDeviceStatus();
                    ds = result.DeviceStatus;
                    prevMethodState = methodState;
                    methodState = ds.MethodState;

                    // The timer starts at the second Unknown poll in a row, and any other state
                    // stops it; the next Unknown pair restarts it from zero, so only an unbroken
                    // Unknown run counts. With polls about 5 s apart, the exception comes roughly
                    // twelve polls after the timer starts.
                    if (prevMethodState == MethodState.Unknown && methodState == MethodState.Unknown)
                    {
                        if (!unknownStateTimer.IsRunning)
                        {
                            unknownStateTimer.Restart();
                        }

                        if (unknownStateTimer.ElapsedMilliseconds > MAX_UNKNOWN_METHOD_STATE_MILLISECONDS)
                        {
                            throw new Exception($"Method state has been in the Unknown state for {unknownStateTimer.ElapsedMilliseconds} milliseconds");
                        }
                    }
                    else
                    {
                        unknownStateTimer.Stop();
                    }
                }
            }
            catch (Exception ex) when (!(ex is IIgnoreException))
            {
                throw;
            }

            return result;
        }

        public static Reply WaitUntilWaterStateIsCirculatingOrOff(Action waitFunction = null)
        {
            waitFunction?.Invoke();

            Reply result = null;

            try
            {
                result = GetDeviceStatus();

                // There is no time limit: the loop ends only when WaterState reads Circulating
                // (alias SATISFIED) or Off, or when a poll throws.
                while (result.DeviceStatus.WaterState != WaterState.Circulating && result.DeviceStatus.WaterState != WaterState.Off)
                {
                    waitFunction?.Invoke();
                    SleepBetweenGetDeviceStatus(waitFunction);
                    result = GetDeviceStatus();
                }
            }
            catch (Exception ex) when (!(ex is IIgnoreException))
            {
                throw;
            }

            return result;
        }

        public static Reply WaitUntilMoveIsDone(Action waitFunction = null)
        {
            waitFunction?.Invoke();

            Reply result = null;

            try
            {
                result = GetDeviceStatus();

                // Waits on CanMove alone, with no time limit.
                while (!result.DeviceStatus.CanMove)
                {
                    waitFunction?.Invoke();
                    SleepBetweenGetDeviceStatus(waitFunction);
                    result = GetDeviceStatus();
                }
            }
            catch (Exception ex) when (!(ex is IIgnoreException))
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Throws on a null Reply or a null DeviceStatus, so the loops never dereference null;
        /// these exceptions propagate out of the public waits.
        /// </summary>
        private static Reply GetDeviceStatus()
        {
            Reply result = Commands.GetDeviceStatus();

            if (result == null)
                throw new Exception("GetDeviceStatus reply is null");

            if (result.DeviceStatus == null)
                throw new Exception("GetDeviceStatus reply.DeviceStatus is null");

            return result;
        }

        private static void SleepBetweenGetDeviceStatus(Action waitFunction)
        {
            var sleepTimer = new Stopwatch();
            sleepTimer.Start();

            while (sleepTimer.ElapsedMilliseconds < WAIT_MILLISECONDS_BETWEEN_GET_DEVICE_STATUS)
            {
                waitFunction?.Invoke();
                Thread.Sleep(1000);
            }
        }
    }
}
