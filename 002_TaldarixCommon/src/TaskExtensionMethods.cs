using System;
using System.Threading;
using System.Threading.Tasks;

namespace Taldarix.Common
{
    public static class TaskExtensionMethods
    {
        public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, int timeoutInMillisecs)
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                var completedTask = await Task.WhenAny(task, Task.Delay(timeoutInMillisecs, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    // Task did not wait for given timeout
                    // Check task exception
                    if (completedTask.IsFaulted && completedTask.Exception.InnerException is TimeoutException)
                        throw new TimeoutException();

                    // Cancel the timeout and return the task result
                    timeoutCancellationTokenSource.Cancel();
                    return await task;
                }

                throw new TimeoutException();
            }
        }

        // cannot make this method generic to return the underlying value of the task, so rather than
        // implement something like:
        //      public static async Task<TResult> WaitForGenericTask<TResult>(this Task<TResult> task, int timeoutInMillisecs, TResult timeoutValue)
        // for now implementing for integer
        public static async Task<Int32> WaitForIntTask<TResult>(this Task<Int32> task, int timeoutInMillisecs)
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                var completedTask = await Task.WhenAny(task, Task.Delay(timeoutInMillisecs, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    // Task did not wait for given timeout
                    // Check task exception
                    if (completedTask.IsFaulted && completedTask.Exception.InnerException is TimeoutException)
                        throw new TimeoutException();

                    // Cancel the timeout and return the task result
                    timeoutCancellationTokenSource.Cancel();
                    return await task;
                }

                return Int32.MinValue;
            }
        }
    }
}
