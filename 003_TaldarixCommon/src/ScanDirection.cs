/*
 * Scan directions; the Description label of Alternate reads Bidirectional, not its member name.
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    public enum ScanDirection
    {
        [Description("Forward")]       Forward,
        [Description("Bidirectional")] Alternate,
        [Description("Reverse")]       Reverse,
    }
}
