/*
 * Builds a print preview for a set of spirometry and oximetry sessions and lets the user export
 * the same sessions to other file formats. The lists of offered print types are computed once from
 * ItemsToPrint and cached. Changing a selected print type saves it as the new default and re-runs
 * OnViewLoaded. GetPrintStream picks a PrintConfiguration for each session, loads signatures and
 * trials, applies shared print settings to every entry, and hands the whole list to the print
 * library to produce one PDF. Export goes from a chosen format through a save dialog to a
 * background export, whose completion handler writes the result to the chosen path.
 * CheckForSignaturesAsync separately attaches the current user's signatures to recent sessions
 * that have none.
 */
using SymeTro.Utility;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using BradeRio;
using SeltaVel;
using MileLix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using MessageBox = System.Windows.MessageBox;

namespace DrataRa.ViewModels.Prints
{
    /// <summary>
    /// Preview view model for sessions. It relies on members of PrintPreviewViewModel such as
    /// ItemsToPrint, IsLoading, CustomizationPanelDataContext and the OnViewLoaded,
    /// OpenPrintSettings and GetPrintStream hooks. It expects every item in ItemsToPrint to be a
    /// Session.
    /// </summary>
    public class SessionPrintPreviewViewModel : PrintPreviewViewModel, IDisposable
    {
        /// <summary>
        /// The two print-type caches are built on first read; a null field means the list has not
        /// been computed yet.
        /// </summary>
        private List<PrintTypeComboboxItemViewModel> _spirometryPrintTypes;
        private List<EnumObject<PrintType>> _oximetryPrintTypes;
        /// <summary>
        /// Backing fields for the current selections. A null spirometry selection makes its getter
        /// resolve a default again on the next read.
        /// </summary>
        private PrintTypeComboboxItemViewModel _selectedSpirometryPrintType;
        private EnumObject<PrintType> _selectedOximetryPrintType;
        private List<Session> _sessions;
        private PrintConfiguration _printConfiguration;
        /// <summary>
        /// Stays null until the base class or a binding sets it; the property reports null as
        /// false.
        /// </summary>
        private bool? _isPrintTypeVisible;
        private List<ExportFileFormatComboboxItemViewModel> _exportingTypes;
        private ExportFileFormatComboboxItemViewModel _selectedExportingType;


        // Track current selected file path for export
        private string _filePath = string.Empty;

        // Whether the confirm button is enabled
        public bool IsConfirmEnabled { get; } = true;

        // Show or hide export types combobox
        public bool IsExportTypesVisible { get; init; } = true;

        /// <summary>
        /// The getter never returns null despite the bool? type: an unset value reads as false.
        /// </summary>
        public override bool? IsPrintTypeVisible
        {
            get
            {
                if (!_isPrintTypeVisible.HasValue)
                    return false;

                return _isPrintTypeVisible.Value;
            }
            set => _isPrintTypeVisible = value;
        }

        /// <summary>
        /// Depends on SelectedSpirometryPrintType, so the selection setter raises a change for this
        /// property as well.
        /// </summary>
        public override bool IsParametersVisible
        {
            get 
            {
                // Hidden when FVC_SVC_ATS_STANDARD is selected. Otherwise shown if any session has
                // an FVC trial, counting deleted ones because it reads Trials directly, or if
                // exactly one item is being printed. Example: two oximetry sessions give false,
                // while a single oximetry session gives true.
                return SelectedSpirometryPrintType?.PrintType.EnumElement != PrintType.FVC_SVC_ATS_STANDARD &&
                       (ItemsToPrint.Cast<Session>().SelectMany(s => s.Trials).Any(t => t.TrialType == TrialTypeCode.FVC)
                    || ItemsToPrint.Count == 1);
            }
        }

        /// <summary>
        /// Optional preset. When set, it overrides the user's selection for its SessionType, both
        /// when choosing the default spirometry type and inside GetPrintStream. GetPrintStream
        /// clears it after each run, so it affects only one print.
        /// </summary>
        public PrintConfiguration PrintConfiguration
        {
            get => _printConfiguration;
            set => _printConfiguration = value;
        }

        // the chronology report's trial curves, in the colours of the FVC history
        public List<Color> CurvesColors { get; set; } = new() { Color.Gray, Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Teal };

        /// <summary>
        /// Offered spirometry print types: the distinct values returned by GetPrintTypes across all
        /// SessionSpiro items. The list is built once and cached; later changes to ItemsToPrint
        /// don't rebuild it.
        /// </summary>
        public List<PrintTypeComboboxItemViewModel> SpirometryPrintTypes
        {
            get
            {
                if (_spirometryPrintTypes == null)
                {
                    var spiroPrintTypes = EnumHelper.GetEnumObjectList<PrintType>(ItemsToPrint
                            .OfType<SessionSpiro>()
                            .SelectMany(s => s.GetPrintTypes()).Distinct())
                        .ToList();

                    // FVC_SA_WinSpiroProClassic is not offered.
                    try
                    {
                        // First throws when the type is absent, and the empty catch swallows that,
                        // so the list is left unchanged in that case.
                        spiroPrintTypes.Remove(spiroPrintTypes.Where(e => e.EnumElement == PrintType.SA_FVC_WINSPIROPRO_CLASSIC).First());
                    }
                    catch { }

                    // Each enum object is wrapped in a combobox item so the view can bind to it
                    // and read IsEnabledInCurrentSwVersion.
                    _spirometryPrintTypes = new List<PrintTypeComboboxItemViewModel>();
                    spiroPrintTypes.ForEach(s =>
                    {
                        var p = new PrintTypeComboboxItemViewModel(s);
                        _spirometryPrintTypes.Add(p);
                    });

                    _spirometryPrintTypes.ForEach(pt =>
                    {
                        // Replaces the description produced by EnumHelper with the ToCustomString
                        // text for every offered item.
                        pt.PrintType.LocalizedDescription = pt.PrintType.EnumElement.ToCustomString();
                    });
                }

                return _spirometryPrintTypes;
            }
            // Goes through ChangeProperty so a bound combobox refreshes. The selection getter uses
            // this setter to drop the VC and MVV entries.
            set => ChangeProperty(ref _spirometryPrintTypes, value);
        }

