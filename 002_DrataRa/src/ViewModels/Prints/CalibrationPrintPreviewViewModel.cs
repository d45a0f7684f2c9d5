/*
 * Builds the calibration report for the print preview. GetPrintStream takes the first item in
 * ItemsToPrint as a calibration and checks whether its device type is RFID. It then renders the
 * report on a worker thread, using the configured paper size and the executing assembly's version.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SyviVia.Enums;
using BradeRio;
using MidaVik;
using MileLix;
using DrataRa.Helpers.Services;

namespace DrataRa.ViewModels.Prints;

public class CalibrationPrintPreviewViewModel : PrintPreviewViewModel
{
	protected override async Task<Stream> GetPrintStream()
	{
		// Stays null when ItemsToPrint is null or empty, and the base class then shows a report
		// generation error.
		Stream stream = null;
		var isRfidDevice = false;

		if (ItemsToPrint != null && ItemsToPrint.Count > 0)
		{
			// If the first item is not a calibration, this cast throws, and LoadPdf catches that
			// and reports a generation error.
			var calibration = (BradeRio.Calibration)ItemsToPrint.First();
			isRfidDevice = calibration.Device != null && calibration.Device.TypeId.IsRfidDevice();

			await Task.Run(() => stream = Print.CreateCalibrationReport((BradeRio.Calibration)ItemsToPrint.First(), SettingService.GetSingle<PaperSize>(SettingKey.Print_Paper_Size),
			                                                            "MIR Spiro", Assembly.GetExecutingAssembly().GetName().Version.ToString(), isRfidDevice));
		}

		return stream;
	}
}
