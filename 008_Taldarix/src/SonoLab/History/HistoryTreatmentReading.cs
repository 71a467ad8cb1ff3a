/*
 * Holds one row of treatment history, either parsed from header and value arrays or built from
 * explicit values. The parsing constructor matches each wanted heading to its column index. Which
 * columns it reads depends on the Status text: completed treatments, scans and methods each read a
 * different subset. Each lookup helper falls back to a default and clears Valid when a heading is
 * missing or a value does not parse. Valid therefore reports whether every column the parser
 * looked at was found and parsed.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
  public class HistoryTreatmentReading : ITreatmentReading
  {
    private static readonly ILogger _logger = LoggerManager.GetLogger();

    public HistoryTreatmentReading(string[] colHeaders, string[] values)
    {
      // Headers and values are paired by index, so a length mismatch leaves the reading invalid
      // with no fields set.
      if (colHeaders.Length != values.Length)
      {
        Valid = false;
        _logger.Error(string.Format("Number of columns in treatment file header ({0}) does not match number of values ({1}).", colHeaders.Length, values.Length));
      }
      else
      {
        Valid = true;

        // Status is read first because its text decides which other columns are read. Any status
        // other than the three completed texts leaves every other property at its default, and
        // Valid can still stay true.
        TreatmentStatus = GetStringColumnValue("Status", colHeaders, values, string.Empty);

        // For whether treatment succeeded: if it did succeed, need all start and end parameters
        bool wasSuccessfulTreatment = string.Compare(TreatmentStatus, "Treatment Completed") == 0;
        bool wasSuccessfulScan = string.Compare(TreatmentStatus, "Scan Completed") == 0;
        bool wasSuccessfulMethod = string.Compare(TreatmentStatus, "Method Completed") == 0;

        // A completed method reads only the water temperatures and levels. Completed treatments
        // and scans also read the run details below, then Duration or Speed respectively. For
        // example, 'Scan Completed' sets ScanSpeed and leaves Duration at 0.
        if (wasSuccessfulTreatment || wasSuccessfulScan || wasSuccessfulMethod)
        {
          StartWaterTemperatureInC = GetFloatColumnValue("Start Water Temp", colHeaders, values);
          EndWaterTemperatureInC = GetFloatColumnValue("End Water Temp", colHeaders, values);
          StartWaterLevel = GetFloatColumnValue("Start Water Level", colHeaders, values);
          EndWaterLevel = GetFloatColumnValue("End Water Level", colHeaders, values);
        }
        if (wasSuccessfulTreatment || wasSuccessfulScan)
        {
          // A missing or unparsable time falls back to MinValue for the start and MaxValue for the
          // end.
          TreatmentStartTime = GetDateTimeColumnValue("Start Time", colHeaders, values, DateTime.MinValue);
          TreatmentEndTime = GetDateTimeColumnValue("End Time", colHeaders, values, DateTime.MaxValue);
          CurrentUser = GetStringColumnValue("User ID", colHeaders, values, string.Empty);
          SampleID = GetStringColumnValue("Sample ID", colHeaders, values, string.Empty);
          HolderBarcode = GetStringColumnValue("Consumable Barcode", colHeaders, values, string.Empty);
          HolderLocation = GetStringColumnValue("Plate Location", colHeaders, values, string.Empty);
          ProtocolName = GetStringColumnValue("Protocol Name", colHeaders, values, string.Empty);
          PlateOrRackDescription = GetStringColumnValue("Plate / Rack Description", colHeaders, values, string.Empty);
          PlateOrRackCategory = GetIntColumnValue("Plate Holder/Rack Cat#", colHeaders, values);
          CyclesPerBurst = GetIntColumnValue("Cycles per burst", colHeaders, values);
          ConsumablePartNumber = GetIntColumnValue("Consumable Part Number", colHeaders, values);
          ConsumableDescription = GetStringColumnValue("Consumable Description", colHeaders, values, string.Empty);
          ConsumableLotNumber = GetStringColumnValue("Consumable Lot #", colHeaders, values, string.Empty);
          RFID_SerialNumber = GetStringColumnValue("RFID Serial Number", colHeaders, values, string.Empty);
          RFID_LotNumber = GetStringColumnValue("RFID Lot Number", colHeaders, values, string.Empty);
          DutyFactor = GetFloatColumnValue("Duty Factor", colHeaders, values);
          PeakIncidentPower = GetFloatColumnValue("PIP", colHeaders, values);
          ErrorMessages = GetStringColumnValue("Message", colHeaders, values, string.Empty);
        }
        if (wasSuccessfulTreatment)
        {
          Duration = GetFloatColumnValue("Duration", colHeaders, values);
        }
        if (wasSuccessfulScan)
        {
          ScanSpeed = GetFloatColumnValue("Speed", colHeaders, values);
        }
      }
    }

    /// <summary>
    /// Builds a reading directly from values with no column checks. Valid ends true whatever the
    /// inputs, and the integer duration is stored in the float Duration.
    /// </summary>
    public HistoryTreatmentReading(DateTime startTime, DateTime endTime, string runBy, string sampleID, 
      string barcode, string plateLocation, string protocolName, string plateOrRackDescription, int plateOrRackCategory, 
      string consumableDescription, int consumablePartNumber, string consumableLotNumber,
      string rfidSerialNumber, string rfidLotNumber, float dutyFactor, float peakIncidentPower, int cyclesPerBurst, int treatmentDuration, float scanSpeed, 
      float startTemperature, float endTemperature, float startLevel, float endLevel, string status, string errors)
    {
      Valid = false;
      TreatmentStartTime = startTime;
      TreatmentEndTime = endTime;
      CurrentUser = runBy;
      SampleID = sampleID;
      HolderBarcode = barcode;
      HolderLocation = plateLocation;
      ProtocolName = protocolName;
      PlateOrRackDescription = plateOrRackDescription;
      PlateOrRackCategory = plateOrRackCategory;
      ConsumableDescription = consumableDescription;
      ConsumableLotNumber = consumableLotNumber;
      ConsumablePartNumber = consumablePartNumber;
      RFID_SerialNumber = rfidSerialNumber;
      RFID_LotNumber = rfidLotNumber;
      DutyFactor = dutyFactor;
      PeakIncidentPower = peakIncidentPower;
      CyclesPerBurst = cyclesPerBurst;
      Duration = treatmentDuration;
      ScanSpeed = scanSpeed;
      StartWaterTemperatureInC = startTemperature;
      EndWaterTemperatureInC = endTemperature;
      StartWaterLevel = startLevel;
      EndWaterLevel = endLevel;
      TreatmentStatus = status;
      ErrorMessages = errors;
      Valid = true;
    }

    /// <summary>
    /// Headings are trimmed, then compared with a culture-sensitive, case-sensitive comparison. So
    /// ' Duration' matches 'Duration' but 'duration' does not, and the first match wins. A missing
    /// heading is logged and clears Valid, and -1 tells the caller to use its default.
    /// </summary>
    private int IndexOfColumn(string headingSought, string[] colHeaders)
    {
      for (int n = 0; n < colHeaders.Length; n++)
      {
        string heading = colHeaders[n].Trim();
        if (string.Compare(headingSought, heading) == 0)
          return n;
      }
      _logger.Error(headingSought + " missing from Treatments header.");
      Valid = false;
      return -1;
    }

    /// <summary>
    /// Parses with the current culture. An unparsable value such as '12.5' clears Valid and returns
    /// defaultVal.
    /// </summary>
    internal int GetIntColumnValue(string headerSought, string[] colHeaders, string[] values, int defaultVal = 0)
    {
      int index = IndexOfColumn(headerSought, colHeaders);
      if (index == -1)
        return defaultVal;

      int ans;
      if (int.TryParse(values[index], out ans))
        return ans;

      Valid = false;
      return defaultVal;
    }

    /// <summary>
    /// Parses with the current culture, so the expected decimal separator follows that culture. A
    /// failure clears Valid and returns defaultVal, which is 0 unless the caller gives another.
    /// </summary>
    internal float GetFloatColumnValue(string headerSought, string[] colHeaders, string[] values, float defaultVal = 0f)
    {
      int index = IndexOfColumn(headerSought, colHeaders);
      if (index == -1)
        return defaultVal;

      float ans;
      if (float.TryParse(values[index], out ans))
        return ans;

      Valid = false;
      return defaultVal;
    }

    internal DateTime GetDateTimeColumnValue(string headerSought, string[] colHeaders, string[] values, DateTime defaultVal)
    {
      int index = IndexOfColumn(headerSought, colHeaders);
      if (index == -1)
        return defaultVal;

      DateTime dt;
      if (DateTime.TryParse(values[index], out dt))
        return dt;

      Valid = false;
      return defaultVal;
    }

    /// <summary>
    /// A column that is present is returned as it stands, even an empty value, without clearing
    /// Valid. Only a missing heading gives defaultVal and an invalid reading.
    /// </summary>
    internal string GetStringColumnValue(string headerSought, string[] colHeaders, string[] values, string defaultVal)
    {
      int index = IndexOfColumn(headerSought, colHeaders);
      if (index != -1)
        return values[index];

      Valid = false;
      return defaultVal;
    }

    /// <summary>
    /// Set by the constructors and cleared by any failed column lookup; no lookup sets it back to
    /// true.
    /// </summary>
    public bool Valid { get; protected set; }
    public DateTime TreatmentStartTime { get; protected set; }
    public DateTime TreatmentEndTime { get; protected set; }
    public string CurrentUser { get; protected set; }
    public string SampleID { get; protected set; }
    public string HolderBarcode { get; protected set; }
    public string HolderLocation { get; protected set; }
    public string ConsumableDescription { get; protected set; }
    public string ConsumableLotNumber { get; protected set; }
    public int ConsumablePartNumber { get; protected set; }
    public string ProtocolName { get; protected set; }
    public string RFID_SerialNumber { get; protected set; }
    public string RFID_LotNumber { get; protected set; }
    public float DutyFactor { get; protected set; }
    public float PeakIncidentPower { get; protected set; }
    public int CyclesPerBurst { get; protected set; }
    public float ScanSpeed { get; protected set; }
    public float Duration { get; protected set; }
    public string PlateOrRackDescription { get; protected set; }
    public int PlateOrRackCategory { get; protected set; }
    public float StartWaterTemperatureInC { get; protected set; }
    public float EndWaterTemperatureInC { get; protected set; }
    public float StartWaterLevel { get; protected set; }
    public float EndWaterLevel { get; protected set; }
    public string TreatmentStatus { get; protected set; }
    public string ErrorMessages { get; protected set; }
  }
}
