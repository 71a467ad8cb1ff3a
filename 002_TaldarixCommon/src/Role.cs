/*
 * User roles with implicit values; Invalid is 3, between Editor and Operator, which is 4.
 */
namespace Taldarix.Common
{
    public enum Role
    {
        Taldarix,
        Administrator,
        Editor,
        Invalid,
        Operator
    }
}
