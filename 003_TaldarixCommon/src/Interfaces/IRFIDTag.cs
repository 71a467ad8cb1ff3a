/*
 * Describes an RFID tag through settable identity, serial, part and lot, build date, company and
 * hash fields, with checks for programming, data validity, part number and expiry.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    public interface IRFIDTag
    {
        string TagID { get; set; }
        string SerialNumber { get; set; }
        string PartNumber { get; set; }
        string LotNumber { get; set; }
        DateTime BuildDate { get; set; }
        string Company { get; set; }
        string CryptoHash { get; set; }

        bool IsProgrammed();
        bool IsDataValid();
        /// <summary>
        /// The expected part number is passed as an int, while PartNumber is held as a string.
        /// </summary>
        bool IsPartNumberValid(int partNumber);
        bool IsPlateExpired();
    }
}
