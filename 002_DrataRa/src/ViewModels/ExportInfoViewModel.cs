/*
 * Holds, as one shared instance, the state of an export wizard: the chosen file format, the
 * patient list filtered by group, the parameter lists for each trial type with their select-all
 * captions, and the PDF options. Choosing a format through SelectedFileFormat sets the format enum
 * that the filter, extension and PDF branches read. That format decides whether ManageChecking
 * routes a checkbox change through CheckPdfExportParameters. For PDF output,
 * GetPdfStreamFromMultiSessions removes unchecked session kinds and builds one print configuration
 * per remaining session. It then applies the shared print settings and logo to each configuration
 * and hands them all to the PDF printer as a single report.
 */
using BradeRio;
using MileLix;
using ValneviaUtilities.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Services;
using DrataRa.Services.PDF;
using SymeTro.Utility;

namespace DrataRa.ViewModels;

public class ExportInfoViewModel : BaseViewModel
{
    private const string FILE_FORMAT_RESOURCES_PREFIX = "FileFormat";

    /// <summary>
    /// Lazy creation and the private constructor make Instance the only object of this type, so
    /// every view bound to it shares the same selections.
    /// </summary>
    private static readonly Lazy<ExportInfoViewModel> _lazy = new Lazy<ExportInfoViewModel>(() => new ExportInfoViewModel());

    /// <summary>
    /// Full patient list. The Items getter exposes only entries whose IsSelected is true, and
    /// ChangeGroupId rewrites those flags.
    /// </summary>
    private List<ExportPatientItemViewModel>? _items;
    private ExportFileType? _selectedFileFormat;
    private List<ExportParameter>? _fvcParameterList;
    private List<ExportParameter>? _svcParameterList;
    private List<ExportParameter>? _mvvParameterList;
    private Tuple<int, string>? _selectedGroupId;
    private List<Tuple<int, string>>? _groups;
    /// <summary>
    /// Enum form of the chosen format, set only inside the SelectedFileFormat setter. It keeps its
    /// last value when the format is set to null.
    /// </summary>
    private ExportFileFormats? _exportFileFormat;
    private bool _isFvcChecked;
    private bool _isSvcChecked;
    private bool _isMvvChecked;
    private bool _oxi;
    /// <summary>
    /// Cached FVC print types offered for PDF output, built on the first read of
    /// ExportPdfFvcPrintTypes.
    /// </summary>
    private List<EnumObject<PrintType>>? _exportPdfFvcPrintTypes;
    private EnumObject<PrintType>? _exportPdfFvcPrintTypeSelected;

    private bool _orderPagesByPatientLastName;
    private bool _orderPagesBySessionDate;
    private bool _isPdfFiltersVisible;
    /// <summary>
    /// Predicted values and the quality report start enabled, while the other export switches start
    /// off.
    /// </summary>
    private bool _predictedValues = true;
    private bool _qualityReport = true;

    private static readonly string _selectAll = Properties.ExportResources.ParametersStep_SelectAllInList;
    private static readonly string _deselectAll = Properties.ExportResources.ParametersStep_DeselectAllInList;

    /// <summary>
    /// Captions start at the select-all text and are swapped by ManageParametersSelectionCommand to
    /// show what the next click will do.
    /// </summary>
    private string fvc_SelectionText = _selectAll;
    private string svc_SelectionText = _selectAll;
    private string mvv_SelectionText = _selectAll;

    public static ExportInfoViewModel Instance => _lazy.Value;

    private ExportInfoViewModel()
    {
    }

