#nullable disable

using System.Globalization;
using BradeRio;

namespace ZalvaZa.Services;

public class ValneviaOmronImporter(FileInfo source) : ZalvaZaer<FileInfo>(source)
{
    // The Omron file holds one patient's data and no tests
    public override IEnumerable<Session> ConvertToSessions(out int sessionCountFromSource)
    {
        sessionCountFromSource = 0;
        return new List<Session>();
    }

    public override IEnumerable<Patient> ConvertToPatients(out int patientCountFromSource)
    {
        string inputData = Path.GetFileNameWithoutExtension(Source.FullName);

        // Read and save the contents of the file in a string
        string contentOfFile = File.ReadAllText(Source.FullName);

        // Split the string into the pieces we need, saved in an array
        string[] stringValues = contentOfFile.Split(',');

        // Check there are at least 6 pieces
        if (stringValues.Length < 6)
        {
            throw new ArgumentException();
        }

        // We will work with stringValues[1], the second entry in the array
        string nameCombination = stringValues[1];

        // We need to check there are at least two characters there
        if (nameCombination.Length < 2)
        {
            throw new ArgumentException();
        }

        // Then break into the original pieces
        string lastname = nameCombination.Substring(0, 1);
        string firstname = nameCombination.Substring(1);

        // Convert stringValues[2] into an integer
        if (!int.TryParse(stringValues[2], out var sex) || sex is < 0 or > 1)
        {
            throw new ArgumentException();
        }

        GenderCode gender = GenderCode.Male;
        if (sex == 1)
        {
            gender = GenderCode.Female;
        }

        // This checks that stringValues[3] is a date of birth in the format yyyyMMdd
        if (!DateTime.TryParseExact(stringValues[3], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dob))
        {
            throw new ArgumentException();
        }

        // Convert from text to a number stringValues[4]
        if (!double.TryParse(stringValues[4], NumberStyles.Any, CultureInfo.InvariantCulture, out var height))
        {
            throw new ArgumentException();
        }

        // Convert from text to a number stringValues[5]
        if (!double.TryParse(stringValues[5], NumberStyles.Any, CultureInfo.InvariantCulture, out var weight))
        {
            throw new ArgumentException();
        }

        // Treat patients as one
        patientCountFromSource = 1;

        return
        new List<Patient>
        {
            new()
            {
                InteroperabilityId = inputData,
                LastName = lastname,
                FirstName = firstname,
                Gender = gender,
                DateOfBirth = dob,
                Height = height,
                Weight = weight
            }
        };
    }
}
