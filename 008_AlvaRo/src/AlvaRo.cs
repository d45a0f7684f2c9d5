using AlvaRo;
using AlvaRo.Models;
using AlvaRo.Utilities;
using BradeRio;
using CyreMex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#pragma warning disable

namespace AlvaRo
{
    /// <summary>
    /// Indications of how much a reached volume can be a correction
    /// </summary>
    public enum CalibrationReachedVolumeError
    {
        /// <summary>
        /// No errors found
        /// </summary>
        None,
        /// <summary>
        /// Missing reached volume to change phase
        /// </summary>
        NotEnoughReachedVolumeToChangePhase,
        /// <summary>
        /// Missing points
        /// </summary>
        NotEnoughPointsInsideTheVolumeThreshold
    }

    public enum FirmwareHeaderParseResult
    {
        Success,
        Header_Not_Found,
        Error_While_Parsing
    }

    public enum FwUpdateDeviceStatus
    {
        IN_BOOT = -1,
        EMPTY_ARCHIVE = 0,
        NOT_EMTPTY_ARCHIVE = 1,
        PIN_PROTECTED = 2,
        NO_ARCHIVE_SIZE_RETURNED = 3
    }

    public enum FwUpdateUserStatus
    {
        INITIAL_VALUE = -2,
        DEVICE_IN_BOOT_DOWNLOAD_ARCHIVE = -1,
        NOT_VERIFIED_SERIAL_NUMBER = 0,
        INCOMPATIBILITY_WITH_WINSPIROPRO = 1,
        FREE_TO_PROCEED = 2
    }
    public interface IValneviaComm
    {
        Endianness Endianness { set; }
        event EventHandler<ProgressArchiveArgs> OnArchiveProgress;
        event EventHandler<CompleteArchiveArgs> OnArchiveComplete;
        event EventHandler<TestCompleteArgs> OnTestComplete;
        event EventHandler<FV_CurvePointArgs> OnFvcCurvePoint;
        event EventHandler<VT_CurvePointArgs> OnVtCurvePoint;
        event EventHandler<VT_CurvePointArgs> OnVcCurvePoint;
        event EventHandler<VT_CurvePointArgs> OnMvvCurvePoint;
        event EventHandler OnStartVentilatoryProfile;
        event EventHandler<SpirometryTimerArgs> OnTimerChanged;
        event EventHandler<PlateauOrFet15IndicatorArgs> OnPlateauOrFet15Reached;
        event EventHandler<RfidTurbineInfoEventArgs> OnRfidTurbineInfoReceived;
        event EventHandler<CalibrationBtpsEventArgs> OnCalibrationBtps;
        event EventHandler<CalibrationResultsArgs> OnCalibrationResults;
        event EventHandler<CalibrationVolumePacketArgs> OnCalibrationVolumePacketReceived;
        event EventHandler<CalibrationFlowsReceivedArgs> OnUpdateNumberOfFlowsReceivedForRange;
        event EventHandler<CalibrationRealTimeCompleteArgs> OnCalibrationRealTimeAcquisitionComplete;
        event EventHandler<TestEndMode> OnCalibrationAborted;
        event EventHandler<CalibrationChangePhaseArgs> OnCalibrationChangePhase;
        event EventHandler<CalibrationOnReachedRangeVolumeArgs> OnCalibrationReachedRangeVolume;
        event EventHandler<OximetryCurvePointArgs> OnOximetryCurvePoint;
        event EventHandler<HeartRateCurvePointArgs> OnHeartRateCurvePoint;
        event EventHandler OnFingerNotInserted;
        event EventHandler OnCableDisconnected;
        event EventHandler<ErrorsArgs> OnError;
        ushort GetDevicePID();
        DeviceRawInfoWithPid GetDeviceRawInfoWithPid();
        int GetDeviceInfo(ref byte[] StartUpSequence, ref ushort DevicePID);
        bool DeviceHaveArchive();
        void GetDeviceArchive();
        void StopGettingArchive();
        void StartFVCTest(TurbineType turbine, bool isAnStm32Device);
        void StartVCTest(TurbineType turbine, bool isAnStm32Device);
        void StartMVVTest(TurbineType turbine, bool isAnStm32Device);
        void StartOximetryTest(bool withPletismographicCurve, bool isAnStm32Device);
        void StopFvcTest(bool isAnStm32Device, bool withoutResults = false);
        void StopVcTest(bool isAnStm32Device, bool withoutResults = false);
        void StopMvvTest(bool isAnStm32Device, bool withoutResults = false);
        void StopOximetryTest(bool isAnStm32Device, bool withoutResults = false);
        Task<CompleteHrBytesEventArgs> GetHrPoints(bool isAnStm32Device);
        void StartCalibration(TurbineType turbine, int syringeVolumeL,
            Dictionary<CalibrationRange, double[]> rangeTresholdsLs,
            int volumeChgPercentTreshold, int maxNumOfManeuvers, float calibrationCheckErrorTreshold,
            float calibrationCorrectionErrorTreshold, bool isAnStm32Device, bool isCalibrationCheck = false, bool isCalibration2 = false, float slowFlowWeight = 1, float mediumFlowWeight = 1, float fastFlowWeight = 1);
        void StopCalibration(bool withoutResults, bool resetDeviceCorrections, bool isAnStm32Device);
        double GetBtps();
        bool GetCurrentCalibrationErrors(out CalibrationError calibrationError, bool isAnStm32Device);
        int SendCalibrationDateTime(TurbineType turbine, bool isAnStm32Device);
        bool SendCalibrationCorrectionsToDevice(CalibrationError correction, bool isAnStm32Device);
        int GetDeviceConfiguration(ref byte[] deviceConfig);
        int SetDeviceConfiguration(byte[] deviceConfig);
        bool UnlockDevice(byte[] pin, out byte attemptsLeft);
        int GetNumberOfConnectedDevices();
        Task ResetDeviceToOriginalCorrectionsAsync(bool isAnStm32Device);
        void ResetCalibrationInfo();
        RfidTurbineInfo GetRfidData();
        bool WriteRfidData(byte[] data);
        bool IsDeviceReady();
        byte[] DownloadWorkList();
        bool UploadWorkList(byte[] bytes);
        int GetHardwareLogsLength();
        string[] GetAllHardwareLogs();
        bool ClearHardwareLogs();
    }

