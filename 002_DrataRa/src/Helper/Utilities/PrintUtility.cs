/*
 * Produces a session's PDF report as a stream, and Base64 text from PDF or image streams.
 * GeneratePdfStream starts from the default print type setting and replaces it when it does not
 * match the trial type the session holds. It then builds a configuration from PrintOptionService
 * and adds the ordered parameter list from GetArrayOfOrderedSelectedParameters, the optional
 * company logo, and the metadata and stretch flags. It makes sure the session's signatures are
 * loaded, then hands everything to Print.CreatePdfReportFromSession. The local CheckPrintType
 * changes the captured defaultPrintType, so it must run before the PrintOptionService is created.
 */
using BradeRio;
using MileLix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;

namespace DrataRa.Helper.Utilities
{
    internal static class PrintUtility
    {
        internal static async Task<Stream> GeneratePdfStream(Session session)
        {

            var defaultPrintType = SettingService.GetSingle<PrintType>(SyviVia.Enums.SettingKey.Default_Spirometry_Print_Type);

            // This is the trial type implied by the configured print type; null means it implies
            // none, which makes CheckPrintType always replace it.
            var trialTypeFromPrintType = defaultPrintType.GetTrialType();
            if (session.SessionType == SessionType.Spirometry)
            {
                var sessionSpiro = (SessionSpiro)session;
                // Precedence is BT, then FVC, then SVC, counting only enabled, undeleted trials; a
                // session with both BT and FVC trials gets a BT report, and one with neither gets
                // SVC.
                if (sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.BT).Any())
                {
                    CheckPrintType(TrialTypeCode.BT);
                }
                else if (sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).Any())
                {
                    CheckPrintType(TrialTypeCode.FVC);
                }
                else
                {
                    CheckPrintType(TrialTypeCode.VC);
                }
            }
            else // session.SessionType == SessionType.Oximetry
            {
                var sessionOxi = (SessionOxi)session;
                // Oximetry always resolves to an OXI print type, refined by the trial's subtype.
                CheckPrintType(TrialTypeCode.Oximetry, sessionOxi.TrialOxi.TrialSubType);
            }

            var printOptionService = new PrintOptionService(defaultPrintType);
            PrintConfiguration printConfiguration = printOptionService.GetPrintConfiguration();
            printConfiguration.PrintType = printOptionService.PrintType;

            var selectedTableEnum = printConfiguration.PrintType.GetParameterTableEnum().Value;
            // ToArray materializes the lazy sequence, so the configuration holds a fixed array.
            printConfiguration.ParametersCodeToPrintOrdered = GetArrayOfOrderedSelectedParameters(selectedTableEnum).ToArray();
            try
            {
                // The logo is read only when the setting differs from its default; an empty byte
                // array or any exception leaves CompanyLogo unset, and the report is still
                // produced.
                if (!SettingService.HasDefaultValue(SyviVia.Enums.SettingKey.Print_Company_Logo))
                {
                    var imageBytes = GlobalSettingService.Instance.GetByteArraySetting(SyviVia.Enums.SettingKey.Print_Company_Logo);

                    if (imageBytes.Length > 0)
                    {
                        printConfiguration.CompanyLogo = new MemoryStream(imageBytes);
                    }
                }
            }
            catch { }
            printConfiguration.AddDefaultMetadata = SettingService.GetBoolean(SyviVia.Enums.SettingKey.Print_Add_Metadata_To_PDF);
            printConfiguration.LogoStretch = SettingService.GetBoolean(SyviVia.Enums.SettingKey.PrintLogoStretch);
            printConfiguration.ManufacturerLogo = VersionUtility.CurrentPrintoutLogo;

            // This is awaited before the report is built, so the session's signatures are loaded
            // by the time Print reads the session.
            await DrataRaDependencyInjector.Instance.Resolve<ISignatureUnitOfWork>().EnsureSignaturesLoadedForSessionAsync(session!);

            return Print.CreatePdfReportFromSession(session, printConfiguration);

            void CheckPrintType(TrialTypeCode trialTypeCodeToCompare, TrialSubTypeCode? trialSubTypeToCompare = null)
            {
                // A matching print type is kept as configured, so an OXI default keeps its own
                // subtype. Otherwise the type is replaced: an FVC default on a session with BT
                // trials becomes FVC_BRONCHO_CHALLENGE, and a BT default on an Oxi6MWT session becomes
                // OXI_6MWT.
                if (!trialTypeFromPrintType.HasValue || trialTypeFromPrintType.Value != trialTypeCodeToCompare)
                {
                    defaultPrintType = trialTypeCodeToCompare switch
                    {
                        TrialTypeCode.BT => PrintType.FVC_BRONCHO_CHALLENGE,
                        TrialTypeCode.FVC => PrintType.FVC_ATS_STANDARD,
                        TrialTypeCode.VC => PrintType.VC_STANDARD,
                        TrialTypeCode.Oximetry => trialSubTypeToCompare switch
                        {
                            TrialSubTypeCode.OxiSleep => PrintType.OXI_SLEEP,
                            TrialSubTypeCode.Oxi6MWT => PrintType.OXI_6MWT,
                            TrialSubTypeCode.OxiHolter => PrintType.OXI_HOLTER,
                            _ => PrintType.OXI_GENERIC
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Lazily yields the selected parameter codes in the order given by the table's order
        /// setting: order [A, B, C] with selection [C, A] yields A, then C. Selected codes missing
        /// from the order list are dropped, and a code listed twice in the order list is yielded
        /// twice.
        /// </summary>
        internal static IEnumerable<ParameterCode> GetArrayOfOrderedSelectedParameters(ParameterTableEnum tableEnum)
        {
            IEnumerable<ParameterCode> orderDefinitionList = SettingService.GetMulti<ParameterCode>(tableEnum.GetOrderSettingKey());
            IEnumerable<ParameterCode> selectedParameter = SettingService.GetMulti<ParameterCode>(tableEnum.GetSelectedSettingKey());

            foreach (ParameterCode paramCode in orderDefinitionList)
            {
                if (selectedParameter.Contains(paramCode))
                {
                    yield return paramCode;
                }
            }
        }


        /// <summary>
        /// Reads stream.Length bytes from the stream's current position into one buffer; disposing
        /// the reader also disposes the passed stream, so callers cannot use it afterwards.
        /// </summary>
        internal static string ConvertPDFStreamToBase64(Stream stream)
        {
            using StreamReader streamReader = new(stream);

            byte[] arrayDataStream = new byte[stream.Length];

            streamReader.BaseStream.Read(arrayDataStream, 0, (int)stream.Length);

            return Convert.ToBase64String(arrayDataStream);
        }

        internal static string ConvertImageStreamToBase64(Stream stream)
        {
            // Rewinding first means the stream must be seekable and the whole content is encoded,
            // whatever was read before; the input stream is left open.
            stream.Position = 0;
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }
}
