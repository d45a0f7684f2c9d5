/*
 * Bundles the choices for one PDF export: the sessions, one flag each for FVC, SVC, MVV and Oxi,
 * one ParameterCode list per section, and the FVC print type. It holds no logic; a caller fills it
 * through the constructor.
 */
using BradeRio;
using System.Collections.Generic;

namespace DrataRa.Services.PDF
{
    public class ExportPdfDTO
    {
        public List<Session> Sessions { get; set; }
        /// <summary>
        /// Each flag is separate from its matching parameter list, and nothing here keeps them
        /// consistent.
        /// </summary>
        public bool IsFvcChecked { get; set; }
        public bool IsSvcChecked { get; set; }
        public bool IsMvvChecked { get; set; }
        public bool IsOxiExporting { get; set; }

        public List<ParameterCode> ParametersListFVC { get; set; }
        public List<ParameterCode> ParametersListSVC { get; set; }
        public List<ParameterCode> ParametersListMVV { get; set; }
        public PrintType ExportPdfFvcPrintTypeSelected { get; set; }

        /// <summary>
        /// Stores each argument unchecked, so null lists stay null and the lists are shared with
        /// the caller by reference.
        /// </summary>
        public ExportPdfDTO(List<Session> sessions, bool isFvcChecked, bool isSvcChecked, bool isMvvChecked, bool isOxiExporting, List<ParameterCode> parametersListFVC, List<ParameterCode> parametersListSVC, List<ParameterCode> parametersListMVV, PrintType exportPdfFvcPrintTypeSelected)
        {
            Sessions = sessions;
            IsFvcChecked = isFvcChecked;
            IsSvcChecked = isSvcChecked;
            IsMvvChecked = isMvvChecked;
            IsOxiExporting = isOxiExporting;
            ParametersListFVC = parametersListFVC; 
            ParametersListSVC = parametersListSVC;
            ParametersListMVV = parametersListMVV;
            ExportPdfFvcPrintTypeSelected = exportPdfFvcPrintTypeSelected;
        }
    }
}