    public ExportFileType? SelectedFileFormat
    {
        get => _selectedFileFormat;
        // Every format entry is first unmarked. An entry not enabled in the current software
        // version is replaced by the previous selection, so a click on a disabled entry leaves the
        // old choice marked. A null value clears nothing and stores null, while _exportFileFormat
        // keeps its old value.
        set
        {
            bool founded = false;

            if (value != null)
            {
                if (FileFormats != null)
                {
                    FileFormats.ForEach(item => item.IsSelected = false);
                }

                if (!value.IsEnabledInCurrentSwVersion)
                {
                    // Example: with CSV selected and a disabled entry clicked, value falls back to
                    // the CSV entry, which is marked again below. If nothing was selected before,
                    // value becomes null and no entry stays marked.
                    value = _selectedFileFormat;
                }

                if(value != null)
                {
                    value.IsSelected = true;

                    // Walks the ExportFileFormats values to find the one equal to the entry's
                    // format. The match sets the enum and shows the PDF filter panel only for PDF.
                    Enum.GetValues<ExportFileFormats>().ForEach(eff =>
                    {
                        if (value!.ExportFileFormat == eff)
                        {
                            _exportFileFormat = eff;
                            founded = true;
                            IsPdfFiltersVisible = _exportFileFormat == ExportFileFormats.PDF;
                        }
                    });
                }
            }

            ChangeProperty(ref _selectedFileFormat, value);
        }
    }

    public string? SelectedFileFilter
    {
        // Localized filter text for the current format, taken from the enum rather than from the
        // selected entry. It is null while no format has been chosen.
        get => _exportFileFormat switch
        {
            ExportFileFormats.ATS => Properties.ExportResources.FileFormatFilter_Ats,
            ExportFileFormats.CSV => Properties.ExportResources.FileFormatFilter_Csv,
            ExportFileFormats.GDT => Properties.ExportResources.FileFormatFilter_Gdt,
            ExportFileFormats.HL7 => Properties.AppResources2.FileFormatFilter_Hl7,
            ExportFileFormats.MIRDB => Properties.AppResources2.FileFormatFilter_mirdb,
            ExportFileFormats.PDF => Properties.AppResources4.FileFormatFilter_Pdf,
            _ => null
        };
    }

    public string? SelectedFileExtension
    {
        // Chosen from the same enum as SelectedFileFilter, so the extension and the filter always
        // describe the same format.
        get => _exportFileFormat switch
        {
            ExportFileFormats.ATS => Properties.ExportResources.FileFormatExtension_Ats,
            ExportFileFormats.CSV => Properties.ExportResources.FileFormatExtension_Csv,
            ExportFileFormats.GDT => Properties.ExportResources.FileFormatExtension_Gdt,
            ExportFileFormats.HL7 => Properties.AppResources2.FileFormatExtension_Hl7,
            ExportFileFormats.MIRDB => Properties.AppResources2.FileFormatExtension_mirdb,
            ExportFileFormats.PDF => Properties.AppResources4.FileFormatExtension_Pdf,
            _ => null
        };
    }

    public ExportFileFormats? SelectedExportFileFormat
    {
        get => _exportFileFormat;
    }

    public List<ExportFileType>? FileFormats { get; set; }

    public Tuple<int, string>? SelectedGroupId
    {
        get => _selectedGroupId;
        // Stores the group first, then reselects patients for it. A null group maps to -1, which
        // ChangeGroupId treats as all patients. Items is notified here because its content comes
        // from the selection flags, not from a field this setter assigns.
        set
        {
            ChangeProperty(ref _selectedGroupId, value);
            ChangeGroupId(_selectedGroupId != null ? _selectedGroupId.Item1 : -1);
            NotifyPropertyChanged("Items");
        }
    }

    public List<Tuple<int, string>>? Groups
    {
        get => _groups;
        set => ChangeProperty(ref _groups, value);
    }

    public DateTime? SelectedMinDateTime { get; set; }
    public DateTime? SelectedMaxDateTime { get; set; }

    /// <summary>
    /// This is an observable collection, to be bounded on View
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<ExportPatientItemViewModel> Items
    {
        // Builds a fresh collection of only the selected entries on every read, so adding or
        // removing items on the returned collection leaves _items unchanged. With no list stored
        // yet, it returns an empty collection.
        get => _items == null ? new System.Collections.ObjectModel.ObservableCollection<ExportPatientItemViewModel>() : new System.Collections.ObjectModel.ObservableCollection<ExportPatientItemViewModel>(_items.Where(x => x.IsSelected).ToList());
        // Copies the incoming items into a plain list and raises no change notification.
        set => _items = value.ToList();
    }

    /// <summary>
    /// Separate from Items: UnexportAllPatients acts on this collection, not on the group-filtered
    /// list.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<ExportPatientItemViewModel> ExportingItems { get; set; }

