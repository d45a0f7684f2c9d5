/*
 * Enumerations shared across the namespace, covering test acceptability and standards, device
 * identification, capabilities and calibration, patient data, interpretation results and
 * measurement units. Most members carry explicit numbers, so the numbers are what a stored or
 * transmitted value means: changing one changes the meaning of data already written. Members
 * without a number take the previous value plus one, so inserting or reordering such members
 * renumbers everything after them. Several enums keep a low block of original values and then
 * later blocks that start at a round number (20, 30, 256, 4096, 5000), each added for another part
 * of the program as its comment says.
 */
namespace BradeRio
{
    /// <summary>
    /// Explicit values 0 to 4; NotApplicable is 0, so an unassigned field of this type reads as
    /// NotApplicable.
    /// </summary>
    public enum AcceptabilityStatus
    {
        NotApplicable = 0,
        Acceptable = 1,
        NotAcceptable = 2,
        NotAcceptableAndUsable = 3,
        NotAcceptableAndNotUsable = 4,
    }

    /// <summary>
    /// Unknown is -1, not 0, so default(AtsStandard) and any unassigned field read as ATS_2015.
    /// Code that tests for an unset standard must assign Unknown explicitly.
    /// </summary>
    public enum AtsStandard
    {
        Unknown = -1,
        ATS_2015 = 0,
        ATS_2019 = 1,
        ATS_2021 = 2,
        // a device that supports both the 2005 and the 2019 standard (the user chooses)
        ATS_2005_2019 = 3,
        // names the device parsers (SymeTro) use
        Ats2020 = 20,
        Ats1987 = 21,
        StandardEur = 22,
        StandardUsa = 23
    }

    /// <summary>
    /// Only one member, with value 0, which is also the default of the type.
    /// </summary>
    public enum AutomaticInterpretationVersion
    {
        ATS_ERS_2005 = 0
    }

    /// <summary>
    /// Values 0 to 2; the default, AllTrials, is the least restrictive choice.
    /// </summary>
    public enum BestSelectionCriteria
    {
        AllTrials = 0,
        AcceptableFirst = 1,
        OnlyAcceptable = 2
    }

    /// <summary>
    /// Hex literals agree with the names: 0x0d is 13 and 0x10 is 16. Version1 = 1 falls between
    /// ProtocolVersion_0 and ProtocolVersion_13 numerically, although it is declared last. The
    /// default is ProtocolVersion_0.
    /// </summary>
    public enum BleProtocolVersion
    {
        ProtocolVersion_0 = 0,

        ProtocolVersion_13 = 0x0d,

        ProtocolVersion_16 = 0x10,

        SpecialSpirobankIIProtocolVersion = 0xff,
        // names the device parsers (SymeTro) use
        Version1 = 1
    }

    /// <summary>
    /// Values are implicit from Rest = 0 to ReallyReallyHard = 11. Hard is 6, ReallyHard 8 and
    /// ReallyReallyHard 11 because Empty (7), Empty1 (9) and Empty2 (10) sit between them. Removing
    /// an Empty entry would renumber every member after it.
    /// </summary>
    public enum BorgScale
    {
        Rest,
        ReallyReallyEasy,
        ReallyEasy,
        Easy,
        Moderate,
        SortOfHard,
        Hard,
        Empty,
        ReallyHard,
        Empty1,
        Empty2,
        ReallyReallyHard
    }

    /// <summary>
    /// The first three members are implicitly 0, 1 and 2; the block from 10 keeps its numbers even
    /// if entries are added before it.
    /// </summary>
    public enum BronchoDilatationResult
    {
        NoSignificant,
        SignificantFev1Up,
        SignificantFev1Down,
        // names VeldaTia uses
        Reversible = 10,
        NonReversible = 11,
        Nonevaluable = 12
    }

    /// <summary>
    /// Implicit values: MULTI_FLOW is 0 and the default, SINGLE_FLOW is 1.
    /// </summary>
    public enum CalibrationMode
    {
        MULTI_FLOW,
        SINGLE_FLOW
    }

    /// <summary>
    /// Pass is 0, so an unassigned outcome reads as Pass.
    /// </summary>
    public enum CalibrationOutcome
    {
        Pass = 0,
        Fail = 1,
        Fail_Within_Range = 2,
        Corrected = 3,
    }

    /// <summary>
    /// Values rise with flow speed: Slow 0, Medium 1, Fast 2.
    /// </summary>
    public enum CalibrationRange
    {
        Slow = 0,
        Medium = 1,
        Fast = 2
    }

