/*
 * Adds no members; whatever it does comes from ThreadsafeBase.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class StateLock : ThreadsafeBase, IStateLock
    {
    }
}
