/*
 * Puts text at the start of a file by reading the whole file and rewriting it; a missing file is
 * created holding only the new text.
 */
using System.IO;

namespace Taldarix.Common
{
    public static class TextFileHelper
    {
        public static void PrependToFile(string filePath, string textToPrepend)
        {
            var text = string.Empty;
            if (File.Exists(filePath))
            {
                text = File.ReadAllText(filePath);
            }
            File.WriteAllText(filePath, textToPrepend + text);
        }
    }
}
