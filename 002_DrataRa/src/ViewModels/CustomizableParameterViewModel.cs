/*
 * Represents one parameter row in the customizer list. Its checkbox state defers to the owning
 * customizer, and its top border thickens on hover.
 */
using BradeRio;
using System.Windows;

namespace DrataRa.ViewModels
{
    public class CustomizableParameterViewModel : DesertViewModel
    {
        private static readonly Thickness _defaultBorderThickness = new(0, 0, 0, 1);
        private static readonly Thickness _mouseHoverBorderThickness = new(0, 4, 0, 1);

        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Selecting always sticks, while unchecking happens only if the owner allows it.
                // The notification is raised either way, so a refused uncheck snaps the bound
                // checkbox back. CustomizerViewModel must be set before this runs.
                if (value || CustomizerViewModel.CanUncheckParameter(ParameterCode))
                {
                    _isSelected = value;
                    CustomizerViewModel.UsingDefaultSettings = false;
                }
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        private bool _isSelected;
        
        public Thickness BorderThickness
        {
            get => _borderThickness;
            set => ChangeProperty(ref _borderThickness, value);
        }

        private Thickness _borderThickness = _defaultBorderThickness;
        
        public ParameterCode ParameterCode { get; set; }

        public string LocalizedDescription => ParameterCode.ToCustomString();

        public BaseParametersCustomizerViewModel CustomizerViewModel { get; set; }
        public void SetSelected(bool selected) => IsSelected = selected;
        public void SetMouseHoverEffect() => BorderThickness = _mouseHoverBorderThickness;
        public void ResetMouseHoverEffect() => BorderThickness = _defaultBorderThickness;

        /// <summary>
        /// A new command is built on each read, and it toggles through SetSelected so the owner's
        /// rule still applies.
        /// </summary>
        public SimpleCommand CheckCommand => new(() => { SetSelected(!_isSelected); });
    }
}
