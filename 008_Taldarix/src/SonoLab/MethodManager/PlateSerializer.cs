/*
 * Reads and writes Plate objects as XML with XmlSerializer, wrapping serialization and file
 * opening in Retryer. Each successful read sets HasValidSignature through PlateSigner. Deserialize
 * then publishes an event asking subscribers whether a SoftwareVersion is required, and it can
 * reject the plate as an unknown version. When updates are requested, UpdateToLatestVersion runs
 * the chained upgrades, fills defaults, re-signs validly signed plates and sets NeedsToBeUpdated.
 * EnsureStripsHaveOneColumn then forces one column on instruments without multiple columns.
 * Deserialize reports failure through a MethodValidationResult, while DeserializeFromXMLDoc throws
 * SonoLabMethodValidationException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Prism.Events;
using Unity;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Events = Taldarix.Common.Events;

namespace Taldarix.SonoLab.MethodManager
{
    public class PlateSerializer
    {
        public const float V1_VERSION = 1.0F;
        public const float V2_VERSION = 2.0F;
        public const float V3_VERSION = 3.0F;
        public const float V4_VERSION = 4.0F;
        public const float V5_VERSION = 5.0F;
        public const float V6_VERSION = 6.0F;
        public const float V7_VERSION = 7.0F;
        public const float V8_VERSION = 8.0F;
        public const float V9_VERSION = 9.0F;
        public const float V10_VERSION = 10.0F;
        public const float LATEST_VERSION = V10_VERSION;

        /// <summary>
        /// Version boundaries exposed to other code; nothing in this class reads these two
        /// constants.
        /// </summary>
        public const float LAST_VERSION_FOR_SIGNATURE = PlateSerializer.V5_VERSION;
        public const float LAST_VERSION_FOR_MULTIPART_SIGNATURE = PlateSerializer.V8_VERSION;

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Tag names whose definitions supply the replacement maximum dither distances in
        /// AdjustMaxLimit.
        /// </summary>
        private const string MAX_MAXDITHER_A_TAGNAME = "Plate.MaxDitherA";
        private const string MAX_MAXDITHER_B_TAGNAME = "Plate.MaxDitherB";
        private const string MAX_MAXDITHER_C_TAGNAME = "Plate.MaxDitherC";

        public string Serialize(Plate plate)
        {
            using (StringWriter writer = new StringWriter())
            {
                this.Serialize(plate, writer);
                return writer.ToString();
            }
        }

        public void Serialize(Plate plate, TextWriter writer)
        {
            if (plate == null)
                throw new ArgumentNullException(nameof(plate));

            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            XmlSerializer serializer = new XmlSerializer(typeof(Plate));
            // The whole Serialize call is retried; a retry after a partial write appends to text
            // already in the writer.
            Retryer.DoWithRetries("Serialize plate", () => serializer.Serialize(writer, plate));
        }

        public void Serialize(Plate plate, string filePath)
        {
            if (plate == null)
                throw new ArgumentNullException(nameof(plate));

            if (filePath == null)
                throw new ArgumentNullException(nameof(filePath));

            // The StreamWriter is created and disposed inside the retried action, so each attempt
            // reopens the file and truncates it.
            Retryer.DoWithRetries("Create StreamWriter", () =>
            {
                using (StreamWriter streamWriter = new StreamWriter(filePath))
                    this.Serialize(plate, streamWriter);
            });
        }

        /// <summary>
        /// Precondition: reader is not null. Any exception from parsing or signature checking
        /// yields InvalidPlateFile with a null plate. UnknownPlateFileVersion is returned with
        /// plate still set, before any update step runs.
        /// </summary>
        public MethodValidationResult Deserialize(TextReader reader, out Plate plate, bool updateProperties = true)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Plate));
                plate = (Plate)serializer.Deserialize(reader);

                // Verify signature
                plate.HasValidSignature = PlateSigner.VerifySignature(plate);
                // Cleared after reading so that only UpdateToLatestVersion decides whether the
                // plate needs saving.
                plate.NeedsToBeUpdated = false;
            }
            catch
            {
                plate = null;
                return MethodValidationResult.InvalidPlateFile;
            }

            // The argument object is read back after Publish, so CheckPlateSoftwareVersion holds
            // whatever the subscribers set while handling the event; with no subscriber it keeps
            // its default.
            CheckPlateSoftwareVersionArg version = new CheckPlateSoftwareVersionArg();
            var eventAggregator = UnityContainerSingleton.Instance.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<Events.CheckPlateSoftwareVersion>().Publish(version);

            // The plate file version is only expected to be present if the plate was created by the 'ProtocolTemplate' plugin.
            // For SonoLab generated plates, the SoftwareVersion won't be present unless the method has been saved at least once since the version number was added.
            // If the version is not present, it is considered invalid.
            if (version.CheckPlateSoftwareVersion && String.IsNullOrEmpty(plate.SoftwareVersion))
            {
                // Plates with signatures (formats lower than v4.0) are those considered regular/predefined plates, and do not have multipartsignatures.
                if (String.IsNullOrEmpty(plate.Signature) || (PlateSigner.TryGetVersionNumber(plate, out float plateVersion) && plateVersion < V4_VERSION))
                    return MethodValidationResult.UnknownPlateFileVersion;
            }

            // Set updated properties
            if (updateProperties)
            {
                // The upgrade comes before the column check, so a plate changed by that check is
                // signed a second time.
                this.UpdateToLatestVersion(plate);
                EnsureStripsHaveOneColumn(plate);
            }

            return MethodValidationResult.NoError;
        }

        public MethodValidationResult Deserialize(string plateText, out Plate plate, bool updateProperties = true)
        {
            // An empty string is rejected with the same ArgumentNullException as null.
            if (String.IsNullOrEmpty(plateText))
                throw new ArgumentNullException(nameof(plateText));

            using (StringReader reader = new StringReader(plateText))
                return this.Deserialize(reader, out plate, updateProperties);
        }

        public MethodValidationResult DeserializeFromPath(string filePath, out Plate plate, bool updateProperties = true)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // A missing file is reported as a result code, not an exception.
            if (!File.Exists(filePath))
            {
                plate = null;
                return MethodValidationResult.MissingPlateFile;
            }

            // Out parameters cannot be captured by a lambda, so the result and plate travel
            // through these locals. result starts as InvalidPlateFile for the case where the
            // retried action never assigns it.
            Plate innerPlate = null;
            var result = MethodValidationResult.InvalidPlateFile;
            Retryer.DoWithRetries("Create StreamReader", () =>
            {
                using (StreamReader reader = new StreamReader(filePath))
                    result = Deserialize(reader, out innerPlate, updateProperties);
            }, 5, 50, 1.8);
            plate = innerPlate;
            return result;
        }

        public Plate DeserializeFromXMLDoc(XmlDocument xmlDoc, bool updateVersion = true)
        {
            if (xmlDoc == null)
                throw new ArgumentNullException(nameof(xmlDoc));

            Plate plate;
            try
            {
                // Re-reads the document from its InnerXml text, so the serializer sees only the
                // XML markup, not the XmlDocument object.
                using (XmlReader m_xmlReader = XmlReader.Create(new StringReader(xmlDoc.InnerXml)))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Plate));
                    plate = (Plate)serializer.Deserialize(m_xmlReader);

                    // Verify signature
                    plate.HasValidSignature = PlateSigner.VerifySignature(plate);
                }
            }
            catch (Exception ex)
            {
                // Unlike Deserialize, this method throws on bad input and applies no
                // SoftwareVersion check.
                throw new SonoLabMethodValidationException(MethodValidationResult.InvalidPlateFile, ex);
            }

            if (updateVersion)
            {
                this.UpdateToLatestVersion(plate);
            }

            // Runs even when updateVersion is false, so the column fix and its re-signing always
            // apply here.
            EnsureStripsHaveOneColumn(plate);

            return plate;
        }

        private static void EnsureStripsHaveOneColumn(Plate plate)
        {
            // All plates must have one column on non-multiple column instruments
            if (!InstrumentConfiguration.HasMultipleColumns)
            {
                if (plate.NumberOfColumns != 1)
                {
                    _logger.Info(string.Format("Correcting plate definition from {0} columns to 1 column", plate.NumberOfColumns));
                    plate.NumberOfColumns = 1;

                    // Only re-signs a plate whose signature was valid, so an unsigned or tampered
                    // plate stays invalid after the change.
                    if (plate.HasValidSignature)
                    {
                        PlateSigner.Sign(plate);
                    }
                }
            }
        }

        /// <summary>
        /// Only a validly signed plate with a readable version goes through the upgrade chain. Each
        /// case falls through to the next with goto case, so a 1.0 plate runs every upgrade from
        /// V1toV2 through V7toV8. Versions 8.0 and 9.0 and any unlisted version match no case and
        /// keep dirty true. Only 10.0 clears it.
        /// </summary>
        private Plate UpdateToLatestVersion(Plate plate)
        {
            // Update max value properties
            MethodValidation.UpdateMaxValueProperties(plate);

            // Starts true so any plate that is not already at V10_VERSION is flagged for saving.
            bool dirty = true;
            if (plate.HasValidSignature && PlateSigner.TryGetVersionNumber(plate, out float version))
            {
                switch (version)
                {
                    case V1_VERSION:
                        // Upgrade from V1.0 to V2.0
                        UpgradeFromV1toV2(plate);
                        goto case V2_VERSION;

                    case V2_VERSION:
                        // Upgrade from V2.0 to V3.0
                        UpgradeFromV2toV3(plate);
                        goto case V3_VERSION;

                    case V3_VERSION:
                        UpgradeFromV3toV4(plate);
                        goto case V4_VERSION;

                    case V4_VERSION:
                        UpgradeFromV4toV5(plate);
                        goto case V5_VERSION;

                    case V5_VERSION:
                        UpgradeFromV5toV6(plate);
                        goto case V6_VERSION;

                    case V6_VERSION:
                        UpgradeFromV6toV7(plate);
                        goto case V7_VERSION;

                    case V7_VERSION:
                        UpgradeFromV7toV8(plate);
                        break;

                    case V10_VERSION:
                        dirty = false;
                        break;

                }
            }
            // Evaluated after the switch so missing usage limits mark even a 10.0 plate as needing
            // an update.
            bool isMissingProps = AssignDefaults(plate);
            dirty = dirty || isMissingProps;

            // Re-signing always happens for a valid plate, even when nothing changed, because the
            // upgrades and defaults may have altered signed properties.
            if (plate.HasValidSignature)
            {
                // Update signature
                // Only when the plate has a valid signature (it was probably modified externally otherwise)
                PlateSigner.Sign(plate);
                plate.NeedsToBeUpdated = dirty;
            }
            else
            {
                // A plate whose signature is not valid is always flagged, whatever its version.
                plate.NeedsToBeUpdated = true;
            }
            return plate;
        }

        // Rows became columns, columns became rows
        private void UpgradeFromV1toV2(Plate plate)
        {
            // Example: 8 columns and 12 rows become 12 columns and 8 rows. The row pitch becomes
            // the column pitch and the row pitch is cleared.
            int position = plate.NumberOfColumns;
            plate.NumberOfColumns = plate.NumberOfRows;
            plate.NumberOfRows = position;

            plate.ColumnPitch = plate.RowPitch;
            plate.RowPitch = null;
        }

        // Added support for custom A and B Center Offsets (these can only be modified in the plate file);
        // Defaults, don't need to update plate.
        private void UpgradeFromV2toV3(Plate plate)
        {
            // Nulling the four center offsets makes them fall back to defaults.
            plate.A_CenterOffset = null;
            plate.B_CenterOffset = null;
            plate.C_CenterOffset = null;
            plate.D_CenterOffset = null;
        }

        // Added support in plate serializer and file
        // for max dither limits, initially placed within
        // the Plate_* tags
        private void UpgradeFromV3toV4(Plate plate)
        {
        }

        // Fixing up max dither distances
        private void UpgradeFromV4toV5(Plate plate)
        {
            // Update maximum dither distances
            plate.Max_A_DitherDistance = AdjustMaxLimit(plate.Max_A_DitherDistance, MAX_MAXDITHER_A_TAGNAME);
            plate.Max_B_DitherDistance = AdjustMaxLimit(plate.Max_B_DitherDistance, MAX_MAXDITHER_B_TAGNAME);
            plate.Max_C_DitherDistance = AdjustMaxLimit(plate.Max_C_DitherDistance, MAX_MAXDITHER_C_TAGNAME);
        }

        private void UpgradeFromV5toV6(Plate plate)
        {
        }

        private void UpgradeFromV6toV7(Plate plate)
        {
        }

        private void UpgradeFromV7toV8(Plate plate)
        {
        }

        /// <summary>
        /// Replaces zero or negative usage limits with their tag defaults. Returns true if either
        /// one was replaced, which makes the plate dirty.
        /// </summary>
        private bool AssignDefaults(Plate plate)
        {
            bool rv = false;
            if (plate.MaxUsages <= 0)
            {
                plate.MaxUsages = Convert.ToInt32(TagLookup.Singleton.GetTag("Plate.MaxUsages").Default);
                rv = true;
            }
            if (plate.MaxUsagesPerPosition <= 0)
            {
                plate.MaxUsagesPerPosition = Convert.ToInt32(TagLookup.Singleton.GetTag("Plate.MaxUsagesPerPosition").Default);
                rv = true;
            }
            return rv;
        }

        // Adjusts the max maximum value to that of the current tag defintion
        // if it is zero; assumption is that it is an old p-file
        private float AdjustMaxLimit(float maxProp, string tagName)
        {
            // The tag's Max is converted before the zero check, so it is read even when the stored
            // value is kept.
            ITagInformation tag = TagLookup.Singleton.GetTag(tagName);
            float maxDither = Convert.ToSingle(tag.Max);
            // Example: a stored 0.0 with a validating tag whose Max is 5 becomes 5. A nonzero
            // stored value, or a tag with Validate false, is returned unchanged.
            if (tag.Validate && maxProp == 0.0F)
            {
                _logger.Info($"UpgradeFromV4toV5: Updating zero values on {tagName} to {maxDither}");
                maxProp = maxDither;
            }
            return maxProp;
        }
    }
}
