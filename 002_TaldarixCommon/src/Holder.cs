/*
 * Abstract, XML-serializable base describing a holder and its consumable, with Parameter-tagged
 * properties, signatures, usage limits, scan levels and expiry. The XmlInclude lets XmlSerializer
 * handle Plate instances through a Holder-typed reference. Subclasses supply GetFloatValue and may
 * override RequiresHandheld.
 */
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using System;
using System.Xml.Serialization;

namespace Taldarix.Common
{
    [XmlInclude(typeof(Plate))]
    public abstract class Holder : IHolder
    {
        private string _name;

        [Parameter("Plate.PlateName")]
        public string Name 
        {
            get => _name;
            set
            {
                // Every assignment, including one made by XmlSerializer on load, goes through
                // SanitizeFileName, so reading Name back may not return the exact string assigned.
                _name = FileSystemHelpers.SanitizeFileName(value);                
            }
        }

        [Parameter("Plate.Version")]
        public string Version { get; set; }

        [Parameter("Plate.Creator")]
        public string Creator { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime EditDate { get; set; }

        [Parameter("Plate.MaxPIP")]
        public float MaxPIP { get; set; }

        [Parameter("Plate.MaxAIP")]
        public float MaxAIP { get; set; }

        [Parameter("Plate.HolderPartNumber")]
        public int HolderPartNumber { get; set; }

        [Parameter("Plate.HolderName")]
        public string HolderName { get; set; }

        [Parameter("Plate.ConsumablePartNumber")]
        public int ConsumablePartNumber { get; set; }

        [Parameter("Plate.ConsumableName")]
        public string ConsumableName { get; set; }

        public int Volume { get; set; }

        public string Vessel { get; set; }

        [Parameter("Plate.RFIDOffsetX")]
        public float RFIDOffsetX { get; set; }
        [Parameter("Plate.RFIDOffsetY")]
        public float RFIDOffsetY { get; set; }
        [Parameter("Plate.RFIDOffsetZ")]
        public float RFIDOffsetZ { get; set; }

        public bool RequiresIPValidation { get; set; }

        public RFIDType RFIDType { get; set; }

        public string Signature { get; set; }

        public string MultipartSignature { get; set; }

        public string MultipartSignature2 { get; set; }

        [Parameter("Plate.MaxUsages")]
        public int MaxUsages { get; set; }

        [Parameter("Plate.MaxUsagesPerPosition")]
        public int MaxUsagesPerPosition { get; set; }

        [Parameter("Plate.ExpirationDate")]
        public DateTime? ExpirationDate { get; set; }        

        public BarcodeScanLevel BarcodeScanLevel { get; set; }

        public RFIDScanLevel RFIDScanLevel { get; set; }

        public bool EnforceMaxPIP { get; set; }

        public bool EnforceMaxAIP { get; set; }

        /// <summary>
        /// Runtime-only state that is neither written to nor read from XML, so after
        /// deserialization it holds its default until code sets it.
        /// </summary>
        [XmlIgnore]
        public MethodValidationResult ValidationResult { get; set; }

        [XmlIgnore]
        public bool HasValidSignature { get; set; }

        /// <summary>
        /// These defaults run before XmlSerializer assigns stored values, so any value absent from
        /// the XML keeps them: position-level scanning, both limits enforced and usage limits of
        /// -1.
        /// </summary>
        public Holder()
        {
            BarcodeScanLevel = BarcodeScanLevel.Position;
            RFIDScanLevel = RFIDScanLevel.Position;

            EnforceMaxAIP = true;
            EnforceMaxPIP = true;

            MaxUsages = -1;
            MaxUsagesPerPosition = -1;
        }

        public bool IsExpired()
        {
            // Compares local calendar dates only, so an item whose expiration date is today
            // already counts as expired, while a null date never expires.
            return ExpirationDate.HasValue && ExpirationDate.Value.Date <= DateTime.Now.Date;
        }

        public virtual bool RequiresHandheld()
        {
            return false;
        }

        /// <summary>
        /// Each subclass maps a property name to a float value; the nullable return lets it answer
        /// with null.
        /// </summary>
        public abstract float? GetFloatValue(String propertyName);
    }
}
