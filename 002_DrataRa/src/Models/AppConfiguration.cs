using GaltaTia.Enums;
using Newtonsoft.Json;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Models;
using DrataRa.Models.EventArgs;
using DrataRa.Models.Services.DDS;

namespace DrataRa.Models;

public class AppConfiguration : IAppConfiguration
{
    /// <summary>
    /// Interoperability standard
    /// </summary>
    public InteroperabilityStandard? InteroperabilityStandard { get; init; }

    /// <summary>
    /// Interoperability provider
    /// </summary>
    public ValneviaSupportedProvider? InteroperabilityProvider { get; init; } 

    /// <summary>
    /// Interoperability configuration
    /// </summary>
    public DDSConfiguration InteroperabilityConfiguration { get; init; } 

    /// <summary>
    /// Is single patient
    /// </summary>
    [JsonProperty("is_single_patient")]
    public bool IsSinglePatientMode { get; init; } 


    /// <summary>
    /// Can send results via Interoperability
    /// </summary>
    public bool CanSendResultsViaInteroperability { get; init; } 

    /// <summary>
    /// Is main menu available
    /// </summary>
    [JsonProperty("can_navigate_main_menu")]
    public bool CanNavigateMainMenu { get; init; } = true;

    /// <summary>
    /// Can user perform RT tests
    /// </summary>
    [JsonProperty("can_perform_real_time_tests")]
    public bool CanPerformRealTimeTests { get; init; } = true;

    /// <summary>
    /// Is it possible to navigate another session
    /// </summary>
    [JsonProperty("can_navigate_to_another_session")]
    public bool CanNavigateToAnotherSession { get; init; } = true;

    /// <summary>
    /// Can navigate to available test types
    /// </summary>
    [JsonProperty("can_navigate_through_test_types")]
    public bool CanNavigateThroughTestTypes { get; init; } = true;
}
