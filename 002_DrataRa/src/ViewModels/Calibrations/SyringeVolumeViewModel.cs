/*
 * Holds one syringe volume in whole litres for selection lists, with display text such as "3 L".
 */
using DrataRa.ViewModels;

namespace DrataRa.ViewModels.Calibrations
{
    public class SyringeVolumeViewModel
    {
        public SyringeVolumeViewModel(int volumeInLiters)
        {
            VolumeInLiters = volumeInLiters;
        }

        public int VolumeInLiters { get; set; }

        public string Description => VolumeInLiters.ToString() + " L";
    }
}
