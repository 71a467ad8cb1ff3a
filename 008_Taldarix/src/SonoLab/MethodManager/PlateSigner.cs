/*
 * Computes and checks plate signatures in up to three layers, each a hash from ObjectSigner over a
 * set of plate property names looked up in a version-keyed table. Sign always fills Signature,
 * adds MultipartSignature for versions above 5 and MultipartSignature2 for versions above 8, then
 * marks the plate valid. VerifySignature checks one layer, the first non-empty of
 * MultipartSignature2, MultipartSignature and Signature, reading its version prefix and rebuilding
 * the property set Sign used for that segment. The table is filled once by the static constructor,
 * so Sign and the verifiers must agree on its keys and on segment order.
 */
using Taldarix.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Taldarix.SonoLab.MethodManager
{
  public static class PlateSigner
  {
    /// <summary>
    /// We are providing a fake signature since prior plate possibly does not have signature.
    /// </summary>
    public const string DUMMY_SIGNATURE = "_XXXXXXXXXXXXX";

    /// <summary>
    /// Signature is generated in 88 chars in size.
    /// </summary>
    public const int SIGNATURE_SEGMENT_SIZE = 88;

    /// <summary>
    /// This is to define fields to include in the plate signature in terms of version.
    /// 1.0: The plate signature included MaxPIP and MaxAIP
    /// 2.0: RowPitch is renamed to ColumnPitch
    /// 3.0: The center offsets are no longer included
    /// 4.0: Includes MinimumWaterLevel and Source
    /// 5.0: Same properties as 4.0
    /// 6.0: Include all underlying frequency hopping properties for multipart version
    /// 7.0: Include MaxUsages property for multipart version
    /// 8.0: Include ExpirationDate property for multipart version 2
    /// 9.0: Include new properties for multipart version 2
    /// 10.0: Include MaxUsagesPerPosition and RFIDScanLevel
    /// </summary>
    private static readonly Dictionary<float, HashSet<string>> _propertyNames;

    /// <summary>
    /// Entries 1 to 5 list every signed field for their version, while entries 6 to 10 list only
    /// the fields added at that version, which are either hashed as separate segments or merged by
    /// CombineAllPropertyNamesUpToVersion.
    /// </summary>
    static PlateSigner()
    {
      _propertyNames = new Dictionary<float, HashSet<string>>();
      _propertyNames.Add(1F, new HashSet<string>
                                            {
                                              "Name",
                                              "Version",
                                              "MaxPIP",
                                              "MaxAIP",  //new in version 1.0
                                              "HolderPartNumber",
                                              "HolderName",
                                              "ConsumablePartNumber",
                                              "ConsumableName",
                                              "Volume",
                                              "Vessel",
                                              "RequiresIPValidation",
                                              "NumberOfColumns",
                                              "NumberOfRows",
                                              "A_CenterOffset",
                                              "B_CenterOffset",
                                              "C_CenterOffset",
                                              "D_CenterOffset",
                                              "RowPitch",
                                              "PlateOffset",
                                              "Max_A_DitherDistance",
                                              "Max_B_DitherDistance",
                                              "Max_B_DitherDistance",
                                              "LoadWaterLevel",
                                              "RunWaterLevel",
                                            });
      _propertyNames.Add(2F, new HashSet<string>
                                             {
                                               "Name",
                                               "Version",
                                               "MaxPIP",
                                               "MaxAIP",
                                               "HolderPartNumber",
                                               "HolderName",
                                               "ConsumablePartNumber",
                                               "ConsumableName",
                                               "Volume",
                                               "Vessel",
                                               "RequiresIPValidation",
                                               "NumberOfColumns",
                                               "NumberOfRows",
                                               "A_CenterOffset",
                                               "B_CenterOffset",
                                               "C_CenterOffset",
                                               "D_CenterOffset",
                                               "ColumnPitch", //renamed from RowPitch for version 2.0
                                               "PlateOffset",
                                               "Max_A_DitherDistance",
                                               "Max_B_DitherDistance",
                                               "Max_B_DitherDistance",
                                               "LoadWaterLevel",
                                               "RunWaterLevel",
                                             });
      // Dropping the center offsets and RowPitch affects Signature and the 5.0 segment; the unions
      // built for MultipartSignature2 start from set 1, so those names come back there.
      _propertyNames.Add(3F, new HashSet<string>
                                             {
                                               "Name",
                                               "Version",
                                               "MaxPIP",
                                               "MaxAIP",
                                               "HolderPartNumber",
                                               "HolderName",
                                               "ConsumablePartNumber",
                                               "ConsumableName",
                                               "Volume",
                                               "Vessel",
                                               "RequiresIPValidation",
                                               "NumberOfColumns",
                                               "NumberOfRows",
                                               "ColumnPitch",
                                               "PlateOffset",
                                               "Max_A_DitherDistance",
                                               "Max_B_DitherDistance",
                                               "Max_B_DitherDistance",
                                               "LoadWaterLevel",
                                               "RunWaterLevel",
                                             });
      _propertyNames.Add(4F, new HashSet<string>
      {
        "Name",
        "Version",
        "MaxPIP",
        "MaxAIP",
        "HolderPartNumber",
        "HolderName",
        "ConsumablePartNumber",
        "ConsumableName",
        "Volume",
        "Vessel",
        "RequiresIPValidation",
        "NumberOfColumns",
        "NumberOfRows",
        "ColumnPitch",
        "PlateOffset",
        "Max_A_DitherDistance",
        "Max_B_DitherDistance",
        "Max_B_DitherDistance",
        "LoadWaterLevel",
        "RunWaterLevel",
        "MinimumWaterLevel",
        "Source",
      });
      // Reuses the 4.0 set object itself, so 5.0 signs exactly the 4.0 fields and a change to
      // either set changes both.
      _propertyNames.Add(5F, _propertyNames[4F]);
      _propertyNames.Add(6F, new HashSet<string>
                                                 {
                                                 "UseFrequencyHopping",
                                                 "FreqHoppingExcursion",
                                                 "FreqHoppingPeriod",
                                                 "FreqHoppingMultiStepped",
                                                 });
      _propertyNames.Add(7F, new HashSet<string>
                                                 {
                                                 "MaxUsages"
                                                 });
      _propertyNames.Add(8F, new HashSet<string>
                                                 {
                                                 "ExpirationDate"
                                                 });
      // Within Sign, set 9 is used only inside the cumulative unions for MultipartSignature2, not
      // as a standalone segment.
      _propertyNames.Add(9F, new HashSet<string>
                                                 {
                                                 "EnforceMaxPIP",
                                                 "EnforceMaxAIP",
                                                 "EnforceMax_A_DitherDistance",
                                                 "EnforceMax_B_DitherDistance",
                                                 "EnforceMax_C_DitherDistance",
                                                 }
      );
      _propertyNames.Add(10F, new HashSet<string>
                                                 {
                                                   "MaxUsagesPerPosition",
                                                   "RFIDScanLevel",
                                                 }
      );
    }

    /// <summary>
    /// A version of 5 or less is used directly as a table key, so it must be a whole number between
    /// 1 and 5; 4.5, for instance, throws KeyNotFoundException. With the default 10, Signature
    /// covers set 5, MultipartSignature covers sets 5 to 8 and MultipartSignature2 covers the
    /// unions up to 9 and up to 10.
    /// </summary>
    public static void Sign(Plate plate, float version = 10F)
    {
      var minPropVersion = Math.Min(version, 5F);
      // The version tag is written in invariant "F1" form, so a plate signed at 10 still gets a
      // Signature tagged "5.0".
      plate.Signature = ObjectSigner.GenerateHash(plate, _propertyNames[minPropVersion], minPropVersion.ToString("F1", CultureInfo.InvariantCulture));
      if (version > 5F)
      {
        // For version 10 this is 8, so the loop below runs for i = 0, 1 and 2 and appends sets 6,
        // 7 and 8 after the set 5 hash, four segments in all.
        var minPropVersionToSign = Math.Min(version, 8F);
        var builder = new StringBuilder();
        // Only this first segment carries a version, written in the current culture's default
        // format (for example "8"), and VerifyMultiPartSignature derives its segment count from
        // it.
        builder.Append(ObjectSigner.GenerateHash(plate, _propertyNames[5F], minPropVersionToSign.ToString()));

        // version 6 onwards is now multipart signature, signing frequency hopping first
        for (var i = 0; i <= minPropVersionToSign - 6F; i++)
        {
          // Each delta set is hashed on its own in ascending order, and the verifier slices
          // segments back in that same order.
          builder.Append(ObjectSigner.GenerateHash(plate, _propertyNames[6F + i]));
        }
        plate.MultipartSignature = builder.ToString();
      }
      // The loop below always runs for 9 and 10, so a version 9 plate also gets the version 10
      // segment; its prefix is "9", so verification then checks only the first segment.
      if (version > 8F)
      {
        var builder = new StringBuilder();
        // Set prop version to current version. This is for a later segment signature that include the rest props.
        var propVersion = version.ToString();

        // Version 9.0 and after are in separate signature of size 88 chars
        // version > 9.0 additional code to support segment signature
        for (float i = 9F; i <= 10F; i++)
        {
          // Each segment hashes the cumulative union, so the version 10 segment covers every name
          // in the table.
          builder.Append(ObjectSigner.GenerateHash(plate, CombineAllPropertyNamesUpToVersion(i), propVersion));

          // Make sure we won't have version in other parts of signature
          propVersion = null;
        }

        plate.MultipartSignature2 = builder.ToString();
      }

      plate.HasValidSignature = true;
      plate.NeedsToBeUpdated = false;
    }

    /// <summary>
    /// Judges a plate only on the newest layer present, so an older Signature is never consulted
    /// once MultipartSignature2 is set. Unparsable version text returns false before the timing
    /// trace.
    /// </summary>
    public static bool VerifySignature(Plate plate)
    {
      var result = false;
      var timer = Stopwatch.StartNew();

      if (!string.IsNullOrEmpty(plate.MultipartSignature2))
      {
        var versionStr = ObjectSigner.GetVersionNumber(plate.MultipartSignature2);
        if (!float.TryParse(versionStr, out var version))
          return false;
        // Versions above 10 are checked as 10; a prefix of 12 verifies the second segment against
        // the union of sets 1 to 10.
        version = Math.Min(version, 10F);

        // New signature format, break signature in 88 chars.
        result = VerifyMultiPartSignature2(plate, version);
      }
      else if (!string.IsNullOrEmpty(plate.MultipartSignature))
      {
        var versionStr = ObjectSigner.GetVersionNumber(plate.MultipartSignature);
        // Parses with the current culture, as Sign used when it wrote this prefix.
        if (!float.TryParse(versionStr, out var version))
          return false;
        result = VerifyMultiPartSignature(plate, version);
      }
      else if (!string.IsNullOrEmpty(plate.Signature))
      {
        var versionStr = ObjectSigner.GetVersionNumber(plate.Signature);
        // Sign writes this prefix in invariant form such as "5.0", so the invariant culture is
        // tried first, with the current culture as a fallback.
        if (!float.TryParse(versionStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var version) && !float.TryParse(versionStr, out version))
          return false;
        // A version with no table entry, such as 5.5, leaves result false rather than throwing.
        if (_propertyNames.TryGetValue(version, out var keysToHash))
          result = ObjectSigner.VerifyHash(plate, plate.Signature, keysToHash);
      }

      Trace.WriteLine($"PlateSigner.VerifySignature result:{result}, elapsed:{timer.Elapsed}");
      return result;
    }

    /// <summary>
    /// Takes the same first non-empty signature that VerifySignature would check, but parses only
    /// with the current culture and applies no cap at 10.
    /// </summary>
    public static bool TryGetVersionNumber(Plate plate, out float version)
    {
      version = 0;

      var signature = !string.IsNullOrEmpty(plate.MultipartSignature2) ? plate.MultipartSignature2 : plate.MultipartSignature;
      signature = !string.IsNullOrEmpty(signature) ? signature : plate.Signature;

      // When all three signatures are null or empty, this returns false with version left at 0.
      if (string.IsNullOrEmpty(signature))
        return false;

      var versionStr = ObjectSigner.GetVersionNumber(signature);
      if (float.TryParse(versionStr, out var plateVersion))
      {
        version = plateVersion;
        return true;
      }

      return false;
    }

    /// <summary>
    /// For multipart signature, which was V6 up to V8.
    /// </summary>
    /// <param name="plate"></param>
    /// <param name="version"></param>
    /// <returns></returns>
    private static bool VerifyMultiPartSignature(Plate plate, float version)
    {
      bool result = true;
      try
      {
        // There is one segment for each version from 5 up to the given one: version 8 gives 4
        // segments, read at offsets 0, 88, 176 and 264.
        var segmentCount = version - 5F + 1;
        var multipartSignature = ObjectSigner.StripVersionNumber(plate.MultipartSignature);
        for (int segmentI = 1; segmentI <= segmentCount; segmentI++)
        {
          var segment = multipartSignature.Substring(SIGNATURE_SEGMENT_SIZE * (segmentI - 1), SIGNATURE_SEGMENT_SIZE);
          // Segment 1 maps to set 5, segment 2 to set 6 and so on, in the order Sign appends them.
          var multiPartVersion = 5F + segmentI - 1;
          HashSet<string> keysToHash;
          if (_propertyNames.TryGetValue(multiPartVersion, out keysToHash))
          {
            result = result && ObjectSigner.VerifyHash(plate, segment, keysToHash, false);
          }
          else
          {
            result = false;
          }

          // The loop stops at the first mismatch, so result stays true only if every segment
          // matched.
          if (!result)
          {
            break;
          }
        }
      }
      catch
      {
        // Any exception, such as Substring running past the end of a signature shorter than
        // segmentCount times 88, counts as an invalid signature instead of propagating.
        result = false;
      }

      return result;
    }

    /// <summary>
    /// For multipart signature version 2, which is from V9 and above.
    /// </summary>
    /// <param name="plate"></param>
    /// <param name="version"></param>
    /// <returns></returns>
    private static bool VerifyMultiPartSignature2(Plate plate, float version)
    {
      var signature = ObjectSigner.StripVersionNumber(plate.MultipartSignature2);

      // Each signature segment index is offset by version 8, for example, V9 is in position 0 (first segment).
      var signatureIndex = Convert.ToInt32(version - 8F) - 1;
      // Rejects versions that map below the first segment, and signatures too short for the chosen
      // one; version 10 needs at least 176 characters after the prefix is stripped.
      if (signatureIndex < 0 || signature == null || signature.Length < PlateSigner.SIGNATURE_SEGMENT_SIZE * (signatureIndex + 1))
        return false;
      var segment = signature.Substring(
        PlateSigner.SIGNATURE_SEGMENT_SIZE * signatureIndex,
        PlateSigner.SIGNATURE_SEGMENT_SIZE
      );

      var plateKeysToHash = CombineAllPropertyNamesUpToVersion(version);

      // Only the segment for the stated version is checked; any other segment in the string is
      // ignored.
      return ObjectSigner.VerifyHash(plate, segment, plateKeysToHash, false);
    }

    /// <summary>
    /// Steps from 1 in whole numbers, so every key up to the whole part of version must exist or
    /// indexing throws KeyNotFoundException. Up to 9, the union holds both RowPitch from set 1 and
    /// ColumnPitch from set 2, and HashSet keeps each name once.
    /// </summary>
    private static HashSet<string> CombineAllPropertyNamesUpToVersion(float version)
    {
      var finalKeysToHash = new HashSet<string>();
      for (var i = 1F; i <= version; i++)
      {
        finalKeysToHash.UnionWith(_propertyNames[i]);
      }

      return finalKeysToHash;
    }
  }
}
