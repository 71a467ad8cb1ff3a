/*
 * Defines one enum whose members pair a short uppercase mnemonic with an explicit integer code.
 * Each member also carries two System.ComponentModel attributes: a Description with a longer
 * PascalCase label, and a Category with a type-like keyword such as "string", "uint", "float",
 * "bool" or "task". Other code can reach an entry by three separate keys: the member name through
 * ToString or Enum.Parse, the integer through a cast, and the two labels through reflection on the
 * member's field. Codes are written out rather than implied, and the source order does not follow
 * them. The number alone identifies an entry, so members can be moved, grouped or inserted without
 * changing any existing code.
 */
namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The enum's underlying type is the default int, so a cast from any int succeeds, even for a
    /// code no member declares. For example, Enum.IsDefined(typeof(Acoustic230Commands), 400) is
    /// false, and (Acoustic230Commands)400 prints as "400". The declared codes run from 0 (DIG) to
    /// 397 (LSOC). If two members were ever given the same number, ToString on that value could
    /// return either name, so a new entry needs a number not already taken below.
    /// </summary>
    public enum Acoustic230Commands
    {
        /// <summary>
        /// Code 0 is also default(Acoustic230Commands). An uninitialized field reads as DIG, and so
        /// does the out value of an Enum.TryParse that fails. Any caller that uses 0 to mean "no
        /// command" would therefore collide with this entry.
        /// </summary>
        [System.ComponentModel.Description("ParamsDigest")]
        [System.ComponentModel.Category("string")]
        DIG = 0,

        /// <summary>
        /// Attributes are read per field. typeof(Acoustic230Commands).GetField(nameof(REV))
        /// followed by GetCustomAttribute&lt;DescriptionAttribute&gt;() yields "SccsRevision",
        /// while REV.ToString() still yields "REV". The name and the Description are independent
        /// strings, and renaming one leaves the other as it was.
        /// </summary>
        [System.ComponentModel.Description("SccsRevision")]
        [System.ComponentModel.Category("string")]
        REV = 1,

        /// <summary>
        /// The three MHWFWI entries take the consecutive codes 270, 271 and 272. An index i from 0
        /// to 2 therefore maps to (int)MHWFWI0 + i, but only while these numbers stay consecutive.
        /// </summary>
        [System.ComponentModel.Description("MiscHardwareFirmwareInfo0")]
        [System.ComponentModel.Category("string")]
        MHWFWI0 = 270,

        [System.ComponentModel.Description("MiscHardwareFirmwareInfo1")]
        [System.ComponentModel.Category("string")]
        MHWFWI1 = 271,

        [System.ComponentModel.Description("MiscHardwareFirmwareInfo2")]
        [System.ComponentModel.Category("string")]
        MHWFWI2 = 272,

        /// <summary>
        /// LSOC is declared near the top, yet its code, 397, is the largest in the enum.
        /// Enum.GetValues sorts by numeric value, so it lists LSOC last. It also lists RTC (2)
        /// ahead of MHWFWI0 (270), although the source declares them in the opposite order.
        /// </summary>
        [System.ComponentModel.Description("LowSpeedOscillatorConfig")]
        [System.ComponentModel.Category("uint")]
        LSOC = 397,

        /// <summary>
        /// Switches and dictionaries keyed on this enum compare numeric codes, so moving RTC within
        /// the file changes nothing at runtime. Changing the 2 does matter: any stored or received
        /// code 2 would then resolve to another name, or to none.
        /// </summary>
        [System.ComponentModel.Description("RealTimeClock")]
        [System.ComponentModel.Category("string")]
        RTC = 2,


        /// <summary>
        /// IP, IP1 and IP2 are unrelated entries with codes 3, 166 and 169, and their names differ
        /// only by a trailing digit. Enum.Parse matches whole names, so "IP" never resolves to IP1.
        /// A string that loses its digit by mistake still parses, but to a different entry.
        /// </summary>
        [System.ComponentModel.Description("InvalidatePersistence")]
        [System.ComponentModel.Category("uint")]
        IP = 3,

        /// <summary>
        /// "ulong" here is only the text of the Category. The member's own value is the int 4, and
        /// nothing in the enum holds a 64-bit quantity.
        /// </summary>
        [System.ComponentModel.Description("DebugModulesLevels")]
        [System.ComponentModel.Category("ulong")]
        DML = 4,

        /// <summary>
        /// DMK sits beside DML in the source, but its code is 177 against DML's 4. A range check
        /// such as code &gt;= 4 &amp;&amp; code &lt;= 177 would take in many unrelated entries, so
        /// placement in the file does not imply adjacent codes.
        /// </summary>
        [System.ComponentModel.Description("DebugMarkersOutput")]
        [System.ComponentModel.Category("uint")]
        DMK = 177,

        /// <summary>
        /// Every Category string in this enum is lowercase and spelled like a C# keyword alias,
        /// except "task", which names no type. An ordinary == comparison against these strings is
        /// case-sensitive, so "String" would not match "string".
        /// </summary>
        [System.ComponentModel.Description("LastResetDateTime")]
        [System.ComponentModel.Category("string")]
        LRDT = 5,

        /// <summary>
        /// Enum.Parse(typeof(Acoustic230Commands), "LRCC") returns the member with code 6.
        /// Enum.Parse also accepts the numeric text "6" and returns the same member. Parsing alone
        /// therefore cannot tell whether the input was a mnemonic or a number.
        /// </summary>
        [System.ComponentModel.Description("LastResetCauseCode")]
        [System.ComponentModel.Category("uint")]
        LRCC = 6,

        /// <summary>
        /// LRFEI (195) and LRFRI (196) follow LRCC (6) in the source but are numbered far from it.
        /// The LastReset prefix in their Descriptions is the only link between them that this enum
        /// records.
        /// </summary>
        [System.ComponentModel.Description("LastResetFatalErrorInfo")]
        [System.ComponentModel.Category("string")]
        LRFEI = 195,

        [System.ComponentModel.Description("LastResetFaultRegsInfo")]
        [System.ComponentModel.Category("string")]
        LRFRI = 196,

        /// <summary>
        /// The four ITN entries hold the consecutive codes 304 to 307, yet their Categories are
        /// uint, int, float and bool in that order. Any logic that reads the Category per member
        /// treats each of them differently, even though they sit together.
        /// </summary>
        [System.ComponentModel.Description("InterruptionCode")]
        [System.ComponentModel.Category("uint")]
        ITNCOD = 304,

        [System.ComponentModel.Description("InterruptionTreatmentCid")]
        [System.ComponentModel.Category("int")]
        ITNCID = 305,

        [System.ComponentModel.Description("InterruptionTreatmentRemainingTime")]
        [System.ComponentModel.Category("float")]
        ITNTIM = 306,

        [System.ComponentModel.Description("InterruptionClear")]
        [System.ComponentModel.Category("bool")]
        ITNCLR = 307,

        /// <summary>
        /// UPTIM is 303, one below ITNCOD's 304, although it is declared after the whole ITN block.
        /// Enum.GetValues therefore yields UPTIM before ITNCOD.
        /// </summary>
        [System.ComponentModel.Description("UpTimeSeconds")]
        [System.ComponentModel.Category("uint")]
        UPTIM = 303,

        /// <summary>
        /// Format "D" returns the numeric code as text: SR.ToString("D") is "7", while
        /// SR.ToString() is "SR". The choice of format decides whether a mnemonic or a number
        /// leaves the process.
        /// </summary>
        [System.ComponentModel.Description("SystemReset")]
        [System.ComponentModel.Category("bool")]
        SR = 7,

        /// <summary>
        /// RR (132) and SR (7) are separate entries with different Categories, "uint" and "bool".
        /// The enum links them only by placement.
        /// </summary>
        [System.ComponentModel.Description("ResetRequest")]
        [System.ComponentModel.Category("uint")]
        RR = 132,

        /// <summary>
        /// CC's Category is "int" while most neighbours say "uint". The spelling of the Category
        /// string is the only thing in the enum that distinguishes signed from unsigned labelling.
        /// </summary>
        [System.ComponentModel.Description("ConnectionClose")]
        [System.ComponentModel.Category("int")]
        CC = 8,

        [System.ComponentModel.Description("ConnectionOpenList")]
        [System.ComponentModel.Category("string")]
        COL = 9,

        [System.ComponentModel.Description("ClientExclusive")]
        [System.ComponentModel.Category("uint")]
        CE = 247,

        [System.ComponentModel.Description("ErrorsCommand")]
        [System.ComponentModel.Category("uint")]
        EC = 192,

        [System.ComponentModel.Description("FreeRtosTaskInfo")]
        [System.ComponentModel.Category("string")]
        FRTI = 308,

        /// <summary>
        /// ERPSCI and ERPSCII differ only by a trailing I, and their codes are 367 and 368.
        /// Enum.Parse requires a whole-name match, so one never resolves to the other, with or
        /// without ignoreCase. The extra letter is the entire difference between the two keys.
        /// </summary>
        [System.ComponentModel.Description("EnetRxPoolStatsCollectInterval")]
        [System.ComponentModel.Category("uint")]
        ERPSCI = 367,

        [System.ComponentModel.Description("EnetRxPoolStatsCollectIntervalInit")]
        [System.ComponentModel.Category("uint")]
        ERPSCII = 368,

        [System.ComponentModel.Description("EnetRxPoolStats")]
        [System.ComponentModel.Category("string")]
        ERPS = 369,

        /// <summary>
        /// ITM and UTR have the consecutive codes 315 and 316 but different Categories, "bool" and
        /// "ulong". A table indexed by code that assumes neighbouring codes share a Category would
        /// mislabel one of them.
        /// </summary>
        [System.ComponentModel.Description("InTestMode")]
        [System.ComponentModel.Category("bool")]
        ITM = 315,

        [System.ComponentModel.Description("UartsTestsResults")]
        [System.ComponentModel.Category("ulong")]
        UTR = 316,

        [System.ComponentModel.Description("HardwareStep")]
        [System.ComponentModel.Category("int")]
        HS = 194,

        [System.ComponentModel.Description("BathTemperatureSensor")]
        [System.ComponentModel.Category("uint")]
        BTS = 220,

        [System.ComponentModel.Description("ThrmCtrlController")]
        [System.ComponentModel.Category("uint")]
        TCC = 200,

        [System.ComponentModel.Description("SignalFunctionExpansionSpare1")]
        [System.ComponentModel.Category("uint")]
        SFES1 = 343,

        /// <summary>
        /// WSPD, WSPC and WSCM take 213, 214 and 215 in declaration order. This is one of the
        /// stretches where source order and numeric order agree.
        /// </summary>
        [System.ComponentModel.Description("WaterSystemPumpDegas")]
        [System.ComponentModel.Category("uint")]
        WSPD = 213,

        [System.ComponentModel.Description("WaterSystemPumpCirc")]
        [System.ComponentModel.Category("uint")]
        WSPC = 214,

        [System.ComponentModel.Description("WaterSystemCtrlMethod")]
        [System.ComponentModel.Category("uint")]
        WSCM = 215,

        /// <summary>
        /// DPSS1/DPSS2 (231/232) and APSS1/APSS2 (239/240) each put the pump-2 entry at the pump-1
        /// code plus one. That +1 rule does not hold for every pump pair in this enum; see PSS1 and
        /// PSS2 further down.
        /// </summary>
        [System.ComponentModel.Description("SpeedSetpointDefaultPump1")]
        [System.ComponentModel.Category("float")]
        DPSS1 = 231,

        [System.ComponentModel.Description("SpeedSetpointDefaultPump2")]
        [System.ComponentModel.Category("float")]
        DPSS2 = 232,

        [System.ComponentModel.Description("AuxSpeedSetpointPump1")]
        [System.ComponentModel.Category("float")]
        APSS1 = 239,

        [System.ComponentModel.Description("AuxSpeedSetpointPump2")]
        [System.ComponentModel.Category("float")]
        APSS2 = 240,

        /// <summary>
        /// ENMAC opens a run of consecutive codes from 50 to 55, together with the five IP entries
        /// that follow. It is the only one in that run labelled "ulong"; the others are "bool" or
        /// "uint".
        /// </summary>
        [System.ComponentModel.Description("EnetMacAddr")]
        [System.ComponentModel.Category("ulong")]
        ENMAC = 50,

        [System.ComponentModel.Description("IpUseDhcp")]
        [System.ComponentModel.Category("bool")]
        IPDHCP = 51,

        [System.ComponentModel.Description("IpAddress")]
        [System.ComponentModel.Category("uint")]
        IPADR = 52,

        [System.ComponentModel.Description("IpNetMask")]
        [System.ComponentModel.Category("uint")]
        IPMSK = 53,

        [System.ComponentModel.Description("IpGateway")]
        [System.ComponentModel.Category("uint")]
        IPGTW = 54,

        [System.ComponentModel.Description("IpPortRmtCtl")]
        [System.ComponentModel.Category("uint")]
        IPPRC = 55,

        /// <summary>
        /// IPPNL is declared with the 50-to-55 run but takes 212. Iterating codes 50 through 55
        /// therefore collects every other entry of this group but not this one.
        /// </summary>
        [System.ComponentModel.Description("IpPortNetloader")]
        [System.ComponentModel.Category("uint")]
        IPPNL = 212,


        /// <summary>
        /// QCEN is 259, and the coefficients follow as QCCn = 260 + n. For example, QCC2 = 260 + 2
        /// = 262. QCEN is labelled "bool" and the three coefficients "float".
        /// </summary>
        [System.ComponentModel.Description("QuadraticCalEnabled")]
        [System.ComponentModel.Category("bool")]
        QCEN = 259,

        [System.ComponentModel.Description("QuadraticCalCoefficient0")]
        [System.ComponentModel.Category("float")]
        QCC0 = 260,

        [System.ComponentModel.Description("QuadraticCalCoefficient1")]
        [System.ComponentModel.Category("float")]
        QCC1 = 261,

        [System.ComponentModel.Description("QuadraticCalCoefficient2")]
        [System.ComponentModel.Category("float")]
        QCC2 = 262,


        /// <summary>
        /// VDSG through AE hold the consecutive codes 10 to 16 in source order. CALF is declared
        /// inside this group but numbered 299, so a loop over 10 to 16 misses it.
        /// </summary>
        [System.ComponentModel.Description("VoltageDacScalingGain")]
        [System.ComponentModel.Category("float")]
        VDSG = 10,

        [System.ComponentModel.Description("VoltageDacScalingOffset")]
        [System.ComponentModel.Category("float")]
        VDSO = 11,

        [System.ComponentModel.Description("IntensityScalingGain")]
        [System.ComponentModel.Category("float")]
        ISG = 12,

        [System.ComponentModel.Description("IntensityScalingOffset")]
        [System.ComponentModel.Category("float")]
        ISO = 13,

        [System.ComponentModel.Description("TransducerImpedance")]
        [System.ComponentModel.Category("float")]
        TXI = 14,

        [System.ComponentModel.Description("CalibrationImpedance")]
        [System.ComponentModel.Category("float")]
        CALI = 15,

        /// <summary>
        /// CALF's 299 sits between RBR (300) and the 290s entries in numeric order. Enum.GetValues
        /// places it there, not beside CALI (15).
        /// </summary>
        [System.ComponentModel.Description("CalibrationFrequency")]
        [System.ComponentModel.Category("float")]
        CALF = 299,

        [System.ComponentModel.Description("AcousticEfficiency")]
        [System.ComponentModel.Category("float")]
        AE = 16,

        [System.ComponentModel.Description("PreTreatmentVadjSetTries")]
        [System.ComponentModel.Category("uint")]
        PTVST = 284,

        [System.ComponentModel.Description("VadjPwrMeasErrAbortsTreatment")]
        [System.ComponentModel.Category("bool")]
        VPMEA = 347,

        /// <summary>
        /// The six RFWE...C entries end in S, F or N and split into Ignore/Clear pairs: S is
        /// 248/249, F is 250/251 and N is 265/266. Within each pair the Clear code is the Ignore
        /// code plus one. A single wrong final letter still names a valid member.
        /// </summary>
        [System.ComponentModel.Description("RfWatchdogTripsIgnoreCountSlow")]
        [System.ComponentModel.Category("uint")]
        RFWEICS = 248,

        [System.ComponentModel.Description("RfWatchdogTripsClearBurstCountSlow")]
        [System.ComponentModel.Category("uint")]
        RFWECCS = 249,

        [System.ComponentModel.Description("RfWatchdogTripsIgnoreCountFast")]
        [System.ComponentModel.Category("uint")]
        RFWEICF = 250,

        [System.ComponentModel.Description("RfWatchdogTripsClearBurstCountFast")]
        [System.ComponentModel.Category("uint")]
        RFWECCF = 251,

        [System.ComponentModel.Description("RfWatchdogTripsIgnoreCountNone")]
        [System.ComponentModel.Category("uint")]
        RFWEICN = 265,

        [System.ComponentModel.Description("RfWatchdogTripsClearBurstCountNone")]
        [System.ComponentModel.Category("uint")]
        RFWECCN = 266,

        /// <summary>
        /// RFWEALB (309) and RFWEALA (310) are adjacent codes with different Categories, "uint" and
        /// "float". Their names differ only in the second-to-last letter.
        /// </summary>
        [System.ComponentModel.Description("RfWatchdogTripsAllLimitBase")]
        [System.ComponentModel.Category("uint")]
        RFWEALB = 309,

        [System.ComponentModel.Description("RfWatchdogTripsAllLimitAddPerSecDur")]
        [System.ComponentModel.Category("float")]
        RFWEALA = 310,


        /// <summary>
        /// CF through DUR take the consecutive codes 17 to 21 in source order, and all but CPB
        /// ("int") are labelled "float". DB, declared right after, jumps to 44.
        /// </summary>
        [System.ComponentModel.Description("AcousticFrequency")]
        [System.ComponentModel.Category("float")]
        CF = 17,

        [System.ComponentModel.Description("PeakIncidentPower")]
        [System.ComponentModel.Category("float")]
        PIP = 18,

        [System.ComponentModel.Description("DutyFactor")]
        [System.ComponentModel.Category("float")]
        DF = 19,

        [System.ComponentModel.Description("CyclesPerBurst")]
        [System.ComponentModel.Category("int")]
        CPB = 20,

        [System.ComponentModel.Description("AcousticTreatmentDuration")]
        [System.ComponentModel.Category("float")]
        DUR = 21,

        [System.ComponentModel.Description("UseDynamicBraking")]
        [System.ComponentModel.Category("bool")]
        DB = 44,

        [System.ComponentModel.Description("BurstSyncMeasurementDelay")]
        [System.ComponentModel.Category("int")]
        BSMD = 179,

        [System.ComponentModel.Description("UseExternalGate")]
        [System.ComponentModel.Category("bool")]
        GATE = 126,

        [System.ComponentModel.Description("DoNotDropVadjAtTreatmentEnd")]
        [System.ComponentModel.Category("bool")]
        DND = 145,

        [System.ComponentModel.Description("DoNotSendToVadjDacIfSame")]
        [System.ComponentModel.Category("bool")]
        DNS = 285,

        [System.ComponentModel.Description("VadjRawValueOverride")]
        [System.ComponentModel.Category("int")]
        VARO = 158,

        /// <summary>
        /// FHE and FHP are 216 and 217, but FHMS is 223 and FHUT is 275. The four frequency-hopping
        /// entries share a prefix, not a numeric range.
        /// </summary>
        [System.ComponentModel.Description("FreqHoppingExcursion")]
        [System.ComponentModel.Category("float")]
        FHE = 216,

        [System.ComponentModel.Description("FreqHoppingPeriod")]
        [System.ComponentModel.Category("float")]
        FHP = 217,

        [System.ComponentModel.Description("FreqHoppingMultiStepped")]
        [System.ComponentModel.Category("bool")]
        FHMS = 223,

        [System.ComponentModel.Description("FreqHoppingUniformTimes")]
        [System.ComponentModel.Category("bool")]
        FHUT = 275,

        [System.ComponentModel.Description("StartRampupTimeDF")]
        [System.ComponentModel.Category("float")]
        SRTD = 268,

        [System.ComponentModel.Description("StartRampupTimePIP")]
        [System.ComponentModel.Category("float")]
        SRTP = 269,

        [System.ComponentModel.Description("EngCfgFastCaptLogRfPwrISqrMeas")]
        [System.ComponentModel.Category("uint")]
        ECFCLM = 298,

        [System.ComponentModel.Description("EngCfgFastCaptLogRfPwrISqrSize")]
        [System.ComponentModel.Category("uint")]
        ECFCLS = 317,

        /// <summary>
        /// RT is one of the entries whose Category is "task", as is CWL further down. Code that
        /// picks a value type from the Category finds no C# type named by this string and needs a
        /// separate branch for it.
        /// </summary>
        [System.ComponentModel.Description("RunTreatment")]
        [System.ComponentModel.Category("task")]
        RT = 22,

        [System.ComponentModel.Description("ActualAcousticFrequency")]
        [System.ComponentModel.Category("float")]
        ACF = 227,

        [System.ComponentModel.Description("ActualDutyFactor")]
        [System.ComponentModel.Category("float")]
        ADF = 273,

        [System.ComponentModel.Description("ActualRawVadjLastSentToDac")]
        [System.ComponentModel.Category("uint")]
        ARVADJ = 263,

        /// <summary>
        /// RTCID and RTFLG (210, 183) line up with CWLCID and CWLFLG (211, 184). In each case the
        /// CWL code is the RT code plus one.
        /// </summary>
        [System.ComponentModel.Description("RunTreatmentCid")]
        [System.ComponentModel.Category("uint")]
        RTCID = 210,

        [System.ComponentModel.Description("RunTreatmentFlags")]
        [System.ComponentModel.Category("uint")]
        RTFLG = 183,

        /// <summary>
        /// TPP's 23 directly follows RT's 22, while RTCID, RTFLG and the other RT-related entries
        /// declared between them sit elsewhere in the numbering.
        /// </summary>
        [System.ComponentModel.Description("TreatmentProgressPct")]
        [System.ComponentModel.Category("uint")]
        TPP = 23,

        [System.ComponentModel.Description("TmtVadjInitExpectedVadj")]
        [System.ComponentModel.Category("float")]
        VAIEVA = 312,

        [System.ComponentModel.Description("TmtVadjInitMeasuredVadj")]
        [System.ComponentModel.Category("float")]
        VAIMVA = 313,

        [System.ComponentModel.Description("TmtVadjInitVoltMonLmtErrsMsk")]
        [System.ComponentModel.Category("uint")]
        VAIVMLE = 314,

        /// <summary>
        /// The DuringTreatment counters are RFWEDTS 252, RFWEDTF 253 and RFWEDTN 267, with the list
        /// entry RFWEDTL at 254. The N variant is the odd one out here, just as it is among the
        /// 265/266 entries.
        /// </summary>
        [System.ComponentModel.Description("RfWatchdogTripsDuringTreatmentSlow")]
        [System.ComponentModel.Category("uint")]
        RFWEDTS = 252,

        [System.ComponentModel.Description("RfWatchdogTripsDuringTreatmentFast")]
        [System.ComponentModel.Category("uint")]
        RFWEDTF = 253,

        [System.ComponentModel.Description("RfWatchdogTripsDuringTreatmentNone")]
        [System.ComponentModel.Category("uint")]
        RFWEDTN = 267,

        [System.ComponentModel.Description("RfWatchdogTripsDuringTreatmentList")]
        [System.ComponentModel.Category("string")]
        RFWEDTL = 254,

        [System.ComponentModel.Description("UnusedVadjForcedDropTimeout")]
        [System.ComponentModel.Category("uint")]
        UVFDT = 340,


        /// <summary>
        /// LMO (137) and CWL (138) are adjacent numbers, although the source declares ten entries
        /// between them.
        /// </summary>
        [System.ComponentModel.Description("WaterLevelMonitorOn")]
        [System.ComponentModel.Category("bool")]
        LMO = 137,

        [System.ComponentModel.Description("WaterLevelControlMode")]
        [System.ComponentModel.Category("uint")]
        LCM = 97,

        /// <summary>
        /// LCS is declared after LCM but numbered lower, 96 against 97. Enum.GetValues therefore
        /// yields LCS first.
        /// </summary>
        [System.ComponentModel.Description("WaterLevelSetpoint")]
        [System.ComponentModel.Category("float")]
        LCS = 96,

        [System.ComponentModel.Description("WaterLevelDeviationMax")]
        [System.ComponentModel.Category("float")]
        LDM = 121,

        [System.ComponentModel.Description("WaterLevelTargetOffsetFilling")]
        [System.ComponentModel.Category("float")]
        LTOF = 156,

        [System.ComponentModel.Description("WaterLevelTargetOffsetEmptying")]
        [System.ComponentModel.Category("float")]
        LTOE = 157,

        [System.ComponentModel.Description("WaterLevelDrainEvacLevelThreshold")]
        [System.ComponentModel.Category("float")]
        LDELT = 224,

        [System.ComponentModel.Description("WaterLevelDrainEvacEvacuationTime")]
        [System.ComponentModel.Category("uint")]
        LDEET = 225,

        [System.ComponentModel.Description("WaterLevelSpeedLevelingPumpBoard")]
        [System.ComponentModel.Category("float")]
        LSLPB = 229,

        [System.ComponentModel.Description("WaterLevelSpeedLevelingSlowBoard")]
        [System.ComponentModel.Category("float")]
        LSLSB = 242,

        [System.ComponentModel.Description("WaterLevelCloseLevelingSlowBoard")]
        [System.ComponentModel.Category("float")]
        LCLSB = 243,

        /// <summary>
        /// CWL is labelled "task", like RT. Its companions CWLCID and CWLFLG are plain "uint"
        /// entries with their own codes.
        /// </summary>
        [System.ComponentModel.Description("ControlWaterLevel")]
        [System.ComponentModel.Category("task")]
        CWL = 138,

        /// <summary>
        /// CWLCID is 211, next to RTCID's 210. A code comparison written for one of them off by one
        /// would land on the other.
        /// </summary>
        [System.ComponentModel.Description("ControlWaterLevelCid")]
        [System.ComponentModel.Category("uint")]
        CWLCID = 211,

        [System.ComponentModel.Description("ControlWaterLevelFlags")]
        [System.ComponentModel.Category("uint")]
        CWLFLG = 184,



        /// <summary>
        /// IDN's Description is "ChillerIDN", while its code 46 sits between SU (45), SN (47) and
        /// SVB (48). Those neighbours are declared hundreds of lines below it.
        /// </summary>
        [System.ComponentModel.Description("ChillerIDN")]
        [System.ComponentModel.Category("string")]
        IDN = 46,

        [System.ComponentModel.Description("IsHomed")]
        [System.ComponentModel.Category("bool")]
        HOM = 26,

        /// <summary>
        /// PS1 and PS2 are 27 and 28, so the +1 pump rule holds here.
        /// </summary>
        [System.ComponentModel.Description("SpeedPump1")]
        [System.ComponentModel.Category("float")]
        PS1 = 27,

        [System.ComponentModel.Description("SpeedPump2")]
        [System.ComponentModel.Category("float")]
        PS2 = 28,

        /// <summary>
        /// The six voltage readings take the consecutive codes 29 to 34 in the order P48V, P24V,
        /// P12V, P5V, N5V, N12V. The error limits further down follow the same order.
        /// </summary>
        [System.ComponentModel.Description("VoltageMonitor_p48V")]
        [System.ComponentModel.Category("float")]
        P48V = 29,

        [System.ComponentModel.Description("VoltageMonitor_p24V")]
        [System.ComponentModel.Category("float")]
        P24V = 30,

        [System.ComponentModel.Description("VoltageMonitor_p12V")]
        [System.ComponentModel.Category("float")]
        P12V = 31,

        [System.ComponentModel.Description("VoltageMonitor_p5V")]
        [System.ComponentModel.Category("float")]
        P5V = 32,

        [System.ComponentModel.Description("VoltageMonitor_n5V")]
        [System.ComponentModel.Category("float")]
        N5V = 33,

        [System.ComponentModel.Description("VoltageMonitor_n12V")]
        [System.ComponentModel.Category("float")]
        N12V = 34,

        [System.ComponentModel.Description("VoltageMonitorLimitErrorsMask")]
        [System.ComponentModel.Category("uint")]
        VMLERR = 311,

        [System.ComponentModel.Description("BatteryVoltage")]
        [System.ComponentModel.Category("float")]
        VBAT = 35,

        [System.ComponentModel.Description("McuTemperature")]
        [System.ComponentModel.Category("float")]
        TSEN = 36,

        [System.ComponentModel.Description("VRefPinVoltage")]
        [System.ComponentModel.Category("float")]
        VREF = 182,

        /// <summary>
        /// HLNR and HLNRS are 394 and 395. Their error settings are HLRDP 392, HLRCB 393 and HLRDPL
        /// 396, so the whole HseLse group spans 392 to 396 without being declared together.
        /// </summary>
        [System.ComponentModel.Description("HseLseNormRatio")]
        [System.ComponentModel.Category("float")]
        HLNR = 394,

        [System.ComponentModel.Description("HseLseNormRatioStatus")]
        [System.ComponentModel.Category("uint")]
        HLNRS = 395,

        [System.ComponentModel.Description("MeasuredVadj")]
        [System.ComponentModel.Category("float")]
        VADJ = 37,

        /// <summary>
        /// RWI (228) and RW (38) share a Description stem but are far apart numerically, as are PRI
        /// (360) and PR (41), and RBR (300) and RB (43). Related pairs cannot be found by
        /// arithmetic on the code.
        /// </summary>
        [System.ComponentModel.Description("PowerLevelInstantaneous")]
        [System.ComponentModel.Category("float")]
        RWI = 228,

        [System.ComponentModel.Description("PowerLevel")]
        [System.ComponentModel.Category("float")]
        RW = 38,

        [System.ComponentModel.Description("ISquared")]
        [System.ComponentModel.Category("float")]
        ISQR = 39,

        [System.ComponentModel.Description("Humidity")]
        [System.ComponentModel.Category("float")]
        RH = 40,

        [System.ComponentModel.Description("WaterPressureInstantaneous")]
        [System.ComponentModel.Category("float")]
        PRI = 360,

        [System.ComponentModel.Description("WaterPressure")]
        [System.ComponentModel.Category("float")]
        PR = 41,

        [System.ComponentModel.Description("WaterLevel")]
        [System.ComponentModel.Category("float")]
        HM = 42,

        [System.ComponentModel.Description("WaterTemperatureReadings")]
        [System.ComponentModel.Category("float")]
        RBR = 300,

        [System.ComponentModel.Description("WaterTemperature")]
        [System.ComponentModel.Category("float")]
        RB = 43,

        [System.ComponentModel.Description("UvLampCurrent")]
        [System.ComponentModel.Category("float")]
        UC = 208,

        [System.ComponentModel.Description("AmbientTemperature")]
        [System.ComponentModel.Category("float")]
        AT = 255,

        [System.ComponentModel.Description("ThermistorTemperatureMeasured")]
        [System.ComponentModel.Category("float")]
        TTM = 219,

        [System.ComponentModel.Description("RdtTemperatureMeasured")]
        [System.ComponentModel.Category("float")]
        RTDTM = 296,



        /// <summary>
        /// TCM is 72, while CSW, CFW and CSC are 124, 127 and 178. Their source grouping has no
        /// numeric counterpart.
        /// </summary>
        [System.ComponentModel.Description("ChillerTemperatureMeasured")]
        [System.ComponentModel.Category("float")]
        TCM = 72,


        [System.ComponentModel.Description("ChillerStatusWord")]
        [System.ComponentModel.Category("uint")]
        CSW = 124,

        [System.ComponentModel.Description("ChillerFaultsWord")]
        [System.ComponentModel.Category("uint")]
        CFW = 127,

        [System.ComponentModel.Description("ChillerConsistent")]
        [System.ComponentModel.Category("bool")]
        CSC = 178,


        [System.ComponentModel.Description("TemperatureMeasuredHBridge")]
        [System.ComponentModel.Category("float")]
        THB = 92,

        [System.ComponentModel.Description("TemperatureMeasuredVadjReg")]
        [System.ComponentModel.Category("float")]
        TVR = 93,


        /// <summary>
        /// EAV0, EAV1, LAAV1, LAAV2 and DO2AV take 291 to 295 in source order and are all labelled
        /// "uint".
        /// </summary>
        [System.ComponentModel.Description("ExpansionAdcValue0")]
        [System.ComponentModel.Category("uint")]
        EAV0 = 291,

        [System.ComponentModel.Description("ExpansionAdcValue1")]
        [System.ComponentModel.Category("uint")]
        EAV1 = 292,

        [System.ComponentModel.Description("LevelAxisAdcValue1")]
        [System.ComponentModel.Category("uint")]
        LAAV1 = 293,

        [System.ComponentModel.Description("LevelAxisAdcValue2")]
        [System.ComponentModel.Category("uint")]
        LAAV2 = 294,

        [System.ComponentModel.Description("DissolvedO2AdcValue")]
        [System.ComponentModel.Category("uint")]
        DO2AV = 295,



        /// <summary>
        /// RFWTR (389) and AFWTR (391) have AFWC (390) between them numerically, although AFWC is
        /// declared near the end of the enum.
        /// </summary>
        [System.ComponentModel.Description("RfWatchdogTripped")]
        [System.ComponentModel.Category("bool")]
        RFWTR = 389,

        [System.ComponentModel.Description("AcousticWatchdogTripped")]
        [System.ComponentModel.Category("bool")]
        AFWTR = 391,

        [System.ComponentModel.Description("RfWatchdogDisabled")]
        [System.ComponentModel.Category("bool")]
        RFWD = 318,

        [System.ComponentModel.Description("ZeroAdjDacCalResults")]
        [System.ComponentModel.Category("string")]
        ZADCR = 348,


        /// <summary>
        /// STAT and ERR are 94 and 95 and are both labelled "ulong". ERRCLR, declared much later at
        /// 180, carries the same "ulong" label.
        /// </summary>
        [System.ComponentModel.Description("StatusWord")]
        [System.ComponentModel.Category("ulong")]
        STAT = 94,

        [System.ComponentModel.Description("ErrorsWord")]
        [System.ComponentModel.Category("ulong")]
        ERR = 95,

        /// <summary>
        /// SU through SSW3 are all labelled "string". Their codes scatter across 45, 47, 139, 48,
        /// 153 and 197 to 199.
        /// </summary>
        [System.ComponentModel.Description("InstrumentModel")]
        [System.ComponentModel.Category("string")]
        SU = 45,

        [System.ComponentModel.Description("InstrumentSerialNumber")]
        [System.ComponentModel.Category("string")]
        SN = 47,

        [System.ComponentModel.Description("ControllerBoardVersion")]
        [System.ComponentModel.Category("string")]
        IT = 139,

        [System.ComponentModel.Description("BoardSerialNumber")]
        [System.ComponentModel.Category("string")]
        SVB = 48,

        [System.ComponentModel.Description("BoardInstallDate")]
        [System.ComponentModel.Category("string")]
        BID = 153,

        [System.ComponentModel.Description("SerialNumberOnDeck")]
        [System.ComponentModel.Category("string")]
        SSOD = 197,

        [System.ComponentModel.Description("SerialNumberEBox")]
        [System.ComponentModel.Category("string")]
        SSEB = 198,

        [System.ComponentModel.Description("SerialNumberWcs30")]
        [System.ComponentModel.Category("string")]
        SSW3 = 199,


        /// <summary>
        /// Pump-1 metadata uses MP1 164, SP1 165 and IP1 166, while its on-time GP1 sits apart at
        /// 151.
        /// </summary>
        [System.ComponentModel.Description("ModelNumberPump1")]
        [System.ComponentModel.Category("string")]
        MP1 = 164,

        [System.ComponentModel.Description("SerialNumberPump1")]
        [System.ComponentModel.Category("string")]
        SP1 = 165,

        [System.ComponentModel.Description("InstallDatePump1")]
        [System.ComponentModel.Category("string")]
        IP1 = 166,

        [System.ComponentModel.Description("OnTimePump1")]
        [System.ComponentModel.Category("uint")]
        GP1 = 151,


        /// <summary>
        /// Pump-2 metadata is MP2 167, SP2 168 and IP2 169, which is each pump-1 code plus 3. GP2
        /// is GP1 plus 1 (151 to 152). The offset from pump 1 to pump 2 differs within one group.
        /// </summary>
        [System.ComponentModel.Description("ModelNumberPump2")]
        [System.ComponentModel.Category("string")]
        MP2 = 167,

        [System.ComponentModel.Description("SerialNumberPump2")]
        [System.ComponentModel.Category("string")]
        SP2 = 168,

        [System.ComponentModel.Description("InstallDatePump2")]
        [System.ComponentModel.Category("string")]
        IP2 = 169,

        [System.ComponentModel.Description("OnTimePump2")]
        [System.ComponentModel.Category("uint")]
        GP2 = 152,


        [System.ComponentModel.Description("TransducerModel")]
        [System.ComponentModel.Category("string")]
        BSSM = 142,

        [System.ComponentModel.Description("TransducerSerialNumber")]
        [System.ComponentModel.Category("string")]
        BSST = 143,

        [System.ComponentModel.Description("InstallDateTransducer")]
        [System.ComponentModel.Category("string")]
        DT = 159,

        [System.ComponentModel.Description("OnTimeTransducer")]
        [System.ComponentModel.Category("uint")]
        GT = 149,

        /// <summary>
        /// GTMT, GTIP and GTBC take 350 to 352. The first is labelled "uint", and the last two
        /// "ulong".
        /// </summary>
        [System.ComponentModel.Description("OnTimeTreatments")]
        [System.ComponentModel.Category("uint")]
        GTMT = 350,

        [System.ComponentModel.Description("TotalIntegratedPower")]
        [System.ComponentModel.Category("ulong")]
        GTIP = 351,

        [System.ComponentModel.Description("TotalBurstCount")]
        [System.ComponentModel.Category("ulong")]
        GTBC = 352,


        /// <summary>
        /// MTUV's code is 25, far from SNUV 170, IDUV 155 and UT 150. The UV-lamp group is tied
        /// together only by declaration order.
        /// </summary>
        [System.ComponentModel.Description("ModelTypeUvLamp")]
        [System.ComponentModel.Category("string")]
        MTUV = 25,

        [System.ComponentModel.Description("SerialNumberUvLamp")]
        [System.ComponentModel.Category("string")]
        SNUV = 170,

        [System.ComponentModel.Description("InstallDateUvLamp")]
        [System.ComponentModel.Category("string")]
        IDUV = 155,

        [System.ComponentModel.Description("OnTimeUvLamp")]
        [System.ComponentModel.Category("uint")]
        UT = 150,


        [System.ComponentModel.Description("InstallDateWaterFilter")]
        [System.ComponentModel.Category("string")]
        IDWF = 154,


        /// <summary>
        /// Each valve install-date code equals its count code plus 25: IDS 171 = NS 146 + 25, IDW
        /// 172 = NW 147 + 25, and IDB 173 = NB 148 + 25.
        /// </summary>
        [System.ComponentModel.Description("InstallDateValveSupply")]
        [System.ComponentModel.Category("string")]
        IDS = 171,

        [System.ComponentModel.Description("ValveCountSupply")]
        [System.ComponentModel.Category("uint")]
        NS = 146,

        [System.ComponentModel.Description("InstallDateValveWaste")]
        [System.ComponentModel.Category("string")]
        IDW = 172,

        [System.ComponentModel.Description("ValveCountWaste")]
        [System.ComponentModel.Category("uint")]
        NW = 147,

        [System.ComponentModel.Description("InstallDateValveBypass")]
        [System.ComponentModel.Category("string")]
        IDB = 173,

        [System.ComponentModel.Description("ValveCountBypass")]
        [System.ComponentModel.Category("uint")]
        NB = 148,


        /// <summary>
        /// MNTE, SNTE and IDTE are 174 to 176, directly after IDB (173) numerically.
        /// </summary>
        [System.ComponentModel.Description("ModelNumberThermoelectric")]
        [System.ComponentModel.Category("string")]
        MNTE = 174,

        [System.ComponentModel.Description("SerialNumberThermoelectric")]
        [System.ComponentModel.Category("string")]
        SNTE = 175,

        [System.ComponentModel.Description("InstallDateThermoelectric")]
        [System.ComponentModel.Category("string")]
        IDTE = 176,


        [System.ComponentModel.Description("ChillerPumpSerialNumber")]
        [System.ComponentModel.Category("string")]
        PSN = 144,


        [System.ComponentModel.Description("VadjDacValueSetReTryCount")]
        [System.ComponentModel.Category("uint")]
        VDVSRTC = 286,

        [System.ComponentModel.Description("ZeroAdjCalReTryCount")]
        [System.ComponentModel.Category("uint")]
        ZACRTC = 290,


        /// <summary>
        /// The Vadj counts VSCP, VSCW and VSCF take 383 to 385 ("uint"), and the matching Latest
        /// entries take 386 to 388 ("string"). Each Latest code is its count code plus 3; for
        /// example, VSLF = VSCF (385) + 3 = 388.
        /// </summary>
        [System.ComponentModel.Description("VadjStatsCount_Pass")]
        [System.ComponentModel.Category("uint")]
        VSCP = 383,

        [System.ComponentModel.Description("VadjStatsCount_Warn")]
        [System.ComponentModel.Category("uint")]
        VSCW = 384,

        [System.ComponentModel.Description("VadjStatsCount_Fail")]
        [System.ComponentModel.Category("uint")]
        VSCF = 385,

        [System.ComponentModel.Description("VadjStatsLatest_Pass")]
        [System.ComponentModel.Category("string")]
        VSLP = 386,

        [System.ComponentModel.Description("VadjStatsLatest_Warn")]
        [System.ComponentModel.Category("string")]
        VSLW = 387,

        [System.ComponentModel.Description("VadjStatsLatest_Fail")]
        [System.ComponentModel.Category("string")]
        VSLF = 388,

        [System.ComponentModel.Description("DetailsLatestCalibration")]
        [System.ComponentModel.Category("string")]
        DLC = 287,

        [System.ComponentModel.Description("DetailsLatestNetload1")]
        [System.ComponentModel.Category("string")]
        DLN1 = 288,

        [System.ComponentModel.Description("DetailsLatestNetload2")]
        [System.ComponentModel.Category("string")]
        DLN2 = 289,

        /// <summary>
        /// VDREZ is labelled "int" among "float" neighbours.
        /// </summary>
        [System.ComponentModel.Description("VadjDacResolutionBits")]
        [System.ComponentModel.Category("int")]
        VDREZ = 345,


        [System.ComponentModel.Description("TransducerCenterFrequency")]
        [System.ComponentModel.Category("float")]
        VQ = 49,


        [System.ComponentModel.Description("VadjDacCountsToAdcVoltsGain")]
        [System.ComponentModel.Category("float")]
        VDCAVG = 276,

        [System.ComponentModel.Description("VadjDacCountsToAdcVoltsOffset")]
        [System.ComponentModel.Category("float")]
        VDCAVO = 277,


        [System.ComponentModel.Description("PowerSupplyMaximumAvailablePower")]
        [System.ComponentModel.Category("float")]
        PSMAP = 230,

        [System.ComponentModel.Description("MinimumUsableAveragePower")]
        [System.ComponentModel.Category("float")]
        MUAP = 264,

        /// <summary>
        /// The ADC calibration entries alternate offset and gain: VAAVOS/VAAVGN are 186/187,
        /// RWAVOS/RWAVGN are 188/189, and ISAVOS/ISAVGN are 190/191. Offsets take even codes and
        /// gains the next odd one.
        /// </summary>
        [System.ComponentModel.Description("VadjAdcVoltageOffset")]
        [System.ComponentModel.Category("float")]
        VAAVOS = 186,

        [System.ComponentModel.Description("VadjAdcVoltageGain")]
        [System.ComponentModel.Category("float")]
        VAAVGN = 187,

        [System.ComponentModel.Description("RfPowerAdcVoltageOffset")]
        [System.ComponentModel.Category("float")]
        RWAVOS = 188,

        [System.ComponentModel.Description("RfPowerAdcVoltageGain")]
        [System.ComponentModel.Category("float")]
        RWAVGN = 189,

        [System.ComponentModel.Description("ISquaredAdcVoltageOffset")]
        [System.ComponentModel.Category("float")]
        ISAVOS = 190,

        [System.ComponentModel.Description("ISquaredAdcVoltageGain")]
        [System.ComponentModel.Category("float")]
        ISAVGN = 191,


        /// <summary>
        /// The humidity coefficients run backwards against their codes, so HPCn = 59 - n. For
        /// example, HPC3 = 56 and HPC0 = 59, which means Enum.GetValues lists HPC3 before HPC0.
        /// </summary>
        [System.ComponentModel.Description("SensorHumidityPolyCoeff3")]
        [System.ComponentModel.Category("float")]
        HPC3 = 56,

        [System.ComponentModel.Description("SensorHumidityPolyCoeff2")]
        [System.ComponentModel.Category("float")]
        HPC2 = 57,

        [System.ComponentModel.Description("SensorHumidityPolyCoeff1")]
        [System.ComponentModel.Category("float")]
        HPC1 = 58,

        [System.ComponentModel.Description("SensorHumidityPolyCoeff0")]
        [System.ComponentModel.Category("float")]
        HPC0 = 59,

        /// <summary>
        /// Pressure (PVF 60 to PMN 63) and water level (WLVF 64 to WLMN 67) use the same four-step
        /// order of VoltsFull, VoltsZero, MeasMax, MeasMin. Each water-level code is the matching
        /// pressure code plus 4.
        /// </summary>
        [System.ComponentModel.Description("SensorPressureVoltsFull")]
        [System.ComponentModel.Category("float")]
        PVF = 60,

        [System.ComponentModel.Description("SensorPressureVoltsZero")]
        [System.ComponentModel.Category("float")]
        PVZ = 61,

        [System.ComponentModel.Description("SensorPressureMeasMaxPsi")]
        [System.ComponentModel.Category("float")]
        PMX = 62,

        [System.ComponentModel.Description("SensorPressureMeasMinPsi")]
        [System.ComponentModel.Category("float")]
        PMN = 63,

        [System.ComponentModel.Description("SensorWaterLevelVoltsFull")]
        [System.ComponentModel.Category("float")]
        WLVF = 64,

        [System.ComponentModel.Description("SensorWaterLevelVoltsZero")]
        [System.ComponentModel.Category("float")]
        WLVZ = 65,

        [System.ComponentModel.Description("SensorWaterLevelMeasMaxMm")]
        [System.ComponentModel.Category("float")]
        WLMX = 66,

        [System.ComponentModel.Description("SensorWaterLevelMeasMinMm")]
        [System.ComponentModel.Category("float")]
        WLMN = 67,


        /// <summary>
        /// WTSHA, WTSHB and WTSHC are 68 to 70. The ambient set below repeats the A, B, C pattern
        /// at 256 to 258.
        /// </summary>
        [System.ComponentModel.Description("ThrmWaterTempSteinhartHartA")]
        [System.ComponentModel.Category("float")]
        WTSHA = 68,

        [System.ComponentModel.Description("ThrmWaterTempSteinhartHartB")]
        [System.ComponentModel.Category("float")]
        WTSHB = 69,

        [System.ComponentModel.Description("ThrmWaterTempSteinhartHartC")]
        [System.ComponentModel.Category("float")]
        WTSHC = 70,


        /// <summary>
        /// Each ambient coefficient code equals its water counterpart plus 188: ATSHA 256 = WTSHA
        /// 68 + 188.
        /// </summary>
        [System.ComponentModel.Description("ThrmAmbientTempSteinhartHartA")]
        [System.ComponentModel.Category("float")]
        ATSHA = 256,

        [System.ComponentModel.Description("ThrmAmbientTempSteinhartHartB")]
        [System.ComponentModel.Category("float")]
        ATSHB = 257,

        [System.ComponentModel.Description("ThrmAmbientTempSteinhartHartC")]
        [System.ComponentModel.Category("float")]
        ATSHC = 258,


        [System.ComponentModel.Description("RtdMeasurementEnabled")]
        [System.ComponentModel.Category("bool")]
        RTDENB = 297,

        /// <summary>
        /// RTDCVDR, RTDCVDA and RTDCVDB are 134 to 136, while RTDENB, declared just above them, is
        /// 297.
        /// </summary>
        [System.ComponentModel.Description("RtdCallendarVanDusenR0")]
        [System.ComponentModel.Category("float")]
        RTDCVDR = 134,

        [System.ComponentModel.Description("RtdCallendarVanDusenA")]
        [System.ComponentModel.Category("float")]
        RTDCVDA = 135,

        [System.ComponentModel.Description("RtdCallendarVanDusenB")]
        [System.ComponentModel.Category("float")]
        RTDCVDB = 136,


        /// <summary>
        /// TSLH and TSHH are 73 and 74, and the VadjReg pair TSEV and TSHV are 90 and 91. Each pair
        /// is a limit followed by a hysteresis value one code higher.
        /// </summary>
        [System.ComponentModel.Description("TempSensErrorLimitHBridge")]
        [System.ComponentModel.Category("float")]
        TSLH = 73,

        [System.ComponentModel.Description("TempSensHysteresisHBridge")]
        [System.ComponentModel.Category("float")]
        TSHH = 74,

        [System.ComponentModel.Description("TempSensErrorLimitVadjReg")]
        [System.ComponentModel.Category("float")]
        TSEV = 90,

        [System.ComponentModel.Description("TempSensHysteresisVadjReg")]
        [System.ComponentModel.Category("float")]
        TSHV = 91,


        /// <summary>
        /// These filter settings are mostly labelled "float". PLVWMA (226) and the WTMPOA entries
        /// are "uint", so their Categories differ within the group.
        /// </summary>
        [System.ComponentModel.Description("McuTemperature_LoPassDecay")]
        [System.ComponentModel.Category("float")]
        TSENLPF = 125,

        [System.ComponentModel.Description("PowerLevel_AverageWindow")]
        [System.ComponentModel.Category("uint")]
        PLVWMA = 226,

        [System.ComponentModel.Description("WaterPressure_LoPassDecay")]
        [System.ComponentModel.Category("float")]
        WPRLPF = 361,

        [System.ComponentModel.Description("WaterLevel_LoPassDecay")]
        [System.ComponentModel.Category("float")]
        WLVLPF = 185,

        [System.ComponentModel.Description("WaterTemperature_InlierRange")]
        [System.ComponentModel.Category("float")]
        WTMPILR = 301,

        [System.ComponentModel.Description("WaterTemperature_OutlierAcceptCount")]
        [System.ComponentModel.Category("uint")]
        WTMPOAC = 302,

        [System.ComponentModel.Description("WaterTemperature_OutlierAcceptTime")]
        [System.ComponentModel.Category("uint")]
        WTMPOAT = 353,

        [System.ComponentModel.Description("WaterTemperature_ValueFreshDuration")]
        [System.ComponentModel.Category("uint")]
        WTMPVFD = 354,


        /// <summary>
        /// PFCPO (364, "float"), PFCPOUI (365, "uint") and PFCPOU (366, "bool", declared much
        /// later) are three distinct entries. Their names differ by the trailing UI or U.
        /// </summary>
        [System.ComponentModel.Description("PressureFloor_CircPumpOff")]
        [System.ComponentModel.Category("float")]
        PFCPO = 364,

        [System.ComponentModel.Description("PressureFloor_CircPumpOff_Config")]
        [System.ComponentModel.Category("uint")]
        PFCPOUI = 365,


        [System.ComponentModel.Description("UnexpectedWaterLevelChangeThreshold")]
        [System.ComponentModel.Category("float")]
        UWLCT = 181,


        /// <summary>
        /// TCPEN is 218. The cool gains TCPGP, TCPGI and TCPGD are 201 to 203, and each heat gain
        /// is its cool gain plus 43; for example, TCPGPH = 201 + 43 = 244.
        /// </summary>
        [System.ComponentModel.Description("ThrmCtrlPidEnabled")]
        [System.ComponentModel.Category("bool")]
        TCPEN = 218,

        [System.ComponentModel.Description("ThrmCtrlPidGainProportionalCool")]
        [System.ComponentModel.Category("float")]
        TCPGP = 201,

        [System.ComponentModel.Description("ThrmCtrlPidGainIntegralCool")]
        [System.ComponentModel.Category("float")]
        TCPGI = 202,

        [System.ComponentModel.Description("ThrmCtrlPidGainDerivativeCool")]
        [System.ComponentModel.Category("float")]
        TCPGD = 203,

        /// <summary>
        /// TCPIRC is declared between TCPGD (203) and TCPDND (204) but numbered 238. Those two
        /// neighbours are therefore consecutive codes with nothing between them.
        /// </summary>
        [System.ComponentModel.Description("ThrmCtrlPidIntegralRangeCnstrFactor")]
        [System.ComponentModel.Category("float")]
        TCPIRC = 238,

        [System.ComponentModel.Description("ThrmCtrlPidDerivativeLoPassDecay")]
        [System.ComponentModel.Category("float")]
        TCPDND = 204,

        [System.ComponentModel.Description("ThrmCtrlPidGainProportionalHeat")]
        [System.ComponentModel.Category("float")]
        TCPGPH = 244,

        [System.ComponentModel.Description("ThrmCtrlPidGainIntegralHeat")]
        [System.ComponentModel.Category("float")]
        TCPGIH = 245,

        [System.ComponentModel.Description("ThrmCtrlPidGainDerivativeHeat")]
        [System.ComponentModel.Category("float")]
        TCPGDH = 246,

        /// <summary>
        /// TCPCMIN and TCPCMAX are 355 and 356, next to the IDP entries at 357 and 358.
        /// </summary>
        [System.ComponentModel.Description("ThrmCtrlPidProcessTempControlledMin")]
        [System.ComponentModel.Category("float")]
        TCPCMIN = 355,

        [System.ComponentModel.Description("ThrmCtrlPidProcessTempControlledMax")]
        [System.ComponentModel.Category("float")]
        TCPCMAX = 356,


        /// <summary>
        /// P48VCL's 274 lies outside the 100-to-111 block of voltage limits that follows. Any loop
        /// over that block leaves it out.
        /// </summary>
        [System.ComponentModel.Description("VoltageMonitor_p48V_CriticalLow")]
        [System.ComponentModel.Category("float")]
        P48VCL = 274,

        /// <summary>
        /// For reading index k from 0 to 5 (P48V 29 through N12V 34), the low limit is 100 + 2k and
        /// the high limit is 101 + 2k. For example, P5V is reading 32, so k = 3, giving P5VL = 106
        /// and P5VH = 107.
        /// </summary>
        [System.ComponentModel.Description("VoltageMonitor_p48V_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        P48VL = 100,

        [System.ComponentModel.Description("VoltageMonitor_p48V_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        P48VH = 101,

        [System.ComponentModel.Description("VoltageMonitor_p24V_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        P24VL = 102,

        [System.ComponentModel.Description("VoltageMonitor_p24V_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        P24VH = 103,

        [System.ComponentModel.Description("VoltageMonitor_p12V_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        P12VL = 104,

        [System.ComponentModel.Description("VoltageMonitor_p12V_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        P12VH = 105,

        [System.ComponentModel.Description("VoltageMonitor_p5V_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        P5VL = 106,

        [System.ComponentModel.Description("VoltageMonitor_p5V_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        P5VH = 107,

        [System.ComponentModel.Description("VoltageMonitor_n5V_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        N5VL = 108,

        [System.ComponentModel.Description("VoltageMonitor_n5V_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        N5VH = 109,

        [System.ComponentModel.Description("VoltageMonitor_n12V_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        N12VL = 110,

        [System.ComponentModel.Description("VoltageMonitor_n12V_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        N12VH = 111,

        [System.ComponentModel.Description("BatteryVoltage_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        VBATL = 112,

        [System.ComponentModel.Description("McuTemperature_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        TSENH = 113,

        /// <summary>
        /// HLRDP (392) and HLRDPL (396) differ by a trailing L, and HLRCB (393) sits between them
        /// in code.
        /// </summary>
        [System.ComponentModel.Description("HseLseNormRatio_ErrDeviationPctMax")]
        [System.ComponentModel.Category("float")]
        HLRDP = 392,

        [System.ComponentModel.Description("HseLseNormRatio_ErrDeviationPctLax")]
        [System.ComponentModel.Category("float")]
        HLRDPL = 396,

        [System.ComponentModel.Description("HseLseNormRatio_ErrConsecBeforeErr")]
        [System.ComponentModel.Category("uint")]
        HLRCB = 393,

        [System.ComponentModel.Description("Humidity_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        RHH = 114,

        [System.ComponentModel.Description("WaterPressure_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        PRL = 115,

        [System.ComponentModel.Description("WaterPressure_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        PRH = 116,

        /// <summary>
        /// PRLD is labelled "uint" while the pressure limits around it are "float". Its code, 363,
        /// is far from PRL (115) and PRH (116).
        /// </summary>
        [System.ComponentModel.Description("WaterPressure_ErrLowDelay")]
        [System.ComponentModel.Category("uint")]
        PRLD = 363,

        [System.ComponentModel.Description("WaterLevel_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        HML = 117,

        [System.ComponentModel.Description("WaterLevel_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        HMH = 118,

        [System.ComponentModel.Description("WaterLevel_ErrHighConsecCount")]
        [System.ComponentModel.Category("uint")]
        HMHC = 241,

        [System.ComponentModel.Description("WaterLevel_ErrLowConsecCount")]
        [System.ComponentModel.Category("uint")]
        HMLC = 359,


        [System.ComponentModel.Description("WaterTemperature_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        RBL = 119,

        [System.ComponentModel.Description("WaterTemperature_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        RBH = 120,

        [System.ComponentModel.Description("WaterTempCtrlUnreg_ErrDeviationLow")]
        [System.ComponentModel.Category("float")]
        TCUL = 341,

        [System.ComponentModel.Description("WaterTempCtrlUnreg_ErrDeviationHigh")]
        [System.ComponentModel.Category("float")]
        TCUH = 342,

        [System.ComponentModel.Description("UvLampCurrent_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        UCL = 207,

        /// <summary>
        /// The Vadj error settings VADJDP, VADJDA and VADJCA are 278 to 280, and the Pwr settings
        /// repeat the same float, float, uint pattern at 281 to 283. Each Pwr code is the Vadj code
        /// plus 3.
        /// </summary>
        [System.ComponentModel.Description("VadjMeasured_ErrDeviationPctMax")]
        [System.ComponentModel.Category("float")]
        VADJDP = 278,

        [System.ComponentModel.Description("VadjMeasured_ErrDeviationAbsMin")]
        [System.ComponentModel.Category("float")]
        VADJDA = 279,

        [System.ComponentModel.Description("VadjMeasured_ErrConsecAllowPreErr")]
        [System.ComponentModel.Category("uint")]
        VADJCA = 280,

        [System.ComponentModel.Description("PwrMeasured_ErrDeviationPctMax")]
        [System.ComponentModel.Category("float")]
        PWRDP = 281,

        [System.ComponentModel.Description("PwrMeasured_ErrDeviationAbsMin")]
        [System.ComponentModel.Category("float")]
        PWRDA = 282,

        [System.ComponentModel.Description("PwrMeasured_ErrConsecAllowPreErr")]
        [System.ComponentModel.Category("uint")]
        PWRCA = 283,

        [System.ComponentModel.Description("VadjStats_ErrLimitWarn")]
        [System.ComponentModel.Category("float")]
        VSELW = 381,

        [System.ComponentModel.Description("VadjStats_ErrLimitFail")]
        [System.ComponentModel.Category("float")]
        VSELF = 382,


        /// <summary>
        /// PD1 and PD2 are 122 and 123, so this pair follows the +1 rule, as PS1 and PS2 do.
        /// </summary>
        [System.ComponentModel.Description("SpeedPump1_ErrDeviationMax")]
        [System.ComponentModel.Category("float")]
        PD1 = 122,

        [System.ComponentModel.Description("SpeedPump2_ErrDeviationMax")]
        [System.ComponentModel.Category("float")]
        PD2 = 123,


        [System.ComponentModel.Description("MethodWaterTemp_ErrLimitLow")]
        [System.ComponentModel.Category("float")]
        TBL = 140,

        [System.ComponentModel.Description("MethodWaterTemp_ErrLimitHigh")]
        [System.ComponentModel.Category("float")]
        TBH = 141,


        /// <summary>
        /// CWLWTF and CWLWTE (235, 236) are labelled "uint", and CWLRCM (237) is labelled "float".
        /// </summary>
        [System.ComponentModel.Description("ControlWaterLevel_ErrWaitTimeFill")]
        [System.ComponentModel.Category("uint")]
        CWLWTF = 235,

        [System.ComponentModel.Description("ControlWaterLevel_ErrWaitTimeEmpty")]
        [System.ComponentModel.Category("uint")]
        CWLWTE = 236,

        [System.ComponentModel.Description("ControlWaterLevel_ErrRateOfChngMin")]
        [System.ComponentModel.Category("float")]
        CWLRCM = 237,


        [System.ComponentModel.Description("ChillerConnect_ErrRetryDelay")]
        [System.ComponentModel.Category("uint")]
        CCERD = 362,


        /// <summary>
        /// IDP1 and IDP2 are 357 and 358. Their names are close to IDS, IDW, IDB and IP1, but their
        /// codes are not.
        /// </summary>
        [System.ComponentModel.Description("InhibitionDelay_Pump1")]
        [System.ComponentModel.Category("uint")]
        IDP1 = 357,

        [System.ComponentModel.Description("InhibitionDelay_Pump2")]
        [System.ComponentModel.Category("uint")]
        IDP2 = 358,


        [System.ComponentModel.Description("BatteryChargingEnabled")]
        [System.ComponentModel.Category("bool")]
        BCE = 75,

        [System.ComponentModel.Description("BatteryChargingResistorLow")]
        [System.ComponentModel.Category("bool")]
        BCRL = 344,

        [System.ComponentModel.Description("BatteryChargingAutoFastThreshold")]
        [System.ComponentModel.Category("float")]
        BCAFT = 346,


        /// <summary>
        /// TCS is 76, while TSO (128) and TCO (71) are declared right after it. The chiller
        /// setpoint entries share no numeric range.
        /// </summary>
        [System.ComponentModel.Description("MethodTemperatureSetpoint")]
        [System.ComponentModel.Category("float")]
        TCS = 76,

        [System.ComponentModel.Description("ChillerSetpointOffset")]
        [System.ComponentModel.Category("float")]
        TSO = 128,

        [System.ComponentModel.Description("ChillerTemperatureControlOn")]
        [System.ComponentModel.Category("bool")]
        TCO = 71,

        [System.ComponentModel.Description("ChillerPumpPwmSetpoint")]
        [System.ComponentModel.Category("uint")]
        CPPS = 129,

        [System.ComponentModel.Description("ChillerPumpOn")]
        [System.ComponentModel.Category("bool")]
        CPPO = 130,

        [System.ComponentModel.Description("ChillerClearAlarms")]
        [System.ComponentModel.Category("bool")]
        CCA = 209,

        [System.ComponentModel.Description("ChillerReset")]
        [System.ComponentModel.Category("bool")]
        CR = 131,

        /// <summary>
        /// CXMT and CRCV are 221 and 222 and are both labelled "string".
        /// </summary>
        [System.ComponentModel.Description("ChillerXmt")]
        [System.ComponentModel.Category("string")]
        CXMT = 221,

        [System.ComponentModel.Description("ChillerRcv")]
        [System.ComponentModel.Category("string")]
        CRCV = 222,


        /// <summary>
        /// Pump 1 uses PSS1 77 and PTO1 78, and pump 2 uses PSS2 79 and PTO2 80, so these
        /// interleave with pump 2 at pump 1 plus 2. POV1 to POV2 is plus 1 (205 to 206), so no
        /// single offset maps a pump-1 entry to its pump-2 entry.
        /// </summary>
        [System.ComponentModel.Description("SpeedSetpointPump1")]
        [System.ComponentModel.Category("float")]
        PSS1 = 77,

        [System.ComponentModel.Description("TurnOnPump1")]
        [System.ComponentModel.Category("bool")]
        PTO1 = 78,

        [System.ComponentModel.Description("OverrideRawDacPump1")]
        [System.ComponentModel.Category("int")]
        POV1 = 205,

        /// <summary>
        /// PSS2's 79 is DPSS2 (232) minus 153, while PSS1's 77 is DPSS1 (231) minus 154. The
        /// default-speed and current-speed entries are therefore not linked by a fixed offset
        /// either.
        /// </summary>
        [System.ComponentModel.Description("SpeedSetpointPump2")]
        [System.ComponentModel.Category("float")]
        PSS2 = 79,

        [System.ComponentModel.Description("TurnOnPump2")]
        [System.ComponentModel.Category("bool")]
        PTO2 = 80,

        [System.ComponentModel.Description("OverrideRawDacPump2")]
        [System.ComponentModel.Category("int")]
        POV2 = 206,


        /// <summary>
        /// WVS, WVW and WVB take 81 to 83 in source order, and ST follows at 84.
        /// </summary>
        [System.ComponentModel.Description("SupplyValve")]
        [System.ComponentModel.Category("bool")]
        WVS = 81,

        [System.ComponentModel.Description("WasteValve")]
        [System.ComponentModel.Category("bool")]
        WVW = 82,

        [System.ComponentModel.Description("BypassValve")]
        [System.ComponentModel.Category("bool")]
        WVB = 83,


        [System.ComponentModel.Description("LightControl")]
        [System.ComponentModel.Category("bool")]
        ST = 84,


        /// <summary>
        /// PFCPOU (366) follows PFCPOUI (365) numerically, although it is declared hundreds of
        /// lines later.
        /// </summary>
        [System.ComponentModel.Description("PressureFloor_CircPumpOff_Updated")]
        [System.ComponentModel.Category("bool")]
        PFCPOU = 366,


        [System.ComponentModel.Description("WaterLevelTeachPulse")]
        [System.ComponentModel.Category("bool")]
        WLTP = 233,

        [System.ComponentModel.Description("MotionSystemReset")]
        [System.ComponentModel.Category("bool")]
        MSR = 234,

        [System.ComponentModel.Description("DoorButtonPower")]
        [System.ComponentModel.Category("bool")]
        DBP = 85,

        [System.ComponentModel.Description("BoardFanMode")]
        [System.ComponentModel.Category("uint")]
        BFM = 86,

        [System.ComponentModel.Description("UvControlOn")]
        [System.ComponentModel.Category("bool")]
        UV = 87,

        [System.ComponentModel.Description("UvMod_TotalPeriod")]
        [System.ComponentModel.Category("uint")]
        UVTP = 98,

        [System.ComponentModel.Description("UvMod_DutyCycleOn")]
        [System.ComponentModel.Category("float")]
        UVDC = 99,


        /// <summary>
        /// PWRZA and ISQZA are 88 and 89, while ZADC, declared with them, is 349. ZADC also shares
        /// its first four letters with ZADCR (348), declared far above.
        /// </summary>
        [System.ComponentModel.Description("RfPowerZeroAdj")]
        [System.ComponentModel.Category("uint")]
        PWRZA = 88,

        [System.ComponentModel.Description("RfISqrdZeroAdj")]
        [System.ComponentModel.Category("uint")]
        ISQZA = 89,

        [System.ComponentModel.Description("ZeroAdjDacsCalibrate")]
        [System.ComponentModel.Category("bool")]
        ZADC = 349,

        [System.ComponentModel.Description("VadjRawZeroImmediate")]
        [System.ComponentModel.Category("bool")]
        VARZI = 193,

        [System.ComponentModel.Description("VadjVoltageSetImmediate")]
        [System.ComponentModel.Category("float")]
        VAVSI = 380,


        /// <summary>
        /// The expansion DAC entries alternate gain and value: A is at 160/161 and B at 162/163.
        /// Each B code is the matching A code plus 2.
        /// </summary>
        [System.ComponentModel.Description("ExpansionDacGainA")]
        [System.ComponentModel.Category("uint")]
        EDGA = 160,

        [System.ComponentModel.Description("ExpansionDacValueA")]
        [System.ComponentModel.Category("uint")]
        EDVA = 161,

        [System.ComponentModel.Description("ExpansionDacGainB")]
        [System.ComponentModel.Category("uint")]
        EDGB = 162,

        [System.ComponentModel.Description("ExpansionDacValueB")]
        [System.ComponentModel.Category("uint")]
        EDVB = 163,


        /// <summary>
        /// RFWC is 133. RFWT (24) and RFWDF (319) follow, and RFWDF differs from RFWD (318,
        /// declared far above) only by its trailing F.
        /// </summary>
        [System.ComponentModel.Description("RfWatchdogClear")]
        [System.ComponentModel.Category("bool")]
        RFWC = 133,

        /// <summary>
        /// AFWC's 390 falls between RFWTR (389) and AFWTR (391). It is declared after RFWC, whose
        /// code is 133.
        /// </summary>
        [System.ComponentModel.Description("AcousticWatchdogClear")]
        [System.ComponentModel.Category("bool")]
        AFWC = 390,

        [System.ComponentModel.Description("RfWatchdogTime")]
        [System.ComponentModel.Category("uint")]
        RFWT = 24,

        [System.ComponentModel.Description("RfWatchdogDisableForced")]
        [System.ComponentModel.Category("bool")]
        RFWDF = 319,


        /// <summary>
        /// ERRCLR is labelled "ulong", the same as ERR (95), though the two are declared far apart.
        /// </summary>
        [System.ComponentModel.Description("ErrorsWordMaskClear")]
        [System.ComponentModel.Category("ulong")]
        ERRCLR = 180,



        /// <summary>
        /// For nn from 0 to 19, TMPnn has code 320 + nn; for example, TMP19 = 339. The numbering
        /// jumps after that, as noted at TMP20.
        /// </summary>
        [System.ComponentModel.Description("GpioUnused")]
        [System.ComponentModel.Category("uint")]
        TMP00 = 320,

        /// <summary>
        /// The TMP names carry no meaning of their own, and their Descriptions differ: TMP01 has
        /// Description "FaultCheck". Code that keys on the Description finds these entries by
        /// entirely different strings than code that keys on the name.
        /// </summary>
        [System.ComponentModel.Description("FaultCheck")]
        [System.ComponentModel.Category("uint")]
        TMP01 = 321,

        [System.ComponentModel.Description("FaultCheckFatalModuleErrorOvrd")]
        [System.ComponentModel.Category("uint")]
        TMP02 = 322,

        [System.ComponentModel.Description("RfPwrMeasStats")]
        [System.ComponentModel.Category("string")]
        TMP03 = 323,

        [System.ComponentModel.Description("McuWatchdogPetTimesLogDump")]
        [System.ComponentModel.Category("bool")]
        TMP04 = 324,


        [System.ComponentModel.Description("TCubeUartSimulation")]
        [System.ComponentModel.Category("uint")]
        TMP05 = 325,

        [System.ComponentModel.Description("CpuRsrcUseIdlesPerSec")]
        [System.ComponentModel.Category("uint")]
        TMP06 = 326,

        [System.ComponentModel.Description("CpuRsrcUseStatsIdlesPerSec")]
        [System.ComponentModel.Category("string")]
        TMP07 = 327,

        [System.ComponentModel.Description("CpuRsrcUseStatsLoadPercent")]
        [System.ComponentModel.Category("string")]
        TMP08 = 328,

        [System.ComponentModel.Description("NetloaderErrorSimulation")]
        [System.ComponentModel.Category("uint")]
        TMP09 = 329,

        [System.ComponentModel.Description("SpiDacsSel")]
        [System.ComponentModel.Category("int")]
        TMP10 = 330,

        [System.ComponentModel.Description("SpiDacsRef")]
        [System.ComponentModel.Category("int")]
        TMP11 = 331,

        [System.ComponentModel.Description("SpiDacsOut")]
        [System.ComponentModel.Category("int")]
        TMP12 = 332,

        [System.ComponentModel.Description("FakeWaterPressure")]
        [System.ComponentModel.Category("float")]
        TMP13 = 333,

        [System.ComponentModel.Description("SpecialOptionalDebugOutputEnable")]
        [System.ComponentModel.Category("bool")]
        TMP14 = 334,

        [System.ComponentModel.Description("TmtVadjDacSetCounts")]
        [System.ComponentModel.Category("int")]
        TMP15 = 335,

        [System.ComponentModel.Description("TmtVadjRateLimitPerStepCountsRise")]
        [System.ComponentModel.Category("uint")]
        TMP16 = 336,

        [System.ComponentModel.Description("TmtVadjRateLimitPerStepTimeUsRise")]
        [System.ComponentModel.Category("uint")]
        TMP17 = 337,

        [System.ComponentModel.Description("TmtVadjRateLimitPerStepCountsFall")]
        [System.ComponentModel.Category("uint")]
        TMP18 = 338,

        [System.ComponentModel.Description("TmtVadjRateLimitPerStepTimeUsFall")]
        [System.ComponentModel.Category("uint")]
        TMP19 = 339,

        /// <summary>
        /// From TMP20 on, the code is 350 + nn instead of 320 + nn: TMP20 = 370 and TMP29 = 379. A
        /// single formula across all thirty TMP entries would be off by 30 for these ten.
        /// </summary>
        [System.ComponentModel.Description("EnetPbufAllocationDetails")]
        [System.ComponentModel.Category("string")]
        TMP20 = 370,

        [System.ComponentModel.Description("EnetPbufHistogramsControl")]
        [System.ComponentModel.Category("uint")]
        TMP21 = 371,

        [System.ComponentModel.Description("ForceSimulatedWaterLevel")]
        [System.ComponentModel.Category("float")]
        TMP22 = 372,

        [System.ComponentModel.Description("OverrideErrorsAndStatusBitsMasks")]
        [System.ComponentModel.Category("string")]
        TMP23 = 373,

        /// <summary>
        /// From TMP24 on, the Descriptions read "Temporary24" through "Temporary29", matching the
        /// name's number. All six are labelled "bool".
        /// </summary>
        [System.ComponentModel.Description("Temporary24")]
        [System.ComponentModel.Category("bool")]
        TMP24 = 374,

        [System.ComponentModel.Description("Temporary25")]
        [System.ComponentModel.Category("bool")]
        TMP25 = 375,

        [System.ComponentModel.Description("Temporary26")]
        [System.ComponentModel.Category("bool")]
        TMP26 = 376,

        [System.ComponentModel.Description("Temporary27")]
        [System.ComponentModel.Category("bool")]
        TMP27 = 377,

        [System.ComponentModel.Description("Temporary28")]
        [System.ComponentModel.Category("bool")]
        TMP28 = 378,

        [System.ComponentModel.Description("Temporary29")]
        [System.ComponentModel.Category("bool")]
        TMP29 = 379,

    }
}
