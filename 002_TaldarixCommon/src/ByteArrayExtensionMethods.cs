using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the Byte Array class.
    /// </summary>
    public static class ByteArrayExtensionMethods
    {
        /// <summary>
        /// Converts the provided array of bytes to a hex string representation of the form:
        /// 0x01 02 aB eF
        /// </summary>
        /// <param name="bytes">An array of bytes.</param>
        /// <param name="prepend0x">if set to <c>true</c> prepend "0x" to the returned string.</param>
        /// <param name="numBytesToDisplay">if specified (greater than -1), then only the first numBytesToDisplay are included</param>
        /// <returns>
        /// A string of the form: 0x01 02 aB eF
        /// </returns>
        [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework",
            MessageId = "Taldarix.Common.ByteArrayExtensionMethods.ByteArrayToHexString(System.Byte[],System.Boolean)",
            Justification = "Approved By Reviewer")]
        public static string ByteArrayToHexString(this byte[] bytes, bool prepend0x = true, int numBytesToDisplay = -1)
        {
            var stringBuilder = new StringBuilder();

            if (prepend0x)
            {
                stringBuilder.Append("0x");
            }

            int numBytes = numBytesToDisplay == -1
                ? bytes.Length
                : (numBytesToDisplay > bytes.Length ? bytes.Length : numBytesToDisplay);

            for (int i = 0; i < numBytes; ++i)
                stringBuilder.AppendFormat("{0:X2} ", bytes[i]);

            return stringBuilder.ToString().TrimEnd();
        }

        /// <summary>
        /// Gets a <see cref="string"/> from a list of <see cref="byte"/>s.
        /// </summary>
        /// <param name="byteArray">An array of bytes.</param>
        /// <returns>A string that represents the byte array.</returns>
        public static string GetString(this byte[] byteArray)
        {
            var buf = new StringBuilder(byteArray.Count());

            foreach (var b in byteArray)
            {
                buf.AppendLine(b.ToString());
            }

            return buf.ToString();
        }

        /// <summary>
        /// Searches for the specified byte and returns true if it is found. If not found, it returns false.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="valueSought"></param>
        /// <returns>True if found</returns>
        public static bool Contains(this byte[] bytes, byte valueSought)
        {
            if (bytes == null || bytes.Length == 0)
                return false;

            for (var counter = 0; counter < bytes.Length; counter++)
            {
                if (bytes[counter] == valueSought) return true;
            }

            return false;
        }

        /// <summary>
        /// Searches for the specified byte and returns the lowest zero-based index in byteArray, if found. If not found, it returns -1.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="valueSought"></param>
        /// <returns></returns>
        public static int FirstIndexOf(this byte[] bytes, byte valueSought)
        {
            if (bytes == null || bytes.Length == 0)
                return -1;

            for (var counter = 0; counter < bytes.Length; counter++)
            {
                if (bytes[counter] == valueSought) return counter;
            }

            return -1;
        }
    }
}
