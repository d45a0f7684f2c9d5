using System.Collections.Generic;
using System.Linq;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Models.Result;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// The results table of one spirometry test type (FVC, VC, MVV) of a session: its trial columns, best, predicted,
    /// LLN, z-score and %predicted columns (filled by SessionMappingProfile) and its parameter rows.
    /// </summary>
    public abstract class ParametersTableViewModel : DesertViewModel<SessionSpiro>
    {
        private List<KeyValuePair<ParameterCode, MeasureUnitCode>> _parametersOrderedList;

        protected ParametersTableViewModel(SessionSpiro session) : base(session)
        {
        }

        public abstract TrialTypeCode TrialType { get; }

        public bool IsBronchoChall { get; set; }
        public bool IsPost { get; set; }
        public bool IsNewSession { get; set; }
        public int PreTrialCount { get; set; }
        public int PostTrialCount { get; set; }
        public int BronchoChallTrialCount { get; set; }

        public List<TrialColumnViewModel> TrialModels { get; set; } = new();

        public TrialBestModel BestTrial { get; set; }
        public TrialBestPostModel BestPostTrial { get; set; }
        public TrialPredictedModel PredictedTrial { get; set; }
        public TrialPercentPredictedModel PercentPredictedTrial { get; set; }
        public TrialPercentPredictedPostModel PercentPredictedPostTrial { get; set; }
        public TrialSLLModel LlnTrial { get; set; }
        public TrialZScoreModel ZScoreTrial { get; set; }
        public TrialZScorePostModel ZScorePostTrial { get; set; }

        /// <summary>The table's rows: the parameters the user selected, in the user's order, that the trials hold, with their unit.</summary>
        public List<KeyValuePair<ParameterCode, MeasureUnitCode>> ParametersOrderedList =>
            _parametersOrderedList ??= GetParametersOrderedList(
                SettingService.GetMulti<ParameterCode>(TableEnum.GetOrderSettingKey()),
                SettingService.GetMulti<ParameterCode>(TableEnum.GetSelectedSettingKey()));

        /// <summary>The settings of this table, as its customization popup saves them.</summary>
        private ParameterTableEnum TableEnum => TrialType switch
        {
            TrialTypeCode.VC => ParameterTableEnum.Table2,
            TrialTypeCode.MVV => ParameterTableEnum.Table3,
            _ => ParameterTableEnum.Table1
        };

        internal List<KeyValuePair<ParameterCode, MeasureUnitCode>> GetParametersOrderedList(IEnumerable<ParameterCode> order, IEnumerable<ParameterCode> selected)
        {
            var units = new Dictionary<ParameterCode, MeasureUnitCode>();
            foreach (var parameter in Model.GetUndeletedTrials<TrialSpiro>()
                         .Where(t => t.TrialType == TrialType && t.Parameters != null)
                         .SelectMany(t => ParameterUtility.FilterParameters(t.Parameters)))
            {
                units.TryAdd(parameter.Code, parameter.MeasureUnit);
            }

            var selectedCodes = selected.ToHashSet();
            return order.Distinct()
                .Where(code => selectedCodes.Contains(code) && units.ContainsKey(code))
                .Select(code => new KeyValuePair<ParameterCode, MeasureUnitCode>(code, units[code]))
                .ToList();
        }
    }
}
