/*
 * Converts a ValneviaCodeableConcept into a FHIR CodeableConcept, with one FHIR Coding per entry
 * in its coding list, in list order.
 */
using Hl7.Fhir.Model;
using GaltaTia.Models.Coding;
using System.Collections.Generic;

namespace ObveLio.Extensions.ValneviaModels
{
    internal static class CodeableConceptExtension
    {
        internal static CodeableConcept GetCodeableConcept(this ValneviaCodeableConcept valneviaCodeableConcept)
        {
            var fhirCodeableConcept = new CodeableConcept()
            {
                Coding = new List<Coding>()
            };
            foreach (var valneviaCoding in valneviaCodeableConcept.ValneviaCodingList)
            {
                // Each coding gets the concept-level Display, so all codings share one display
                // text. An empty coding list gives an empty Coding list.
                fhirCodeableConcept.Coding.Add(new Coding(valneviaCoding.System, valneviaCoding.Code, valneviaCodeableConcept.Display));
            }
            return fhirCodeableConcept;
        }
    }
}
