using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Taldarix.Common
{
    //-------------------------------------------------------------
    // Implements a simple object hash generation and verification
    // scheme. The scheme allows for the calc of a hash on a subset
    // of the properties of an object.
    // To use:
    //      -- define the set of /relevant/ properties name
    //      -- generate a hash using those properties and the
    //         object ~n
    //-------------------------------------------------------------
    public static class ObjectSigner
    {
        private const char VERSION_FIRST_CHAR = 'v';
        private const char VERSION_SEPARATOR_CHAR = '_';
        //-------------------------------------------------------------

        //-------------------------------------------------------------
        // Generate hash.
        //-------------------------------------------------------------
        public static string GenerateHash(object obj, HashSet<string> propertyNamesToHash, string versionNumber = null)
        {
            // get a unique lexicographical string representation for the object ~n
            var serializedString = Serialize(obj, propertyNamesToHash);

            string hash = EncryptedSigner.GenerateHash(serializedString);

            // if versionNumber specified, prepend ~n
            if (versionNumber != null)
            {
                hash = PrependVersionNumber(hash, versionNumber);
            }

            // return the hash ~n
            return hash;
        }

        //-------------------------------------------------------------
        // Verify the hash.
        //-------------------------------------------------------------
        public static bool VerifyHash(object obj, string hash, HashSet<string> propertyNamesToHash, bool stripVersion = true)
        {
            if (stripVersion)
            {
                // strip version number from the hash ~n
                hash = StripVersionNumber(hash);
            }

            if (hash == null)
            {
                return false;
            }

            // get a unique lexicographical string representation for the object ~n
            var serializedString = Serialize(obj, propertyNamesToHash);
            return EncryptedSigner.VerifyHash(serializedString, hash);
        }


        //-------------------------------------------------------------
        // returns the code version that was used to generate the hash
        // the code version is prepended to a hash
        // returns null if the verion can't be found
        //-------------------------------------------------------------
        public static string GetVersionNumber(string hash)
        {
            if (!string.IsNullOrEmpty(hash) &&
                hash[0] == VERSION_FIRST_CHAR &&
                hash.Length >= 10 &&
                hash.IndexOf(VERSION_SEPARATOR_CHAR) > 0)
            {
                return hash.Substring(1, hash.IndexOf(VERSION_SEPARATOR_CHAR) - 1);
            }
            else
            {
                return null;
            }
        }


        //-------------------------------------------------------------
        // Strip the version number.
        //-------------------------------------------------------------
        public static string StripVersionNumber(string hash)
        {
            if (hash == null)
            {
                return null;
            }

            int indexOfUnderscore = hash.IndexOf(VERSION_SEPARATOR_CHAR);
            if (indexOfUnderscore < 0)
            {
                // no version is present
                return null;
            }

            return hash.Substring(indexOfUnderscore + 1);
        }


        //-------------------------------------------------------------
        // Serialize an object to a string, ensuring that there's
        // a reliable ordering of the property names.
        //-------------------------------------------------------------
        private static string Serialize(object obj, HashSet<string> propertyNamesToHash)
        {
            // SIDE EFFECT - Builds String while recursively deconstructing obj

            StringBuilder sb = new StringBuilder();

            // build the lexicographic string rep of this object ~n
            AppendObject(obj, propertyNamesToHash, sb);

            // return the string ~n
            return sb.ToString();
        }

        //-------------------------------------------------------------
        // Append the object to a string builder.
        //-------------------------------------------------------------
        private static void AppendObject(object obj, HashSet<string> propertyNamesToHash, StringBuilder sb)
        {
            if (obj == null)
            {
                return;
            }

            Type type = obj.GetType();

            if (obj is string ||
                 obj is ValueType)
            {
                sb.Append(obj.ToString());
            }
            else if (obj is IEnumerable)
            {
                sb.Append("{");
                foreach (var o in (IEnumerable)obj)
                {
                    AppendObject(o, propertyNamesToHash, sb);
                }

                sb.Append("}");
            }
            else
            {
                sb.AppendFormat("[{0}", type.Name);

                var properties = type.GetProperties().OrderBy(pi => pi.Name);
                foreach (var pi in properties)
                {
                    // note properties may be defined in base class.
                    string pname = pi.Name;

                    // but do we want to use this one? ~n
                    if (propertyNamesToHash.Contains(pname))
                    {
                        sb.AppendFormat("|{0}=", pname);
                        AppendObject(pi.GetValue(obj), propertyNamesToHash, sb);
                    }
                }

                sb.Append("]");
            }
        }


        //-------------------------------------------------------------
        // Prepend version number to the hash value.
        //-------------------------------------------------------------
        private static string PrependVersionNumber(string hash, string versionNumber)
        {
            return string.Format("{0}{1}{2}{3}",
                VERSION_FIRST_CHAR,
                versionNumber,
                VERSION_SEPARATOR_CHAR,
                hash);
        }
    }
}
