/*
 * A tag whose checks are fixed by readonly fields: the data always counts as valid, any part
 * number passes, and the plate is never expired.
 */
using Taldarix.Common;

namespace Taldarix.RFIDManager
{
    public class RFIDEmulatedTag : RFIDTag
    {
        readonly bool _isHashValid = true;
        readonly bool _isPartNumberValid = true;
        readonly bool _isPlateExpired = false;

        public override bool IsDataValid()
        {
            return _isHashValid;
        }

        public override bool IsPartNumberValid(int partNumber)
        {
            return _isPartNumberValid;
        }

        public override bool IsPlateExpired()
        {
            return _isPlateExpired;
        }
    }
}
