/*
 * Base for print preview view models. When the view loads, LoadPdf takes DirectFileToPrint, or the
 * subclass's GetPrintStream if that is null. It enables the confirm button only when a stream
 * results, then broadcasts PRINT_STREAM_CREATED with that stream or null. Confirm saves the
 * customization panel's parameters, regenerates the PDF and hides the panel, while Cancel only
 * hides it. IsPdfViewerVisible is false while loading or while the panel is shown.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Views;
using SyviVia.Enums;
using BradeRio;

namespace DrataRa.ViewModels.Prints;

public abstract class PrintPreviewViewModel : DesertViewModel
{
	private bool _isButtonEnabled;
	
	private bool _isCustomizationPanelVisible;
	
	
	private BaseParametersCustomizerViewModel _customizationPanelDataContext;
	
	private bool _isLoading;

	/// <summary>
	/// Read once at construction, so later changes to the setting do not reach an existing preview.
	/// </summary>
	private bool _isDicomExportVisible = SettingService.GetBoolean(SettingKey.Print_Allow_Dicom_Export);
	private bool? _isPrintTypeVisible = false;
	
	/// <summary>
	/// Поток файла для печати напрямую в PDF
	/// </summary>
	public Stream DirectFileToPrint { get; init; }
	
	public bool IsDicomExportVisible
	{
		get => _isDicomExportVisible;
		set => ChangeProperty(ref _isDicomExportVisible, value);
	}
	
	/// <summary>
	///     Признак, нужно показывать кнопку подтверждения печати или нет
	/// </summary>
	public bool IsButtonEnabled
	{
		get => _isButtonEnabled;
		set => ChangeProperty(ref _isButtonEnabled, value);
	}

	public List<BaseModel> ItemsToPrint { get; set; }

	public virtual bool? IsPrintTypeVisible
	{
		get => _isPrintTypeVisible;
		set => _isPrintTypeVisible = value;
	}

	public bool IsCustomizationPanelVisible
	{
		get => _isCustomizationPanelVisible;
		set
		{
			ChangeProperty(ref _isCustomizationPanelVisible, value);
			NotifyPropertyChanged(nameof(IsPdfViewerVisible));
		}
	}

	public bool IsPdfViewerVisible => !IsCustomizationPanelVisible && !IsLoading;

	public BaseParametersCustomizerViewModel CustomizationPanelDataContext
	{
		get => _customizationPanelDataContext;
		set => ChangeProperty(ref _customizationPanelDataContext, value);
	}

	public virtual bool IsParametersVisible { get; }

	public bool IsLoading
	{
		get => _isLoading;
		set
		{
			ChangeProperty(ref _isLoading, value);
			NotifyPropertyChanged(nameof(IsPdfViewerVisible));
		}
	}



	protected abstract Task<Stream> GetPrintStream();

	protected virtual void OpenPrintSettings() { }

	public override void OnViewLoaded()
	{
		base.OnViewLoaded();
		LoadPdf();
	}

	/// <summary>
	/// Each read of these properties creates a new command instance.
	/// </summary>
	public SimpleCommand OpenPrintSettingsCommand => new(OpenPrintSettings);
	public SimpleCommand CancelCommand => new(HideCustomizationPanel);
	public SimpleCommand ConfirmCommand => new(Confirm);

	private async Task Confirm()
	{
		// The panel must be a PrintCustomizerViewModel, because otherwise the as-cast gives null
		// and this call throws.
		await (CustomizationPanelDataContext as PrintCustomizerViewModel)!.SaveParameters();
		// LoadPdf is async void and not awaited, so the panel hides while the new PDF is still
		// being produced.
		LoadPdf();
		HideCustomizationPanel();
	}

	private void HideCustomizationPanel()
	{
		CustomizationPanelDataContext.UnsubscribeFromEvents();
		CustomizationPanelDataContext = null;
		IsCustomizationPanelVisible = false;

		AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.FocusDetails);
	}

	private async void LoadPdf()
	{
		IsLoading = true;
		IsButtonEnabled = false;
		Stream pdfStream = null;

		try
		{
			// Any exception here is swallowed, which leaves pdfStream null and leads to the error
			// message.
			var stream = DirectFileToPrint ?? await GetPrintStream();

			pdfStream = stream;
		}
		catch { }

		if (pdfStream is not null)
		{
			IsButtonEnabled = true;
		}
		else
		{
			ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.ReportGenerationError);
		}

		// Sent on failure too, carrying null.
		AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PRINT_STREAM_CREATED, pdfStream);
		IsLoading = false;
	}
}
