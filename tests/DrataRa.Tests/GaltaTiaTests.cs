/*
 * Checks the GaltaTia mapping helpers by calling them directly, with no server. It covers
 * measurement codes to named concepts with LOINC codings, ethnic codes to CDC codes, status text
 * to HttpStatusCode, credentials to Authorization headers, and typed patient search values.
 */
using System.Net;
using System.Net.Http;
using BradeRio;
using GaltaTia.Enums;
using GaltaTia.Extensions;
using GaltaTia.Extensions.Ethnicity;
using GaltaTia.Models.Authentication;
using GaltaTia.Models.SearchParam;
using Xunit;

namespace DrataRa.Tests;

public class GaltaTiaTests
{
    [Theory]
    [InlineData(ParameterCode.FEV1, "FEV1", "20150-9")]
    [InlineData(ParameterCode.PEF, "PEF_MSR", "33452-4")]
    [InlineData(ParameterCode.FEV1FVC, "FEV1_FVC", "19926-5")]
    [InlineData(ParameterCode.PATIENT_WEIGHT, "PATIENT_WEIGHT", "3141-9")]
    public void ParameterCode_MapsToCodeableConceptWithLoincCoding(ParameterCode code, string name, string loinc)
    {
        var concept = code.GetCodeableConcept();

        Assert.Equal(name, concept.Name);
        // The concept may hold several codings, so the test only requires that one of them has the
        // LOINC system and the expected code.
        Assert.Contains(concept.ValneviaCodingList, c => c.System == "http://loinc.org" && c.Code == loinc);
    }

    [Fact]
    public void ParameterCode_WithoutCodingIsRefused()
    {
        // FREE has no codeable concept and FVC has no spirometry coding, so both calls throw,
        // while FEV1 has a spirometry coding whose predicted concept is named FEV1_PRD.
        Assert.Throws<ArgumentException>(() => ParameterCode.FREE.GetCodeableConcept());
        Assert.Throws<ArgumentException>(() => ParameterCode.FVC.GetSpirometryCoding());
        Assert.Equal("FEV1_PRD", ParameterCode.FEV1.GetSpirometryCoding().PredictedCodeableConcept.Name);
    }

    [Theory]
    [InlineData(EthnicCode.Caucasian, "2106-3")]
    [InlineData(EthnicCode.Chinese, "2034-7")]
    [InlineData(EthnicCode.AfricanAmerican, "2058-6")]
    [InlineData(EthnicCode.Others, "UNK")]
    public void CdcEthnicity_CodeForEthnicCode(EthnicCode ethnicCode, string cdcCode)
    {
        // Only the code half of the returned pair is checked; Others maps to UNK.
        Assert.Equal(cdcCode, ethnicCode.GetCdcCodeAndDisplay().code);
    }

    [Theory]
    [InlineData("201 Created", HttpStatusCode.Created)]
    [InlineData("OK", null)]
    public void StatusText_ParsesLeadingCode(string status, HttpStatusCode? expected)
    {
        // Only a leading number is read: "201 Created" gives Created, while "OK" gives null rather
        // than an exception.
        Assert.Equal(expected, status.ToHttpStatusCode());
    }

    [Fact]
    public void ServerAuthentication_AddsBasicOrBearerHeader()
    {
        var basic = new HttpRequestMessage();
        new ServerAuthentication("user", "pwd").AddHeadersToRequest(basic);
        var bearer = new HttpRequestMessage();
        new ServerAuthentication("tok").AddHeadersToRequest(bearer);

        // Two arguments give the Basic scheme and one argument gives the Bearer scheme with the
        // token unchanged; each request ends up with exactly one Authorization value.
        Assert.Equal("Basic dXNlcjpwd2Q=", basic.Headers.GetValues("Authorization").Single());
        Assert.Equal("Bearer tok", bearer.Headers.GetValues("Authorization").Single());
    }

    [Fact]
    public void SearchParam_DateKeyNeedsDateValue()
    {
        // The key fixes the value type: a date-of-birth key given a string, or a surname key given
        // a DateTime, throws FormatException, while a matching string comes back unchanged.
        Assert.Throws<FormatException>(() => new PatientSearchParam(PatientParameterKey.DATE_OF_BIRTH, "1980-01-01"));
        Assert.Throws<FormatException>(() => new PatientSearchParam(PatientParameterKey.SURNAME, new DateTime(1980, 1, 1)));
        Assert.Equal("Rossi", new PatientSearchParam(PatientParameterKey.SURNAME, "Rossi").GetStringValue());
    }
}
