/*
 * Computes repeatability flags for spirometry trials, separately for the Pre and Post phase, and
 * writes them into session.SpirometryDetails. The per-phase entry point selects enabled, undeleted
 * trials, then applies either the ATS_2019 rules or the other rules to FVC/FEV1 and VC, and
 * applies one shared PEF rule in both cases. The ATS_2019 rules use only acceptable trials, need
 * at least three, and set the threshold by patient age. The other rules use any trial that has the
 * parameter and need at least two. Each check sorts the trials by the parameter in descending
 * order and compares the best value with the second-best against a threshold. When there are too
 * few trials, the flag is not written, so the previous value in SpirometryDetails stays.
 */
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace VeldaTia.Spirometry.Extensions
{
	/// <summary>
	/// Provides extension methods for repeatability based on parameter values.
	/// </summary>
	public static class RepeatabilityExtension
	{
		/// <summary>
		/// Sets the repeatability base on FVC,FEV1
		/// </summary>
		/// <param name="session">the session object</param>
		/// <returns>session object</returns>
		public static Session SetRepeatability(this SessionSpiro session, QualityControlGradeVersion qualityCGVersion = QualityControlGradeVersion.ATS_2019)
		{
			// Each phase call fetches the trials again and writes only its own Pre or Post flags,
			// so the two calls do not affect each other.
			SetRepeatability(session, PrePostTrialCode.Pre, qualityCGVersion);
			SetRepeatability(session, PrePostTrialCode.Post, qualityCGVersion);
			return session;
		}

		/// <summary>
		/// Sets the repeatability base on FVC,FEV1
		/// </summary>
		/// <param name="session">the session object</param>
		/// <param name="prePostTrialCode">Pre/Post trial code</param>
		/// <returns>session object</returns>
		public static Session SetRepeatability(this SessionSpiro session, PrePostTrialCode prePostTrialCode, QualityControlGradeVersion qualityCGVersion = QualityControlGradeVersion.ATS_2019)
		{
			// The same trial list is passed to each check for this phase, so all of them judge the
			// same set of trials.
			var spiroTrials = session.GetEnabledAndUndeletedTrials();

			// Any version other than ATS_2019 uses the else branch.
			if (qualityCGVersion == QualityControlGradeVersion.ATS_2019)
			{
				session.SetFvcRepeatabilityAts19(spiroTrials, prePostTrialCode);
				session.SetVcRepeatabilityAts19(spiroTrials, prePostTrialCode);
			}
			else
			{
				session.SetFvcRepeatability(spiroTrials, prePostTrialCode);
				session.SetVcRepeatability(spiroTrials, prePostTrialCode);
			}
			// PEF is evaluated after either branch, and its rule does not depend on the version.
			session.SetPefRepeatability(spiroTrials, prePostTrialCode);
			return session;
		}

		/// <summary>
		/// Finds repeatiblity for FVC.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="spiroTrials"></param>
		/// <param name="preOrPost"></param>
		private static void SetFvcRepeatabilityAts19(this SessionSpiro session, List<TrialSpiro> spiroTrials, PrePostTrialCode preOrPost)
		{
			// An age above 6.0 selects the 0.15 threshold. An age of exactly 6.0 or less selects
			// 0.1 and also turns on the relative 10% test below.
			var isPatientAdult = session.Patient.CalculateAge(session.DateAndTime) > 6.0;

			// Evaluation
			var fev1ThresholdRepeatability = isPatientAdult ? 0.15 : 0.1;

			// Only FVC-type trials of the requested phase are used. FEV1 and FVC then each filter
			// by their own acceptability flag, so a trial can count for one and not the other.
			List<TrialSpiro> graphTrials = spiroTrials.FindAll(t => t.PrePostTrial == preOrPost && t.TrialType == TrialTypeCode.FVC);

			List<TrialSpiro> fev1ReviewedTrials = graphTrials.FindAll(t => t.Fev1Acceptability == AcceptabilityStatus.Acceptable).
				OrderByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue).ToList();

			// Three acceptable trials are required, although only the top two are compared. With
			// fewer, the FEV1 flag keeps its previous value.
			if (fev1ReviewedTrials.Count >= 3)
			{
				var best = fev1ReviewedTrials[0].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;
				var second = fev1ReviewedTrials[1].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;

				var fev1Range = best - second;
				// Both comparisons are strict. Adult: 2.00 and 1.88 give a range of 0.12, which is
				// below 0.15, so the result is true. Child: 1.20 and 1.09 give 0.11, which fails
				// the 0.1 threshold but is below 0.12 (10% of best), so the result is true.
				var fev1Repeatability = (fev1Range < fev1ThresholdRepeatability) || (!isPatientAdult && fev1Range < (0.1 * best));

				if (preOrPost == PrePostTrialCode.Pre)
					session.SpirometryDetails.Fev1PreRepeatability = fev1Repeatability;
				else
					session.SpirometryDetails.Fev1PostRepeatability = fev1Repeatability;
			}

			// Evaluation FVC
			var fvcThresholdRepeatability = isPatientAdult ? 0.15 : 0.1;
			List<TrialSpiro> fvcReviewedTrials = graphTrials.FindAll(t => t.FvcAcceptability == AcceptabilityStatus.Acceptable).
			   OrderByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.FVC).MeasuredValue).ToList();

			// The FVC count is checked on its own, so the FVC flag can be set while the FEV1 flag
			// is not, or the other way round.
			if (fvcReviewedTrials.Count >= 3)
			{
				var bestFvc = fvcReviewedTrials[0].Parameters.Find(p => p.Code == ParameterCode.FVC).MeasuredValue;
				var secondFvc = fvcReviewedTrials[1].Parameters.Find(p => p.Code == ParameterCode.FVC).MeasuredValue;

				var fvcRange = bestFvc - secondFvc;
				var fvcRepeatability = (fvcRange < fvcThresholdRepeatability) || (!isPatientAdult && fvcRange < (0.1 * bestFvc));

				if (preOrPost == PrePostTrialCode.Pre)
					session.SpirometryDetails.FvcPreRepeatability = fvcRepeatability;
				else
					session.SpirometryDetails.FvcPostRepeatability = fvcRepeatability;
			}
		}

		/// <summary>
		/// Finds repeatiblity for VC.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="spiroTrials"></param>
		/// <param name="preOrPost"></param>
		private static void SetVcRepeatabilityAts19(this SessionSpiro session, List<TrialSpiro> spiroTrials, PrePostTrialCode preOrPost)
		{
			var isPatientAdult = session.Patient.CalculateAge(session.DateAndTime) > 6.0;

			// Evaluation
			var thresholdRepeatability = isPatientAdult ? 0.15 : 0.1;

			// VC uses the trial's overall IsAcceptable flag instead of a per-parameter
			// acceptability status.
			List<TrialSpiro> reviewedTrials = spiroTrials.FindAll(t => t.TrialType == TrialTypeCode.VC && t.PrePostTrial == preOrPost && t.IsAcceptable).
				OrderByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.VC).MeasuredValue).ToList();

			if (reviewedTrials.Count >= 3)
			{
				var best = reviewedTrials[0].Parameters.Find(p => p.Code == ParameterCode.VC).MeasuredValue;
				var second = reviewedTrials[1].Parameters.Find(p => p.Code == ParameterCode.VC).MeasuredValue;

				var range = best - second;
				// Here the 10% relative test applies at any age. Adult: best 3.00 and second 2.80
				// give a range of 0.20, which fails 0.15 but is below 0.30, so the result is true.
				var repeatability = (range < thresholdRepeatability) || (range < (0.1 * best));

				if (preOrPost == PrePostTrialCode.Pre)
					session.SpirometryDetails.VcPreRepeatability = repeatability;
				else
					session.SpirometryDetails.VcPostRepeatability = repeatability;
			}
		}

		/// <summary>
		/// Finds repeatiblity for FVC.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="spiroTrials"></param>
		/// <param name="preOrPost"></param>
		private static void SetFvcRepeatability(this SessionSpiro session, List<TrialSpiro> spiroTrials, PrePostTrialCode preOrPost)
		{
			// Filter.
			List<TrialSpiro> filteredTrials = spiroTrials.FindAll(t => t.PrePostTrial == preOrPost &&
			t.TrialType == TrialTypeCode.FVC
			 && t.Parameters.Any(p => p.Code == ParameterCode.FEV1) &&
			t.Parameters.Any(p => p.Code == ParameterCode.FVC));

			// The filter keeps only trials that have both FEV1 and FVC, and acceptability is not
			// checked. If no trial remains, no flag is written.
			if (!filteredTrials.Any()) return;
			// Sort.
			List<TrialSpiro> fvcSortedBasedOnParameter =
				filteredTrials.OrderByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.FVC).MeasuredValue)
				.ToList();

			var bestFvcValue = fvcSortedBasedOnParameter[0].Parameters.Find(p => p.Code == ParameterCode.FVC)
				.MeasuredValue;

			// The threshold is chosen from the best FVC and is also used for the FEV1 check below.
			// For example, a best FVC of 0.9 gives 0.1 for both.
			var threshold = bestFvcValue > 1 ? 0.15 : 0.1;

			// Evaluation
			if (fvcSortedBasedOnParameter.Count >= 2)
			{
				var secondFvcValue = fvcSortedBasedOnParameter[1].Parameters.Find(p => p.Code == ParameterCode.FVC)
					.MeasuredValue;

				// The comparison is inclusive: 2.50 and 2.35 differ by exactly 0.15, which passes
				// with the 0.15 threshold.
				var repeatability = bestFvcValue - secondFvcValue <= threshold;


				if (preOrPost == PrePostTrialCode.Pre)
					session.SpirometryDetails.FvcPreRepeatability = repeatability;
				else
					session.SpirometryDetails.FvcPostRepeatability = repeatability;
			}

			// Sort
			List<TrialSpiro> fevSortedBasedOnParameter =
			filteredTrials.OrderByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue).ToList();

			// Evaluation
			if (fevSortedBasedOnParameter.Count >= 2)
			{
				// FEV1 is sorted separately, so its best and second-best values can come from
				// different trials than the FVC pair.
				var bestFevValue =
					fevSortedBasedOnParameter[0].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;

				var secondBestFevValue =
				fevSortedBasedOnParameter[1].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;

				var repeatability = bestFevValue - secondBestFevValue <= threshold;

				if (preOrPost == PrePostTrialCode.Pre)
					session.SpirometryDetails.Fev1PreRepeatability = repeatability;
				else
					session.SpirometryDetails.Fev1PostRepeatability = repeatability;
			}
		}


		/// <summary>
		/// Finds repeatiblity for VC.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="spiroTrials"></param>
		/// <param name="preOrPost"></param>
		private static void SetVcRepeatability(this SessionSpiro session, List<TrialSpiro> spiroTrials, PrePostTrialCode preOrPost)
		{
			// The threshold is fixed at 0.15 and does not depend on age or on the size of the
			// values.
			var threshold = 0.15;

			// Only VC trials of this phase that have a VC parameter are used, with no
			// acceptability filter.
			List<TrialSpiro> vcSortedBasedOnParameter =
				spiroTrials.FindAll(
					t => t.TrialType == TrialTypeCode.VC && t.PrePostTrial == preOrPost &&
					t.Parameters.Any(p => p.Code == ParameterCode.VC)).
				OrderByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.VC).MeasuredValue).ToList();

			// Evaluation
			if (vcSortedBasedOnParameter.Count >= 2)
			{
				var bestVcValue = vcSortedBasedOnParameter[0].Parameters.Find(p => p.Code == ParameterCode.VC).MeasuredValue;
				var secondVcValue = vcSortedBasedOnParameter[1].Parameters.Find(p => p.Code == ParameterCode.VC).MeasuredValue;

				// The comparison is strict: 3.10 and 2.95 differ by exactly 0.15, which gives
				// false.
				var repeatability = bestVcValue - secondVcValue < threshold;

				if (preOrPost == PrePostTrialCode.Pre)
					session.SpirometryDetails.VcPreRepeatability = repeatability;
				else
					session.SpirometryDetails.VcPostRepeatability = repeatability;
			}
		}

		/// <summary>
		/// Finds repeatiblity for PEF.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="spiroTrials"></param>
		/// <param name="preOrPost"></param>
		private static void SetPefRepeatability(this SessionSpiro session, List<TrialSpiro> spiroTrials, PrePostTrialCode preOrPost)
		{
			// The threshold is fixed at 0.67 and is the same for both versions.
			var threshold = 0.67;

			// PEF is taken only from FVC-type trials of this phase that have a PEF parameter, with
			// no acceptability filter.
			List<TrialSpiro> pefSortedBasedOnParameter = spiroTrials.FindAll(
				t =>
					t.TrialType == TrialTypeCode.FVC && t.PrePostTrial == preOrPost &&
					t.Parameters.Any(p => p.Code == ParameterCode.PEF)).OrderByDescending(
						t => t.Parameters.Find(p => p.Code == ParameterCode.PEF).MeasuredValue).ToList();
			// Evaluation
			if (pefSortedBasedOnParameter.Count >= 2)
			{
				var bestPefValue = pefSortedBasedOnParameter[0].Parameters.Find(p => p.Code == ParameterCode.PEF).MeasuredValue;
				var secondPefValue = pefSortedBasedOnParameter[1].Parameters.Find(p => p.Code == ParameterCode.PEF).MeasuredValue;

				// The comparison is inclusive, so a difference of exactly 0.67 still counts as
				// repeatable.
				var repeatability = bestPefValue - secondPefValue <= threshold;

				if (preOrPost == PrePostTrialCode.Pre)
					session.SpirometryDetails.PefPreRepeatability = repeatability;
				else
					session.SpirometryDetails.PefPostRepeatability = repeatability;
			}
		}
	}
}
