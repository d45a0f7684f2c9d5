/*
 * Builds AutoMapper maps that turn measurement parameters into display models whose Value is a
 * formatted string. Each map passes one numeric source field (measured, predicted, LLN, percent
 * predicted or z-score), together with the unit and code, to GetParameterValue, which picks the
 * decimal places, rounds and formats it. The best and best-post maps inherit the base Parameter
 * map through IncludeBase.
 */
using System;
using AutoMapper;
using BradeRio;
using DrataRa.Models.Result;
using ParameterCode = BradeRio.ParameterCode;

namespace DrataRa.Services;

public class ParameterMappingProfile : Profile
{
    public ParameterMappingProfile()
    {
        CreateMap<Parameter, ParameterModel>()
            .ForMember(d => d.Value,
                s => s.MapFrom(x => GetParameterValue(x.MeasuredValue, x.MeasureUnit, false, x.Code)));

        CreateMap<ParameterSpiro, ParameterBestModel>()
            .IncludeBase<Parameter, ParameterModel>();

        CreateMap<ParameterSpiro, ParameterBestPostModel>()
            .IncludeBase<Parameter, ParameterModel>();

        CreateMap<ParameterSpiro, ParameterPredictedModel>()
            .ForMember(d => d.Value,
                s => s.MapFrom(x => GetParameterValue(x.PredictedValue, x.MeasureUnit, false, x.Code)));

        CreateMap<ParameterSpiro, ParameterSLLModel>()
            .ForMember(d => d.Value,
                s => s.MapFrom(x => GetParameterValue(x.LlnValue, x.MeasureUnit, false, x.Code)));

        CreateMap<ParameterSpiro, ParameterPercentPredictedModel>()
            .ForMember(d => d.Value,
                s => s.MapFrom(x => GetParameterValue(x.MeasuredValuePercPred, x.MeasureUnit, false, x.Code)));

        CreateMap<ParameterSpiro, ParameterPercentPredictedPostModel>()
            .ForMember(d => d.Value,
                s => s.MapFrom(x => GetParameterValue(x.MeasuredValuePercPred, x.MeasureUnit, false, x.Code)));

        CreateMap<ParameterSpiro, ParameterZScoreModel>()
            .ForMember(d => d.Value,
                s => s.MapFrom(x => GetParameterValue(x.zScoreValue, x.MeasureUnit, false, x.Code)));
    }

    internal static string GetParameterValue(double value, MeasureUnitCode measureUnit, bool addPlusIfPositive = false, ParameterCode code = ParameterCode.UNKNOWN)
    {
        string format;
        int roundDigits = 0;
        switch (measureUnit)
        {
            case MeasureUnitCode.L:
            case MeasureUnitCode.Lsec:
            case MeasureUnitCode.mlSec:
            case MeasureUnitCode.Lmin:
            case MeasureUnitCode.mmHg:
                format = "{0:0.00}";
                roundDigits = 2;
                // MOTERR is shown as a whole number even when its unit would otherwise give two
                // decimals.
                if (code == ParameterCode.MOTERR)
                {
                    format = "{0:0}";
                    roundDigits = 0;
                }
                break;
            default:
                format = "{0:0}";
                break;
        }

        // MEE_FEES ignores the unit rule: zero gets no decimals and anything else gets two, so
        // 0.456 becomes "0.46".
        if (code == ParameterCode.MEE_FEES)
        {
            (format, roundDigits) = value == 0 ? ("{0:0}", 0) : ("{0:0.00}", 2);
        }

        // Math.Round rounds midpoints to even by default, so 2.5 with no digits becomes 2 and
        // prints "2".
        value = Math.Round(value, roundDigits);

        // The sign check runs on the rounded value, so a tiny positive number that rounds to zero
        // gets no plus.
        if (addPlusIfPositive && value > 0)
        {
            format = "+" + format;
        }

        // A zero after rounding prints as "--", so 0.004 in litres also shows "--" rather than
        // "0.00".
        return value != 0 ? string.Format(format, value) : "--";
    }
}
