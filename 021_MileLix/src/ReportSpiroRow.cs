/*
 * Carries one spirometry parameter's values for the report tables as preformatted strings, so the
 * layout code only places text.
 */
namespace MileLix
{
    class ReportSpiroRow
    {
        public ReportSpiroRow()
        {
        }

        public string ParameterName { get; set; }
        public string ParameterUM { get; set; }

        public string LLN { get; set; }
        public string PredictedValue { get; set; }
        /// <summary>
        /// The FVC table compares this text with Pre1 to Pre3 by string equality to place its
        /// single best-value asterisk.
        /// </summary>
        public string BestFromAllLoop { get; set; }
        public string BestPostValue { get; set; }
        public string BestPercPred { get; set; }

        public string ZscorePre { get; set; }
        public string ZscorePost { get; set; }
        public string Pre1 { get; set; }
        public string Pre2 { get; set; }
        public string Pre3 { get; set; }
        public string Post { get; set; }
        public string Post1 { get; set; }
        public string Post2 { get; set; }
        public string Post3 { get; set; }
        public string PostPercPred { get; set; }
        public string PostChg { get; set; }
    }
}
