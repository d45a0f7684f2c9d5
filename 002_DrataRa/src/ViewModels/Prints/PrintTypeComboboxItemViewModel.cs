/*
 * Wraps one print type as a combobox entry, with a flag that starts enabled and can mark the type
 * unavailable.
 */
using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels.Prints;

	public class PrintTypeComboboxItemViewModel : DesertViewModel
	{

		public EnumObject<PrintType> PrintType { get; set; }

		public bool IsEnabledInCurrentSwVersion { get; set; } = true;

		public PrintTypeComboboxItemViewModel(EnumObject<PrintType> enumElement)
		{
			PrintType = enumElement;
		}

	}
