namespace RenraLio
{
  /// <summary>
  /// Enum that describes the type of Chart. 
  /// </summary>
  public enum ChartType
  {
    /// <summary>
    /// with single flow volume curve
    /// </summary>
    FVC_FlowVolume,
    /// <summary>
    /// with a single pre-broncho flow volume curve
    /// </summary>
    FVC_FlowVolume_PREOnly,
    /// <summary>
    /// with multi flow volume curve staggered
    /// </summary>   
    FVC_FlowVolumeStaggered,
    ///<summary>
    /// with a single volume time curve 
    /// </summary> 
    FVC_VolumeTime,
    ///<summary>
    /// with prebd flow volume curve and parametrized bd flow volume curve 
    /// </summary> 
    FVC_Broncho_Challenge_FlowVolume,
    ///<summary>
    /// with prebd flow volume and  bd flow volume curves staggered
    /// </summary>
    FVC_VolumeTimeStaggered,
    ///<summary>
    ///with a single volume time curve scaled for mvv
    /// </summary>
    MVV_VolumeTime,
    ///<summary>
    ///with a single volume time curve scaled for vc
    /// </summary>
    VC_VolumeTime,
    ///<summary>
    /// with two time curve 
    /// </summary>
    OXY_SpO2Bpm,
    ///<summary>
    /// with one time curve 
    /// </summary>
    OXY_Vmu,
    ///<summary>
    /// with one time curve 
    /// </summary>
    OXY_Position,
    ///<summary>
    /// with two time curve and desaturation point
    /// </summary>
    OXY_SpO2BpmWithDesat,
    ///<summary>
    /// with two time curve and score line
    /// </summary>
    OXY_SpO2BpmHolter,
    ///<summary>
    /// with two time curve and phaseBar Chart
    /// </summary>
    OXY_SpO2BpmWithPhase,
    ///<summary>
    /// with single flow volume curve
    /// </summary>
    FVC_FlowVolumeAtsStandard,
    ///<summary>
    /// with single volume time curve
    /// </summary>
    FVC_VolumeTimeAtsStandard,
    ///<summary>
    /// with single flow volume curve
    /// </summary>
    Calibration_FlowVolume,
    ///<summary>
    /// with single flow volume curve
    /// </summary>
    Calibration2FlowVolume,
    ///<summary>
    /// fev1 time chart
    /// </summary>
    Broncho_Challenge_Fev1_Fall,
    ///<summary>
    /// single flow volume curve for FVC test type
    /// </summary>
    FVC_RealTime_FlowVolume,
    ///<summary>
    /// single volume time curve for FVC test type
    /// </summary>
    FVC_RealTime_VolumeTime,
    ///<summary>
    /// single volume time curve for VC test type
    /// </summary>
    VC_RealTime_VolumeTime,
    ///<summary>
    /// single volume time curve for MVV test type
    /// </summary>
    MVV_RealTime_VolumeTime,
    ///<summary>
    /// time saturation curve for OXI test type
    /// </summary>
    OXY_SpO2_RealTime,
    ///<summary>
    /// time HeartRate curve for OXI test type
    /// </summary>
    OXY_Bpm_RealTime,
    ///<summary>
    /// with oxygen curve 
    /// </summary>
    OXY_Oxygen,
    ///<summary>
    /// with saturation bar chart
    /// </summary>
    OXY_SpO2Bar,
    ///<summary>
    /// with heart rate time bar chart
    /// </summary>
    OXY_BpmBar,
    ///<summary>
    /// with plethysmographic curve
    /// </summary>
    OXY_PlethysmographicCurve,
    OXY_SleepDesatBar,
    SPIRO_TREND,
    ESI
  }
}
