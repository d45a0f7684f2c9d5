/*
 * Groups a provider's configurations under one named connection and exposes them through the
 * IValneviaInteroperabilityConnection shape.
 */
using BradeRio;
using GaltaTia.Enums;
using GaltaTia.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace SyviVia.AdditionalModels
{
    public class InteroperabilityConnection : BaseModel, IValneviaInteroperabilityConnection
    {
        #region Properties

        public ValneviaSupportedProvider? Provider { get; set; }
        public string Name { get; set; }

        public virtual List<InteroperabilityConfiguration> InteroperabilityConfigurations { get; set; } = new List<InteroperabilityConfiguration>();
        public IEnumerable<IValneviaInteroperabilityConfiguration>? Configurations { get => InteroperabilityConfigurations; }
        /// <summary>
        /// This property and TestResultSendConfiguration scan the list in order on each read. They
        /// return the first configuration whose OperationTypes contains GET_PATIENTS or
        /// POST_TEST_RESULTS respectively, or null when none does.
        /// </summary>
        public IValneviaInteroperabilityConfiguration? PatientGetConfiguration { get => InteroperabilityConfigurations.FirstOrDefault(c => c.OperationTypes.Any(o => o == OperationType.GET_PATIENTS)); }
        public IValneviaInteroperabilityConfiguration? TestResultSendConfiguration { get => InteroperabilityConfigurations.FirstOrDefault(c => c.OperationTypes.Any(o => o == OperationType.POST_TEST_RESULTS)); }
        #endregion
    }
}
