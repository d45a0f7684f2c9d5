/*
 * Holds the display data of one worklist row: id, name, creation date and label, fixed at
 * construction. Only PatientsCount and IsSelected can change later, and they raise change
 * notifications through ChangeProperty.
 */
namespace DrataRa.ViewModels
{
    public class WorklistItemViewModel : DesertViewModel
    {
        private int _patientsCount;
        private bool _isSelected;

        public WorklistItemViewModel(int patientCount, string id, string name, string creationDate, string rightLabel)
        {
            PatientsCount = patientCount;
            Id = id;
            Name = name;
            CreationDate = creationDate;
            RightLabel = rightLabel;
        }

        public string Id { get; }
        public string Name { get; }
        public string RightLabel { get; }
        public string CreationDate { get; }
        public int PatientsCount { get => _patientsCount; set => ChangeProperty(ref _patientsCount, value); }
        public bool IsSelected { get => _isSelected; set => ChangeProperty(ref _isSelected, value); }
    }
}