    /// <summary>
    /// Implicit values in declaration order: UNKNOWN 0, USB 1, ClassicBluetooth 2,
    /// BluetoothLowEnergy 3, FromFile 4, Wifi 5, InferentialScale 6. Any member inserted before the
    /// end shifts the later numbers.
    /// </summary>
    public enum CommunicationType
    {
        UNKNOWN,
        USB,
        ClassicBluetooth,
        BluetoothLowEnergy,
        FromFile,
        // named by the calibration screens (DrataRa)
        Wifi, InferentialScale
    }

    /// <summary>
    /// The underlying type is byte, so every value must fit in 0 to 255; 0xF0 is 240. Values 0x03
    /// and 0x04 have no name, and casting such a byte gives a value that Enum.IsDefined rejects.
    /// </summary>
    public enum CurveCompressionType : byte
    {
        FVC = 0x00,
        VC = 0x01,
        MVV = 0x02,
        Oximetry = 0x05,
        FVC_MultiLoop = 0xF0
    }

    /// <summary>
    /// The first block runs without gaps from 0x00 to 0x0C, that is 0 to 12; later blocks run from
    /// 20 to 47. Connectivity is 0 and therefore the default, while None is 35, so an unassigned
    /// capability reads as Connectivity, not None.
    /// </summary>
    public enum DeviceCapability
    {
        Connectivity = 0x00,
        RealTimeFvcTest = 0x01,
        RealTimeVcTest = 0x02,
        RealTimeMvvTest = 0x03,
        RealTimeOximetryTest = 0x04,
        RealTimeOximetryTestWithPlethysmographic = 0x05,
        SendArchive = 0x06,
        EraseArchive = 0x07,
        SendConfiguration = 0x08,
        ReceiveConfiguration = 0x09,
        Calibration = 0x0A,
        FirmwareUpdate = 0x0B,
        CalibrationWithPressureTemperatureHumidity = 0x0C,
        // names the device parsers (SymeTro) use
        Oximeter = 20,
        Graphics = 21,
        RealTimePlot = 22,
        O3 = 23,
        Co = 24,
        Lungage = 25,
        ForcedBtpsCorrection = 26,
        ManualBtpsCorrection = 27,
        Kco = 28,
        Tlco = 29,
        Nitrogen = 30,
        PressureTemperatureHumidity = 31,
        FVC = 32,
        Spirometer = 33,
        Synchrone = 34,
        // names the device layer (MidaVik) uses
        None = 35,
        SpiroWindowing = 36,
        Spo2 = 37,
        Spo2Stream = 38,
        BluetoothPairing = 39,
        RequestFwVersion = 40,
        RequestFwVersion2 = 41,
        IntermediateData = 42,
        IntermediateData2 = 43,
        WirelessAdjustment = 44,
        WirelessEnabled = 45,
        ExtendedFwVersion = 46,
        // named by the calibration screens (DrataRa)
        FreeSpaceMeasurement = 47
    }

    /// <summary>
    /// The low block steps in multiples of 0x10, from 0x10 to 0xF0, with 0x50 and 0xE0 unnamed and
    /// RFID_FAMILY as 0 and the default. The later blocks start at 256, above any single-byte
    /// value, so they cannot equal any low-block value.
    /// </summary>
    public enum DeviceFamily
    {
        RFID_FAMILY = 0,
        SPIROBANK = 0x10,
        SPIROBANK_G = 0x20,
        SPIROTEL = 0x30,
        SPIROLAB = 0x40,
        SPIROBANK_OEM = 0x60,
        SPIROBANK_G_OEM = 0x70,
        SPIROTEL_BLUTOOTH = 0x80,
        SPIROBANK_2 = 0x90,
        SPIROLAB_3 = 0xA0,
        OXI = 0xB0,
        SPIRODOC = 0xC0,
        SPIROLAB_IV = 0xD0,
        SPIRO_19 = 0xF0,
        // names the device parsers (SymeTro) use
        Ats2016new = 256,
        Ats1987 = 257,
        ST_1costo = 258,
        VALNEVIA = 259,
        KFS = 260,
        Consumer = 261,
        TroncoDiBase = 262,
        SpirobankII = 263,
        EasyOne = 264,
        // names the calibration screens (DrataRa) use
        MIRSPIRO_FAMILY = 265, SpiroPalm = 266, TURBINE = 267
    }

