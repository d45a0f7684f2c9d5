/*
 * Turns a SearchFilter into session filters in two forms: a predicate expression built from
 * delegates, and a composed IQueryable. Both check three groups of criteria: the owner of the
 * session (a patient or a patient group), the tests it holds (FVC or VC, pre or post, and
 * oximetry), and a date range. The predicate builder ORs the choices within a group and ANDs the
 * groups, and a group left empty passes everything. The queryable builder unions one session query
 * per selected test kind, then narrows it with patient, group and date Where clauses.
 */
using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SyviVia.Extensions
{
    public static class FilterExtensions
    {
        /// <summary>
        /// Given a SearchFilter instance, builds a dynamic linq expression based on those criteria
        /// (AND/OR) and returns it as a Func
        /// Note that for now this is only applicable to sessions search, since we just need 1 trial
        /// of each type / date in a session to consider it as valid
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public static Expression<Func<Session, bool>> GetDynamicQueryWithFunc(this SearchFilter filters)
        {
            // Each group result starts as always-true, so a group the filter leaves empty does not
            // restrict sessions. Each sub-test starts as always-false, so ORing them ignores the
            // unset ones.
            Func<Session, bool> resultA = t => true;
            Func<Session, bool> expressionA1 = t => false;
            Func<Session, bool> expressionA2 = t => false;

            Func<Session, bool> resultB = t => true;
            Func<Session, bool> expressionB1 = t => false;
            Func<Session, bool> expressionB2 = t => false;
            Func<Session, bool> expressionB3 = t => false;
            Func<Session, bool> expressionB4 = t => false;
            Func<Session, bool> expressionB5 = t => false;

            Func<Session, bool> resultC = t => true;
            Func<Session, bool> expressionC1 = t => false;

            // A
            // Part "A" : both tests are "AND", since a patient can belong to multiple patientgroups
            // but is processed as "OR" since a session can either be associated with a patient or to a patientgroup
            bool populatedA = false;
            if (filters.PatientIds.Count() > 0)
            {
                expressionA1 = session => filters.PatientIds.Contains(session.PatientId.Value);
                populatedA = true;
            }
            if (filters.PatientGroupIds.Count() > 0)
            {
                // A session passes when its patient is linked to any of the listed group ids.
                expressionA2 = session => session.Patient.PatientGroup.Any(patientGroup => filters.PatientGroupIds.Contains(patientGroup.GroupId));
                populatedA = true;
            }
            // B : Test is "AND"
            bool populatedB = false;

            if (filters.IsFVCPre)
            {
                // Requires a spirometry session with at least one non-deleted FVC trial flagged as
                // pre. The next three tests change only the trial type and the pre/post flag.
                expressionB1 = session => session.SessionType == SessionType.Spirometry && session.Trials.Any(trial => trial.TrialType == TrialTypeCode.FVC && (trial as TrialSpiro).PrePostTrial == PrePostTrialCode.Pre && trial.Deleted == false);
                populatedB = true;
            }
            if (filters.IsFVCPost)
            {
                expressionB2 = session => session.SessionType == SessionType.Spirometry && session.Trials.Any(trial => trial.TrialType == TrialTypeCode.FVC && (trial as TrialSpiro).PrePostTrial == PrePostTrialCode.Post && trial.Deleted == false);
                populatedB = true;
            }
            if (filters.IsVCPre)
            {
                expressionB3 = session => session.SessionType == SessionType.Spirometry && session.Trials.Any(trial => trial.TrialType == TrialTypeCode.VC && (trial as TrialSpiro).PrePostTrial == PrePostTrialCode.Pre && trial.Deleted == false);
                populatedB = true;
            }
            if (filters.IsVCPost)
            {
                expressionB4 = session => session.SessionType == SessionType.Spirometry && session.Trials.Any(trial => trial.TrialType == TrialTypeCode.VC && (trial as TrialSpiro).PrePostTrial == PrePostTrialCode.Post && trial.Deleted == false);
                populatedB = true;
            }
            if (filters.IsOximetry)
            {
                expressionB5 = d => d.SessionType == SessionType.Oximetry;
                populatedB = true;
            }

            // C : Date min / max
            bool populatedC = false;
            if (filters.DateMax.HasValue || filters.DateMin.HasValue)
            {
                // A session passes if any of its trials is in range. The upper bound compares
                // calendar dates, so all of the DateMax day counts. The lower bound compares the
                // full timestamp with midnight of DateMin.
                expressionC1 = session => session.Trials.Any(t => t.DateAndTime.Date <= filters.DateMax.Value.Date && t.DateAndTime >= filters.DateMin.Value.Date);
                populatedC = true;
            }

            // Now build these the AND together and OR them together.
            if (populatedA)
            {
                // For PatientIds {7} and one group id, a session passes if it belongs to patient 7
                // or to any patient in that group.
                resultA = (session) => expressionA1(session) || expressionA2(session);
            }
            if (populatedB)
            {
                // Any one of the selected test kinds is enough for a session to pass.
                resultB = session => expressionB1(session) || expressionB2(session) || expressionB3(session) || expressionB4(session) || expressionB5(session);
            }
            if (populatedC)
            {
                resultC = session => expressionC1(session);
            }

            ParameterExpression param = Expression.Parameter(typeof(Session), "session");

            // The group delegates are embedded as constants and invoked on one shared parameter,
            // which gives session => resultA(session) && resultB(session) && resultC(session).
            // AndAlso skips the later groups once one fails.
            return (Expression.Lambda<Func<Session, bool>>((Expression.AndAlso(Expression.AndAlso(Expression.Invoke(Expression.Constant(resultA), param), Expression.Invoke(Expression.Constant(resultB), param)), Expression.Invoke(Expression.Constant(resultC), param))), param));
        }

        /// <summary>
        /// Creates a IQueryable<Session> filtered based on SearchFilter "filter" criteria
        /// </summary>
        /// <param name="filters"></param>
        /// <param name="sessions"></param>
        /// <param name="patientGroups"></param>
        /// <returns></returns>
        public static IQueryable<Session> FilterSessionQuery(this SearchFilter filters, IQueryable<Session> sessions, IQueryable<PatientGroup> patientGroups, IQueryable<Trial> trials)
        {
            // Holds one session query per selected test kind, or the whole session set when no
            // test kind is selected, so it is never empty when Aggregate runs.
            var queryList = new List<IQueryable<Session>>();

            if (filters.IsFVCPre || filters.IsFVCPost || filters.IsVCPre || filters.IsVCPost || filters.IsOximetry)
            {
                if (filters.IsFVCPre)
                {
                    queryList.Add(GetSpiroSessionsFromTrialQueryable(trials.OfType<TrialSpiro>(), TrialTypeCode.FVC, PrePostTrialCode.Pre));
                }

                if (filters.IsFVCPost)
                {
                    queryList.Add(GetSpiroSessionsFromTrialQueryable(trials.OfType<TrialSpiro>(), TrialTypeCode.FVC, PrePostTrialCode.Post));
                }

                if (filters.IsVCPre)
                {
                    queryList.Add(GetSpiroSessionsFromTrialQueryable(trials.OfType<TrialSpiro>(), TrialTypeCode.VC, PrePostTrialCode.Pre));
                }

                if (filters.IsVCPost)
                {
                    queryList.Add(GetSpiroSessionsFromTrialQueryable(trials.OfType<TrialSpiro>(), TrialTypeCode.VC, PrePostTrialCode.Post));
                }

                if (filters.IsOximetry)
                {
                    // Oximetry sessions are reached through their oximetry trials, and trials
                    // without a session are left out.
                    queryList.Add(trials
                        .Where(t => t.TrialType == TrialTypeCode.Oximetry && t.SessionId != null)
                        .Select(t => t.Session));
                }
            }
            else
            {
                queryList.Add(sessions);
            }

            // With two or more queries, Union yields the sessions having any selected kind, with
            // duplicates dropped. A session with both FVC pre and VC post trials appears once.
            var query = queryList.Aggregate(Queryable.Union);

            if (filters.PatientGroupIds.Count() > 0)
            {
                // ToList runs the group lookup now, so the Where below compares against a fixed
                // list of patient ids. Sessions without a patient are excluded.
                var patientIds = patientGroups.Where(patientGroup => filters.PatientGroupIds.Contains(patientGroup.GroupId)).Select(pg => pg.PatientId).ToList();
                query = query.Where(s => s.PatientId != null && patientIds.Contains(s.PatientId.Value));
            }

            if (filters.PatientIds.Count() > 0)
            {
                // Each Where is ANDed onto the query. When both patient ids and group ids are
                // given, a session must satisfy both, unlike the OR used in
                // GetDynamicQueryWithFunc.
                query = query.Where(s => s.PatientId != null && filters.PatientIds.Contains(s.PatientId.Value));
            }

            if (filters.DateMax.HasValue || filters.DateMin.HasValue)
            {
                // When both bounds fall on the same day, only sessions on exactly that calendar
                // day are kept.
                if (filters.DateMax.Value.Date == filters.DateMin.Value.Date)
                {
                    query = query.Where(session => session.DateAndTime.Date == filters.DateMax.Value.Date);
                }
                else
                {
                    // Otherwise both bounds are exclusive. For DateMin 3 March and DateMax 5
                    // March, a session at 10:00 on 3 March passes, and so does any time on 4
                    // March. Sessions at midnight on 3 March or on 5 March do not pass.
                    query = query.Where(session => session.DateAndTime.Date < filters.DateMax.Value.Date && session.DateAndTime > filters.DateMin.Value.Date);
                }
            }

            return query;
        }

        // Builds a IQueryable<Session> from a IQueryable<TrialSpiro>
        private static IQueryable<Session> GetSpiroSessionsFromTrialQueryable(IQueryable<TrialSpiro> trials, TrialTypeCode trialType, PrePostTrialCode prePostCode)
        {
            // Yields the session of each spirometry trial with the given type and pre/post flag,
            // so a session appears once per matching trial.
            return trials
                .Where(t => t.TrialType == trialType && t.PrePostTrial == prePostCode && t.SessionId != null)
                .Select(t => t.Session);
        }
    }
}