    internal enum ValneviaCommand : byte
    {
        //------------------TX CMD
        cod_On = 0x00,          //accensione mira
        cod_VC = 0x02,          //vc
        cod_MVV = 0x04,         //mvv
        cod_FVC = 0x08,         //fvc
        cod_FVC_POST = 0xE9,    //fvc con post



        //------------------RX CMD
        cod_VC_M = 0x82,        //VC matricola
        cod_MVV_M = 0x84,       //MVV matricola
        cod_FVC_M = 0x88,       //FVC matricola
        cod_FVC_POST_M = 0xE8,  //Fvc post 

        cod_OSS = 0x10,         //PLET TEST
        cod_OSS_C = 0x11,       //PLET TEST + PAZ
        cod_CAN = 0x1C,         //stop test
        cod_NEWPAZ = 0xA0,      //inizio per chi lo invia
        cod_LAST = 0xA2,        //stringa = identificativo + tot curve + tot esami + ...
        Cod_LAST_OXY = 0xD0,    // Whole oximetria study sent by Device (Main Board)
        cod_ARC = 0xC0,         //START ARCHIVIO
        cod_ARC2 = 0xC2,
        cod_RXAPRO = 0xC4,      //messaggio da winspiro arrivato correttamente "ACK""
        cod_TXAPRO = 0xC5,      //messaggio da aPRO verso WinSPIRO "ACK""
        cod_TX_ARC = 0xC7,
        cod_TX_ARC2 = 0xC8,

        cod_OFF = 0xF0,         //spegnimento mira

        //--------------PROGRAMMAZIONE MIRA
        cod_1_STEP = 5,         //passo 1 programmazione
        cod_2_STEP = 6,         //passo 2 programmazione
        cod_FEEDBACK = 0xB0,    //feedback
        cod_CURVE = 0xA3,       //indica codice per inizio punti curva

        //----------------------------------
        cod_ESC = 27,
        cod_CR = 13,
        cod_LOAD = 128,
        cod_SERIALNUMBER = 177,
        cod_TX_EP0 = 178,

        //----------CALIBRAZIONE	
        LEGGIPACCHETTO = 1,     //costante per leggere i primi N bytes di un pacchetto
        cod_RX_CALIBR = 0x81,   //da PC a MIRA per chiedere START della calibratura nuova
        cod_CALIBR = 0x86,      //da MIRA a PC per rispondere START della calibratura nuova
        cod_CALIBR_M = 0x89,    //da MIRA a PC per rispondere la matricola
        cod_TX_CALIBR = 0x85,   //da MIRA a PC per dire COMINCIA inspirazione
        cod_GET_DEVICE_PROTOCOL = 0x0A,  //from device to PC, for specific device protocol version
        cod_GET_DEVICE_INFO = 0x0B, //request info from device
        cod_TX_CALIBR_DATETIME = 0x8C,