        /// <summary>
        /// Distinct print types of the SessionOxi items. The list is empty when there are no
        /// oximetry sessions, and it is never rebuilt because there is no setter.
        /// </summary>
        public List<EnumObject<PrintType>> OximetryPrintTypes
        {
            get
            {
                if (_oximetryPrintTypes == null)
                {
                    var oxiPrintTypes = ItemsToPrint
                        .OfType<SessionOxi>()
                        .SelectMany(s => s.GetPrintTypes()).Distinct();

                    _oximetryPrintTypes = EnumHelper.GetEnumObjectList(oxiPrintTypes).ToList();

                    _oximetryPrintTypes.ForEach(pt =>
                    {
                        pt.LocalizedDescription = pt.EnumElement.ToCustomString();
                    });
                }

                return _oximetryPrintTypes;
            }
        }

        /// <summary>
        /// Resolution order on the first read: a spirometry preset wins; otherwise the saved
        /// default is used, adjusted to the sessions' trials, and then a VC or MVV fallback. The
        /// result is cached until it is set or reset.
        /// </summary>
        public PrintTypeComboboxItemViewModel SelectedSpirometryPrintType
        {
            get
            {
                if (_selectedSpirometryPrintType == null)
                {
                    // A preset builds a fresh item from its PrintType rather than picking one from
                    // SpirometryPrintTypes.
                    if (PrintConfiguration != null && PrintConfiguration.SessionType == SessionType.Spirometry)
                    {
                        _selectedSpirometryPrintType = new PrintTypeComboboxItemViewModel(new EnumObject<PrintType>(PrintConfiguration.PrintType));
                    }
                    else
                    {
                        // Reads the stored default that the setter below keeps up to date.
                        PrintType defaultPrintType = SettingService.GetSingle<PrintType>(SettingKey.Default_Spirometry_Print_Type, false);

                        //FVC_SVC n'est gardé par défaut que si une session contient des essais VC et FVC.
                        //Sinon, on prend FVC_ATS_Standard.
                        if (defaultPrintType == PrintType.FVC_SVC_ATS_STANDARD)
                        {
                            // Despite its name, this flag is true only when some session has both
                            // an undeleted VC trial and an undeleted FVC trial.
                            bool hasFvcTrial = Sessions.Any(s =>
                            {
                                var trials = s.GetUndeletedTrials();

                                return trials.Any(t => t.TrialType == TrialTypeCode.VC)
                                    && trials.Any(t => t.TrialType == TrialTypeCode.FVC);
                            });

                            if (!hasFvcTrial)
                                defaultPrintType = PrintType.FVC_ATS_STANDARD;
                        }

                        // Any undeleted trial tagged BRCH overrides everything above, including an
                        // FVC_SVC default.
                        if (Sessions.Any(s => s.GetUndeletedTrials().Any(t => t is TrialSpiro { PrePostTrial: PrePostTrialCode.BRCH })))
                            defaultPrintType = PrintType.FVC_BRONCHO_CHALLENGE;

                        // SpirometryPrintTypes holds distinct types, so at most one item matches.
                        // The result is null when the default isn't offered for these sessions.
                        _selectedSpirometryPrintType = SpirometryPrintTypes
                            .SingleOrDefault(pt => pt.PrintType.EnumElement == defaultPrintType);

                        // Fallback order: VC_STANDARD, then MVV_STANDARD. If neither is offered,
                        // the selection stays null and the whole resolution runs again on the next
                        // read.
                        if (_selectedSpirometryPrintType == null)
                        {
                            if (SpirometryPrintTypes.Any(pt => pt.PrintType.EnumElement == PrintType.VC_STANDARD))
                                _selectedSpirometryPrintType = SpirometryPrintTypes.Find(pt => pt.PrintType.EnumElement == PrintType.VC_STANDARD);
                            else if (SpirometryPrintTypes.Any(pt => pt.PrintType.EnumElement == PrintType.MVV_STANDARD))
                                _selectedSpirometryPrintType = SpirometryPrintTypes.Find(pt => pt.PrintType.EnumElement == PrintType.MVV_STANDARD);
                        }
                        else if (_selectedSpirometryPrintType.PrintType.EnumElement is not (PrintType.VC_STANDARD or PrintType.MVV_STANDARD))
                        {
                            // Once an FVC-family type is chosen, VC_STANDARD and MVV_STANDARD are
                            // removed from the offered list. Example: offered FVC_ATS_STANDARD,
                            // VC_STANDARD and MVV_STANDARD with that FVC default leave only
                            // FVC_ATS_STANDARD.
                            SpirometryPrintTypes = SpirometryPrintTypes.Where(pt =>
                                pt.PrintType.EnumElement != PrintType.VC_STANDARD
                                && pt.PrintType.EnumElement != PrintType.MVV_STANDARD).ToList();
                        }
                    }
                }

                return _selectedSpirometryPrintType;
            }
            set
            {
                // Items not enabled in the current software version are ignored, so both the
                // selection and the stored default keep their previous values.
                if (!value.IsEnabledInCurrentSwVersion)
                    return;

                _selectedSpirometryPrintType = value;

                // Persisted so the next preview opens with the same type.
                SettingService.UpdateSetting(SettingKey.Default_Spirometry_Print_Type, false, _selectedSpirometryPrintType.PrintType.EnumElement);

                NotifyPropertyChanged(nameof(SelectedSpirometryPrintType));
                NotifyPropertyChanged(nameof(IsParametersVisible));

                // Re-runs the view-loaded hook so the preview reflects the new type.
                OnViewLoaded();
            }
        }