    public List<EnumObject<PrintType>> ExportPdfFvcPrintTypes
    {
        get
        {
            if (_exportPdfFvcPrintTypes == null)
            {
                // Built once, on first read, from the first three values Enum.GetValues returns,
                // which come ordered by underlying value. Each entry's description is replaced by
                // its custom string.
                var approvedPrintTypes = Enum.GetValues(typeof(PrintType)).Cast<PrintType>().Take(3);

                _exportPdfFvcPrintTypes = EnumHelper.GetEnumObjectList<PrintType>(approvedPrintTypes).ToList();

                _exportPdfFvcPrintTypes.ForEach(pt => pt.LocalizedDescription = pt.EnumElement.ToCustomString());
            }

            return _exportPdfFvcPrintTypes;
        }
    }

    public EnumObject<PrintType>? ExportPdfFvcPrintTypeSelected
    {
        get
        {
            if (_exportPdfFvcPrintTypeSelected == null)
            {
                // When nothing has been chosen, the first print type in the list is used. This
                // default is stored without raising a change notification.
                _exportPdfFvcPrintTypeSelected = ExportPdfFvcPrintTypes.FirstOrDefault();
            }

            return _exportPdfFvcPrintTypeSelected;
        }
        set => ChangeProperty(ref _exportPdfFvcPrintTypeSelected, value);
    }


    public bool IsOxiExporting
    {
        get => _oxi;
        set => ChangeProperty(ref _oxi, value);
    }

    public bool IsFvcChecked
    {
        get => _isFvcChecked;
        set => ChangeProperty(ref _isFvcChecked, value);
    }

    public bool IsSvcChecked
    {
        get => _isSvcChecked;
        set => ChangeProperty(ref _isSvcChecked, value);
    }

    public bool IsMvvChecked
    {
        get => _isMvvChecked;
        set => ChangeProperty(ref _isMvvChecked, value);
    }

    public bool OrderPagesByPatientLastName
    {
        get => _orderPagesByPatientLastName;
        set => ChangeProperty(ref _orderPagesByPatientLastName, value);
    }

    public bool OrderPagesBySessionDate
    {
        get => _orderPagesBySessionDate;
        set => ChangeProperty(ref _orderPagesBySessionDate, value);
    }

    public bool IsPdfFiltersVisible
    {
        get => _isPdfFiltersVisible;
        set => ChangeProperty(ref _isPdfFiltersVisible, value);
    }

    public string FVC_SelectionText
    {
        get => fvc_SelectionText;
        set => ChangeProperty(ref fvc_SelectionText, value);
    }

    public string SVC_SelectionText
    {
        get => svc_SelectionText;
        set => ChangeProperty(ref svc_SelectionText, value);
    }

    public string MVV_SelectionText
    {
        get => mvv_SelectionText;
        set => ChangeProperty(ref mvv_SelectionText, value);
    }

    public System.Collections.ObjectModel.ObservableCollection<ExportParameter> FvcParameterList
    {
        // Like Items, each read returns a new collection over the stored parameters, and the
        // setter stores a copied list without notifying. ManageChecking raises the notification
        // itself after changing selections.
        get => _fvcParameterList is null ? new System.Collections.ObjectModel.ObservableCollection<ExportParameter>() : new System.Collections.ObjectModel.ObservableCollection<ExportParameter>(_fvcParameterList);
        set => _fvcParameterList = value.ToList();
    }

    public System.Collections.ObjectModel.ObservableCollection<ExportParameter> SvcParameterList
    {
        get => _svcParameterList is null ? new System.Collections.ObjectModel.ObservableCollection<ExportParameter>() : new System.Collections.ObjectModel.ObservableCollection<ExportParameter>(_svcParameterList);
        set => _svcParameterList = value.ToList();
    }

    public System.Collections.ObjectModel.ObservableCollection<ExportParameter> MvvParameterList
    {
        get => _mvvParameterList is null ? new System.Collections.ObjectModel.ObservableCollection<ExportParameter>() : new System.Collections.ObjectModel.ObservableCollection<ExportParameter>(_mvvParameterList);
        set => _mvvParameterList = value.ToList();
    }

