/*
 * Exercises the FHIR patient demographics, anthropometrics and result-sending classes against an
 * in-process FHIR server that each test starts on a loopback port and disposes at the end.
 * FhirStandIn starts that server and builds the FHIR client, patients and observations used to
 * seed it. Each test writes resources through the client, then calls the class under test with the
 * server's base URL and null as its second argument. It then checks the mapped result or, for
 * sending, searches the stored observations back. Each test has its own server, so no data passes
 * between tests.
 */
using System.Net;
using System.Net.Sockets;
using BradeRio;
using FhirServer;
using GaltaTia.Enums;
using GaltaTia.Models.SearchParam;
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using ObveLio.Implementations;
using Xunit;
using FhirPatient = Hl7.Fhir.Model.Patient;

namespace DrataRa.Tests;

/// <summary>Starts the FHIR stand-in (stubs/FhirServer) on a free 127.0.0.1 port, trying another when one is taken</summary>
internal static class FhirStandIn
{
    /// <summary>
    /// Binding a TcpListener to port 0 lets the OS pick a free port, which is read and then
    /// released for the server. Another connection can take it in between, so a failed start
    /// retries with a new port. Attempts 1 to 4 swallow the HttpListenerException; on the fifth the
    /// filter is false and the exception propagates.
    /// </summary>
    internal static FhirStandInServer Start(Action<FhirStandInOptions> configure = null)
    {
        for (var attempt = 1; ; attempt++)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var options = new FhirStandInOptions { Port = ((IPEndPoint)listener.LocalEndpoint).Port };
            listener.Stop();
            // configure runs after the port is chosen, so it can change the port or any other
            // option.
            configure?.Invoke(options);
            var server = new FhirStandInServer(options);
            try
            {
                server.Start();
                return server;
            }
            catch (HttpListenerException) when (attempt < 5)
            {
                // the free port was taken (by another test's connection) before the server bound it
            }
        }
    }

    internal static FhirClient Client(string baseUrl, string token = null)
    {
        // Turning VerifyFhirVersion off skips the client's check of the server's FHIR version; a
        // token, when given, is sent as a Bearer Authorization header.
        var client = new FhirClient(baseUrl, new FhirClientSettings { VerifyFhirVersion = false, PreferredFormat = ResourceFormat.Json });
        if (token != null)
        {
            client.RequestHeaders!.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        }
        return client;
    }

    internal static FhirPatient Patient(string id, string given, string family, string birthDate, AdministrativeGender gender, Extension ethnicity = null)
    {
        var patient = new FhirPatient
        {
            Id = id,
            Name = { new HumanName { Family = family, Given = new[] { given } } },
            BirthDate = birthDate,
            Gender = gender
        };
        // The ethnicity extension is optional; without it the patient carries no extension at all.
        if (ethnicity != null)
        {
            patient.Extension.Add(ethnicity);
        }
        return patient;
    }

    internal static Observation Measure(string patientId, string loinc, decimal? value, string unit, string when)
    {
        // A null value leaves the Observation with no value. The subject is written as
        // "Patient/<id>", the same form the sender test searches by.
        return new Observation
        {
            Status = ObservationStatus.Final,
            Code = new CodeableConcept("http://loinc.org", loinc),
            Subject = new ResourceReference("Patient/" + patientId),
            Effective = new FhirDateTime(when),
            Value = value.HasValue ? new Quantity(value.Value, unit) : null
        };
    }
}

public class ObveLioTests
{
    /// <summary>
    /// Wraps a code from the given code system in the race extension, as a CodeableConcept.
    /// </summary>
    private static Extension CdcRace(string code) => new("http://hl7.org/fhir/StructureDefinition/us-core-race", new CodeableConcept("urn:oid:2.16.840.1.113883.6.238", code));