        public EnumObject<PrintType> SelectedOximetryPrintType
        {
            get
            {
                // Defaults to the first offered oximetry type, or null when there are no oximetry
                // sessions.
                if (_selectedOximetryPrintType == null)
                    _selectedOximetryPrintType = OximetryPrintTypes.FirstOrDefault();

                return _selectedOximetryPrintType;
            }
            set
            {
                _selectedOximetryPrintType = value;

                // The stored default is written without awaiting, so the setter continues
                // immediately.
                SettingService.UpdateSettingAsync(SettingKey.Default_Oximetry_Print_Type, false, _selectedOximetryPrintType.EnumElement);

                // Assigns the same value again and raises the change notification for bindings.
                ChangeProperty(ref _selectedOximetryPrintType, value);

                OnViewLoaded();
            }
        }

        /// <summary>
        /// Cached conversion of ItemsToPrint made on first access. It is a separate list, so later
        /// changes to ItemsToPrint are not seen here.
        /// </summary>
        private List<Session> Sessions => _sessions
                                          ?? (_sessions = ItemsToPrint.ConvertAll(i => (Session)i));

        /// <summary>
        /// Replaced by ExportFile at the start of each export. The completion handler and
        /// DownloadFile read results from it.
        /// </summary>
        private ExecuteExportViewModel DownloadViewModel { get; set; }


        /// <summary>
        /// Offered export formats: every ExportFileFormats value except PDF, each wrapped in a
        /// combobox item with its ToCustomString description. The list is built once.
        /// </summary>
        public List<ExportFileFormatComboboxItemViewModel> ExportingTypes
        {
            get
            {
                if (_exportingTypes == null)
                {
                    var exportFormats = EnumHelper.GetEnumObjectList(Enum.GetValues(typeof(ExportFileFormats)).Cast<ExportFileFormats>().Where(e => e != ExportFileFormats.PDF).ToList()).ToList();
                    
                    _exportingTypes = new List<ExportFileFormatComboboxItemViewModel>();
                    exportFormats.ForEach(s =>
                    {
                        var p = new ExportFileFormatComboboxItemViewModel(s);
                        _exportingTypes.Add(p);
                    });

                    _exportingTypes.ForEach(pt =>
                    {
                        pt.ExportFileFormat.LocalizedDescription = pt.ExportFileFormat.EnumElement.ToCustomString();
                    });

                }
                return _exportingTypes;
            }
            set => ChangeProperty(ref _exportingTypes, value);
        }

        /// <summary>
        /// Picking a format starts the export flow immediately instead of waiting for a button.
        /// </summary>
        public ExportFileFormatComboboxItemViewModel SelectedExportingType
        {
            get => _selectedExportingType;

            set
            {
                // The value is stored first because OnExportFormatSelected, GetFileDialogFilter
                // and ExportFile all read SelectedExportingType.
                ChangeProperty(ref _selectedExportingType, value);
                if (SelectedExportingType != null)
                {
                    OnExportFormatSelected();
                }
                // Clears the selection after the flow ends, so the combobox returns to empty and
                // picking the same format again triggers another export.
                ChangeProperty(ref _selectedExportingType, null);
            }
        }

        /// <summary>
        /// Each read returns a new command that runs the same export flow whenever a format is
        /// currently selected.
        /// </summary>
        public SimpleCommand ConfirmExportCommand
        {
            get
            {
                return new SimpleCommand(async () =>
                {
                    if (SelectedExportingType != null)
                    {
                        OnExportFormatSelected();
                    }
                });
            }
        }

        #region CustomizationPanel