    public bool ArePredictedValuesEsporting
    {
        get => _predictedValues;
        set => ChangeProperty(ref _predictedValues, value);
    }

    public bool IsQualityReportEnabling
    {
        get => _qualityReport;
        set => ChangeProperty(ref _qualityReport, value);
    }

    public SimpleCommand AddAllPatients
    {
        // A new command object is created on each read of these command properties.
        get => new SimpleCommand(() =>
        {
            ExportAllPatients();
        });
    }

    public SimpleCommand RemoveAllPatients
    {
        get => new SimpleCommand(() =>
        {
            UnexportAllPatients();
        });
    }

    public RelayCommand ManageParametersSelectionCommand
    {
        // Toggles a whole parameter group. When any parameter in it is unselected, all become
        // selected and the caption switches to deselect-all. When all are already selected, all
        // become unselected and the caption returns to select-all.
        get => new RelayCommand(
            commandArg =>
            {
                // The argument is unboxed straight to TrialTypeCode, so an argument of any other
                // type fails the cast. Oximetry and other codes leave through the default branch
                // without changing anything.
                var trialTypeCode = (TrialTypeCode)commandArg;

                System.Collections.ObjectModel.ObservableCollection<ExportParameter> param = new System.Collections.ObjectModel.ObservableCollection<ExportParameter>();

                switch(trialTypeCode)
                {
                    case TrialTypeCode.FVC:
                        // Working on a group's parameters also ticks that trial type for export.
                        IsFvcChecked = true;
                        param = FvcParameterList;
                    break;
                    case TrialTypeCode.VC:
                        IsSvcChecked = true;
                        param = SvcParameterList;
                    break;
                    case TrialTypeCode.MVV:
                        IsMvvChecked = true;
                        param = MvvParameterList;
                    break;
                    default:
                    return;
                }

                bool allSelected = true;

                // Example: FVC with 3 of 5 parameters selected gives All false, so allSelected
                // stays true and ManageChecking selects all five. An empty list counts as fully
                // selected and goes down the deselect path.
                if (!param.All(x => x.IsSelected))
                {
                    switch(trialTypeCode)
                    {
                        case TrialTypeCode.FVC:
                            FVC_SelectionText = _deselectAll;
                        break;
                        case TrialTypeCode.VC:
                            SVC_SelectionText = _deselectAll;
                        break;
                        case TrialTypeCode.MVV:
                            MVV_SelectionText= _deselectAll;
                        break;
                        default:
                        break;
                    }
                }
                else
                {
                    switch (trialTypeCode)
                    {
                        case TrialTypeCode.FVC:
                            FVC_SelectionText = _selectAll;
                            break;
                        case TrialTypeCode.VC:
                            SVC_SelectionText = _selectAll;
                            break;
                        case TrialTypeCode.MVV:
                            MVV_SelectionText = _selectAll;
                            break;
                        default:
                            break;
                    }

                    allSelected = false;
                }

                ManageChecking(new Tuple<TrialTypeCode, bool>(trialTypeCode, allSelected));
            });
    }
    #region Method

