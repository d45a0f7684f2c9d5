/*
 * Lists the stored interoperability connections and marks the one whose id matches the
 * connection-id setting. On confirm, it saves the chosen connection and opens the matching
 * connection popup. The list is built lazily on first read and rebuilt whenever the
 * InteroperabilityConnectionChanged event arrives, which also closes the top popup.
 */
using SyviVia.Enums;
using BradeRio;
using GaltaTia.Enums;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;
using DrataRa.Views.Interoperability;

namespace DrataRa.ViewModels.Interoperability
{
    internal class EHRManagerViewModel : DesertViewModel
    {
        public EHRManagerViewModel() : base(DesertEvent.InteroperabilityConnectionChanged)
        {
        }

        public override void OnEventChanged(DesertEvent appEvent, object? parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            if (appEvent == DesertEvent.InteroperabilityConnectionChanged)
            {
                // Closes the current popup before rebuilding, so the list is reloaded from the
                // stored connections.
                PopupUtility.ClosePopup(false);
                LoadAllConnections();
            }
        }

        /// <summary>
        /// Both commands are recreated on every read.
        /// </summary>
        public SimpleCommand ConfirmCommand => new(Confirm);
        public SimpleCommand CancelCommand => new(Cancel);


        private List<EHRListItemViewModel>? interoperabilityConnections;

        public List<EHRListItemViewModel> InteroperabilityConnections
        {
            get
            {
                // Builds the list on first access. LoadAllConnections always assigns the field,
                // which is why the return uses the null-forgiving operator.
                if (interoperabilityConnections == null)
                {
                    LoadAllConnections();
                }
                return interoperabilityConnections!;
            }
        }


        private void Confirm()
        {
            ValneviaSupportedProvider selectedConnection = ValneviaSupportedProvider.UNKNOWN;
            // Every selected item writes its id to the setting, so if several were selected, the
            // last one in list order wins. With none selected, the provider stays UNKNOWN and the
            // default branch runs.
            foreach (EHRListItemViewModel connection in InteroperabilityConnections)
            {
                if (connection.IsSelected)
                {
                    SettingService.UpdateSetting(SettingKey.Interoperability_Connection_Id, true, connection.Id);
                    selectedConnection = connection.Provider!.Value;
                }
            }
            switch (selectedConnection)
            {
                case ValneviaSupportedProvider.DDS:
                    // DDS setup is open only to the platinum version; other versions get the
                    // purchase prompt and no connection popup.
                    if (VersionUtility.IsPlatinumVersion)
                    {
                        PopupUtility.PushPopup(new DDSConnectionUserControl(0), PopupType.GENERAL_POPUP);
                    }
                    else
                    {
                        AdvertisementService.ShowPopupToBuyPlatinum();
                    }
                    break;
                case ValneviaSupportedProvider.DORTARIO:
                    PopupUtility.PushPopup(new DortarioConnectionUserControl(0), PopupType.GENERAL_POPUP);
                    break;
                default:
                    PopupUtility.PushPopup(new EHRConnectionUserControl(0), PopupType.GENERAL_POPUP);
                    break;
            }
        }

        private void Cancel()
        {
            PopupUtility.PopPopup();
        }

        private void LoadAllConnections()
        {
            interoperabilityConnections = new List<EHRListItemViewModel>();
            // The stored connection id decides which list item starts out selected.
            int idInteroperabilityConnection = SettingService.GetSingleInteger(SettingKey.Interoperability_Connection_Id, forceGetDefault: false);
            // A separate unit of work is resolved here and disposed when the loop ends.
            using (IInteroperabilityUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IInteroperabilityUnitOfWork>())
            {
                foreach (var item in unitOfWork.GetAllConnections())
                {
                    // Connections whose provider is HSP_CONSORTIUM, EPIC, CERNER or ALL_SCRIPTS
                    // are left out of the list.
                    if (item.Provider is not (ValneviaSupportedProvider.HSP_CONSORTIUM
                        or ValneviaSupportedProvider.EPIC or ValneviaSupportedProvider.CERNER or ValneviaSupportedProvider.ALL_SCRIPTS))
                    {
                        EHRListItemViewModel menuItem = new()
                        {
                            Name = item.Name,
                            Id = item.Id,
                            Provider = item.Provider,
                            IsSelected = item.Id == idInteroperabilityConnection,
                            Standards = string.Join(", ", item.InteroperabilityConfigurations.Select(c => c.InteroperabilityStandard.ToCustomString()).Distinct())

                        };
                        interoperabilityConnections.Add(menuItem);
                    }
                }
            }
        }
    }
}