    [Fact]
    public async System.Threading.Tasks.Task DemographicsGetter_ReadsPatientCreatedOnServer()
    {
        using var server = FhirStandIn.Start();
        // UpdateAsync on a resource with an Id stores it under that id, so the getter can read
        // "p1".
        await FhirStandIn.Client(server.FhirBaseUrl).UpdateAsync(FhirStandIn.Patient("p1", "Anna", "Rossi", "1980-04-12", AdministrativeGender.Female, CdcRace("2106-3")));

        var result = await new FhirPatientDemographicsGetter(server.FhirBaseUrl, null).GetPatient("p1");

        Assert.Equal(HttpStatusCode.OK, result.HttpStatus);
        // The FHIR resource id comes back as InteroperabilityId, the birth date as a DateTime at
        // midnight, and race code 2106-3 as Caucasian.
        Assert.Equal("p1", result.Result.InteroperabilityId);
        Assert.Equal("Anna", result.Result.FirstName);
        Assert.Equal("Rossi", result.Result.LastName);
        Assert.Equal(new DateTime(1980, 4, 12), result.Result.DateOfBirth);
        Assert.Equal(GenderCode.Female, result.Result.Gender);
        Assert.Equal(EthnicCode.Caucasian, result.Result.Ethnicity);
    }

    [Theory]
    [InlineData("http://hl7.org/fhir/StructureDefinition/us-core-ethnicity", "2034-7", EthnicCode.Chinese)]
    [InlineData("http://hl7.org/fhir/StructureDefinition/us-core-race", "9999-9", EthnicCode.NotSpecified)]
    [InlineData("https://fhir.hl7.org.uk/STU3/CodeSystem/CareConnect-EthnicCategory-1", "A", EthnicCode.Caucasian)]
    public async System.Threading.Tasks.Task DemographicsGetter_EthnicityFromExtension(string url, string code, EthnicCode expected)
    {
        using var server = FhirStandIn.Start();
        // The CareConnect category carries a plain string value, while the race and ethnicity URLs
        // carry a CodeableConcept; an unknown race code gives NotSpecified.
        var extension = url.Contains("CareConnect")
            ? new Extension(url, new FhirString(code))
            : new Extension(url, new CodeableConcept("urn:oid:2.16.840.1.113883.6.238", code));
        await FhirStandIn.Client(server.FhirBaseUrl).UpdateAsync(FhirStandIn.Patient("p2", "Li", "Wei", "1990-01-02", AdministrativeGender.Male, extension));

        var result = await new FhirPatientDemographicsGetter(server.FhirBaseUrl, null).GetPatient("p2");

        Assert.Equal(expected, result.Result.Ethnicity);
        Assert.Equal(GenderCode.Male, result.Result.Gender);
    }

    [Fact]
    public async System.Threading.Tasks.Task DemographicsGetter_SearchBySurnameFindsOnlyThatPatient()
    {
        using var server = FhirStandIn.Start();
        var client = FhirStandIn.Client(server.FhirBaseUrl);
        await client.UpdateAsync(FhirStandIn.Patient("p1", "Anna", "Rossi", "1980-04-12", AdministrativeGender.Female));
        await client.UpdateAsync(FhirStandIn.Patient("p2", "Marco", "Bianchi", "1975-09-30", AdministrativeGender.Male));

        // A SURNAME parameter alone must match only the patient with that family name.
        var results = await new FhirPatientDemographicsGetter(server.FhirBaseUrl, null)
            .SearchPatients(new List<PatientSearchParam> { new(PatientParameterKey.SURNAME, "Bianchi") });

        var found = Assert.Single(results);
        Assert.Equal("Marco", found.Result.FirstName);
    }

    [Fact]
    public async System.Threading.Tasks.Task DemographicsGetter_UnknownPatientGivesNotFound()
    {
        using var server = FhirStandIn.Start();

        // An unknown id returns a result with a null Result and NotFound status instead of
        // throwing.
        var result = await new FhirPatientDemographicsGetter(server.FhirBaseUrl, null).GetPatient("nobody");

        Assert.Null(result.Result);
        Assert.Equal(HttpStatusCode.NotFound, result.HttpStatus);
    }

