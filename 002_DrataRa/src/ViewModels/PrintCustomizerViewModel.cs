/*
 * Extends the parameter customizer with a list of print options for the print layout chosen by
 * ParameterTableEnum. The options list is rebuilt whenever the base builds parameter rows and on
 * reset, from either the stored or the default option values of a PrintOptionService. Saving
 * writes the parameter settings first and then the option states. Parameters listed as mandatory
 * for the print type cannot be unchecked.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BradeRio;
using MileLix;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Helper.Services;

namespace DrataRa.ViewModels
{
    public abstract class PrintCustomizerViewModel : BaseParametersCustomizerViewModel
    {
        public virtual bool IsCustomizableParametersListVisible
        {
            get; 
        } = true;

        private ObservableCollection<PrintOptionListElementViewModel> _options;

        protected override ObservableCollection<CustomizableParameterViewModel> ItemsToDeselect
        {
            get
            {
                // The base returns the live row collection, so removing from it drops mandatory
                // rows from SpirometryParametersItems itself. The loop walks a copy, which allows
                // removing during it.
                ObservableCollection<CustomizableParameterViewModel> base_items = base.ItemsToDeselect;
                List<CustomizableParameterViewModel> items = base_items.ToList();
                var mandatoryParameters = PrintType.GetMandatoryParametersCode();
                foreach (var item in items)
                {
                    if (mandatoryParameters.ToList().Contains(item.ParameterCode))
                        base_items.Remove(item);
                }
                return base_items;
            }
        }

        /// <summary>
        /// Value requires ParameterTableEnum to map to a print type, and it throws otherwise.
        /// </summary>
        private PrintType PrintType => ParameterTableEnum.GetPrintType().Value;

        public ObservableCollection<PrintOptionListElementViewModel> OptionsObservableCollection
        {
            get
            {
                if (_options is null)
                {
                    _options = GetOptionsValues(false);
                }
                return _options;
            }
            set
            {
                _options = value;
                NotifyPropertyChanged(nameof(OptionsObservableCollection));
            }
        }

        protected PrintCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        protected override void OnParameterCreation(bool isDefault)
        {
            // Called from the base while rows are built, so the options are reloaded with the same
            // default or stored choice.
            OptionsObservableCollection = GetOptionsValues(isDefault);
        }

        protected override void ResetToDefault(object param)
        {
            base.ResetToDefault(param);
            OptionsObservableCollection = GetOptionsValues(true);
        }


        /// <summary>
        /// This is not an override of the base SaveParameters: it saves without closing the popup
        /// or raising ReloadResults.
        /// </summary>
        internal async Task SaveParameters()
        {
            await SaveParametersTask(false);
        }

        /// <summary>
        /// The false default applies only to calls typed as this class. The base's ConfirmCommand
        /// path calls through the base declaration and so passes true.
        /// </summary>
        protected override async Task SaveParametersTask(bool closePopup = false)
        {
            
            await base.SaveParametersTask(closePopup);

            
            var printOptionsService = new PrintOptionService(ParameterTableEnum);
            foreach (var opt in printOptionsService.DefaultValuesDictionary)
            {
                var printOption = opt.Key;
                // Every option the service knows is written, and one with no row in the list, such
                // as RightToLeft outside Japanese culture, is saved as false.
                printOptionsService.PrintOptionDictionary[printOption] = OptionsObservableCollection.FirstOrDefault(o => o.PrintOption == printOption)?.IsChecked ?? false;
            }
            PrintConfiguration settings = printOptionsService.GetPrintConfiguration();
            printOptionsService.SavePrintSettingsIntoDb();

            settings.PaperSize = SettingService.GetSingle<PaperSize>(SyviVia.Enums.SettingKey.Print_Paper_Size);
        }

        #region ProtectedMethods       
        private ObservableCollection<PrintOptionListElementViewModel> GetOptionsValues(bool forceDefault)
        {
            return new(GetPrintOptionsValues(forceDefault));
        }
        
        private IEnumerable<PrintOptionListElementViewModel> GetPrintOptionsValues(bool forceDefault)
        {
            PrintOptionService printOptionService = new(ParameterTableEnum);

            Dictionary<PrintOption, bool> dict = forceDefault
                ? printOptionService.DefaultValuesDictionary
                : printOptionService.PrintOptionDictionary;

            // Rows are yielded lazily and are created when the ObservableCollection constructor
            // enumerates them.
            foreach (KeyValuePair<PrintOption, bool> kvp in dict)
            {
                // RightToLeft is offered only under Japanese culture, and every other option is
                // always listed.
                if (kvp.Key != PrintOption.RightToLeft || CultureConfiguration.IsJapanese())
                {
                    PrintOptionListElementViewModel printOptionListElement = new()
                    {
                        PrintOption = kvp.Key,
                        ParentViewModel = this,
                        CheckCommand = new RelayCommand(CheckCommand)
                    };
                    printOptionListElement.IsChecked = kvp.Value;
                    yield return printOptionListElement;
                }
            }
        }

        internal override bool CanUncheckParameter(BradeRio.ParameterCode parameterCode)
        {
            var mandatoryParameters = PrintType.GetMandatoryParametersCode();
            // With no mandatory list, no parameter may be unchecked; otherwise only the mandatory
            // ones are kept checked.
            if (mandatoryParameters == null) return false;
            return !mandatoryParameters.Contains(parameterCode);
        }

        private void CheckCommand(object obj)
        {
            // The command parameter must be a PrintOption, and Single throws unless exactly one
            // row has it.
            var option = (PrintOption)obj;
            PrintOptionListElementViewModel vm = OptionsObservableCollection.Single(item => item.PrintOption == option);
            vm.IsChecked = !vm.IsChecked;
        }

        #endregion
    }
}
