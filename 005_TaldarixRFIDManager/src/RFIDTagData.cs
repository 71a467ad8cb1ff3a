using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// The 80 data bytes of a consumable's tag, as read and written by the scanners (marshalled with PACKET_FUNCTIONS):
    /// serial number, lot number and part number (8 characters each), build date (MMddyyyy), company (16 characters),
    /// then the 32-byte SHA-256 crypto hash of the first 48 bytes followed by the tag ID (AbxProtocolUtils.PopulateTagCryptoHash).
    /// Text is single-byte, padded with zero bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class RFIDTagData
    {
        public const int TEXT_SIZE = 8;
        public const int COMPANY_SIZE = 16;
        public const int CRYPTO_HASH_SIZE = 32;
        private const string BUILD_DATE_FORMAT = "MMddyyyy";

        /// <summary>
        /// All zero bytes: the data of a tag that has never been programmed
        /// </summary>
        public static readonly RFIDTagData EMPTY_TAG = new RFIDTagData();

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TEXT_SIZE)] private byte[] _serialNumber = new byte[TEXT_SIZE];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TEXT_SIZE)] private byte[] _lotNumber = new byte[TEXT_SIZE];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TEXT_SIZE)] private byte[] _partNumber = new byte[TEXT_SIZE];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TEXT_SIZE)] private byte[] _buildDate = new byte[TEXT_SIZE];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = COMPANY_SIZE)] private byte[] _company = new byte[COMPANY_SIZE];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = CRYPTO_HASH_SIZE)] private byte[] _cryptoHash = new byte[CRYPTO_HASH_SIZE];

        public RFIDTagData()
        {
        }

        public RFIDTagData(IRFIDTag tag)
        {
            SerialNumber = tag.SerialNumber;
            LotNumber = tag.LotNumber;
            PartNumber = tag.PartNumber;
            BuildDate = tag.BuildDate;
            Company = tag.Company;
            CryptoHash = tag.CryptoHash;
        }

        public string SerialNumber { get => GetText(_serialNumber); set => _serialNumber = SetText(value, TEXT_SIZE); }
        public string LotNumber { get => GetText(_lotNumber); set => _lotNumber = SetText(value, TEXT_SIZE); }
        public string PartNumber { get => GetText(_partNumber); set => _partNumber = SetText(value, TEXT_SIZE); }
        public string Company { get => GetText(_company); set => _company = SetText(value, COMPANY_SIZE); }

        /// <summary>
        /// DateTime.MinValue when the tag holds no valid date
        /// </summary>
        public DateTime BuildDate
        {
            get => DateTime.TryParseExact(GetText(_buildDate), BUILD_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue;
            set => _buildDate = value == DateTime.MinValue ? new byte[TEXT_SIZE] : SetText(value.ToString(BUILD_DATE_FORMAT, CultureInfo.InvariantCulture), TEXT_SIZE);
        }

        /// <summary>
        /// Base64 of the 32 hash bytes
        /// </summary>
        public string CryptoHash
        {
            get => Convert.ToBase64String(_cryptoHash);
            set => _cryptoHash = SetBytes(string.IsNullOrEmpty(value) ? new byte[0] : Convert.FromBase64String(value), CRYPTO_HASH_SIZE);
        }

        private static string GetText(byte[] field) => Encoding.Latin1.GetString(field).TrimEnd('\0');

        private static byte[] SetText(string value, int size) => SetBytes(Encoding.Latin1.GetBytes(value ?? string.Empty), size);

        private static byte[] SetBytes(byte[] value, int size)
        {
            byte[] field = new byte[size];
            Array.Copy(value, field, Math.Min(value.Length, size));
            return field;
        }
    }
}
