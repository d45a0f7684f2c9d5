using BradeRio;
using System;
using System.Collections.Generic;

namespace SymeTro
{
    /// <summary>
    /// Enumeration for all the test types
    /// </summary>
    internal enum FLTEST_STRUCT
    {
        /// <summary>
        /// MT_PV - PEAK WIND
        /// </summary>
        mt_PV = 0,
        /// <summary>
        /// MT_VC - SLOW TEST
        /// </summary>
        mt_VC = 1,
        /// <summary>
        /// MT_MVV - VOLUNTARY MAXIMUM
        /// </summary>
        mt_MVV = 2,
        /// <summary>
        /// MT_FVC - FORCED TEST
        /// </summary>
        mt_FVC = 3,
        /// <summary>
        /// MM_OSS - OXIMETRY 
        /// </summary>
        mt_OSS = 5,
        /// <summary>
        /// MT_ELONGATO - UNKNOWN
        /// </summary>
        mt_ELONGATO = 6,
        /// <summary>
        /// MT_FINEP - UNKNOWN
        /// </summary>
        mt_FINEP = 7,
        /// <summary>
        /// MM_NOTTE - UNKNOWN
        /// </summary>
        mm_NOTTE = 8,
        /// <summary>
        /// MM_CAMMINO - Six minutes test
        /// </summary>
        mm_CAMMINO = 9,
        /// <summary>
        /// MM_MONITOR - Monitor test
        /// </summary>
        mm_MONITOR = 10,
        /// <summary>
        /// MM_SFORZO - TEST SFORZO
        /// </summary>
        mm_SFORZO = 11,
        /// <summary>
        /// MM_SPOT
        /// </summary>
        mm_SPOT = 12,
        /// <summary>
        /// MM_HOLTER
        /// </summary>
        mm_HOLTER = 13,
    }

    /// <summary>
    /// Interface for all VALNEVIA Device families
    /// </summary>
    internal interface IDeviceFamily
    {
        CommunicationType CommunicationType { get; }

        Patient PatientToLink { get; set; }

        event System.EventHandler<ArchiveSessionParsedArgs> OnArchiveSessionParsed;

        event System.EventHandler<ArchiveParsingCompleteArgs> OnArchiveParsingComplete;

        event System.EventHandler<ArchiveParsingProgressArgs> OnArchiveParsingProgress;

        /// <summary>
        /// Method to parse a spirometer single trial
        /// </summary>
        /// <param name="realTimeTestResult">the real time test result array of bytes</param>
        /// <param name="realTimeCurvePoints">the real time curve points array of bytes</param>
        /// <param name="testType">the real time test result type</param>
        /// <returns>the spriometer trial</returns>
        /// <see cref="TrialSpiro"/> 
        TrialSpiro ParseSpirometryTest(byte[] realTimeTestResult, byte[] realTimeCurvePoints, TestType testType);

        /// <summary>
        /// Method to parse an oximetry single trial
        /// </summary>
        /// <param name="realTimeTestResult">the real time test result array of bytes</param>
        /// <param name="realTimeCurvePoints">the real time curve points array of bytes</param>
        /// <returns>the oximetry trial</returns>
        /// <see cref="TrialOxi"/>
        TrialOxi ParseOximetryTest(byte[] realTimeTestResult, byte[] realTimeCurvePoints);


        /// <summary> 
        /// Method to pars a device calibration (any kind of calibration)
        /// </summary>
        /// <param name="realTimeTestResult">the real time test result array of bytes</param>
        /// <param name="realTimeCurvePoints">the real time curve points array of bytes</param>
        /// <param name="rangeTresholds">values associated to calibration types of calibration type</param>
        /// <returns>a calibration</returns>
        /// <see cref="Calibration"/>
        Calibration ParseCalibration(byte[] realTimeTestResult, byte[] realTimeCurvePoints, Dictionary<CalibrationRange, double[]> rangeTresholds);

        /// <summary>
        /// Parses a device Archive
        /// </summary>
        /// <param name="archiveBuffer">the archive to parse as array of bytes</param>
        void ParseArchive(byte[] archiveBuffer);



        void StopArchiveParsing();
    }
}
