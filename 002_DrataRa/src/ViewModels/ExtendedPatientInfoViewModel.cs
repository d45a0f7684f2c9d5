/*
 * Wraps a Patient for the more-info popup: a display name and the list of non-blank extra fields,
 * both recomputed from Model on each read.
 */
using System.Collections.Generic;
using System.Linq;
using BradeRio;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels
{
    /// <summary>The patient's data that the patient list does not show (contacts, company, study, notes), for the "more info" popup.</summary>
    public class ExtendedPatientInfoViewModel : DesertViewModel<Patient>
    {
        /// <summary>
        /// The patient may be null; both computed properties then return empty values.
        /// </summary>
        public ExtendedPatientInfoViewModel(Patient patient) : base(patient)
        {
        }

        /// <summary>
        /// Trim drops the space left by a missing part: LastName "Rossi" with FirstName null gives
        /// "Rossi". With no Model the name is empty.
        /// </summary>
        public string FullName => Model == null ? string.Empty : $"{Model.LastName} {Model.FirstName}".Trim();

        /// <summary>The filled fields, as label and value.</summary>
        public List<KeyValuePair<string, string>> Infos => Model == null
            ? new()
            : new[]
            {
                new KeyValuePair<string, string>("Birth place", Model.BirthPlace),
                new KeyValuePair<string, string>("Address", Model.Address),
                new KeyValuePair<string, string>("E-mail", Model.EmailAddress),
                new KeyValuePair<string, string>("Phone", Model.PhoneNumber),
                new KeyValuePair<string, string>(AppResources.Company, Model.Company),
                new KeyValuePair<string, string>("Study ID", Model.StudyID),
                new KeyValuePair<string, string>(AppResources.Notes, Model.AdditionalNotes)
            }.Where(i => !string.IsNullOrWhiteSpace(i.Value)).ToList();

        /// <summary>
        /// Closes the popup without passing a result.
        /// </summary>
        public SimpleCommand CloseCommand => new(() => PopupUtility.ClosePopup());
    }
}
