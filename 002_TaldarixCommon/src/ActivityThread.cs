/*
 * Pairs a task description with a thread id that stays -1 until internal code assigns it, and
 * ToString prints both.
 */
namespace Taldarix.Common
{
    internal class ActivityThread
    {
        public string ThreadTask { get; internal set; }
        public int ThreadId { get; internal set; } = -1;

        public ActivityThread(string threadTask)
        {
            ThreadTask = threadTask;
        }

        public override string ToString()
        {
            return $"ThreadId: {ThreadId}, ThreadTask: {ThreadTask}";
        }
    }
}