    [Fact]
    public async System.Threading.Tasks.Task AnthropometricsGetter_ReadsHeightAndWeightSinceStartingDate()
    {
        using var server = FhirStandIn.Start();
        var client = FhirStandIn.Client(server.FhirBaseUrl);
        // Two heights for p1 at different times, one weight, and a height for p9 that must not
        // come back for p1.
        await client.CreateAsync(FhirStandIn.Measure("p1", "8302-2", 170, "cm", "2020-01-10T08:00:00+00:00"));
        await client.CreateAsync(FhirStandIn.Measure("p1", "8302-2", 172, "cm", "2024-03-01T10:00:00+00:00"));
        await client.CreateAsync(FhirStandIn.Measure("p1", "3141-9", 70.5m, "kg", "2024-03-01T10:00:00+00:00"));
        await client.CreateAsync(FhirStandIn.Measure("p9", "8302-2", 150, "cm", "2024-03-01T10:00:00+00:00"));
        var getter = new FhirPatientAnthropometricsGetter(server.FhirBaseUrl, null);

        // With a starting instant between the two heights only the later one (172) qualifies; with
        // null both heights come back.
        var heights = await getter.GetPatientMeasuredHeight("p1", new DateTimeOffset(2023, 1, 1, 0, 0, 0, TimeSpan.Zero));
        var allHeights = await getter.GetPatientMeasuredHeight("p1", null);
        var weights = await getter.GetPatientMeasuredWeight("p1", null);

        var height = Assert.Single(heights).Result;
        Assert.Equal(ParameterCode.PATIENT_HEIGHT, height.Code);
        Assert.Equal(172, height.MeasuredValue);
        Assert.Equal(2, allHeights.Count);
        Assert.Equal(70.5, Assert.Single(weights).Result.MeasuredValue);
        // The "kg" unit string maps to MeasureUnitCode.kg, and the decimal 70.5 comes back as the
        // double 70.5.
        Assert.Equal(MeasureUnitCode.kg, weights[0].Result.MeasureUnit);
    }

    [Fact]
    public async System.Threading.Tasks.Task TestResultSender_SendsSpirometryResultsAsCodedObservations()
    {
        using var server = FhirStandIn.Start();
        var trialTime = new DateTime(2024, 5, 6, 9, 31, 0);
        var session = new SessionSpiro(new BradeRio.Patient { InteroperabilityId = "p7" }, trialTime);
        var fev1 = new ParameterSpiro(ParameterCode.FEV1, 3.1) { PredictedValue = 3.5, LlnValue = 2.8 };
        var pef = new ParameterSpiro(ParameterCode.PEF, 7.2) { PredictedValue = 8.0, LlnValue = 6.4 };
        // The trial has no type or PRE/POST code set, yet one observation per parameter is still
        // expected.
        session.AddTrial(new TrialSpiro { DateAndTime = trialTime, Parameters = new List<Parameter> { fev1, pef } });

        var results = await new FhirTestResultSender(server.FhirBaseUrl, null).SendSessionResults(session);

        Assert.Equal(2, results.Count);
        Assert.All(results, r => Assert.Equal(HttpStatusCode.Created, r.HttpStatus));
        // Each result carries the same ParameterSpiro instance that was sent.
        Assert.Same(fev1, results.Single(r => r.Result.Code == ParameterCode.FEV1).Result);

        // Reads back what the server stored for Patient/p7, the session patient's
        // InteroperabilityId.
        var bundle = await FhirStandIn.Client(server.FhirBaseUrl).SearchAsync<Observation>(new SearchParams().Add("subject", "Patient/p7"));
        var observations = bundle.Entry.Select(e => (Observation)e.Resource).ToList();
        Assert.Equal(2, observations.Count);
        // FEV1 is found by its LOINC coding; the same Code also holds a second coding, and the
        // category holds another, both checked by value.
        var fev1Observation = observations.Single(o => o.Code.Coding.Any(c => c.System == "http://loinc.org" && c.Code == "20150-9"));
        Assert.Contains(fev1Observation.Code.Coding, c => c.Code == "SP-00002-MSR");
        Assert.Contains(fev1Observation.Category[0].Coding, c => c.Code == "SP-00116-OTH");
        Assert.Equal(3.1m, ((Quantity)fev1Observation.Value).Value);
        Assert.Equal("L", ((Quantity)fev1Observation.Value).Unit);
        // reference range: LLN to ULN = 2 x predicted - LLN
        Assert.Equal(2.8m, fev1Observation.ReferenceRange[0].Low.Value);
        // Rounding to six places absorbs binary noise from the double-to-decimal conversion: 2 ×
        // 3.5 − 2.8 = 4.2.
        Assert.Equal(4.2m, decimal.Round(fev1Observation.ReferenceRange[0].High.Value!.Value, 6));
        Assert.Contains(fev1Observation.ReferenceRange[0].Type.Coding, c => c.Code == "20149-1");
        var pefObservation = observations.Single(o => o.Code.Coding.Any(c => c.Code == "33452-4"));
        Assert.Equal("L/s", ((Quantity)pefObservation.Value).Unit);
        // PEF: 2 × 8.0 − 6.4 = 9.6, with the unit L/s against FEV1's L.
        Assert.Equal(9.6m, decimal.Round(pefObservation.ReferenceRange[0].High.Value!.Value, 6));
    }

