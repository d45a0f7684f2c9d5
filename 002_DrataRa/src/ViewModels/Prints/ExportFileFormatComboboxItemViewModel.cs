/*
 * Wraps one export file format as a combobox entry, with a flag that starts enabled and can mark
 * the format unavailable.
 */
using DrataRa.Enums;

namespace DrataRa.ViewModels.Prints
{
	public class ExportFileFormatComboboxItemViewModel : DesertViewModel
	{
		public EnumObject<ExportFileFormats> ExportFileFormat { get; set; }
		public bool IsEnabledInCurrentSwVersion { get; set; } = true;

		public ExportFileFormatComboboxItemViewModel(EnumObject<ExportFileFormats> enumElement)
		{
			ExportFileFormat = enumElement;
		}
	}
}
