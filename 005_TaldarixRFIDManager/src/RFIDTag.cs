using System;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// A consumable's tag as read by the built-in or the handheld RFID scanner
    /// </summary>
    public class RFIDTag : IRFIDTag
    {
        public RFIDTag()
        {
        }

        public RFIDTag(RFIDTagData data)
        {
            SerialNumber = data.SerialNumber;
            PartNumber = data.PartNumber;
            LotNumber = data.LotNumber;
            BuildDate = data.BuildDate;
            Company = data.Company;
            CryptoHash = data.CryptoHash;
        }

        public string TagID { get; set; }
        public string SerialNumber { get; set; }
        public string PartNumber { get; set; }
        public string LotNumber { get; set; }
        public DateTime BuildDate { get; set; } = DateTime.MinValue;
        public string Company { get; set; }
        public string CryptoHash { get; set; }

        /// <summary>
        /// A tag that was never programmed (or was erased, see RFIDTagData.EMPTY_TAG) holds no build date
        /// </summary>
        public bool IsProgrammed()
        {
            return BuildDate != DateTime.MinValue;
        }

        /// <summary>
        /// The crypto hash on the tag is the one computed from the tag's data and its ID
        /// </summary>
        public virtual bool IsDataValid()
        {
            try
            {
                byte[] expected = AbxProtocolUtils.PopulateTagChecksum(new RFIDTagData(this), TagID);
                return expected.Skip(expected.Length - RFIDTagData.CRYPTO_HASH_SIZE).SequenceEqual(Convert.FromBase64String(CryptoHash));
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentNullException)
            {
                return false;
            }
        }

        public virtual bool IsPartNumberValid(int partNumber)
        {
            return int.TryParse(PartNumber?.Trim(), out int tagPartNumber) && tagPartNumber == partNumber;
        }

        public virtual bool IsPlateExpired()
        {
            return InstrumentConfiguration.Consumable_IsExpirationPeriodSupported
                && BuildDate.Add(InstrumentConfiguration.Consumable_ExpirationPeriod) < DateTime.Now;
        }

        public override string ToString()
        {
            return $"TagID={TagID}, Serial#={SerialNumber}, Part#={PartNumber}, Lot#={LotNumber}, BuildDate={BuildDate.ToShortDateString()}, Company={Company}, CryptoHash={CryptoHash}";
        }
    }
}
