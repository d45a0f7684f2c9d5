using GaltaTia.Enums;
using DrataRa.Models.Services.DDS;

namespace DrataRa.Interfaces.Models;

public interface IAppConfiguration
{
    InteroperabilityStandard? InteroperabilityStandard { get; }
    ValneviaSupportedProvider? InteroperabilityProvider { get; init; }
    DDSConfiguration InteroperabilityConfiguration { get; init; }

    bool IsSinglePatientMode { get; }       
    
    /// <summary>
    /// Gets a value indicating whether users can navigate the main menu.
    /// </summary>
    /// <value> <c>True</c> if users can navigate the main menu, otherwise <c>false</c>. </value>
    bool CanNavigateMainMenu { get; }        
    
    /// <summary>
    /// Gets a value indicating whether the app can perform real-time tests.
    /// </summary>
    /// <value> <c>True</c> if the app can perform real-time tests; otherwise, <c>false</c>. </value>
    bool CanPerformRealTimeTests { get; }
    
    /// <summary>
    /// Gets a value indicating whether it is possible to navigate to another session associated with the same patient.
    /// </summary>
    /// <value><c>true</c> if it is possible to navigate to another session associated with the same patient; otherwise, <c>false</c>.</value>
    /// <remarks>
    /// - If every session is always stored in the same interoperability connection, then <c>false</c>.
    /// - Else <c>true</c>
    /// </remarks>
    bool CanNavigateToAnotherSession { get; }

    /// <summary>
    /// Gets a value indicating whether the app can navigate between VC, MVV and OXI.
    /// </summary>
    /// <value> <c>True</c> if the app allows navigating between these types of tests. </value>
    /// <remarks>
    /// - If every session is always stored in the same interoperability connection, then <c>false</c>.
    /// - Else <c>true</c>
    /// </remarks>
    bool CanNavigateThroughTestTypes { get; }

    /// <summary>
    /// Gets a value indicating whether results can be sent via an interoperability connection.
    /// </summary>
    /// <value> <c>True</c> if the mir spiro is working with an interoperability connection; otherwise, <c>false</c>. </value>
    bool CanSendResultsViaInteroperability { get; } 
}
