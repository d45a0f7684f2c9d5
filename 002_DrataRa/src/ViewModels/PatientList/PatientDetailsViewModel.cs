/*
 * Builds a read-only summary of one patient's spirometry and oximetry history for a details view.
 * Load runs the patient-details unit of work on a worker thread and returns the view model it
 * builds, so the lists and last-session properties arrive already filled. The computed properties
 * then derive display values from that data: SpO2 and pulse statistics, lung age, and a yearly
 * FEV1 change taken from up to five spirometry sessions. The FEV1 series and the acceptable-trials
 * view model are each built on first read and cached, so they reflect the data present at that
 * moment.
 */
using SymeTro.Utility;
using BradeRio;
using System.Threading.Tasks;
using System;
using System.Linq;
using System.Collections.Generic;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.ViewModels.Elements;
using DrataRa.Enums;
using DrataRa.Interfaces;

namespace DrataRa.ViewModels.PatientList
{
    public class PatientDetailsViewModel : DesertViewModel
    {
        public List<SessionSpiro> SessionSpiroList { get; set; }

        public List<SessionOxi> SessionOxiList { get; set; }

        public Trial LastTrialOxi { get; set; }

        public TrialSpiro LastTrialSpiro { get; set; }

        public SessionSpiro LastSessionSpiro { get; set; }

        public SessionOxi LastSessionOxi { get; set; }

        public SpirometryDetails LastSpirometryDetails { get; set; }

        public string LastSessionSpiroDateTime { get; set; }

        public string LastSessionOxiDateTime { get; set; }

        public PatientInfoViewModel Info { get; set; }

        public List<decimal> LastSpO2List { get; set; }

        public List<decimal> LastPulsationList { get; set; }

        public SpirometryPictogramViewModel PictogramViewModel { get; set; }

        private AcceptableTrialsViewModel acceptableTrialsViewModel;
        /// <summary>
        /// Created on first read from whatever LastSessionSpiro holds then; assigning
        /// LastSessionSpiro later does not rebuild it.
        /// </summary>
        public AcceptableTrialsViewModel AcceptableTrialsViewModel
        {
            get
            {
                return acceptableTrialsViewModel ?? (acceptableTrialsViewModel = new AcceptableTrialsViewModel(LastSessionSpiro));
            }
        }

        public Decimals SpO2
        {
            get
            {
                // A null list gives a Decimals with no values. A non-null list must hold at least
                // one value, because Average, Min and Max throw on an empty sequence.
                if (this.LastSpO2List == null)
                    return new Decimals(DecimalToTextType.SpO2, null, null, null);

                return new Decimals(DecimalToTextType.SpO2, Decimal.Round(this.LastSpO2List.Average(), 1),
                    Decimal.Round(this.LastSpO2List.Min(), 1), Decimal.Round(this.LastSpO2List.Max(), 1));
            }
        }

        public Decimals Pulsation
        {
            get
            {
                if (this.LastPulsationList == null)
                    return new Decimals(DecimalToTextType.Pulsation, null, null, null);

                return new Decimals(DecimalToTextType.Pulsation, Decimal.Round(this.LastPulsationList.Average(), 1),
                    Decimal.Round(this.LastPulsationList.Min(), 1), Decimal.Round(this.LastPulsationList.Max(), 1));
            }
        }

        public string LungAge
        {
            get
            {
                // The ELA entry is looked up twice: once to check that it has a measured value,
                // then again to read it.
                if (this.LastSpirometryDetails?.BestAndPredictedValues?.FirstOrDefault(x => x.Code == ParameterCode.ELA)?.MeasuredValue == null)
                    return "-";

                var la = this.LastSpirometryDetails.BestAndPredictedValues.FirstOrDefault(x => x.Code == ParameterCode.ELA)?.MeasuredValue;

                // The cast truncates, so a measured 52.8 is shown as "52".
                return ((int) la.Value).ToString();
            }
        }

        public string Fev1Decrease
        {
            get
            {
                // A rate needs two points, so fewer than two FEV1 entries shows "-".
                if (this.LastSessionBestMeasuredValue == null || this.LastSessionBestMeasuredValue.Count < 2)
                    return "-";

                return CalculateFev1Decrease();
            }
        }

        private List<Tuple<DateTime, double, double>> lastSessionBestMeasuredValue;

        public List<Tuple<DateTime, double, double>> LastSessionBestMeasuredValue
        {
            get
            {
                // The series is built once; later changes to SessionSpiroList do not refresh it.
                // Each tuple holds the session time, the measured FEV1 and the predicted FEV1.
                if (lastSessionBestMeasuredValue == null)
                {
                    lastSessionBestMeasuredValue = new List<Tuple<DateTime, double, double>>();
                    if (SessionSpiroList != null)
                    {
                        // Takes the last five sessions in list order. A session with no FEV1 entry
                        // still adds a point with zeros, so it counts as an endpoint in
                        // CalculateFev1Decrease. SingleOrDefault throws if a session holds more
                        // than one FEV1 entry.
                        SessionSpiroList.TakeLast(5).ForEach(sessionSpiro =>
                        {
                            var bestFEV1 = sessionSpiro.SpirometryDetails.BestAndPredictedValues.SingleOrDefault(param => param.Code == ParameterCode.FEV1);

                            if (bestFEV1 != null)
                                lastSessionBestMeasuredValue.Add(new Tuple<DateTime, double, double>(sessionSpiro.DateAndTime, bestFEV1.MeasuredValue, bestFEV1.PredictedValue));
                            else
                                lastSessionBestMeasuredValue.Add(new Tuple<DateTime, double, double>(sessionSpiro.DateAndTime, 0, 0));
                        });
                    }
                }

                return lastSessionBestMeasuredValue;
            }
        }

        public static async Task<PatientDetailsViewModel> Load(PatientListElementViewModel patient)
        {
            PatientDetailsViewModel patientDetailsVM = null;

            // A null patient skips the query, and the method returns null.
            if (patient != null)
            {
                patientDetailsVM = await Task.Run(() =>
                {
                    // The unit of work is resolved per call and disposed as soon as the details
                    // are built.
                    using (IPatientDetailsUnitOfWork patientDetailsUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientDetailsUnitOfWork>())
                    {
                        return patientDetailsUnitOfWork.GetPatientsDetails(patient.Id, patient.Info);
                    }
                });
            }

            return patientDetailsVM;
        }

        private string CalculateFev1Decrease()
        {
            var firstFev1Year = this.LastSessionBestMeasuredValue[0].Item1.Year;
            var lastFev1Year = this.LastSessionBestMeasuredValue[this.LastSessionBestMeasuredValue.Count - 1].Item1.Year;
            // Years are counted inclusively. A first session in 2019 and a last one in 2021 give
            // 3.
            var datesDifference = lastFev1Year - firstFev1Year + 1;

            // The change is last minus first, so a decline is negative. For example, going from
            // 3.2 to 2.9 in the L unit gives -0.3, which is converted to the mL unit as -300. With
            // the 3 years above, that is -100 per year. The int cast then truncates toward zero.
            var fev1Decrease = MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.L,
                this.LastSessionBestMeasuredValue[this.LastSessionBestMeasuredValue.Count - 1].Item2 - this.LastSessionBestMeasuredValue[0].Item2, MeasureUnitCode.mL);

            fev1Decrease = fev1Decrease / datesDifference;

            return ((int) fev1Decrease).ToString();
        }
    }
}
