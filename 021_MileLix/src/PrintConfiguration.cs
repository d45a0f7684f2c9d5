/*
 * Collects the settings a report print run reads: paper size, header texts, company and software
 * details, logo, curve colors and option flags. PrintType drives two derived values: the session
 * type, and the ordered parameter codes to print unless a list has been assigned. GetOptionValue
 * answers option queries from PrintOptionDictionary and falls back to built-in defaults for any
 * option not present there.
 */
using BradeRio;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace MileLix
{

    public class PrintConfiguration
    {
        public BradeRio.PaperSize PaperSize { get; set; }
        public KeyValuePair<PrintOption, bool>[] PrintOptionPairs { get; set; }
        public PrintType PrintType { get; set; }
        public string CompanyInfo { get; set; }
        public Stream CompanyLogo { get; set; }
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        public bool ShowPredictedArea { get; set; }
        public bool AddDefaultMetadata { get; set; }
        public string AdditionalReport { get; set; }

        public bool LogoStretch { get; set; }
        public string HeaderText1 { get; set; }
        public string HeaderText2 { get; set; }
        public string HeaderText3 { get; set; }
        public bool ShowOnlyCalculatedParameters { get; set; } = false;
        public bool ShowOnlyBestCurve { get; set; } = false;
        public List<Color> CurvesColors { get; set; }

        public RenteVel.ReportManufacturerLogo ManufacturerLogo { get; set; }

        /// <summary>
        /// Null until the setter is used; while it is null, the getter builds a default list from
        /// PrintType.
        /// </summary>
        private ParameterCode[] _parametersCodeToPrintOrdered;

        public ParameterCode[] ParametersCodeToPrintOrdered
        {
            get
            {
                // The default array is rebuilt on every read and never stored, so it follows later
                // PrintType changes. For example, switching to H_MINUTE_OXIMETRY_VM makes the next
                // read return only ODI.
                if (_parametersCodeToPrintOrdered == null)
                {
                    switch (PrintType)
                    {
                        case PrintType.H_MINUTE_OXIMETRY:
                            return new[]
                            {
                                BradeRio.ParameterCode.ODIRegularity,
                                BradeRio.ParameterCode.ODI,
                                BradeRio.ParameterCode.OXI_GENERIC_SPO2AVG,
                                BradeRio.ParameterCode.TotalDesaturationEventLength,
                            };
                        case PrintType.H_MINUTE_OXIMETRY_VM:
                            return new[]
                            {
                                      BradeRio.ParameterCode.ODI,
                            };

                        // Every print type not listed above, including OXIMETRY and
                        // OXIMETRY_TREND, gets these six spirometry parameters in this order.
                        default:
                            return new[]
                            {
                                BradeRio.ParameterCode.ESI,
                                BradeRio.ParameterCode.FVC,
                                BradeRio.ParameterCode.FEV1,
                                BradeRio.ParameterCode.FEV1FVC,
                                BradeRio.ParameterCode.PEF,
                                BradeRio.ParameterCode.FEF2575,
                            };
                    }
                }
                // Once a list is assigned, the stored array is returned whatever PrintType is;
                // assigning null brings back the defaults.
                return _parametersCodeToPrintOrdered;
            }
            set
            {
                _parametersCodeToPrintOrdered = value;
            }
        }

        /// <summary>
        /// Computed on each read from PrintType. Only OXIMETRY and OXIMETRY_TREND map to Oximetry;
        /// every other type, listed or not, maps to Spirometry.
        /// </summary>
        public SessionType SessionType
        {
            get
            {
                switch (PrintType)
                {
                    case PrintType.SPIROMETRY:
                    case PrintType.APPEARANCE:
                    case PrintType.SELECTED_SPIROMETRY:
                    case PrintType.H_MINUTE_OXIMETRY:
                    case PrintType.H_MINUTE_OXIMETRY_VM:
                    case PrintType.LEAK_REPORT:
                    case PrintType.BODOP_REPORT:
                        return SessionType.Spirometry;
                    case PrintType.OXIMETRY:
                    case PrintType.OXIMETRY_TREND:
                        return SessionType.Oximetry;
                    default:
                        return SessionType.Spirometry;
                }
            }
        }

        public bool GetOptionValue(PrintOption printOption)
        {
            // Only PrintOptionDictionary is consulted here; PrintOptionPairs is not read.
            if (!PrintOptionDictionary.TryGetValue(printOption, out var value))
            {
                // An explicit entry, even one set to false, takes precedence over these defaults.
                // For example, with an empty dictionary, TREND returns true and any option not
                // listed returns false.
                switch (printOption)
                {
                    case PrintOption.HEADER:
                    case PrintOption.NAME:
                    case PrintOption.ShowPatientDemographics:
                    case PrintOption.MAJOR_PARAMETERS_SIMPLE:
                    case PrintOption.TREND:
                        return true;
                    case PrintOption.STAT_SUMMARY:
                    case PrintOption.ESTIMATED_VALUES:
                    case PrintOption.LLN_ULN:
                        return true;
                    default:
                        return false;
                }
            }
            return value;
        }
        public bool IsUnitOfMeasureMetric { get; set; } = true;

        /// <summary>
        /// Starts empty, so every GetOptionValue call uses the fallback defaults until entries are
        /// added.
        /// </summary>
        public Dictionary<PrintOption, bool> PrintOptionDictionary { get; set; } = new Dictionary<PrintOption, bool>();

    }
}