    /// <summary>
    /// The low block mixes hex and decimal literals and is not declared in numeric order:
    /// MINISPIR_PLUS_USA = 0x0a (10) comes before SPIROBANK_II_PLUS = 3. Decimal entries fall
    /// within the same range, for example 50 is 0x32, 200 is 0xC8, 210 is 0xD2 and 245 is 0xF5. The
    /// whole low block lies within 0 to 0xFF; the later blocks start at 4096, 5000 and 5100 and
    /// count up by one.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// UNKNOWN is 0, so an unassigned device type reads as UNKNOWN.
        /// </summary>
        UNKNOWN = 0,
        MINISPIR_PLUS_ESI = 1,
        MINISPIR_PLUS = 2,
        MINISPIR_PLUS_USA = 0x0a,
        SPIROBANK_II_PLUS = 3,
        SPIROBANK_II_LITE = 4,
        SPIROBANK_II_PLUS_USA = 8,
        SPIROLAB_PLUS_ESI = 5,
        SPIROLAB_PLUS = 6,
        SPIROLAB_PLUS_USA = 7,
        SPIROBANK_II_LITE_USA = 9,
        Spirobank_MF = 0x10,
        Spirobank_DP = 0x11,
        Spirobank_PC = 0x12,
        Spirobank_OLD = 0x13,
        Spirobank_STUDIO = 0x14,
        Spirobank_G_VALNEVIA = 0x20,
        Spirobank_G_TMS = 0x21,
        Spirotel_VALNEVIA_OLD = 0x30,
        Spirotel_VALNEVIA = 0x31,
        SPIROTEL_TMS = 50,
        SPIROTEL_TMS_INEX = 51,
        Spirotel_BELRERO = 0x34,
        SPIROTEL = 0x35,
        SPIROTEL_DOC = 0x36,
        SPIROTEL_PLUS = 0x37,
        SPIROTEL_DIAGNOSTIC = 0x38,
        SPIROTEL_RC = 0x39,
        Spirolab_II_VALNEVIA = 0x40,
        SPIROLAB_II_BELRERO = 0x41,
        Spirolab_VALNEVIA = 0x42,
        Spirolab_II_VALNEVIA_dt = 0x43,
        Spirolab_VALNEVIA_dt = 0x44,
        SPIROLAB_III_VALNEVIA = 0xA0,
        SPIROLAB_III_VALNEVIA_MONOCHROME = 0xA1,
        SPIROLAB_III_SMITHS = 0xA2,
        CHORUS_III_DRARAVO = 0xA3,
        SPIROLAB_SELLEBEX = 0xA4,
        SPIROLAB_III_GALMELIN = 0xA5,
        OEM_SPIROBANK_SDI = 0x60,
        OEM_SPIRO2 = 0x61,
        OEM_SPIROBANK_G_SDI = 0x70,
        OEM_SPIROS_DRARAVO = 0x71,
        OEM_SPIROBANK_G_CALROTIA = 0x72,
        OEM_SPIROBANK_G_BRIVAREX = 0x73,
        OEM_SPIROBANK_G_SMITHS = 0x74,
        OEM_SPIRO3 = 0x75,
        SPIROBANK_2_VALNEVIA = 0x90,
        SPIROBANK_2_SMITHS = 0x91,
        MINISPIR_VALNEVIA = 0x92,
        SPIROS_2_DRARAVO = 0x93,
        MINISPIR_DRARAVO = 0x94,
        MINISPIR_SMITHS = 0x95,
        SPIROBANKG_USB_VALNEVIA = 0x96,
        SPIROBANKG_USB_SMITHS = 0x97,
        EASYSPIRO_EMS = 0x98,
        OXI_VALNEVIA = 0xB0,
        OXI_SMITHS = 0xB1,
        OXI_DRARAVO = 0xB3,
        SPIRODOC = 0xC0,
        SPIROTEL_II = 0xC1,
        MINISPIR_II = 0xC2,
        MINISPIR_LT = 0xC3,
        MINISPIR_LT_POST = 0xC4,
        SPIROBANK_II_NEW = 0xC5,
        SPIROTEL_II_E_HEALT_MINI_LAB = 0xC6,
        SPIROBANK_II_BLE = 200,
        EASYSPIRO_II = 0xC9,
        SPIRODOC_PH = 0xCA,
        SPIROLAB_IV = 0xD0,
        PG_SPIRO = 0xD1,
        SPIROLAB_UK = 210, 
        SPIROLAB_LITE = 211,
        SPIROLAB_S = 212, 
        MINISPIR_S = 213, 
        SPIRODOC_HD_19 = 0xF0,
        SPIROLAB_NEW_19 = 0xF1,
        SPIROLAB_UK_19 = 0xF2,
        MINISPIR_19 = 245, 
        MINISPIR_LT_19 = 243,
        MINISPIR_LTP_19 = 244,
        SPIROLAB_LITE_19 = 0xF6,
        SPIROLAB_SUPER_19 = 0xF7,
        SPIROBANK_II_BLE_19 = 0xF8,
        SPIROBANK_II_19 = 0xF9,
        SPIROLAB_KOREA = 250,
        SPIROBANK_II_BLE_BRAZIL_19 = 251, 
        SPIROBANK_II_UK_19 = 0xFF,
        // names the device parsers (SymeTro) use
        Spirobank = 4096,
        SpirobankBt = 4097,
        SpirodocBt = 4098,
        SpirobankDesktop = 4099,
        SpirodocWlPulse = 4100,
        SpirodocUsb = 4101,
        SpirodocWlMasterPulse = 4102,
        SpirolabPlusUSB = 4103,
        SpirolabPlusOxi = 4104,
        SpirolabPlusCard = 4105,
        SpirolabPlusUSBCard = 4106,
        Spirobank2 = 4107,
        Spirolab3Usb = 4108,
        Spirolab3Wl = 4109,
        Spirolab3Card = 4110,
        Spirolab3Bt3009 = 4111,
        Spirolab3Bt = 4112,
        Spirolab3Wl3009 = 4113,
        Spirolab3Oxi = 4114,
        Spirolab3Pro = 4115,
        Spirolab3Bt3011 = 4116,
        Spirolab3Wl3011 = 4117,
        Spirolab3Bt3013 = 4118,
        Spirolab3Wl3013 = 4119,
        MicroUSBModuleProtocol = 4120,
        SpirodocMaster = 4121,
        Spirodoc = 4122,
        SpirodocMate = 4123,
        Spidrolab = 4124,
        Spider = 4125,
        Spiroscout = 4126,
        SpirodocBtPulse = 4127,
        SpirodocUsbPulse = 4128,
        SpirodocBtMasterPulse = 4129,
        SpirolabUK = 4130,
        Spirolab3UK = 4131,
        USB = 4132,
        NoDevice = 4133,
        QRK = 4134,
        SPIROLAB = 4135,
        ATPD = 4136,
        ATS = 4137,
        SAFETYCHECK = 4138,
        KFS_SPIROLAB = 4139,
        KFS_SPIROBANK = 4140,
        KFS_SPIROBANKGP = 4141,
        OXIMETER = 4142,
        QRK_OX = 4143,
        SECU_TEST = 4144,
        SPIROBANKGP = 4145,
        BTHV = 4146,
        SL = 4147,
        Master = 4148,
        SP = 4149,
        SB = 4150,
        EasyOne = 4151,
        typeSpirolabPlus = 4152,
        typeSpirolab = 4153,
        typeSpirolabXS = 4154,
        typePiccolo = 4155,
        typePiccoloXS = 4156,
        SpirobankII = 4157,
        ONEFLOW = 4158,
        MinispirLight = 4159,
        MS50U = 4160,
        MS40_ST = 4161,
        Spida5 = 4162,
        SpidaWeb = 4163,
        EasyOneConnect = 4164,
        BabyBody = 4165,
        // named by the firmware update (AlvaRo)
        SPIROLAB_BETA = 4166,
        // names the device layer (MidaVik) uses
        PC_10_STM32 = 4167,
        minispir_esi = 4168,
        minispir_plus = 4169,
        spirobank_plus_in2 = 4170,
        spirobank_lite = 4171,
        spirolab_plus_esi = 4172,
        spirolab_plus = 4173,
        SpirolabPlusWithIndirectBluetooth = 4174,
        spirobank_plus_V3 = 4175,
        spirobank_lite_v3 = 4176,
        spirodoc_plus_v3 = 4177,
        minispirlight = 4178,
        minispirlight_oxi = 4179,
        minispir_usb_MBC = 4180,
        minispirlight_MBC = 4181,
        spirodoc = 4182,
        spirotel = 4183,
        minispir_sensormex = 4184,
        minispir_wifi_new = 4185,
        spirotel_wifi = 4186,
        spirobank_smart_WIFI = 4187,
        minispir_usb_without_upgrade = 4188,
        spirodoc_plus = 4189,
        spirolab_wifi = 4190,
        spirolab_wifi_new = 4191,
        spirotel_v3_usb = 4192,
        spiroless = 4193,
        spirolab_wifi_manetometer_up_down = 4194,
        spirolab_wifi_dp_commands = 4195,
        minispir_dp = 4196,
        minispir_patient = 4197,
        SpirolabWithIndirectBluetooth = 4198,
        spirolab_BTLE = 4199,
        minispir_MBC = 4200,
        minispir_plus_V3_WIFI = 4201,
        spirolab_MBC = 4202,
        spirolab_wifi_MBC = 4203,
        spirobank_smart_BTLE = 4204,
        spirobank_smart_MBC = 4205,
        spirobank_smart_basic = 4206,
        // names the MileLix report code uses
        SMARTONE = 5000,
        Vmax229USB = 5001,
        // names the calibration screens (DrataRa) use
        MIRSPIRO = 5100, SPIROTOUCH = 5101, SPIROTECH = 5102, SPIROTECH_RFID = 5103, EASYONE_RFID = 5104, SPIROTECH_WIRELESS = 5105,
        VALNEVIA_SPIROTOUCH_WIRELESS = 5106, VALNEVIA_SPIROMODUS = 5107, VALNEVIA_SPIROPRO = 5108, VALNEVIA_SPIROPRO_USB = 5109,
        VALNEVIA_SPIROTOUCH_WIRELESS_GREEN = 5110, VALNEVIA_SPIROMODUS_TRIO = 5111, VALNEVIA_SPIROMODUS_RFID = 5112,
        VALNEVIA_SPIROTEST_WIRELESS_XS = 5113, VALNEVIA_SPIROTOUCH_WIRELESS_GREEN_XS = 5114, VALNEVIA_SPIROPRO_ADAPTED_PNEUMOTACH_XS = 5115,
        // name the Cyrinor platform check (DrataRa) uses
        EasyWPC = 5116
    }

    /// <summary>
    /// Implicit values 0 to 3, with LittleEndian as 0 and the default; the members from 20 onward
    /// are explicit.
    /// </summary>
    public enum Endianness
    {
        LittleEndian,
        BigEndian,
        MixedEndian,
        Unknown,
        // names the device parsers (SymeTro) use
        Module4312 = 20,
        LittleEndianSwapped = 21
    }

    /// <summary>
    /// The first block is implicit from NotSpecified = 0 to Otherormixed = 24, so its order fixes
    /// its numbers; for example, Hispanic is 17. The later blocks are explicit (30 to 35, 40 to 51,
    /// 60 to 83), which leaves 25 to 29, 36 to 39 and 52 to 59 unused. The default is NotSpecified.
    /// </summary>
    public enum EthnicCode
    {
        NotSpecified,
        Caucasian,
        Oriental,
        Chinese,
        Japanese,
        Polynesian,
        NorthIndian,
        SouthIndian,
        Pakistan,
        AfricanDescent,
        AfricanAmerican,
        MexicanAmerican,
        Aboriginal,
        NorthEastAsian,
        SouthEastAsian,
        Asian,
        Others,
        Hispanic,
        CentralAmerican,
        Cuban,
        Dominican,
        Mexican,
        PuertoRican,
        SouthAmerican,
        Otherormixed,
        // names the device parsers (SymeTro) use
        MiddleEastern = 30,
        LatinAmerican = 31,
        MalagasyRepublic = 32,
        Bangladesh = 33,
        Indian = 34,
        Hawaiian = 35,
        // ATS ethnic groups the predicted-value corrections (TordaTix) use
        CARIBBEAN = 40,
        KOREAN = 41,
        MENAS = 42,
        OTHER_PACIFIC_ISLANDER_ORIGIN = 43,
        OTHER_ASIAN_ORIGIN = 44,
        US_MEXICAN = 45,
        OTHER_HISPANIC = 46,
        MULTIRACIAL = 47,
        OTHER_EAST_INDIAN = 48,
        INDIAN_PAKISTANI_BANGLADESHI = 49,
        PERTO_RICAN = 50,
        CENTRAL_MEXICO = 51,
        // ethnic groups of the exchange files (WXP) and the ATS export (ZalvaZa)
        CaucasianOfMediterraneanOrigin = 60,
        CaucasianOfNoEuropeanOrigin = 61,
        Yakuts = 62,
        Taiwanese = 63,
        Filipino = 64,
        Thai = 65,
        NorthAmericanInDians = 66,
        Maya = 67,
        Pima = 68,
        CapeVerde = 69,
        Curacao = 70,
        Turkey = 71,
        NewGuinea = 72,
        Comoros = 73,
        Nepal = 74,
        B2 = 75,
        Xibo = 76,
        Riksha = 77,
        ASIAN_MIXED_ASIAN_OTHER_PREFERRED = 78,
        CAUCASIAN_CARIBBEAN = 79,
        CAUCASIAN_ASIAN = 80,
        CAUCASIAN_MIDEAST = 81,
        CAUCASIAN_NORTHAFRICAN = 82,
        // GLI 2021 race-neutral group of the ethnic group lists (DrataRa)
        RaceNeutral = 83,
    }

    /// <summary>
    /// Values 1 to 17 are pre-bronchodilator conditions and 18 to 47 are post-bronchodilator
    /// conditions; 0 is the default. Values 100 to 108 have the same names and numbers as
    /// Interpretation 100 to 108, so a cast between the two enums keeps their meaning only in that
    /// range. Elsewhere it does not: 1 here is PreMildObstruction, while Interpretation 1 is
    /// MildRestriction.
    /// </summary>
    public enum FVCPhysiopatologicalCondition
    {
        Unavaiable = 0,
        PreMildObstruction = 1,
        PreModerateObstruction = 2,
        PreModeratelySevereObstruction = 3,
        PreSevereObstruction = 4,
        PreVerySevereObstruction = 5,
        PreMildRestriction = 6,
        PreModerateRestriction = 7,
        PreModeratelySevereRestriction = 8,
        PreSevereRestriction = 9,
        PreVerySevereRestriction = 10,
        PreObstructionAndPossibleRestriction = 11,
        PreFixedUpperAirwayObstruction = 12,
        PreVaraibleExtrathoracicAirwayObstruction = 13,
        PreVaraibleIntrathoracicAirwayObstruction = 14,
        PreVariableUpperAirwaysSawToothObstruction = 15,
        PreProgressiveObstruction = 16,
        PreUnsatisfactoryCompliance = 17,
        PostBdCompletelyReversibleMildObstruction = 18,
        PostBdCompletelyReversibleModerateObstruction = 19,
        PostBdCompletelyReversibleModeratelySevereObstruction = 20,
        PostBdCompletelyReversibleSevereObstruction = 21,
        PostBdCompletelyReversibleVerySevereObstruction = 22,
        PostBdPartiallyReversibleMildObstruction = 23,
        PostBdPartiallyReversibleModerateObstruction = 24,
        PostBdPartiallyReversibleModeratelySevereObstruction = 25,
        PostBdPartiallyReversibleSevereObstruction = 26,
        PostBdPartiallyReversibleVerySevereObstruction = 27,
        PostBdNotReversibleMildObstruction = 28,
        PostBdNotReversibleModerateObstruction = 29,
        PostBdNotReversibleModeratelySevereObstruction = 30,
        PostBdNotReversibleSevereObstruction = 31,
        PostBdNotReversibleVerySevereObstruction = 32,
        PostBdNotReversibleMildRestriction = 33,
        PostBdNotReversibleModerateRestriction = 34,
        PostBdNotReversibleModeratelySevereRestriction = 35,
        PostBdNotReversibleSevereRestriction = 36,
        PostBdNotReversibleVerySevereRestriction = 37,
        PostBdPossibleRestrictionNotReversibleObstruction = 38,
        PostBdPossibleRestrictionReversibleObstruction = 39,
        PostBdNotReversibleFixedUpperAirwayObstruction = 40,
        PostBdNotReversibleVariableUpperExtrathoracicAirwayObstruction = 41,
        PostBdNotReversibleVariableUpperIntrathoracicAirwayObstruction = 42,
        PostBdNotReversibleVariableUpperAirwaysSawToothObstruction = 43,
        PostBdCompletelyReversibleProgressiveObstruction = 44,
        PostBdPartiallyReversibbleProgressiveObstruction = 45,
        PostBdNotReversibleProgressiveObstruction = 46,
        PostBdUnsatisfactoryCompliance = 47,
        PossibleRestriction = 100, 
        MildLungFunctionImpairment = 101, 
        ModerateLungFunctionImpairment = 102, 
        SevereLungFunctionImpairment = 103,
        MildLungFunctionImpairmentAndPossibleRestriction = 104, 
        ModerateLungFunctionImpairmentAndPossibleRestriction = 105, 
        SevereLungFunctionImpairmentAndPossibleRestriction = 106, 
        PossibleObstruction = 107, 
        PossibleObstructionAndPossibleRestriction = 108,
        // names VeldaTia uses
        AirwayObstructionMildGradeNonevaluableBronchodilatation = 200,
        AirwayObstructionMildToSevereGrade = 201,
        AirwayObstructionMildToSevereGradeNegativeBronchodilatation = 202,
        AirwayObstructionMildToSevereGradeNoBronchodilatation = 203,
        AirwayObstructionModerateGradeNonevaluableBronchodilatation = 204,
        AirwayObstructionModerateToSevereGrade = 205,
        AirwayObstructionModerateToSevereGradeNegativeBronchodilatation = 206,
        AirwayObstructionModerateToSevereGradeNoBronchodilatation = 207,
        AirwayObstructionSevereGradeNegativeBronchodilatation = 208,
        AirwayObstructionSevereGradeNoBronchodilatation = 209,
        AirwayObstructionSevereGradeNonevaluableBronchodilatation = 210,
        AirwayObstructionSevereGradePostBd = 211,
        AirwayObstructionVeryMildGradeNonevaluableBronchodilatation = 212,
        AirwayObstructionVerySevereGradeNegativeBronchodilatation = 213,
        AirwayObstructionVerySevereGradeNoBronchodilatation = 214,
        AirwayObstructionVerySevereGradeNonevaluableBronchodilatation = 215,
        AirwayObstructionVerySevereGradePostBd = 216,
        EANTest2021 = 217,
        EUTest2021 = 218,
        FEV1LowerThan808012021 = 219,
        FVCAndFEV1LowerThan808012021 = 220,
        FVCLowerThan808012021 = 221,
        MixedDisorder = 222,
        MixedDisorderNoBronchodilatation = 223,
        NonSpecificPattern2021 = 224,
        NormalPattern2021 = 225,
        NormalSpirometricBehavior = 226,
        NormalSpirometricBehaviorNegativeBronchodilatation = 227,
        NormalSpirometricBehaviorNoBronchodilatationDoidNotFulfillTestAcceptabilityCriteria = 228,
        NotInterpretable2021 = 229,
        PreTestUnclearTestNotAcceptableHigherStandardBronchoContractionGradeLessThanThreeMeetsMomentaryLimitation = 230,
        PreTestUnclearTestNotAcceptableHigherStandardBronchoContractionGradeMoreThanThreeMeetsMomentaryLimitation = 231,
        PreTestUnclearTestNotAcceptableHigherStandardNoBronchoDilatationMetDueToAcceptabilityCriteria = 232,
        PresenceOfBronchoconstrictionViaSpirometryWithNormalBehavior = 233,
        PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionMildToSevereGrade = 234,
        PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionModerateToSevereGrade = 235,
        PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionSevereInDegree = 236,
        PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionVerySevereDegree = 237,
        SPUTest2021 = 238,
        TestNotAcceptableUnclearConditionsPreAndPostTestDespiteMultipleHigherStandard = 239,
        UnclearTestNotAcceptableAcceptabilityCriteriaNotMet = 240,
        UnclearTestNotAcceptableRepeatabilityOfFev1ControlNotMet = 241
    }

    /// <summary>
    /// None is 0 and the default; Expiring is 1 and Inspiring is 2.
    /// </summary>
    public enum FlowDirection
    {
        None,
        Expiring,
        Inspiring
    }

    /// <summary>
    /// NotAvailable is 0, and the members after it count up implicitly to
    /// UnacceptableRepeatabilityOfTheSpirometryTests = 8. Inserting an entry there shifts those
    /// values, but not the explicit 20 and 21.
    /// </summary>
    public enum FvcManeuverError
    {
        NotAvailable = 0,
        InsufficientRapidMaximumInspiration,
        ExcessiveRespiratoryPause,
        StartOfForcedExpirationNotQuickEnough,
        ExpirationNotForcedEnough,
        CoughDuringForcedExpiration,
        ForcedExpirationNotProlongedEnough,
        ForcedExpirationWithMultipleBreaths,
        UnacceptableRepeatabilityOfTheSpirometryTests,
        // names VeldaTia uses
        VariableEffortOverTime = 20,
        PefDifferenceFromBestValueGreaterThan67ms = 21
    }

    /// <summary>
    /// Male is 0, so an unassigned gender reads as Male rather than as an unknown value.
    /// </summary>
    public enum GenderCode
    {
        Male,
        Female
    }

    /// <summary>
    /// Yes is 0 and No is 1, which is the reverse of the usual 0 = false convention; casting a 0/1
    /// flag straight to this enum turns 1 (true) into No.
    /// </summary>
    public enum GenericYesNo
    {
        Yes,
        No
    }

    /// <summary>
    /// NotAvailable is 16, not 0, so default(Interpretation) and any unassigned field read as
    /// NormalSpirometry. Values 0 to 15 grade restriction, obstruction and their combination from
    /// mild to very severe; 100 to 108 and 200 to 218 form separate blocks.
    /// </summary>
    public enum Interpretation
    {
        NormalSpirometry = 0,
        MildRestriction = 1,
        ModerateRestriction = 2,
        ModeratelySevereRestriction = 3,
        SevereRestriction = 4,
        VerySevereRestriction = 5,
        MildObstruction = 6,
        ModerateObstruction = 7,
        ModeratelySevereObstruction = 8,
        SevereObstruction = 9,
        VerySevereObstruction = 10,
        ObstructionAndPossibleRestrictionMild = 11,
        ObstructionAndPossibleRestrictionModerate = 12,
        ObstructionAndPossibleRestrictionModeratelySevere = 13,
        ObstructionAndPossibleRestrictionSevere = 14,
        ObstructionAndPossibleRestrictionVerySevere = 15,
        NotAvailable = 16,
        PossibleRestriction = 100, 
        MildLungFunctionImpairment = 101, 
        ModerateLungFunctionImpairment = 102, 
        SevereLungFunctionImpairment = 103,
        MildLungFunctionImpairmentAndPossibleRestriction = 104, 
        ModerateLungFunctionImpairmentAndPossibleRestriction = 105, 
        SevereLungFunctionImpairmentAndPossibleRestriction = 106, 
        PossibleObstruction = 107, 
        PossibleObstructionAndPossibleRestriction = 108,
        // names VeldaTia uses
        EANTest2021 = 200,
        EUTest2021 = 201,
        MixedPattern2021 = 202,
        NonSpecificPattern2021 = 203,
        Normal2021 = 204,
        NotInterpretable2021 = 205,
        ObstructivePattern2021 = 206,
        PostMixedDefectMildToSevere = 207,
        PostMixedDefectModerateToSevere = 208,
        PostMixedDefectSevere = 209,
        PostMixedDefectVeryMild = 210,
        PostMixedDefectVerySevere = 211,
        PostNormal = 212,
        PostObstructionMildToSevere = 213,
        PostObstructionModerateToSevere = 214,
        PostObstructionSevere = 215,
        PostObstructionVerySevere = 216,
        RestrictivePattern2021 = 217,
        SPUTest2021 = 218
    }

    /// <summary>
    /// Higher numbers are milder: GreenNormal is 6 and RedVerySevere is 1. A comparison such as a
    /// &gt; b therefore means a is less severe. NotAvailable is 0 and the default, so sorting by
    /// value puts unavailable results before the most severe ones.
    /// </summary>
    public enum InterpretationTrafficLight
    {
        GreenNormal = 6, 
        GreenMild = 5, 
        YellowModerate = 4, 
        YellowModeratelySevere = 3, 
        RedSevere = 2, 
        RedVerySevere = 1, 
        NotAvailable = 0,
    }

    /// <summary>
    /// Numbering starts at 1, so 0, the default of the type, matches no unit, and 37 is also
    /// unnamed. Undefined is an ordinary member (23), not the default.
    /// </summary>
    public enum MeasureUnitCode
    {
        L = 1,
        Lsec = 2,
        sec = 3,
        Percent = 4,
        Level = 5,
        YesNo = 6,
        mcg = 7,
        mL = 8,
        cm = 9,
        kg = 10,
        lb = 11,
        inch = 12,
        Years = 13,
        cLsec = 14,
        cL = 15,
        cLm = 16,
        BreathsMin = 17,
        csec = 18,
        Lmin = 19,
        nd = 20,
        Other = 21,
        mgmL = 22,
        Undefined = 23,
        µmol = 24,
        qtydose = 25,
        cbu = 26,
        mg = 27,
        Psec = 28,
        PerHour = 29,
        bpm = 30,
        g = 31,
        oz = 32,
        ft = 33,
        mm = 34,
        yd = 35,
        m = 36,
        msec = 38,
        mlSec = 39,
        mmHg = 40
    }

    public enum MeasureUnitType
    {
        Concentration,
        Dosage
    }

    /// <summary>
    /// Explicit values 0 to 3, one for each listed platform.
    /// </summary>
    public enum ValneviaSpiroApplication
    {
        MirspiroPRO_Windows=0,
        MirspiroPRO_MacOS=1,
        Mirspiro_Android=2,
        Mirspiro_iOS=3
    }

    /// <summary>
    /// Implicit values from Unknown = 0, the default, to FILE = 7; the order of declaration fixes
    /// each number.
    /// </summary>
    public enum OriginType
    {
        Unknown,
        RealTimeTest,
        DownloadedFromDevice,   
        ImportedFromLegacyWinspiroPro,
        ImportedFromOtherSoftware,
        ImportedFromEMR,
        Imported_From_ValneviaSpiroDatabase,
        FILE,
    }

    /// <summary>
    /// Continuos is 0 and the default; Pulse is 1.
    /// </summary>
    public enum OxygenPhaseType
    {
        Continuos,
        Pulse
    }

    /// <summary>
    /// A4 is 0 and the default; Letter is 1.
    /// </summary>
    public enum PaperSize
    {
        A4,
        Letter
    }
}