        protected override void OpenPrintSettings()
        {
            // The first session, or null when there are none, is passed to the customizer.
            var session = Sessions?.FirstOrDefault();

            // When any spirometry print type is offered, the spirometry selection decides;
            // otherwise the oximetry one does. Mixed session sets therefore get spirometry
            // settings.
            var printType = SpirometryPrintTypes.Any()
                ? SelectedSpirometryPrintType.PrintType.EnumElement
                : SelectedOximetryPrintType.EnumElement;

            // Maps each print type to its customizer and the trial type it edits. A print type not
            // listed here, for example one added to the enum later, throws
            // ArgumentOutOfRangeException.
            BaseParametersCustomizerViewModel customizerDataContext = printType switch
            {
                PrintType.FVC_BRONCHO_CHALLENGE => new PrintFvcBronchoChallengeCustomizerViewModel(TrialTypeCode.FVC, session),
                PrintType.FVC_NIOSH_OSHA_STAGGERED => new PrintFvcNioshOshaStaggeredCustomizerViewModel(TrialTypeCode.FVC, session),
                PrintType.FVC_ATS_STANDARD => new PrintFvcAtsStandardCustomizerViewModel(TrialTypeCode.FVC, session),
                PrintType.FVC_WINSPIROPRO_CLASSIC => new PrintFvcWinSpiroProClassicCustomizerViewModel(TrialTypeCode.FVC, session),
                PrintType.SA_FVC_WINSPIROPRO_CLASSIC => new PrintSaFvcWinSpiroProClassicCustomizerViewModel(TrialTypeCode.FVC, session),
                PrintType.VC_STANDARD => new PrintVcStandardCustomizerViewModel(TrialTypeCode.VC, session),
                PrintType.OXI_GENERIC => new PrintOxiGenericCustomizerViewModel(TrialTypeCode.Oximetry, session),
                PrintType.OXI_SLEEP => new PrintOxiSleepCustomizerViewModel(TrialTypeCode.Oximetry, session),
                PrintType.OXI_6MWT => new PrintOxi6MWTSleepCustomizerViewModel(TrialTypeCode.Oximetry, session),
                PrintType.OXI_HOLTER => new PrintOxiHolterCustomizerViewModel(TrialTypeCode.Oximetry, session),
                PrintType.FVC_SVC_ATS_STANDARD => new PrintFvcSvcCustomizerViewModel(TrialTypeCode.FVC, session),
                PrintType.MVV_STANDARD => new PrintMvvStandardCustomizerViewModel(TrialTypeCode.MVV, session),
                PrintType.FVC_CRONOLOGY => new PrintFvcCronologyStandardCustomizerViewModel(TrialTypeCode.FVC, session),
                _ => throw new ArgumentOutOfRangeException(nameof(printType), printType, null)
            };

            CustomizationPanelDataContext = customizerDataContext;
            IsCustomizationPanelVisible = true;
            // Raised after the panel is shown, so listeners see it already open.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PrintSettingsOpened, null);
        }

        #endregion

