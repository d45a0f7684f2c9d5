/*
 * Packs Observations into a transaction Bundle and turns the server's transaction response back
 * into per-parameter results for a session.
 */
using Hl7.Fhir.Model;
using BradeRio;
using ObveLio.Extensions.ValneviaModels;
using GaltaTia.Extensions;
using GaltaTia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObveLio.Utility
{
    internal static class BundleUtility
    {
        internal static Bundle CreateTransactionBundle(IEnumerable<Observation> observations)
        {
            var bundle = new Bundle()
            {
                Type = Bundle.BundleType.Transaction,
                Entry = new List<Bundle.EntryComponent>()
            };

            // Entries keep the enumeration order and carry only the resource.
            foreach (var observation in observations)
            {
                bundle.Entry.Add(new Bundle.EntryComponent()
                {
                    Resource = observation
                });
            }

            return bundle;
        }

        internal static IEnumerable<InteroperabilityResult<Parameter>>
            GetInteroperabilityResults(
            Bundle responseBundle,
            Session session)
        {
            foreach (var entry in responseBundle.Entry)
            {
                if (entry.Resource is Observation observation)
                {
                    // The effective time is converted to an instant, with zero offset when the
                    // value has none. It is then matched against trials by its local clock time,
                    // so a trial's DateAndTime must equal that local time exactly.
                    DateTimeOffset observationDate = (observation.Effective as FhirDateTime).ToDateTimeOffset(TimeSpan.Zero);
                    Trial trial = session.Trials.FirstOrDefault(t => t.DateAndTime == observationDate.LocalDateTime);
                    if (trial!=null)
                    {
                        foreach (Parameter parameter in trial.Parameters)
                        {
                            // Every parameter of the trial whose code shares a code and system
                            // with the observation yields a result, so one entry can give several.
                            if (parameter.Code.IsContainedInFhirCodeableConcept(observation.Code))
                            {
                                yield return new InteroperabilityResult<Parameter>(
                                    parameter,
                                    entry.Response.Status.ToHttpStatusCode());
                            }
                        }
                    }
                    
                }
                else if (entry.Resource == null)
                {
                    // An entry with no resource still reports its status, with a null parameter.
                    // Entries of other resource types, and observations matching no trial, give
                    // nothing.
                    yield return new InteroperabilityResult<Parameter>(
                        result: null,
                        httpStatus: entry.Response.Status.ToHttpStatusCode());
                }
            }
        }
    }
}
