/*
 * Holds seven oximetry result values as ready-made strings for display. Each setter raises a
 * change notification through ChangeProperty. No parsing or formatting happens here, so whatever
 * text a caller assigns is shown as is.
 */
namespace DrataRa.ViewModels.OximetryExam.Results
{
    public class HolterOxiParameterViewModel : DesertViewModel
    {
        /// <summary>
        /// All values start as empty strings rather than null, so bound fields show blank until a
        /// caller fills them.
        /// </summary>
        private string _numDesatValue = string.Empty;
        private string _durationAVGValue = string.Empty;
        private string _peakDesatValue = string.Empty;
        private string _desatAVGValue = string.Empty;
        private string _numPulseVarValue = string.Empty;
        private string _nOD89Value = string.Empty;
        private string _OD90Value = string.Empty;

        public string NumDesatValue
        {
            get => _numDesatValue;
            set => ChangeProperty(ref _numDesatValue, value);
        }

        public string DurationAVGValue
        {
            get => _durationAVGValue;
            set => ChangeProperty(ref _durationAVGValue, value);
        }

        public string PeakDesatValue
        {
            get => _peakDesatValue;
            set => ChangeProperty(ref _peakDesatValue, value);
        }

        public string DesatAVGValue
        {
            get => _desatAVGValue;
            set => ChangeProperty(ref _desatAVGValue, value);
        }

        public string NumPulseVarValue
        {
            get => _numPulseVarValue;
            set => ChangeProperty(ref _numPulseVarValue, value);
        }

        public string NOD89Value
        {
            get => _nOD89Value;
            set => ChangeProperty(ref _nOD89Value, value);
        }

        /// <summary>
        /// NOD90Value reads and writes _OD90Value; keep the two together if either is renamed.
        /// </summary>
        public string NOD90Value
        {
            get => _OD90Value;
            set => ChangeProperty(ref _OD90Value, value);
        }
    }
}
