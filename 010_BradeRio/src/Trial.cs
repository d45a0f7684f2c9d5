#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio;
/// <summary>
/// Trial class for VALNEVIA
/// </summary>
[Serializable]
public class Trial : BaseModel, ICloneable
{
    private List<CurvePoint> _curvePoints;
    private byte[] _curvePointsCompressed;
    private List<Parameter> _parameters;
    private byte[] _parametersCompressed;

    #region foreign keys

    public int? SessionId { get; set; }
    public virtual Session Session { get; set; }

    public int? DeviceId { get; set; }
    public virtual DeviceInfo Device { get; set; }

    #endregion


    public virtual TrialOrigin TrialOrigin { get; set; }


    #region Properties

    /// <summary>
    /// Date and time 
    /// </summary>
    public DateTime DateAndTime { get; set; }


    /// <summary>
    /// Type of the trial
    /// </summary>
    public TrialTypeCode TrialType { get; set; }


    /// <summary>
    /// Subtype of the trial
    /// </summary>
    public TrialSubTypeCode TrialSubType { get; set; }


    /// <summary>
    /// The temperature measured in degrees Celsius
    /// </summary>
    public int TempCelsius { get; set; }


    /// <summary>
    /// The temperature measured in degrees Fahrenheit
    /// </summary>
    public int TempFahrenheit => (int)(1.8 * TempCelsius) + 32;


    /// <summary>
    /// Trial Status
    /// </summary>
    public TrialStatus? Status { get; set; }


    /// <summary>
    /// Notes about the session
    /// </summary>
    public string Notes { get; set; }

    #endregion

    #region CurvePoints
    public virtual List<CurvePoint> CurvePoints
    {
        get
        {
            if (_curvePoints == null)
            {
                _curvePoints = CurvePointsUtility.DecompressCurvePoints(_curvePointsCompressed, DateAndTime, Parameters);
            }
            return _curvePoints;
        }
        set
        {
            _curvePoints = value;
        }
    }

    public byte[] CurvePointsCompressed
    {
        get
        {
            if (_curvePoints != null && _curvePoints.Count > 0 && TrialType == TrialTypeCode.Oximetry)
            {
                _curvePointsCompressed =
                    CurvePointsUtility.CompressCurvePointsOxi(_curvePoints.ConvertAll(c => (CurvePointOxi)c));
            }
            return _curvePointsCompressed;
        }
        set
        {
            _curvePointsCompressed = value;
        }
    }

    #endregion CurvePoints

    #region Parameters

    /// <summary>
    ///     List of variables for trial
    /// </summary>
    public virtual List<Parameter> Parameters
    {
        get
        {
            if (_parameters == null)
            {
                _parameters = Utils.DecompressParameters(_parametersCompressed, TrialType);
            }
            return _parameters;
        }
        set => _parameters = value;
    }

    /// <summary>
    /// Input and output of parameters from database
    /// </summary>
    public byte[] ParametersCompressed
    {
        get
        {
            if (_parameters != null && _parameters.Count > 0)
            {
                _parametersCompressed = Utils.CompressParameters(_parameters);
            }
            return _parametersCompressed;
        }
        set
        {
            _parametersCompressed = value;
            _parameters = null;
        }
    }

    #endregion

    public Trial()
    {
    }

    public void AddParameter(Parameter parameter)
    {
        Parameters.Add(parameter);
    }

    public double GetParamaterMeasuredValue(ParameterCode code, MeasureUnitCode? measureUnit = null)
    {
        return ParametersUtility.GetParamaterMeasuredValue(Parameters, code, measureUnit);
    }

    #region ICloneable

    /// <summary>
    /// Creates a new object that is a copy of the current Trial 
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public object Clone()
    {
        return MemberwiseClone();
    }
    #endregion ICloneable
}
