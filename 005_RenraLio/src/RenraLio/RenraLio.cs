/*
 * Shared chart support. An extension maps chart types to the trial type code of the test they
 * plot. Constants supply series names, oximetry series titles and bin labels for histogram-style
 * charts. A process-wide notification center relays trial clicks as int events to subscribers and
 * holds a color table keyed by int.
 */
using System;
using System.Collections.Generic;

namespace RenraLio
{
    public static class ChartTypeExtensions
    {
        /// <summary>
        /// Groups the spirometry curves, calibration, bronchial challenge and real-time FVC views
        /// under FVC. MVV and VC have their own groups, and all OXY_ views fall under Oximetry.
        /// </summary>
        public static BradeRio.TrialTypeCode GetTrialType(this ChartType chartType)
        {
            return chartType switch
            {
                ChartType.FVC_FlowVolume or
                ChartType.FVC_FlowVolume_PREOnly or
                ChartType.FVC_FlowVolumeStaggered or
                ChartType.FVC_VolumeTime or
                ChartType.FVC_VolumeTimeStaggered or
                ChartType.FVC_FlowVolumeAtsStandard or
                ChartType.FVC_VolumeTimeAtsStandard or
                ChartType.Calibration_FlowVolume or
                ChartType.Broncho_Challenge_Fev1_Fall or
                ChartType.FVC_RealTime_FlowVolume or
                ChartType.FVC_RealTime_VolumeTime => BradeRio.TrialTypeCode.FVC,

                ChartType.MVV_VolumeTime => BradeRio.TrialTypeCode.MVV,

                ChartType.VC_VolumeTime or
                ChartType.VC_RealTime_VolumeTime => BradeRio.TrialTypeCode.VC,

                ChartType.OXY_SpO2Bpm or
                ChartType.OXY_Vmu or
                ChartType.OXY_Position or
                ChartType.OXY_SpO2BpmWithDesat or
                ChartType.OXY_SpO2_RealTime or
                ChartType.OXY_Bpm_RealTime or
                ChartType.OXY_Oxygen or
                ChartType.OXY_SpO2Bar or
                ChartType.OXY_BpmBar or
                ChartType.OXY_PlethysmographicCurve or
                 ChartType.OXY_SleepDesatBar => BradeRio.TrialTypeCode.Oximetry,


                _ => throw new ArgumentException()
            };
        }
    }

    

    

    public static class ValneviaChartConstants
    {
        internal const string Series1Name = "Series1";
        internal const string Series2Name = "Series2";
        internal const string Series3Name = "Series3";
        internal const string Series4Name = "Series4";
        internal const string Series5Name = "Series5";
        internal const string Series6Name = "Series6";
        internal const string Series7Name = "Series7";
        internal const string Series8Name = "Series8";
        internal const string Series9Name = "Series9";
        internal const string Series10Name = "Series10";
        internal const string SeriesPredLlnName = "seriesPredLln";
        internal const string SeriesPredUlnName = "seriesPredUln";
        internal const string SeriesPredictedAreaName = "seriesPredAreaName";
        internal const string BarSeriesName = "BarSeries";

        /// <summary>
        /// These static initializers run once, when the class is first initialized, so they keep
        /// the resource text for the culture in effect at that moment; a later change to
        /// strings.Culture does not update them.
        /// </summary>
        public static string OximetrySpo2SeriesTitle = JalbeRo.Properties.strings.Spo2Series;
        public static string OximetryBpmSeriesTitle = JalbeRo.Properties.strings.BpmSeries;

        public static double MinFlowMax = 14;

        /// <summary>
        /// Seven buckets: everything below 70 in one bucket, then five-point bins from 70 up to 99.
        /// </summary>
        internal static string[] SpO2Labels =
        [
            "<70",
            "70-74",
            "75-79",
            "80-84",
            "85-89",
            "90-94",
            "95-99"
        ];

        /// <summary>
        /// Fourteen buckets: below 30, twelve ten-wide bins from 30 to 149, then a top bucket.
        /// </summary>
        internal static string[] BpmLabels =
        [
            "<30",
            "30-39",
            "40-49",
            "50-59",
            "60-69",
            "70-79",
            "80-89",
            "90-99",
            "100-109",
            "110-119",
            "120-129",
            "130-139",
            "140-149",
            "> 150"
        ];

        /// <summary>
        /// Six buckets: ten-wide bins from 10 to 59, then 60 and above.
        /// </summary>
        internal static string[] SleepDesatLabel =
        [
            "10-19", "20-29", "30-39","40-49", "50-59", ">=60"
        ];
    }


    public class ChartNotificationCenter
    {
        #region Singleton
        private static ChartNotificationCenter _instance;
        /// <summary>
        /// The instance is created on first access through ??= and is then reused for the life of
        /// the process.
        /// </summary>
        private static ChartNotificationCenter Instance => _instance ??= new ChartNotificationCenter();
        #endregion Singleton

        #region EventHandler
        private event EventHandler<int> OnTrialClick;
        /// <summary>
        /// With isSubscribing false the handler is removed; removing a handler that was never added
        /// leaves the event unchanged.
        /// </summary>
        public static void SubscribeOnTrialClick(EventHandler<int> eventHandler, bool isSubscribing)
        {
            if (isSubscribing)
                Instance.OnTrialClick += eventHandler;
            else
                Instance.OnTrialClick -= eventHandler;
        }

        /// <summary>
        /// The singleton is passed as sender. With no subscribers the ?. makes the call do nothing.
        /// </summary>
        public static void TrialClick(int args) => Instance.OnTrialClick?.Invoke(Instance, args);
        #endregion EventHandler

        /// <summary>
        /// Starts empty and can be replaced as a whole through the setter.
        /// </summary>
        public static Dictionary<int, ValneviaUtilities.Visual.ColorWrapper> TrialColors { get; set; } = [];
    }
}
