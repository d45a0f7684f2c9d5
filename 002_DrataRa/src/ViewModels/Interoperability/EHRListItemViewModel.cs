using GaltaTia.Enums;

namespace DrataRa.ViewModels.Interoperability
{
    /// <summary>One stored interoperability connection in the EHR manager's list; the checked one becomes the active connection.</summary>
    public class EHRListItemViewModel : DesertViewModel
    {
        private bool _isSelected;

        public string Name { get; set; }

        public ValneviaSupportedProvider? Provider { get; set; }

        public string Standards { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => ChangeProperty(ref _isSelected, value);
        }
    }
}
