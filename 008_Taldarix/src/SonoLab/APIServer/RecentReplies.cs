/*
 * Keeps the last ten replies in a fixed ring buffer so that a reply can be found again by its
 * request id. Both methods lock the same object, because the buffer and its index are shared
 * static state.
 */
using Taldarix.SonoLab.APIClient.Interfaces;
using System.Linq;

namespace Taldarix.SonoLab.APIServer
{
    public static class RecentReplies
    {
        private const int NUM_RECENT_REPLIES = 10;
        private static Reply[] _recentReplies;
        private static int _nextIndex;
        private static readonly object _lockObject;

        static RecentReplies()
        {
            _lockObject = new object();
            _nextIndex = 0;
            _recentReplies = new Reply[NUM_RECENT_REPLIES];
        }

        public static Reply GetRecentReply(string requestId)
        {
            lock (_lockObject)
            {
                // Searches in array order and returns null when no stored reply has that id.
                return _recentReplies.FirstOrDefault(r => r != null && requestId == r.RequestId);
            }
        }

        public static void AddRecentReply(Reply reply)
        {
            lock (_lockObject)
            {
                _recentReplies[_nextIndex] = reply;
                // After slot 9 the index wraps to 0, so the oldest reply is overwritten.
                _nextIndex = (_nextIndex + 1) % NUM_RECENT_REPLIES;
            }
        }
    }
}
