/*
 * Converts a value between units of one family (volume, flow, mass, length and time) with a nested
 * switch. The outer switch picks the source unit, and the inner switch picks the target and
 * applies a fixed factor. Nothing is stored, so calls can be made in any order. Any pair the table
 * does not list comes back unchanged: a same-unit call, a pair across families, or a source with
 * no outer case. The result therefore never shows that no conversion happened.
 */
using System;

namespace BradeRio
{
    /// <summary>
    /// Stateless conversion table; GetParamaterMeasuredValue calls it with the stored unit as
    /// source and the requested unit as target.
    /// </summary>
    public static class MeasureUnitConverter
    {        
        /// <summary>
        /// Pure double arithmetic with no rounding or range checks: negative values, NaN and
        /// infinity are simply multiplied, and factors such as 0.1 can leave floating-point noise
        /// in the last digits.
        /// </summary>
        public static double ConvertMeasureUnit(MeasureUnitCode typeConvertingFrom, double passedValue, MeasureUnitCode typeConvertingTo)
        {
            // Each inner default returns passedValue, which covers converting a unit to itself (5
            // mL to mL gives 5) as well as unsupported targets.
            switch (typeConvertingFrom)
            {
                // Millilitres divide by 10 to centilitres and by 1000 to litres, so 250 mL gives
                // 25 cL or 0.25 L.
                case MeasureUnitCode.mL:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.cL:
                            return passedValue * 0.1;
                        case MeasureUnitCode.L:
                            return passedValue * 0.001; ;
                        default:
                            return passedValue;
                    }
                // 1 cL is 10 mL and 0.01 L, so 33 cL gives 330 mL or 0.33 L.
                case MeasureUnitCode.cL:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.mL:
                            return passedValue * 10;
                        case MeasureUnitCode.L:
                            return passedValue * 0.01;
                        default:
                            return passedValue;
                    }
                // 1.5 L gives 1500 mL or 150 cL.
                case MeasureUnitCode.L:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.mL:
                            return passedValue * 1000;
                        case MeasureUnitCode.cL:
                            return passedValue * 100;
                        default:
                            return passedValue;
                    }
                // For flow rates, per-second and per-minute differ by 60 and centilitres and
                // litres by 100. Both factors apply when both parts change.
                case MeasureUnitCode.cLsec:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.cLm:
                            return passedValue * 60;
                        case MeasureUnitCode.Lsec:
                            return passedValue * 0.01;
                        case MeasureUnitCode.Lmin:
                            // 5 cL/s is 300 cL/min, which is 3 L/min.
                            return passedValue * 60 * 0.01;
                        default:
                            return passedValue;
                    }
                // Per minute to per second divides by 60, so 600 cL/min is 10 cL/s or 0.1 L/s.
                case MeasureUnitCode.cLm:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.Lsec:
                            return passedValue / 60 * 0.01;
                        case MeasureUnitCode.Lmin:
                            return passedValue * 0.01;
                        case MeasureUnitCode.cLsec:
                            return passedValue / 60;
                        default:
                            return passedValue;
                    }
                // 0.5 L/s gives 3000 cL/min (0.5 × 100 × 60), 30 L/min or 50 cL/s.
                case MeasureUnitCode.Lsec:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.cLm:
                            return passedValue * 100 * 60;
                        case MeasureUnitCode.Lmin:
                            return passedValue * 60;
                        case MeasureUnitCode.cLsec:
                            return passedValue * 100;
                        // Only the litres-per-second branch targets this unit; 0.5 L/s gives 500.
                        case MeasureUnitCode.mlSec:
                            return passedValue * 1000;
                        default:
                            return passedValue;
                    }
                // 3 L/min gives 300 cL/min, 0.05 L/s or 5 cL/s (3 × 100 / 60).
                case MeasureUnitCode.Lmin:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.cLm:
                            return passedValue * 100;
                        case MeasureUnitCode.Lsec:
                            return passedValue / 60;
                        case MeasureUnitCode.cLsec:
                            return passedValue * 100 / 60;
                        default:
                            return passedValue;
                    }
                // Metric mass targets are powers of ten, and pounds and ounces use fixed factors;
                // 500 g gives 0.5 kg or about 1.1 lb.
                case MeasureUnitCode.g:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.kg:
                            return passedValue / 1000;
                        case MeasureUnitCode.mg:
                            return passedValue * 1000;
                        case MeasureUnitCode.mcg:
                            return passedValue * 1000000;
                        case MeasureUnitCode.lb:
                            return passedValue * 0.00220462262185d;
                        case MeasureUnitCode.oz:
                            return passedValue * 0.03527396195;
                        default:
                            return passedValue;
                    }
                // 2 kg gives 2000 g, 2,000,000 mg or 2,000,000,000 mcg.
                case MeasureUnitCode.kg:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.g:
                            return passedValue * 1000;
                        case MeasureUnitCode.mg:
                            return passedValue * 1000000;
                        case MeasureUnitCode.mcg:
                            // 1000000000 still fits in int, and multiplying it by a double yields
                            // a double, so large inputs do not overflow.
                            return passedValue * 1000000000;
                        case MeasureUnitCode.lb:
                            return passedValue * 2.20462262185d;
                        case MeasureUnitCode.oz:
                            return passedValue * 35.27396195;
                        default:
                            return passedValue;
                    }
                // 2500 mg gives 2.5 g or 0.0025 kg.
                case MeasureUnitCode.mg:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.g:
                            return passedValue / 1000;
                        case MeasureUnitCode.kg:
                            return passedValue / 1000000;
                        case MeasureUnitCode.mcg:
                            return passedValue * 1000;
                        case MeasureUnitCode.lb:
                            // The per-kilogram pound factor is scaled by 10^-6. The ounce factor
                            // uses 10^-5 because its mantissa is written as 3.527… rather than
                            // 35.27….
                            return passedValue * (2.20462262185d * Math.Pow(10, -6));
                        case MeasureUnitCode.oz:
                            return passedValue * (3.527396195d * Math.Pow(10, -5));
                        default:
                            return passedValue;
                    }
                // 5000 mcg gives 0.005 g or 5 mg.
                case MeasureUnitCode.mcg:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.g:
                            return passedValue * Math.Pow(10, -6);
                        case MeasureUnitCode.kg:
                            return passedValue * Math.Pow(10, -9);
                        case MeasureUnitCode.mg:
                            return passedValue / 1000;
                        case MeasureUnitCode.lb:
                            return passedValue * 2.20462d * Math.Pow(10, -9);
                        case MeasureUnitCode.oz:
                            return passedValue * 3.5274d * Math.Pow(10, -8);
                        default:
                            return passedValue;
                    }
                // 2 lb gives 907.184 g, 0.907184 kg or 32 oz.
                case MeasureUnitCode.lb:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.g:
                            return passedValue * 453.592d;
                        case MeasureUnitCode.kg:
                            return passedValue * 0.453592;
                        case MeasureUnitCode.mg:
                            return passedValue * 453592;
                        case MeasureUnitCode.mcg:
                            return passedValue * 453592370;
                        case MeasureUnitCode.oz:
                            // 16f is a float literal that is promoted to double; 16 is exact in
                            // both types.
                            return passedValue * 16f;
                        default:
                            return passedValue;
                    }
                // 8 oz gives 226.796 g, and 0.0625 is 1/16, so 8 oz is also 0.5 lb.
                case MeasureUnitCode.oz:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.g:
                            return passedValue * 28.3495d;
                        case MeasureUnitCode.kg:
                            return passedValue * 0.0283495d;
                        case MeasureUnitCode.mg:
                            return passedValue * 28349.5d;
                        case MeasureUnitCode.mcg:
                            // 2.83495 × 10^7 is 28,349,500, the milligram factor times 1000.
                            return passedValue * 2.83495d * Math.Pow(10, 7);
                        case MeasureUnitCode.lb:
                            return passedValue * 0.0625;
                        default:
                            return passedValue;
                    }
                // Inches divide by 12 or 36 for feet and yards, and multiply by 25.4 per
                // millimetre; 24 in gives 2 ft, 60.96 cm or 0.6096 m.
                case MeasureUnitCode.inch:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.ft:
                            return passedValue / 12;
                        case MeasureUnitCode.yd:
                            return passedValue / 36;
                        case MeasureUnitCode.mm:
                            return passedValue * 25.4;
                        case MeasureUnitCode.cm:
                            return passedValue * 2.54;
                        case MeasureUnitCode.m:
                            return passedValue * 0.0254;
                        default:
                            return passedValue;
                    }
                // 6 ft gives 72 in, 2 yd or 1.8288 m.
                case MeasureUnitCode.ft:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.inch:
                            return passedValue * 12;
                        case MeasureUnitCode.yd:
                            return passedValue / 3;
                        case MeasureUnitCode.mm:
                            return passedValue * 304.8;
                        case MeasureUnitCode.cm:
                            return passedValue * 30.48;
                        case MeasureUnitCode.m:
                            return passedValue * 0.3048;
                        default:
                            return passedValue;
                    }
                // 2 yd gives 72 in, 6 ft or 1.8288 m.
                case MeasureUnitCode.yd:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.inch:
                            return passedValue * 36;
                        case MeasureUnitCode.ft:
                            return passedValue * 3;
                        case MeasureUnitCode.mm:
                            return passedValue * 914.4;
                        case MeasureUnitCode.cm:
                            return passedValue * 91.44;
                        case MeasureUnitCode.m:
                            return passedValue * 0.9144;
                        default:
                            return passedValue;
                    }
                // Imperial targets use precomputed reciprocals: 1/25.4, 1/304.8 and 1/914.4. 254
                // mm gives about 10 in.
                case MeasureUnitCode.mm:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.inch:
                            return passedValue * 0.03937007874015748d;
                        case MeasureUnitCode.ft:
                            return passedValue * 0.0032808398950131233d;
                        case MeasureUnitCode.yd:
                            return passedValue * 0.0010936132983377076d;
                        case MeasureUnitCode.cm:
                            return passedValue / 10;
                        case MeasureUnitCode.m:
                            return passedValue / 1000;
                        default:
                            return passedValue;
                    }
                // Same reciprocals scaled by 10; 30.48 cm gives about 1 ft, and 5 cm gives 50 mm
                // or 0.05 m.
                case MeasureUnitCode.cm:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.inch:
                            return passedValue * 0.39370078740157477d;
                        case MeasureUnitCode.ft:
                            return passedValue * 0.03280839895013123d;
                        case MeasureUnitCode.yd:
                            return passedValue * 0.010936132983377077d;
                        case MeasureUnitCode.mm:
                            return passedValue * 10;
                        case MeasureUnitCode.m:
                            return passedValue / 100;
                        default:
                            return passedValue;
                    }
                // Reciprocals scaled by 1000; 1 m gives about 39.37 in or 1000 mm.
                case MeasureUnitCode.m:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.inch:
                            return passedValue * 39.370078740157474d;
                        case MeasureUnitCode.ft:
                            return passedValue * 3.2808398950131235d;
                        case MeasureUnitCode.yd:
                            return passedValue * 1.0936132983377078d;
                        case MeasureUnitCode.mm:
                            return passedValue * 1000;
                        case MeasureUnitCode.cm:
                            return passedValue * 100;
                        default:
                            return passedValue;
                    }
                // 1.5 s gives 150 cs or 1500 ms.
                case MeasureUnitCode.sec:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.csec:
                            return passedValue * 100;
                        case MeasureUnitCode.msec:
                            return passedValue * 1000;
                        default:
                            return passedValue;
                    }
                // 250 cs gives 2.5 s or 2500 ms.
                case MeasureUnitCode.csec:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.sec:
                            return passedValue / 100;
                        case MeasureUnitCode.msec:
                            return passedValue * 10;
                        default:
                            return passedValue;
                    }
                // 1500 ms gives 1.5 s or 150 cs.
                case MeasureUnitCode.msec:
                    switch (typeConvertingTo)
                    {
                        case MeasureUnitCode.sec:
                            return passedValue / 1000;
                        case MeasureUnitCode.csec:
                            return passedValue / 10;
                        default:
                            return passedValue;
                    }
            }
            // Every inner switch returns, so this is reached only when the source unit matches no
            // outer case.
            return passedValue;
        }
    }
}
