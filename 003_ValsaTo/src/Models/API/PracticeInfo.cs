/*
 * JSON model of one practiceinfo entry, mapping the server's lower-case keys to properties through
 * Newtonsoft attributes.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTo.Models.API;

public class PracticeInfo {
    [JsonProperty(PropertyName = "iscoordinatorsender")]
    public bool IsCoordinatorSender { get; set; }
    [JsonProperty(PropertyName = "hasclinicals")]
    public bool HasClinicals { get; set; }
    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }
    /// <summary>
    /// A key missing from the JSON leaves the default DateTime value.
    /// </summary>
    [JsonProperty(PropertyName = "golivedate")]
    public DateTime GoLiveDate { get; set; }
    [JsonProperty(PropertyName = "experiencemode")]
    public string ExperienceMode { get; set; }
    [JsonProperty(PropertyName = "hascommunicator")]
    public bool HasCommunicator { get; set; }
    [JsonProperty(PropertyName = "iscoordinatorreceiver")]
    public bool IsCoordinatorReceiver { get; set; }
    [JsonProperty(PropertyName = "hascollector")]
    public bool HasCollector { get; set; }
    /// <summary>
    /// Kept as a string because it is inserted directly into API and FHIR URL paths.
    /// </summary>
    [JsonProperty(PropertyName = "practiceid")]
    public string PracticeId { get; set; }
}
