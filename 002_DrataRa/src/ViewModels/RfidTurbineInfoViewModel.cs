/*
 * Reads the RFID data of the turbine in the connected device once, at construction, and exposes it
 * as plain properties for an info popup. There are three outcomes: no data (defaults stay), no
 * turbine inserted (TurbineDetected false), or filled fields. When the device may manage the tag,
 * the fields come from the tag and the device's current calibration. Otherwise FillTurbineInfoData
 * asks RFIDTurbineService for the trial count by serial number and takes the factors from the tag.
 * The confirm command closes the popup and the cancel command copies a text summary to the
 * clipboard.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using AlvaRo;
using BradeRio;
using MidaVik;
using ValneviaUtilities.ViewModels;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.RFIDTurbine;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class RfidTurbineInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// Prepended to the production year read from the tag: a year of 23 gives "2023", a missing
        /// year gives "20-".
        /// </summary>
        private const string YearPrefix = "20";
        /// <summary>
        /// Static and resolved on every access, so it always reflects the device connected at that
        /// moment.
        /// </summary>
        private static ValneviaDevice Device => MainUserControlViewModel.Instance.ConnectedDevice;
        public int TestNumber { get; set; }
        public TurbineType TurbineType { get; set; }
        public string SerialNumber { get; set; }
        public string ProductionLot { get; set; }
        public string ExpiratoryFactor { get; set; }
        public string InspirationFactor { get; set; }
        public string Flow { get; set; }
        public string Delta { get; set; }
        public string Year { get; set; }
        public string Week { get; set; }
        /// <summary>
        /// These properties raise no change notifications, so the view sees only values set before
        /// it reads them.
        /// </summary>
        public string NbTestsText { get; set; } = string.Empty;
        
        /// <summary>
        /// Defaults to true, so when the device returns no RFID data the popup does not report a
        /// missing turbine.
        /// </summary>
        public bool TurbineDetected { get; set; } = true;

        public string DeviceNameForImage => Device.GetDeviceImageName();
        /// <summary>
        /// Evaluated once per instance; with no device the lifted comparison against null gives
        /// false.
        /// </summary>
        public bool CanSeeTestsRfidInfo { get; } = Device?.Info.CodProt < 11;
        
        public RfidTurbineInfoViewModel()
        {
            var turbineInfo = Device?.GetRfidData();

            if (turbineInfo == null) return;

            if (!turbineInfo.IsRfidTurbineInserted)
            {
                TurbineDetected = false;
                return;
            }
            
            // This branch takes the test count and calibration factors from the device; the other
            // branch asks the trial service instead.
            if (Device.IsAllowedToManageTheTag())
            {
                TestNumber = turbineInfo.TestNumber;
                TurbineType = turbineInfo.TurbineType;
                SerialNumber = turbineInfo.GetSerialNumberWithoutLot();
                ProductionLot = turbineInfo.GetProductionLot();
                Year = YearPrefix + (turbineInfo.GetProductionYear()?.ToString() ?? "-");
                Week = turbineInfo.GetProductionMonth().ToString() ?? "-";
                Flow = turbineInfo.Flow.ToString();
                Delta = turbineInfo.Delta.ToString();
                // For disposable turbines the remaining-tests label is used with its "{0}"
                // placeholder removed; for reusable ones the tests-done label is used.
                NbTestsText = turbineInfo.TurbineType == TurbineType.Disposable
                    ? AppResources4.RFIDTurbineRemainingTests.Replace("{0}", string.Empty)
                    : AppResources4.RFIDTurbineTestsDone;

                // The first tuple item is the expiratory factor and the second the inspiratory
                // factor, each formatted with two decimals in the current culture, so 1.234
                // becomes "1.23".
                var newCalibrations = Device.GetSimpleCurrentCalibrationErrors();
                ExpiratoryFactor =  newCalibrations.Item1.ToString("N2");
                InspirationFactor = newCalibrations.Item2.ToString("N2");
            }
            else
            {
                // The async lambda hands control back to Invoke at its first await, so the
                // constructor can finish before the trial count and the other fields are set.
                Application.Current.Dispatcher.Invoke(async () =>
                    await FillTurbineInfoData(turbineInfo));
            }
        }
        
        public SimpleCommand ConfirmCommand => new SimpleCommand(Close);

        /// <summary>
        /// Despite its name, this command copies the summary to the clipboard rather than
        /// cancelling.
        /// </summary>
        public SimpleCommand CancelCommand => new SimpleCommand(CopyToClipboard);

        private void CopyToClipboard()
        {
            var text = TurbineType == TurbineType.Disposable ? "Disposable" : "Reusable";

            // Builds the summary from the current property values and appends the product version
            // string.
            var textToCopy =
                $"\r\nTURBINE INFO:\r\nType: {text}\r\nProd Lot: {ProductionLot}\r\nSerial number: {SerialNumber}\r\n{NbTestsText}: {TestNumber}\r\nExpiration factor: {ExpiratoryFactor}\r\nInspiration factor: {InspirationFactor}\r\nDelta: {Delta}\r\nFlow: {Flow}\r\n\r\nby ValneviaSpiro ver. {VersionUtility.ProductVersionComplete(false, true)}";

            Clipboard.SetText(textToCopy);

            ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.TextCopyInClipboard);
        }

        private void Close()
        {
            PopupUtility.ClosePopup();
        }

        private async Task FillTurbineInfoData(RfidTurbineInfo turbineInfo)
        {
            // With a serial number, the number of recorded trials comes from the service and is
            // labelled as tests done; without one, the label shows the turbine as undetected and
            // TestNumber stays at 0.
            if (turbineInfo.SerialNumber != null)
            {
                var turbineTrialCount =  await DrataRaDependencyInjector.Instance
                    .Resolve<RFIDTurbineService>().GetTurbineTrialCountAsync(turbineInfo.SerialNumber);
                NbTestsText = AppResources4.RFIDTurbineTestsDone; 
                TestNumber = turbineTrialCount;
            }
            else
            {
                NbTestsText = AppResources4.RFIDTurbineUndetectedShort;
            }
            
            TurbineType = turbineInfo.TurbineType;
            SerialNumber = turbineInfo.GetSerialNumberWithoutLot();
            ProductionLot = turbineInfo.GetProductionLot();
            // In this branch the factors come from the tag's stored error values instead of the
            // device's current calibration.
            ExpiratoryFactor = turbineInfo.ExpirationError.ToString("N2");
            InspirationFactor = turbineInfo.InspirationError.ToString("N2");
            Year =  YearPrefix + (turbineInfo.GetProductionYear()?.ToString() ?? "-");
            Week = turbineInfo.GetProductionMonth().ToString() ?? "-";
            Flow = turbineInfo.Flow.ToString();
            Delta = turbineInfo.Delta.ToString();
        }
    }
}