        /// <summary>
        /// Produces one PDF stream for all sessions. For each session it resolves a spirometry and
        /// an oximetry configuration, keeps the one matching the session type, and may add a VC
        /// page. Shared settings are then stamped on every entry before rendering.
        /// </summary>
        protected override async Task<Stream> GetPrintStream()
        {
            Stream stream = default;

            // The second-opinion unit of work lives for the whole method and is disposed after the
            // background work finishes.
            using var secondOpinionUoW = DrataRaDependencyInjector.Instance.Resolve<ISecondOpinionUnitOfWork>();

            // The data loading and PDF generation run on a thread-pool thread.
            await Task.Run(async () =>
            {
                List<Tuple<Session, PrintConfiguration>> config = new();

                Stream logoStream = default;

                // A custom logo is used only when its setting differs from the default. An empty
                // byte array is ignored, leaving logoStream null.
                if (!SettingService.HasDefaultValue(SettingKey.Print_Company_Logo))
                {
                    var imageArray = GlobalSettingService.Instance.GetByteArraySetting(SettingKey.Print_Company_Logo, false);

                    // default(int) is 0, so this requires at least one byte.
                    if (imageArray != null && imageArray.Length > default(int))
                        logoStream = new MemoryStream(imageArray);
                }

                // These values are read once, outside the loop, and applied to every entry below.
                var manufacturerLogo = VersionUtility.CurrentPrintoutLogo;
                var usePredictedArea = SettingService.GetBoolean(SettingKey.Use_Predicted_Area, false);
                var addDefaultMetadata = SettingService.GetBoolean(SettingKey.Print_Add_Metadata_To_PDF, false);

                foreach (var session in Sessions)
                {
                    PrintConfiguration printConfigurationOptionsSpiro = default;
                    PrintConfiguration printConfigurationOptionsOxi = default;

                    // A preset feeds only the branch matching its SessionType; the other type is
                    // resolved from the selections as usual.
                    if (PrintConfiguration != null)
                    {
                        switch (PrintConfiguration.SessionType)
                        {
                            case SessionType.Spirometry:
                                printConfigurationOptionsSpiro = PrintConfiguration;
                                break;
                            case SessionType.Oximetry:
                                printConfigurationOptionsOxi = PrintConfiguration;
                                break;
                        }
                    }

                    // Resolves the spirometry type for this session from the current selection and
                    // this session's own trials.
                    if (printConfigurationOptionsSpiro == null)
                    {
                        // par défaut, on met au moins 10.
                        PrintType? printType = SelectedSpirometryPrintType?.PrintType.EnumElement;

                        // This branch runs when a type is selected and it is not the bronchial
                        // challenge, which is kept unchanged in the other branch.
                        if (printType.HasValue && printType != PrintType.FVC_BRONCHO_CHALLENGE)
                        {
                            // With FVC trials present, FVC_SVC_ATS_STANDARD falls back to
                            // FVC_ATS_STANDARD when the session has no VC trial.
                            if (session.GetUndeletedTrials().Any(t => t.TrialType == TrialTypeCode.FVC))
                            {
                                if (printType == PrintType.FVC_SVC_ATS_STANDARD)
                                {
                                    if (!session.GetUndeletedTrials().Any(t => t.TrialType == TrialTypeCode.VC))
                                        printType = PrintType.FVC_ATS_STANDARD;
                                }
                            }
                            else
                            {
                                // Without FVC trials, VC_STANDARD is kept; any other type becomes
                                // VC_STANDARD if a VC trial exists, else MVV_STANDARD. Example: an
                                // oximetry session with FVC_ATS_STANDARD selected resolves to
                                // MVV_STANDARD.
                                if (!printType.HasValue || printType.Value != PrintType.VC_STANDARD)
                                    printType = session.GetUndeletedTrials().Any(t => t.TrialType == TrialTypeCode.VC)
                                        ? PrintType.VC_STANDARD
                                        : PrintType.MVV_STANDARD;
                            }
                        }
                        else
                        {
                            //Si il n'y a pas d'enum ce cas ne doit pas arriver.
                            if (!printType.HasValue)
                                printType = PrintType.MVV_STANDARD;
                        }

                        // Builds the configuration for the resolved type.
                        var printOptionService = new PrintOptionService(printType.Value);
                        printConfigurationOptionsSpiro = printOptionService.GetPrintConfiguration();
                    }
                    else
                    {
                        // Only the preset's PrintType is passed on; the configuration is rebuilt
                        // from that type.
                        var printOptionService = new PrintOptionService(printConfigurationOptionsSpiro.PrintType);
                        printConfigurationOptionsSpiro = printOptionService.GetPrintConfiguration();
                    }

                    // Falls back to the oximetry selection, or OXI_GENERIC when there is none.
                    if (printConfigurationOptionsOxi == null)
                    {
                        // par défaut, on met au moins le premier.
                        PrintOptionService printOptionService = new(SelectedOximetryPrintType != null
                            ? SelectedOximetryPrintType.EnumElement
                            : PrintType.OXI_GENERIC);

                        printConfigurationOptionsOxi = printOptionService.GetPrintConfiguration();
                    }


                    // The ! only silences the compiler; a print type without a parameter table
                    // makes .Value throw InvalidOperationException.
                    var enumValue = printConfigurationOptionsSpiro.PrintType.GetParameterTableEnum()!.Value;

                    // The parameter order and selection come from PrintUtility for that table, not
                    // from the private method of the same name below.
                    printConfigurationOptionsSpiro.ParametersCodeToPrintOrdered = PrintUtility
                        .GetArrayOfOrderedSelectedParameters(enumValue).ToArray();

                    var secondOpinionText = string.Empty;

                    // The second opinion is fetched only under the France culture check and only
                    // for spirometry sessions. Its text is also reused for the VC page added
                    // below.
                    if (CultureConfiguration.IsInFrance() && session.SessionType == SessionType.Spirometry)
                    {
                        var secondOpinion = await secondOpinionUoW.GetSecondOpinionBySessionIdAsync(session.Id);

                        if (secondOpinion != null)
                        {
                            printConfigurationOptionsSpiro.AdditionalReport = secondOpinion.SecondOpinionText;
                            secondOpinionText = secondOpinion.SecondOpinionText;
                        }
                    }

                    // recharge la session avec les signatures associées au moment de l'impression
                    await DrataRaDependencyInjector.Instance.Resolve<ISignatureUnitOfWork>().EnsureSignaturesLoadedForSessionAsync(session);

                    // Data may be already loaded for spiro session, otherwise load all the trials
                    if (session.SessionType == SessionType.Spirometry)
                    {
                        // A spirometry session with no loaded trials is reloaded complete from the
                        // database. If the reload finds nothing, the session is left out of the
                        // report.
                        if (session.Trials.Count == 0)
                        {
                            using var sessionSpiroUoW = DrataRaDependencyInjector.Instance.Resolve<ISpirometryUnitOfWork>();
                            var sessionComplete = sessionSpiroUoW.GetCompleteSessionSpiroById(session.Id);
                            if (sessionComplete is not null)
                            {
                                // The discarded read touches the compressed best and predicted
                                // values before queuing the session, so any work its getter does
                                // happens here.
                                _ = sessionComplete.SpirometryDetails.BestAndPredictedValuesCompressed;
                                config.Add(new Tuple<Session, PrintConfiguration>(sessionComplete, printConfigurationOptionsSpiro));
                            }
                        }
                        else
                        {
                            // The same pre-reads apply to an already loaded session. The session
                            // is assumed to be a SessionSpiro because its SessionType is
                            // Spirometry.
                            _ = (session as SessionSpiro).SpirometryDetails;
                            _ = (session as SessionSpiro).SpirometryDetails
                                .BestAndPredictedValuesCompressed;
                            config.Add(new Tuple<Session, PrintConfiguration>(session,
                                printConfigurationOptionsSpiro));
                        }
                    }
                    else
                    {
                        // Non-spirometry sessions are printed with the oximetry configuration.
                        config.Add(new Tuple<Session, PrintConfiguration>(session, printConfigurationOptionsOxi));
                    }

                    // FVC_SVC adds a second entry for the same session with a VC_STANDARD
                    // configuration. Example: two sessions that both have VC trials give four
                    // entries.
                    if (printConfigurationOptionsSpiro.PrintType == PrintType.FVC_SVC_ATS_STANDARD)
                    {
                        if (session.GetUndeletedTrials().Any(t => t.TrialType == TrialTypeCode.VC))
                        {
                            // This configuration is built directly instead of through
                            // PrintOptionService. The shared settings below still reach it,
                            // because they are applied to every entry in config.
                            PrintConfiguration vcConfig = new PrintConfiguration();
                            vcConfig.PrintType = PrintType.VC_STANDARD;
                            vcConfig.ParametersCodeToPrintOrdered = PrintUtility.GetArrayOfOrderedSelectedParameters(ParameterTableEnum.PRINT_VC_STANDARD).ToArray();
                            vcConfig.AdditionalReport = secondOpinionText;
                            printConfigurationOptionsSpiro = vcConfig;
                            config.Add(new Tuple<Session, PrintConfiguration>(session, printConfigurationOptionsSpiro));
                        }
                    }
                }

                // Every entry receives the same settings and the same logo stream instance.
                config.ForEach(config =>
                {
                    config.Item2.PaperSize = SettingService.GetSingle<PaperSize>(SettingKey.Print_Paper_Size, false);
                    config.Item2.IsUnitOfMeasureMetric = SettingService.GetBoolean(SettingKey.IsUnitOfMeasureMetric, false);
                    config.Item2.SoftwareName = "VALNEVIA Spiro";
                    config.Item2.SoftwareVersion = VersionUtility.ProductVersionNumber(false);
                    config.Item2.CompanyLogo = logoStream;
                    config.Item2.ShowPredictedArea = usePredictedArea;
                    config.Item2.AddDefaultMetadata = addDefaultMetadata;
                    config.Item2.LogoStretch = SettingService.GetBoolean(SettingKey.PrintLogoStretch, false);
                    config.Item2.HeaderText1 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_1, false);
                    config.Item2.HeaderText2 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_2, false);
                    config.Item2.HeaderText3 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_3, false);
                    config.Item2.ShowOnlyCalculatedParameters = CustomizationService.Instance.MustBeHidden(CustomizationItem.ResultsFvcOnlyCalculated);
                    config.Item2.ManufacturerLogo = manufacturerLogo;

                    // Only chronology reports get the curve colours.
                    if (config.Item2.PrintType == PrintType.FVC_CRONOLOGY)
                        config.Item2.CurvesColors = CurvesColors;
                });

