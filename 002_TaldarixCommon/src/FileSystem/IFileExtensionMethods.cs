/*
 * Adds byte-level content comparison and extension checks to any IFile.
 */
namespace Taldarix.Common.FileSystem
{
    public static class IFileExtensionMethods
    {
        /// <summary>
        /// Reads both files one byte at a time inside nested OpenRead callbacks, so both streams
        /// stay open together. Files of unequal length differ once the shorter one returns -1:
        /// 'abc' against 'ab' fails on the third byte. result starts false and is only set true
        /// when both streams end together with every byte equal.
        /// </summary>
        public static bool HasSameContent(this IFile thisFile, IFile thatFile)
        {
            bool result = false;

            thisFile.OpenRead(thisStream =>
            {
                thatFile.OpenRead(thatStream =>
                {
                    while (true)
                    {
                        int thisByte = thisStream.ReadByte();
                        int thatByte = thatStream.ReadByte();

                        if (thisByte != thatByte)
                        {
                            result = false;
                            break;
                        }

                        // either stream ended, by now we know that both bytes are equal
                        if (thisByte == -1)
                        {
                            result = true;
                            break;
                        }
                    }
                });
            });

            return result;
        }

        public static bool HasExtension(this IFile thisFile, string extension)
        {
            return FileSystemHelpers.HasExtension(thisFile.Filename, extension);
        }
    }
}