    [Fact]
    public async System.Threading.Tasks.Task AnthropometricsGetter_ReadsMeasureTakenOverAPeriod()
    {
        using var server = FhirStandIn.Start();
        var weight = FhirStandIn.Measure("p1", "3141-9", 70.5m, "kg", "2024-03-01T10:00:00+00:00");
        // Replaces Effective with a Period, whose Start the getter must report as the measurement
        // time.
        weight.Effective = new Period { Start = "2024-03-01T10:00:00+00:00", End = "2024-03-01T10:05:00+00:00" };
        await FhirStandIn.Client(server.FhirBaseUrl).CreateAsync(weight);

        var weights = await new FhirPatientAnthropometricsGetter(server.FhirBaseUrl, null).GetPatientMeasuredWeight("p1", null);

        var result = Assert.Single(weights).Result;
        Assert.Equal(70.5, result.MeasuredValue);
        // The UTC start comes back converted to local time.
        Assert.Equal(new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.Zero).LocalDateTime, result.DateAndTime);
    }

    [Fact]
    public async System.Threading.Tasks.Task DemographicsGetter_WorkListReadsAppointmentWithARoleOnlyParticipant()
    {
        using var server = FhirStandIn.Start();
        var client = FhirStandIn.Client(server.FhirBaseUrl);
        await client.UpdateAsync(FhirStandIn.Patient("p1", "Anna", "Rossi", "1980-04-12", AdministrativeGender.Female));
        // The first participant has a type but no actor. The getter must skip it and still find
        // the patient through the second participant's Patient/p1 reference.
        await client.CreateAsync(new Appointment
        {
            Status = Appointment.AppointmentStatus.Booked,
            Start = new DateTimeOffset(2024, 5, 6, 9, 0, 0, TimeSpan.Zero),
            Participant =
            {
                new Appointment.ParticipantComponent
                {
                    Type = { new CodeableConcept("http://terminology.hl7.org/CodeSystem/v3-ParticipationType", "ATND") },
                    Status = ParticipationStatus.NeedsAction
                },
                new Appointment.ParticipantComponent { Actor = new ResourceReference("Patient/p1"), Status = ParticipationStatus.Accepted }
            }
        });

        // The work list for the appointment's day must hold exactly that one patient.
        var patients = await new FhirPatientDemographicsGetter(server.FhirBaseUrl, null).GetPatientsWorkList(new DateTime(2024, 5, 6));

        Assert.Equal("Rossi", Assert.Single(patients).Result.LastName);
    }
}
