using System;

namespace Taldarix.Common.Helpers
{
    public static class LongExtensionMethods
    {
        public static String FormatBytes(this Int64 numBytes)
        {
            string[] sizeSuffixes = { "B", "KB", "MB", "GB", "TB" };
            int i;
            double scaledSize = numBytes;
            for (i = 0; i < sizeSuffixes.Length - 1 && numBytes >= 1024; i++, numBytes /= 1024)
            {
                scaledSize = numBytes / 1024.0;
            }

            if (i == 0)
                return string.Format("{0:D} {1}", Convert.ToInt32(scaledSize), sizeSuffixes[i]);
            else
                return string.Format("{0:F1} {1}", scaledSize, sizeSuffixes[i]);

        }
    }
}
