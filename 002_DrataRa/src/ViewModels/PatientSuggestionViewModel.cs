/*
 * Wraps a patient for a suggestion list, copying display values once at construction: a trimmed
 * name and code, and an age truncated toward zero to whole years, so 42.9 becomes "42".
 */
using System.Globalization;
using BradeRio;

namespace DrataRa.ViewModels;

public class PatientSuggestionViewModel : DesertViewModel<Patient>
{
    public PatientSuggestionViewModel(Patient patient) : base(patient)
    {
        DatabaseId = patient.Id;
        CompleteName = patient.LastName.Trim() + " " + patient.FirstName.Trim();
        Age = $"{(int)patient.Age:0}";
        Code = patient.Code.Trim();
        DateOfBirth = patient.DateOfBirth;
    }

    public int DatabaseId { get; set; }
    public string CompleteName { get; set; }
    public string Age { get; set; }
    public string Code { get; set; }
    public DateTime DateOfBirth { get; set; }

    /// <summary>
    /// Formatted with the current culture's short date pattern each time it is read.
    /// </summary>
    public string DateOfBirthText => DateOfBirth.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
}
