/*
 * Represents one patient row in the export view, with name, birth date, gender and group ids bound
 * through ChangeProperty. Its add and remove commands put this instance into, or take it out of,
 * the shared ExportingItems collection of ExportInfoViewModel.Instance. Items there are matched by
 * Id, not by reference. IsAddEnabled tracks which of the two actions the row offers.
 */
using ValneviaUtilities.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace DrataRa.ViewModels
{
    public  class ExportPatientItemViewModel: BaseViewModel
    {
        /// <summary>
        /// Starts at -1 until assigned; export membership is keyed on this value, so rows still at
        /// -1 all count as the same exported entry.
        /// </summary>
        private int _id = -1;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                ChangeProperty(ref _id, value);
            }
        }
        private string _completeName;
        public string CompleteName
        {
            get
            {
                return _completeName;
            }
            set
            {
                ChangeProperty(ref _completeName, value);
            }
        }
        private string _birthDate;
        public string BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                ChangeProperty(ref _birthDate, value);
            }
        }
        public string NameIntitials { get; set; }
        private List<int> _groupIds;
        public List<int> GruopIds
        {
            get
            {
                return _groupIds;
            }
            set
            {
                ChangeProperty(ref _groupIds, value);
            }
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                ChangeProperty(ref _isSelected, value);
            }
        }

        private bool _isAdded;
        public bool IsAdded
        {
            get
            {
                return _isAdded;
            }
            set
            {
                ChangeProperty(ref _isAdded, value);
            }
        }

        private bool isAddEnabled = true;
        public bool IsAddEnabled
        {
            get 
            {
                return isAddEnabled;
            }
            set 
            {
                ChangeProperty(ref isAddEnabled, value);
            }
        }
        public string Gender {  get; set; }

        /// <summary>
        /// Each read builds a new command bound to ExportPatient; RemovePatient below does the same
        /// for UnexportPatient.
        /// </summary>
        public SimpleCommand AddPatient
        {
            get
            {
                return new SimpleCommand(ExportPatient);
            }
        }
        public SimpleCommand RemovePatient
        {
            get
            {
                return new SimpleCommand(UnexportPatient);
            }
        }

        /// <summary>
        /// Removes the first exported item with the same Id, which may be another instance than
        /// this one. IsAddEnabled becomes true even when nothing matched.
        /// </summary>
        public void UnexportPatient()
        {
            if (ExportInfoViewModel.Instance.ExportingItems.ToList().Exists(ei => ei.Id == Id))
            {
                ExportInfoViewModel.Instance.ExportingItems.Remove(ExportInfoViewModel.Instance.ExportingItems.First(ei => ei.Id == Id));
            }
            this.IsAddEnabled = true;
        }

        /// <summary>
        /// Adds this instance only when no item with its Id is already exported, so a second add is
        /// ignored. IsAddEnabled becomes false either way.
        /// </summary>
        public void ExportPatient()
        {
            if (!ExportInfoViewModel.Instance.ExportingItems.ToList().Exists(ei =>ei.Id == Id))
            {
                ExportInfoViewModel.Instance.ExportingItems.Add(this);
            }
            this.IsAddEnabled = false;
        }
    }
}