    /// <summary>
    /// Item2 is the wanted selection state for the group named in Item1. For PDF, the change goes
    /// through CheckPdfExportParameters so mandatory parameters stay selected and locked. For other
    /// formats, every parameter in the group gets the same state and IsEnabled is left as it is.
    /// </summary>
    public void ManageChecking(Tuple<TrialTypeCode, bool> trialTypeCode)
    {
        if (SelectedExportFileFormat == ExportFileFormats.PDF)
        {
            CheckPdfExportParameters(onInit: false, trialTypeCode);
        }
        else
        {
            switch (trialTypeCode.Item1)
            {
                case TrialTypeCode.FVC:
                    {
                        FvcParameterList.ForEach(x => x.IsSelected = trialTypeCode.Item2);
                        NotifyPropertyChanged("FvcParameterList");
                        break;
                    }
                case TrialTypeCode.VC:
                    {
                        SvcParameterList.ForEach(x => x.IsSelected = trialTypeCode.Item2);
                        NotifyPropertyChanged("SvcParameterList");
                        break;
                    }

                case TrialTypeCode.MVV:
                    {
                        MvvParameterList.ForEach(x => x.IsSelected = trialTypeCode.Item2);
                        NotifyPropertyChanged("MvvParameterList");
                        break;
                    }
                case TrialTypeCode.Oximetry:
                    {
                        // Oximetry has no parameter list, so this flag alone records the choice.
                        IsOxiExporting = trialTypeCode.Item2;
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }
    }

    /// <summary>
    /// Works on all three groups on every call. FVC mandatory parameters depend on the selected FVC
    /// print type, while VC and MVV use their standard print types. The ! relies on the print type
    /// getter returning an entry, which holds while the print type list is non-empty.
    /// </summary>
    public void CheckPdfExportParameters(bool onInit, Tuple<TrialTypeCode, bool>? trialTypeCode = null)
    {
        var mandatoryFvcParameters = GetMandatoryParameters(ExportPdfFvcPrintTypeSelected!.EnumElement);
        UpdateParameterList(FvcParameterList, mandatoryFvcParameters, trialTypeCode, TrialTypeCode.FVC);

        var mandatorySvcParameters = PrintType.VC_STANDARD.GetMandatoryParametersCode();
        UpdateParameterList(SvcParameterList, mandatorySvcParameters, trialTypeCode, TrialTypeCode.VC);

        var mandatoryMvvParameters = PrintType.MVV_STANDARD.GetMandatoryParametersCode();
        UpdateParameterList(MvvParameterList, mandatoryMvvParameters, trialTypeCode, TrialTypeCode.MVV);
    }

    private ParameterCode[] GetMandatoryParameters(PrintType printType)
    {
        // Only two FVC print types have their own mandatory set. Any other print type falls back
        // to the ATS standard set.
        return printType switch
        {
            PrintType.FVC_NIOSH_OSHA_STAGGERED => PrintType.FVC_NIOSH_OSHA_STAGGERED.GetMandatoryParametersCode(),
            PrintType.FVC_WINSPIROPRO_CLASSIC => PrintType.FVC_WINSPIROPRO_CLASSIC.GetMandatoryParametersCode(),
            _ => PrintType.FVC_ATS_STANDARD.GetMandatoryParametersCode()
        };
    }

    private void UpdateParameterList(IEnumerable<ExportParameter> parameterList, ParameterCode[] mandatoryParameters, Tuple<TrialTypeCode, bool>? trialTypeCode, TrialTypeCode currentTrialTypeCode)
    {
        // Mandatory parameters are forced on and disabled, whatever the request. Other parameters
        // change only in the group the request targets, where they become enabled with the
        // requested state. With a null request, as on init, they keep their current state and
        // enabled flag. Example: an FVC deselect request leaves VC and MVV untouched apart from
        // their mandatory items, and the FVC mandatory items stay selected.
        foreach (var param in parameterList)
        {
            if (mandatoryParameters.Contains(param.Code))
            {
                param.IsSelected = true;
                param.IsEnabled = false;
            }
            else if (trialTypeCode != null && trialTypeCode.Item1 == currentTrialTypeCode)
            {
                param.IsSelected = trialTypeCode.Item2;
                param.IsEnabled = true;
            }
        }
    }

    void ExportAllPatients()
    {
        // Reads Items through the shared instance, so only patients selected by the current group
        // filter are exported. ToList takes a snapshot before ExportPatient runs on each patient.
        Instance.Items.ToList().ForEach(p => p.ExportPatient());
    }

    void UnexportAllPatients()
    {
        // ToList takes a snapshot of ExportingItems first, so the loop does not iterate the live
        // collection.
        Instance.ExportingItems.ToList().ForEach(p => p.UnexportPatient());
    }
    #endregion

    #region Methods
    public void ChangeGroupId(int groupId)
    {
        if (_items != null)
        {
            // -1 is the no-group value sent by SelectedGroupId and selects every patient.
            // Otherwise a patient is selected only when its group ids contain the id.
            if (groupId == -1)
            {
                _items.ForEach(i => i.IsSelected = true);
            }
            else
            {
                _items.ForEach(i => i.IsSelected = i.GruopIds!.Contains(groupId));
            }
        }
    }

    #region Pdf Export
    public Stream GetPdfStreamFromMultiSessions(ExportPdfDTO exportPdfDTO, Action<double>? reportProgress = null)
    {
        try
        {
            // Each filter removes, in place, every session holding a trial of an unchecked type.
            // Because this works on the caller's own list, the DTO's Sessions changes for the
            // caller too.
            FilterSessions(exportPdfDTO.Sessions, exportPdfDTO.IsFvcChecked, TrialTypeCode.FVC);
            FilterSessions(exportPdfDTO.Sessions, exportPdfDTO.IsSvcChecked, TrialTypeCode.VC);
            FilterSessions(exportPdfDTO.Sessions, exportPdfDTO.IsMvvChecked, TrialTypeCode.MVV);
            FilterSessions(exportPdfDTO.Sessions, exportPdfDTO.IsOxiExporting, TrialTypeCode.Oximetry);

            List<Tuple<Session, MileLix.PrintConfiguration>> configurations = exportPdfDTO.Sessions
                .Select(session => new Tuple<Session, MileLix.PrintConfiguration>(session, CreatePrintConfiguration(session, exportPdfDTO.ExportPdfFvcPrintTypeSelected, exportPdfDTO.ParametersListFVC, exportPdfDTO.ParametersListSVC, exportPdfDTO.ParametersListMVV)))
                .ToList();

            // One logo stream is created here and the same instance is given to every
            // configuration.
            Stream? logoStream = GetCompanyLogoStream();
            // Drops sessions that produced no configuration before settings are applied. These
            // include spirometry sessions without trials and sessions that are neither spirometry
            // nor oximetry.
            configurations = configurations.Where(pc => pc.Item2 != null).ToList();
            UpdatePrintConfigurations(configurations, logoStream);

            return Print.CreateSinglePdfReportFromSessions(configurations, reportProgress);
        }
        catch (Exception)
        {
            // Any failure in filtering, building configurations or printing surfaces as a plain
            // Exception with this fixed message.
            throw new Exception("Error creating the pdf Stream");
        }
    }

    private void FilterSessions(List<Session> sessions, bool isChecked, TrialTypeCode type)
    {
        if (!isChecked)
        {
            // Example: with MVV unchecked, a session with one MVV trial is removed even if it also
            // holds trials of other types.
            sessions.RemoveAll(session => session.Trials.Any(t => t.TrialType == type));
        }
    }

    private PrintConfiguration? CreatePrintConfiguration(Session session, BradeRio.PrintType exportPdfFvcPrintTypeSelected, List<ParameterCode> parametersListFVC, List<ParameterCode> parametersListSVC, List<ParameterCode> parametersListMVV)
    {
        MileLix.PrintConfiguration? printConfiguration = null;
        // The print type comes from the first trial only. An FVC session uses
        // FVC_BRONCHO_CHALLENGE when the spirometry session reports it through IsBronchoChall;
        // otherwise it uses the user's FVC print type.
        if (session.Trials.Any() && session.SessionType == SessionType.Spirometry)
        {
            var spiroSession = session as SessionSpiro;
            var trialType = session.Trials.FirstOrDefault()?.TrialType;
            var printService = trialType switch
            {
                TrialTypeCode.FVC => new PrintOptionService(spiroSession?.IsBronchoChall(TrialTypeCode.FVC) == true ? PrintType.FVC_BRONCHO_CHALLENGE : exportPdfFvcPrintTypeSelected),
                TrialTypeCode.VC => new PrintOptionService(PrintType.VC_STANDARD),
                TrialTypeCode.MVV => new PrintOptionService(PrintType.MVV_STANDARD),
                _ => null
            };

            printConfiguration = printService?.GetPrintConfiguration();
            // Sets the parameter print order. Challenge sessions take the ordered parameters of
            // the challenge table. All other sessions take the caller's list for their trial type,
            // in the order given.
            printConfiguration!.ParametersCodeToPrintOrdered = trialType switch
            {
                TrialTypeCode.FVC => spiroSession?.IsBronchoChall(TrialTypeCode.FVC) == true
                    ? PrintUtility.GetArrayOfOrderedSelectedParameters(PrintType.FVC_BRONCHO_CHALLENGE.GetParameterTableEnum()!.Value).ToArray()
                    : parametersListFVC.ToArray(),
                TrialTypeCode.VC => parametersListSVC.ToArray(),
                TrialTypeCode.MVV => parametersListMVV.ToArray(),
                _ => Array.Empty<ParameterCode>()
            };
        }
        else if (session.SessionType == SessionType.Oximetry)
        {
            // Oximetry picks its print type from the first trial's subtype. Unknown or missing
            // subtypes get OXI_GENERIC, so this branch always creates a print service.
            var printService = session.Trials.FirstOrDefault()?.TrialSubType switch
            {
                TrialSubTypeCode.OxiSleep => new PrintOptionService(PrintType.OXI_SLEEP),
                TrialSubTypeCode.Oxi6MWT => new PrintOptionService(PrintType.OXI_6MWT),
                TrialSubTypeCode.OxiHolter => new PrintOptionService(PrintType.OXI_HOLTER),
                _ => new PrintOptionService(PrintType.OXI_GENERIC)
            };
            printConfiguration = printService?.GetPrintConfiguration();
        }

        return printConfiguration;
    }

    private Stream? GetCompanyLogoStream()
    {
        // A custom logo is used only when its setting differs from the default and holds at least
        // one byte. Otherwise null is passed to every configuration.
        if (!DrataRa.Helpers.Services.SettingService.HasDefaultValue(SyviVia.Enums.SettingKey.Print_Company_Logo))
        {
            var imageBytes = GlobalSettingService.Instance.GetByteArraySetting(SyviVia.Enums.SettingKey.Print_Company_Logo);
            if (imageBytes != null && imageBytes.Length > 0)
            {
                return new MemoryStream(imageBytes);
            }
        }
        return null;
    }
    
    private void UpdatePrintConfigurations(List<Tuple<Session, MileLix.PrintConfiguration>> configurations, Stream? logoStream)
    {
        // Predicted area, metadata and manufacturer logo are read once before the loop. The
        // remaining settings are read again for each configuration.
        var showPredictedArea = DrataRa.Helpers.Services.SettingService.GetBoolean(SyviVia.Enums.SettingKey.Use_Predicted_Area);
        var addDefaultMetadata = DrataRa.Helpers.Services.SettingService.GetBoolean(SyviVia.Enums.SettingKey.Print_Add_Metadata_To_PDF);
        var manufacturerLogo = VersionUtility.CurrentPrintoutLogo;

        foreach (var (_, printConfiguration) in configurations)
        {
            printConfiguration.PaperSize = DrataRa.Helpers.Services.SettingService.GetSingle<PaperSize>(SyviVia.Enums.SettingKey.Print_Paper_Size);
            printConfiguration.IsUnitOfMeasureMetric = DrataRa.Helpers.Services.SettingService.GetBoolean(SyviVia.Enums.SettingKey.IsUnitOfMeasureMetric);
            printConfiguration.SoftwareName = "VALNEVIA Spiro";
            printConfiguration.SoftwareVersion = VersionUtility.ProductVersionNumber();
            printConfiguration.CompanyLogo = logoStream;
            printConfiguration.ShowPredictedArea = showPredictedArea;
            printConfiguration.AddDefaultMetadata = addDefaultMetadata;
            printConfiguration.LogoStretch = DrataRa.Helpers.Services.SettingService.GetBoolean(SyviVia.Enums.SettingKey.PrintLogoStretch);
            printConfiguration.HeaderText1 = DrataRa.Helpers.Services.SettingService.GetString(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_1);
            printConfiguration.HeaderText2 = DrataRa.Helpers.Services.SettingService.GetString(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_2);
            printConfiguration.HeaderText3 = DrataRa.Helpers.Services.SettingService.GetString(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_3);
            // Only calculated FVC parameters are printed when the customization hides that results
            // item.
            printConfiguration.ShowOnlyCalculatedParameters = Services.Customization.CustomizationService.Instance.MustBeHidden(Enums.CustomizationItem.ResultsFvcOnlyCalculated);
            printConfiguration.ManufacturerLogo = manufacturerLogo;
        }
    }
    #endregion
    #endregion
}
