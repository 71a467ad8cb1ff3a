/*
 * Tests a motion connection state for connected and for not connected. The two tests are not
 * complements: any state other than Connected, Uninitialized and NotConnected gives false to both.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class MotionCommunicatorStateExtensionMethods
    {
        public static bool MotionSubsystemConnected(this MotionConnectionState state)
        {
            return state == MotionConnectionState.Connected;
        }

        public static bool MotionSubsystemNotConnected(this MotionConnectionState state)
        {
            switch (state)
            {
                case MotionConnectionState.Uninitialized:
                case MotionConnectionState.NotConnected:
                    return true;
            }
            return false;
        }
    }
}
