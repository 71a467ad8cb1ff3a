/*
 * Callback signature taking a consumable ID and its tag's holder position.
 */
namespace Taldarix.Common.Interfaces
{
    public delegate void CheckUsageDelegate(string consumableId, HolderPosition tagPosition);
}
