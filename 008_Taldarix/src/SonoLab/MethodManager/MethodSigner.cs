/*
 * Computes and checks method signatures by hashing a version-specific set of property names
 * through ObjectSigner. Sign writes Signature over the property set for min(version, 3.0). For
 * versions above 3.0 it also writes MultipartSignature over the union of every property name up to
 * 4.0. VerifySignature checks the multipart signature when one is present, using its first
 * segment, and otherwise checks the single signature against the set for its embedded version. The
 * static dictionary built in the static constructor is the one source of property names for
 * signing and verifying.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public static class MethodSigner
    {
        public const string DUMMY_SIGNATURE = "_XXXXXXXXXXXXX";
        /// <summary>
        /// Length of each segment in MultipartSignature once the version number is stripped;
        /// VerifyMultiPartSignature uses it to cut out the segment for a version.
        /// </summary>
        public const int SIGNATURE_SEGMENT_SIZE = 88;

        /// <summary>
        /// Keys are whole-number versions (1.0 to 4.0) looked up by exact float equality, so a
        /// version such as 2.5 has no entry.
        /// </summary>
        private static readonly Dictionary<float, HashSet<string>> _propertyNames;

        static MethodSigner()
        {
            _propertyNames = new Dictionary<float, HashSet<string>>();
            // "Duration" appears twice in this initializer; the collection initializer calls
            // HashSet.Add, which ignores the second copy instead of throwing.
            _propertyNames.Add(1.0F, new HashSet<string>() {
                "Name",
                "Version",
                "IsTaldarix",
                "Instrument",
                "TempSetpoint",
                "HolderName",
                "MethodSteps",
                "MinRunningTemp",
                "MinTempResumeValue",
                "MaxRunningTemp",
                "MaxTempResumeValue",
                "PIP",
                "DF",
                "CPB",
                "InnerSteps",
                "Duration",
                "SampleLocations",
                "ADitherRadius",
                "BDitherRadius",
                "CDitherRadius",
                "DitherSpeed",
                "DitherPauseDuration",
                "HasDithering",
                "Message",
                "Repeats",
                "Speed",
                "StartPosition",
                "EndPosition",
                "Duration",
                "Position"
            });
            // Version 2.0 shares the very same set instance as 1.0, so the two versions hash the
            // same properties.
            _propertyNames.Add(2.0F, _propertyNames[1.0F]);
            // Copied rather than shared so that adding RunDegas leaves the 1.0 and 2.0 set
            // unchanged.
            HashSet<string> version3PropertyNames = new HashSet<string>(_propertyNames[1.0F]);
            version3PropertyNames.Add("RunDegas");
            _propertyNames.Add(3.0F, version3PropertyNames);
            // Holds only the names added in 4.0; the full 4.0 set is built on demand by
            // CombineAllPropertyNamesUpToVersion.
            _propertyNames.Add(4.0F, new HashSet<string>() {
                "AdjustWaterDuringMethod",
                "MinWaterAdjustmentInterval",
                "WaterAdjustmentLevelThreshold"
            });
        }

        /// <summary>
        /// Precondition: iMethod must be a Method, or the cast throws InvalidCastException. After
        /// clamping, version must be a dictionary key or the indexer throws KeyNotFoundException.
        /// With the default 4.0, Signature is the 3.0 hash and MultipartSignature holds one 4.0
        /// segment.
        /// </summary>
        public static void Sign(IMethod iMethod, float version = 4.0F)
        {
            Method method = (Method)(object)iMethod;
            // Example: version 4.0 gives baseVersion 3.0, and the hash is tagged with "3.0"
            // formatted in the invariant culture.
            float baseVersion = Math.Min(version, 3.0F);
            method.Signature = ObjectSigner.GenerateHash(method, _propertyNames[baseVersion], baseVersion.ToString("F1", CultureInfo.InvariantCulture));

            if (version > 3.0F)
            {
                StringBuilder signature = new StringBuilder();
                // Formatted with the current culture; TryGetVersionNumber and the multipart branch
                // of VerifySignature parse it back with the current culture too.
                string versionString = version.ToString();
                // Runs exactly once, for partVersion 4.0.
                for (float partVersion = 4.0F; partVersion <= 4.0F; partVersion++)
                {
                    signature.Append(ObjectSigner.GenerateHash(method, CombineAllPropertyNamesUpToVersion(partVersion), versionString));
                    // Only the first segment carries a version string; any later segment would be
                    // hashed without one.
                    versionString = null;
                }
                method.MultipartSignature = signature.ToString();
            }
        }

        public static bool TryGetVersionNumber(Method method, out float version)
        {
            version = 0.0F;
            // MultipartSignature takes precedence, so a method signed above 3.0 reports its
            // multipart version, e.g. 4.0, rather than the 3.0 in Signature.
            string sig = !string.IsNullOrEmpty(method.MultipartSignature) ? method.MultipartSignature : method.Signature;
            if (string.IsNullOrEmpty(sig))
                return false;

            string strVersion = ObjectSigner.GetVersionNumber(sig);
            if (float.TryParse(strVersion, out float valueAsFloat))
            {
                version = valueAsFloat;
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool VerifySignature(Method method)
        {
            try
            {
                bool valid = false;

                if (!string.IsNullOrEmpty(method.MultipartSignature))
                {
                    // Versions above 4.0 are clamped to 4.0, so only the first segment is ever
                    // checked.
                    if (!float.TryParse(ObjectSigner.GetVersionNumber(method.MultipartSignature), out float version))
                        return false;

                    version = Math.Min(version, 4.0F);
                    valid = VerifyMultiPartSignature(method, version);
                }
                else if (!string.IsNullOrEmpty(method.Signature))
                {
                    string signatureVersionString = ObjectSigner.GetVersionNumber(method.Signature);
                    // Tries the invariant culture first and then the current culture, so "3.0"
                    // still parses where the decimal separator is a comma.
                    if (!float.TryParse(signatureVersionString, NumberStyles.Float, CultureInfo.InvariantCulture, out float signatureVersion) && !float.TryParse(signatureVersionString, out signatureVersion))
                        return false;

                    // A version with no property set, such as 5.0, leaves valid false.
                    if (_propertyNames.TryGetValue(signatureVersion, out HashSet<string> propertyNames))
                        valid = ObjectSigner.VerifyHash(method, method.Signature, propertyNames);
                }

                return valid;
            }
            catch { return false; }
        }

        private static bool VerifyMultiPartSignature(Method method, float version)
        {
            // Chop off version number so it doesn't factor into hash generation
            var multiPartSig = ObjectSigner.StripVersionNumber(method.MultipartSignature);
            // Segment index is version minus 4, so 4.0 maps to index 0 and reads characters 0 to
            // 87. A version below 4.0 gives a negative start, which makes Substring throw;
            // VerifySignature catches that and reports false.
            var sigSubPosition = (Convert.ToInt32(version - 3) - 1);

            // Generate hash for previous version and compare to the existing hash
            var sig = multiPartSig.Substring(SIGNATURE_SEGMENT_SIZE * sigSubPosition, SIGNATURE_SEGMENT_SIZE);
            var propSet = CombineAllPropertyNamesUpToVersion(version);
            var valid = ObjectSigner.VerifyHash(method, sig, propSet, false);
            return valid;
        }

        private static HashSet<string> CombineAllPropertyNamesUpToVersion(float version)
        {
            HashSet<string> union = new HashSet<string>();
            // Steps by 1.0 from 1.0, so for 4.0 it unions sets 1.0 to 4.0: every 1.0 name plus
            // RunDegas plus the three water-adjustment names.
            for (float currentVersion = 1.0F; currentVersion <= version; currentVersion++)
            {
                union.UnionWith(_propertyNames[currentVersion]);
            }
            return union;
        }
    }
}
