using System;
using System.Runtime.InteropServices;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// Converts a marshalled layout (RFIDTagData) to and from the bytes sent to and read from a tag
    /// </summary>
    public static class PACKET_FUNCTIONS
    {
        public static object ByteArrayToStructure(byte[] bytes, Type type)
        {
            // a short array leaves the rest of the layout zero
            byte[] layout = new byte[Marshal.SizeOf(type)];
            Array.Copy(bytes, layout, Math.Min(bytes.Length, layout.Length));
            IntPtr ptr = Marshal.AllocHGlobal(layout.Length);
            try
            {
                Marshal.Copy(layout, 0, ptr, layout.Length);
                return Marshal.PtrToStructure(ptr, type);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public static byte[] StructureToByteArray(object structure)
        {
            byte[] bytes = new byte[Marshal.SizeOf(structure)];
            IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.StructureToPtr(structure, ptr, false);
                Marshal.Copy(ptr, bytes, 0, bytes.Length);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
