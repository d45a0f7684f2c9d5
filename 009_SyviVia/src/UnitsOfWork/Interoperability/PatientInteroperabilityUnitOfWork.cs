/*
 * Loads a patient from the interoperability provider rather than the database. It starts the
 * patient, height and weight requests together, awaits the patient first, and then copies the
 * latest height and weight onto it.
 */
using SyviVia.Interfaces.UnitsOfWork.Interoperability;
using GaltaTia;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BradeRio;
using GaltaTia.Models;
using System.Linq;
using SyviVia.Interfaces;
using SyviVia.Implementations;
using System.Linq.Expressions;
using GaltaTia.Models.Parameters;
using GaltaTia.Models.PhysiologicalState;

namespace SyviVia.UnitsOfWork.Interoperability;

public class PatientInteroperabilityUnitOfWork : BaseInteroperabilityUnitOfWork<Patient>
{
	public IValneviaInteroperabilityProvider InteroperabilityProvider { get; set; }

	public override Patient GetById(int entityId, string? interoperabilityId)
	{
		// Blocks the calling thread until the async lookup completes.
		return GetByIdAsync(entityId, interoperabilityId).GetAwaiter().GetResult();
	}

	public override async Task<Patient?> GetByIdAsync(int entityId, string? interoperabilityId)
	{
		// All three requests start before any await, so they can run at the same time.
		Task<InteroperabilityResult<GaltaTia.Models.Patient.ValneviaPatient>> patientTask = InteroperabilityProvider.GetPatient(interoperabilityId);
		Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>> heightTask = InteroperabilityProvider.GetPatientMeasuredHeight(interoperabilityId);
		Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>> weightTask = InteroperabilityProvider.GetPatientMeasuredWeight(interoperabilityId);

		Patient? patient = (await patientTask).Result;
		// With no patient, null is returned and the height and weight tasks are never awaited.
		if (patient == null)
		{
			return null;
		}

		if ((await heightTask).Count() > 0)
		{
			// The last result is used: measurements 170 then 172 give 172, and a null last result
			// gives 0.
			patient.Height = (await heightTask).Last().Result?.MeasuredValue ?? 0;
		}

		if ((await weightTask).Count() > 0)
		{
			patient.Weight = (await weightTask).Last().Result?.MeasuredValue ?? 0;
		}

		return patient;
	}
}
