/*
 * Turns one stored calibration into a list row. The constructor derives circle brush names and a
 * letter from the outcome, and copies the device name, serial number and time into bindable
 * properties. PrintCalibrationCommand opens a print preview for this single calibration.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.ViewModels.Prints;
using DrataRa.Views;

namespace DrataRa.ViewModels.Calibrations
{
    public class CalibrationListItemViewModel : DesertViewModel<BradeRio.Calibration>
    {
        private BradeRio.Calibration _calibration;

        public CalibrationListItemViewModel(BradeRio.Calibration calibration) : base(calibration)
        {
            var (background, foreground, letter) = ConvertOutcomeToStrings();

            CircleBackground = background;
            LetterForeground = foreground;
            CircleLetter = letter;

            // calibration.Device must not be null, since its fields are read here.
            DeviceName = calibration.Device.Name;
            DeviceSerialNumber = calibration.Device.SerialNumber;
            DateAndTime = calibration.DateAndTime;
            _calibration = calibration;
        }

        public string CircleBackground { get; set; }
        public string LetterForeground { get; set; }
        public string CircleLetter { get; set; }
        public string DeviceName { get; set; }
        public string DeviceSerialNumber { get; set; }
        public DateTime DateAndTime { get; set; }

        public SimpleCommand PrintCalibrationCommand
        {
            get
            {
                return new SimpleCommand(PrintCalibration);
            }
        }

        /// <summary>
        /// Pass and Corrected each get their own brush names and letter. Every other outcome falls
        /// to the last set, which uses the fail letter.
        /// </summary>
        private (string CircleBackground, string LetterForeground, string CircleLetter) ConvertOutcomeToStrings() => Model.Outcome switch
        {
            CalibrationOutcome.Pass => ("FirstStatusBrush10", "SixthStatusBrush", RealTimeTestResources.CalibrationPassLetter),
            CalibrationOutcome.Corrected => ("ThirdStatusBrush10", "FifthStatusBrush", RealTimeTestResources.CalibrationCorrectedLetter),
            _ => ("SecondStatusBrush10", "FourthStatusBrush", RealTimeTestResources.CalibrationFailLetter),
        };

        /// <summary>
        /// Each call builds a new preview popup whose print list holds only this row's calibration.
        /// </summary>
        private void PrintCalibration()
        {
            var popup = new PrintPreviewPopup()
            {
                DataContext = new CalibrationPrintPreviewViewModel()
                {
                    ItemsToPrint = new List<BaseModel> { _calibration }
                }
            };

            popup.Show();
        }
    }
}
