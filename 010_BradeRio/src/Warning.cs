/*
 * Values start at 1, so default(Warning) is 0, which no member names.
 */
namespace BradeRio;

         public enum Warning
        {
            LowPreFEV2575 = 1, LowFEV1perc, LowPostFEV2575, HighChgFEV2575prePost
        }
