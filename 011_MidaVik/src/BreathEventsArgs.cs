/*
 * Immutable value types carrying breath measurements. Since they are structs, each handler
 * receives its own copy, and none of them derives from EventArgs.
 */
namespace MidaVik
{
    // Flow and volume
    public struct FlowAndVolumeArgs
    {
        public FlowAndVolumeArgs(float flow, float volume)
        {
            Flow = flow;
            Volume = volume;
        }

        public float Flow { get; }

        public float Volume { get; }
    }

    // Volume and time
    public struct VolumeAndTimeArgs
    {
        public VolumeAndTimeArgs(double time, double volume)
        {
            Time = time;
            Volume = volume;
        }

        public double Time { get; }

        public double Volume { get; }
    }

    // Incentive
    public struct IncentiveArgs
    {
        /// <summary>
        /// IsExpiratory tells which breathing direction Value belongs to.
        /// </summary>
        public IncentiveArgs(double value, bool isExpiratory)
        {
            Value = value;
            IsExpiratory = isExpiratory;
        }

        public double Value { get; }

        public bool IsExpiratory { get; }
    }
}