                // Renders all entries, in order, into a single PDF.
                stream = MileLix.Print.CreateSinglePdfReportFromSessions(config);
            });
            // Clears the preset so the next preview uses the user's selections.
            _printConfiguration = null;
            return stream;
        }

        /// <summary>
        /// Gets an array of ordered selected parameters
        /// </summary>
        /// <param name="tableEnum">parameter table enum</param>
        private IEnumerable<ParameterCode> GetArrayOfOrderedSelectedParameters(ParameterTableEnum tableEnum, DeviceFamily? deviceFamily)
        {
            // The order setting lists codes in display order, and the selected setting filters
            // that list.
            var indexOrdered = SettingService.GetMulti<ParameterCode>(tableEnum.GetOrderSettingKey(), false);
            var selectedParameter = SettingService.GetMulti<ParameterCode>(tableEnum.GetSelectedSettingKey(), false);

            // Codes are yielded in the order setting's order. Example: order A, B, C with C and A
            // selected gives A then C. The settings are read lazily, on enumeration.
            foreach (var index in indexOrdered)
            {
                if (selectedParameter.Contains(index))
                    yield return index;
            }

            // OXI devices get OXI_CUSTOM appended last.
            if (deviceFamily is DeviceFamily.OXI)
                yield return ParameterCode.OXI_CUSTOM;
        }

        /// <summary>
        /// Executed when the user clicks on the 'Confirm' button in the export view.
        /// </summary>
        private void OnExportFormatSelected()
        {
            // Guards the selection, which the setter clears again after this call returns.
            if (SelectedExportingType is null) return;

            var selectedFormat = SelectedExportingType.ExportFileFormat.EnumElement;

            // Maps the format to its default extension; unlisted formats fall back to "txt".
            string defaultExt = selectedFormat switch
            {
                ExportFileFormats.PDF => ExportResources.FileFormatExtension_Pdf,
                ExportFileFormats.CSV => ExportResources.FileFormatExtension_Csv,
                ExportFileFormats.GDT => ExportResources.FileFormatExtension_Gdt,
                ExportFileFormats.ATS => ExportResources.FileFormatExtension_Ats,
                ExportFileFormats.HL7 => AppResources2.FileFormatExtension_Hl7,
                ExportFileFormats.MIRDB => AppResources2.FileFormatExtension_mirdb,
                _ => "txt"
            };

            // The file name is built from the current time with unpadded parts. Example:
            // 9:05:03.007 ends in _9_5_3_7.
            var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                DefaultExt = defaultExt,
                FileName = $"{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTime.Now.Day}_{DateTime.Now.Hour}_{DateTime.Now.Minute}_{DateTime.Now.Second}_{DateTime.Now.Millisecond}",
                Filter = GetFileDialogFilter(),
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                Title = ExportResources.FinalStep_SaveDialogTitle,
                ValidateNames = true
            };

            // Only OK leads to an export; cancelling does nothing.
            var result = saveFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                ExportFile(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Gets the file dialog filter based on the selected export format.
        /// </summary>
        private string GetFileDialogFilter()
        {
            // Each format has its own filter; ATS uses the CSV filter.
            return SelectedExportingType.ExportFileFormat.EnumElement switch
            {
                ExportFileFormats.PDF => "PDF File (*.pdf)|*.pdf",
                ExportFileFormats.CSV => "CSV File (*.csv)|*.csv",
                ExportFileFormats.GDT => "GDT File (*.gdt)|*.gdt",
                ExportFileFormats.ATS => "CSV File (*.csv)|*.csv",
                ExportFileFormats.HL7 => "HL7 File (*.hl7)|*.hl7",
                ExportFileFormats.MIRDB => "MIRDB File (*.mirdb)|*.mirdb",
                _ => "All files (*.*)|*.*"
            };
        }

        /// <summary>
        /// Exports the file to the specified path.
        /// </summary>
        private void ExportFile(string path)
        {
            // A blank path ends the flow without an export.
            if (string.IsNullOrWhiteSpace(path))
                return;

            try
            {
                // Stored for DownloadFile, which runs later in the completion handler.
                _filePath = path;
                // A fresh export view model for each export, so the completion handler reads only
                // this run's results.
                DownloadViewModel = new ExecuteExportViewModel();
                IsLoading = true;

                ExportViewModel exportViewModel = new ExportViewModel();

                var sessions = ItemsToPrint.Cast<Session>().ToList();
                // Nothing selected: the user is told, and the loading state is cleared.
                if (!sessions.Any())
                {
                    MessageBox.Show("No sessions selected for export.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    IsLoading = false;
                    return;
                }

                var selectedFormat = SelectedExportingType?.ExportFileFormat.EnumElement;
                if (selectedFormat is null) return;

                // A null file type, meaning a format with no mapping, ends the flow.
                var fileType = CreateExportFileType(selectedFormat.Value);
                if (fileType is null) return;

                // Fills the export flags and parameter lists from the first session.
                ConfigureExportSession(exportViewModel, sessions);

                exportViewModel.Info.SelectedFileFormat = fileType;

                // The handler is attached to this run's worker and clears IsLoading after
                // reporting.
                DownloadViewModel.ExportingBackgroundWorker.RunWorkerCompleted += (s, e) =>
                {
                    ExportingBackgroundWorker_RunWorkerCompleted(s, e);
                    IsLoading = false;
                };

                // Starts the export; its results are picked up in the completion handler.
                DownloadViewModel.Export(exportViewModel.Info, sessions);
            }
            catch (Exception ex)
            {
                // Any exception thrown while setting up is logged and the loading state is
                // cleared.
                IsLoading = false;
                ValneviaLogger.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Creates an export file type based on the specified export format.
        /// </summary>
        private ExportFileType CreateExportFileType(ExportFileFormats format)
        {
            // Maps a format to its text and extension. Only MIRDB and PDF are marked enabled here,
            // and unlisted formats give null.
            return format switch
            {
                ExportFileFormats.ATS => new ExportFileType { Text = ExportResources.FileFormat_Ats, Extension = ExportResources.FileFormatExtension_Ats, ExportFileFormat = format },
                ExportFileFormats.CSV => new ExportFileType { Text = ExportResources.FileFormat_Csv, Extension = ExportResources.FileFormatExtension_Csv, ExportFileFormat = format },
                ExportFileFormats.GDT => new ExportFileType { Text = ExportResources.FileFormat_Gdt, Extension = ExportResources.FileFormatExtension_Gdt, ExportFileFormat = format },
                ExportFileFormats.HL7 => new ExportFileType { Text = AppResources2.FileFormat_Hl7, Extension = AppResources2.FileFormatExtension_Hl7, ExportFileFormat = format },
                ExportFileFormats.MIRDB => new ExportFileType { Text = AppResources2.FileFormat_mirdb, Extension = AppResources2.FileFormatExtension_mirdb, IsEnabledInCurrentSwVersion = true, ExportFileFormat = format },
                ExportFileFormats.PDF => new ExportFileType { Text = AppResources4.FileFormat_Pdf, Extension = AppResources4.FileFormatExtension_Pdf, IsEnabledInCurrentSwVersion = true, ExportFileFormat = format },
                _ => null
            };
        }

        /// <summary>
        /// Called when the export operation is completed.
        /// </summary>
        private void ExportingBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Checks in order: a fatal error message, then a worker error, then writing the file.
            // Each path shows one message box.
            if (DownloadViewModel is null) return;
            try
            {
                if (!string.IsNullOrEmpty(DownloadViewModel.FatalErrorMessage))
                {
                    ValneviaLogger.WriteErrorLog(new Exception("FatalErrorMessage: " + DownloadViewModel.FatalErrorMessage));
                    MessageBox.Show(ExportResources.Export_Failed, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (e.Error != null)
                {
                    ValneviaLogger.WriteErrorLog(e.Error);
                    MessageBox.Show(ExportResources.Export_Fatal_Error_Message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Writes the export result to _filePath and returns an outcome together with the
                // text to show.
                var (resultState, message) = DownloadFile();

                switch (resultState)
                {
                    case OutcomeType.SUCCESS:
                        MessageBox.Show(ExportResources.Export_Completed, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
                    case OutcomeType.ATTENTION:
                        // Warnings are appended to the completed-with-errors text.
                        MessageBox.Show(ExportResources.Export_CompletedWithErrors + " : " + message, "Avertissement", MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    default:
                        MessageBox.Show(ExportResources.Export_Failed + " : " + message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the write is logged and reported as a failed
                // export.
                ValneviaLogger.WriteErrorLog(ex);
                MessageBox.Show(ExportResources.Export_Failed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        
        /// <summary>
        /// Configures the export session based on the sessions to be exported.
        /// </summary>
        /// <param name="exportViewModel">The export view model to configure.</param>
        /// <param name="sessions">The sessions to be exported.</param>
        private static void ConfigureExportSession(ExportViewModel exportViewModel, List<Session> sessions)
        {
            // Only the first session decides the exported trial family. ExportFile has already
            // checked that the list is not empty.
            var firstSession = sessions[0];

            // All three flags are reset so exactly one family, or oximetry, is exported.
            exportViewModel.Info.IsFvcChecked = false;
            exportViewModel.Info.IsSvcChecked = false;
            exportViewModel.Info.IsMvvChecked = false;

            // Prefers FVC, then VC (the SVC flags), then MVV, and selects every parameter of the
            // chosen list.
            if (firstSession.SessionType == SessionType.Spirometry && firstSession is SessionSpiro spiroSession)
            {
                if (spiroSession.GetUndeletedFVCTrials().Any())
                {
                    exportViewModel.Info.IsFvcChecked = true;

                    exportViewModel.Info.FvcParameterList.ForEach(p => { p.IsSelected = true; });
                }
                else if (spiroSession.GetUndeletedVCTrials().Any())
                {
                    exportViewModel.Info.IsSvcChecked = true;

                    exportViewModel.Info.SvcParameterList.ForEach(p => { p.IsSelected = true; });
                }
                else
                {
                    exportViewModel.Info.IsMvvChecked = true;

                    exportViewModel.Info.MvvParameterList.ForEach(p => { p.IsSelected = true; });
                }
            }
            else
            {
                // Any session that is not spirometry exports as oximetry.
                exportViewModel.Info.IsOxiExporting = true;
            }
        }

        /// <summary>
        /// Downloads the file containing the export data.
        /// </summary>
        /// <returns>A tuple indicating the outcome type and message.</returns>
        private (OutcomeType, string) DownloadFile()
        {
            // Writes the first content present, in this order: PDF stream, database bytes, text.
            // If none is present, the export fails.
            if (DownloadViewModel is null)
                return (OutcomeType.FAILURE, "Invalid export context.");

            try
            {
                if (DownloadViewModel.PdfStream != null)
                {
                    // The PDF stream is loaded into a viewer document and saved to the chosen
                    // path.
                    using var pdfDoc = new PdfiumViewer.PdfViewer
                    {
                        Document = PdfiumViewer.PdfDocument.Load(DownloadViewModel.PdfStream)
                    };
                    pdfDoc.SaveAs(_filePath);
                }
                else if (DownloadViewModel.GlobalValneviaDbFileContent != null)
                {
                    File.WriteAllBytes(_filePath, DownloadViewModel.GlobalValneviaDbFileContent);
                }
                else if (!string.IsNullOrWhiteSpace(DownloadViewModel.FileContent))
                {
                    File.WriteAllText(_filePath, DownloadViewModel.FileContent);
                }
                else
                {
                    ValneviaLogger.WriteErrorLog("Empty export file content detected.");
                    return (OutcomeType.FAILURE, ExportResources.Export_Failed);
                }

                // Content was written, but warnings downgrade the outcome to ATTENTION.
                if (!string.IsNullOrEmpty(DownloadViewModel.WarningErrorsMessage))
                    return (OutcomeType.ATTENTION, DownloadViewModel.WarningErrorsMessage);
                
                return (OutcomeType.SUCCESS, ExportResources.FinalStep_ResultCreatedSentence);
            }
            catch (IOException ioEx)
            {
                ValneviaLogger.WriteErrorLog(ioEx);
                return (OutcomeType.FAILURE, ExportResources.ExportFileOpened);
            }
            catch (Exception ex)
            {
                ValneviaLogger.WriteErrorLog(ex);
                return (OutcomeType.FAILURE, ex.Message);
            }
        }

        /// <summary>
        /// Lists are cleared in place, not set to null, so later reads of the print-type properties
        /// return empty lists without rebuilding. ItemsToPrint itself is emptied as well.
        /// </summary>
        public void Dispose()
        {
            _spirometryPrintTypes?.Clear();
            _oximetryPrintTypes?.Clear();
            _sessions?.Clear();
            ItemsToPrint?.Clear();
            CustomizationPanelDataContext = null;
            _selectedSpirometryPrintType = null;
            _selectedOximetryPrintType = null;
            _printConfiguration = null;
        }

        /// <summary>
        /// Only sessions dated within the last two hours are checked, one after another. The first
        /// exception is logged and stops the remaining sessions.
        /// </summary>
        public async Task CheckForSignaturesAsync()
        {
            try
            {
                var sessions = ItemsToPrint.Cast<Session>().ToList();

                var tasks = new List<Task>();

                foreach (var session in sessions)
                {
                    if (session.DateAndTime >= DateTime.Now.AddHours(-2))
                    {
                        await AssignSignaturesIfNeededAsync(session);
                    }
                }

                await Task.WhenAll(tasks);
            }
            catch (Exception e)
            {
                ValneviaLogger.WriteErrorLog(e);
            }
        }

        /// <summary>
        /// Skipped when either signature id is already set or no user is logged in. Otherwise the
        /// user's current doctor and technician signatures are fetched.
        /// </summary>
        private async Task AssignSignaturesIfNeededAsync(Session session)
        {
            if (session.DoctorSignatureId != null || session.TechnicianSignatureId != null)
                return;

            var userId = UserService.Instance.User?.Id;
            if (userId == null)
                return;

            var signatureUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISignatureUnitOfWork>();

            var doctorSignature = await signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(userId.Value, SignatureTarget.Doctor);
            var techSignature = await signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(userId.Value, SignatureTarget.Technician);

            // The in-memory session gets both results, even null ones, so the preview shows what
            // was found.
            session.DoctorSignatureId = doctorSignature?.Id;
            session.DoctorSignature = doctorSignature;
            session.TechnicianSignatureId = techSignature?.Id;
            session.TechnicianSignature = techSignature;

            // With no signature found, nothing is saved.
            if (techSignature == null && doctorSignature == null)
                return;

            using var sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
            // A freshly loaded entity receives only the two ids and is saved with the
            // signature-update log action.
            var updatedSession = await sessionUnitOfWork.GetById<Session>(session.Id);
            updatedSession.DoctorSignatureId = session.DoctorSignatureId;
            updatedSession.TechnicianSignatureId = session.TechnicianSignatureId;

            await sessionUnitOfWork.SaveEntity(updatedSession, action: LogAction.SESSION_UPDATED_SIGNATURES);
        }
    }
}
