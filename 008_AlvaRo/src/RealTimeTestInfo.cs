/*
 * Holds the running state of one real-time test: the current flow, volume, time and curve
 * derivative, the step sizes, the last packet, the oximetry signal, the test type and the flow
 * direction. There is no constructor or logic. Every member is internal and mutable: numbers start
 * at 0, arrays at null and enums at their defaults until the code driving the test fills them.
 */
using BradeRio;

namespace AlvaRo
{
    class RealTimeTestInfo
    {
        #region allTest

        internal float CurrFlow
        {
            get;
            set;
        }

        internal float CurrVolume
        {
            get;
            set;
        }

        internal float CurrTime
        {
            get;
            set;
        }

        internal byte[] VolumeStepBuffer
        {
            get;
            set;
        }

        internal float VolumeStepInCentiLiters
        {
            get;
            set;
        }

        internal float TimeStep_s
        {
            get;
            set;
        }

        internal byte[] TestPacket
        {
            get;
            set;
        }

        internal int OximetrySignal
        {
            get;
            set;
        }

        internal TestType CurrTestType
        {
            get;
            set;
        }

        internal FlowDirection CurrFlowDirection
        {
            get;
            set;
        }

        internal float CurveDerivative
        {
            get;
            set;
        }

        #endregion
    }
}