        //---------INFO CHANNELS
        cod_FIP = 4,    //FLUSSO INSPIRATORIO PIENO
        cod_EVC = 1,    //ESPIRATORIO VC
        cod_NOS = 2,    //nostri, da qui recuperare rors ATPS, PEF, DELTA VOL
        cod_STEPV = 48,
        cod_STEPt = 64,
        cod_TEMP = 80,
        cod_INFO_NUM_USE_M = 96, //from device, often number for VC test
        cod_INFO_NUM_USE_R = 97, //from device, often number for MVV
        cod_FLU = 16,   //from device, often current flow
        cod_VOL = 32,   //from device, often current volume
        cod_PLATEAU = 25, //from device, plateau reached
        cod_FET15 = 26,   //from device, for/et15 reached

        Cod_OSS_SIGNAL_MIN = 0xF1,  //signal min for oximetry
        Cod_OSS_SIGNAL_MAX = 0xF8,  //signal max for oximetry
        Cod_OSS_INSERT_FINGER = 0xFA, // Please Insert Your Finger
        Cod_OSS_SENSOR_UNPLUGGED = 0xF9, // Sensor unplugged
        Cod_OSS_PR = 0xF0,
        Cod_OSS_PLET_OFF_AND_SIGNAL = 0xFB,
        Cod_OSS_PLET_ON_AND_SIGNAL = 0xFC,
        Cod_SpO2_VAL = 0xED,
        Cod_HR_VAL = 0xEE,

        cod_EXP_VOL = 0xA1,  //Calcolo del volume espiratorio
        cod_INS_VOL = 0xA3,  //Calcolo del volume inspiratorio
        cod_BTPS = 0x87,     //From device for BTPS VALUE

        Cod_TX_PIN = 0xC9,             // PIN for data exchand PIN protected device

        Cod_VT_10MS = 0xE0,
        Cod_FT_10MS = 0xDF,
        Cod_LEN_10MS = 0xDE,

        // 0xFF: Status of the current connected device
        Cod_DEVICE_STATE = 0xFF,

        //Cod tag tx/rx
        COD_RX_TAG = 0xCF,
        COD_TX_TAG = 0xCE,

        COD_RX_STRUCT_TAG = 0xCD,

        // Worklist part
        COD_TX_WORKING = 0xC6,
        COD_RX_WORKING = 0xC7,

        //------------------Firmware management and file sending
        COD_LENGTH_FW_LOGS = 0x3A,
        COD_REQUEST_FW_PACKET = 0x3B,
        COD_READ_FW_PACKET = 0x3C,
        COD_CLEAR_FW_LOGS = 0x3D,

        // Spirometry 2
        COD_TX_TAG_ALL = 0xCC,
    }

    /// <summary>
    /// User status for upgrade process (used to stop process)
    /// </summary>
    public enum UpgradeFirmwareStatus
    {
        //============= Starting upgdrade =============

        InfoDevice = 0x04,
        VerifyDevice = 0x05,
        VerifyFirmware = 0x06,
        //============= Starting upgdrade =============


        /// <summary>
        /// Nothing sent.
        /// </summary>
        Initializing = 0x00,

        /// <summary>
        /// At this point file is parsed.
        /// </summary>
        Parsing = 0x01,

        /// <summary>
        /// At this point is writing to target device.
        /// </summary>
        Write = 0x02,

        /// <summary>
        /// Confirming sent firmware data.
        /// </summary>
        Verify = 0x03,

        Password_Request = 0x09,

        /// <summary>
        /// Upgrade completed successfully.
        /// </summary>
        Complete = 0x0A,

        /// <summary>
        /// ARCHIVE!=EMPTY, PASSWORD!=NONE, SOFTWARE_REVISION!=NEW
        /// </summary>
        WarningArchiveBoot = 0x5F,

        /// <summary>
        /// The target is using a newer version of the firmware than the one being loaded.
        /// </summary>
        WarningNewAts = 0x60,

        /// <summary>
        /// A generic error has occurred. See WarningType parameter on UpgradeFirmwareArgs
        /// </summary>
        Warning = 0x61,

        /// <summary>
        /// Warning for Boot/fw revision.
        /// </summary>
        WarningBoot = 0x62,

        /// <summary>
        /// A generic error has occurred. See ErrorType parameter on UpgradeFirmwareArgs
        /// </summary>
        Error = 0x63
    }
    /// <summary>
    /// Possible states of the device ready to receive new commands
    /// </summary>
    public enum UsbDeviceStatus
    {
        //Serial port ready
        Ready = 0x00,
        Busy = 0xFF
    }
}

namespace AlvaRo.Models
{
    using AlvaRo;
    using BradeRio;

    internal enum HrPointType : byte
    {
        VtPoints = 0x00,
        FtPoints = 0x01
    }
}
