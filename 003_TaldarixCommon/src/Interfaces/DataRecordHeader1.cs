using System;

namespace Taldarix.Common.Interfaces
{
    [Flags]
    public enum DataRecordHeader1
    {
        HasAAxisData = 1 << 0, //binary value of 0000000000000000000000000000001
        HasBAxisData = 1 << 1, //binary value of 0000000000000000000000000000010
        HasCAxisData = 1 << 2, //binary value of 0000000000000000000000000000100
        HasDAxisData = 1 << 3, //binary value of 0000000000000000000000000001000
        HasEAxisData = 1 << 4, //binary value of 0000000000000000000000000010000
        HasFAxisData = 1 << 5, //binary value of 0000000000000000000000000100000
        HasGAxisData = 1 << 6, //binary value of 0000000000000000000000001000000
        HasHAxisData = 1 << 7, //binary value of 0000000000000000000000010000000
    }
}
