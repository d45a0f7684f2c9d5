/*
 * Describes the patient sort options: a localized label for each, whether it sorts descending, and
 * the patient query ordered to match. OrderPatientQueryable calls IsOrderByDescending to choose
 * between a descending and an ascending switch, then applies the ordering that matches. An option
 * not listed in IsOrderByDescending ends in an exception.
 */
using System;
using System.Linq;
using SyviVia.Enums;
using SyviVia.Properties;
using BradeRio;

namespace SyviVia.Extensions
{
    public static class OrderByExtension
    {
        public static string ToCustomString(this OrderBy orderBy)
        {
            return EnumsResources.ResourceManager.GetString($"OrderBy_{orderBy.ToString()}");
        }

        /// <summary>
        /// Options not listed here throw, so a new OrderBy value must be added here before
        /// OrderPatientQueryable can use it.
        /// </summary>
        public static bool IsOrderByDescending(this OrderBy orderBy)
        {
            return orderBy switch
            {
                OrderBy.None => false,
                OrderBy.Surname => false,
                OrderBy.CreationDate => false,
                OrderBy.SurnameDesc => true,
                OrderBy.CreationDateDesc => true,
                OrderBy.Last_Trial => true,
                _ => throw new Exception(),
            };
        }

        public static IQueryable<Patient> OrderPatientQueryable(this OrderBy orderBy, IQueryable<Patient> patients, IQueryable<Session> sessions)
        {
            if (orderBy.IsOrderByDescending()) //Descending, inverted .ThenBy and orderby
            {
                switch (orderBy)
                {
                    case OrderBy.None:

                        return patients;

                    case OrderBy.SurnameDesc:

                        // Names are compared in upper case so that letter case does not affect the
                        // order, and the first name breaks ties between equal last names.
                        return patients
                            .OrderByDescending(p => p.LastName.ToUpper())
                            .ThenByDescending(p => p.FirstName.ToUpper());

                    case OrderBy.CreationDateDesc:

                        return patients
                            .OrderByDescending(p => p.CreationDate);

                    case OrderBy.Last_Trial:

                        // Patients with no sessions are unioned in because starting from sessions
                        // would drop them. After Distinct, the final sort by each patient's latest
                        // session time sets the order. Patients without sessions get
                        // FirstOrDefault's default as their key.
                        var Patient_without_sessions = patients.Where(p => p.Sessions.Count() == 0);

                        return sessions
                            .OrderByDescending(s => s.DateAndTime)
                            .Select(s => s.Patient)
                            .Union(Patient_without_sessions)
                            .Distinct()
                            .OrderByDescending(p => p.Sessions.Select(s => s.DateAndTime).OrderByDescending(d => d).FirstOrDefault());

                }
            }
            else
            {
                switch (orderBy)
                {
                    case OrderBy.None:

                        return patients;

                    case OrderBy.Surname:

                        return patients
                            .OrderBy(p => p.LastName.ToUpper())
                            .ThenBy(p => p.FirstName.ToUpper());

                    case OrderBy.CreationDate:

                        return patients.OrderBy(p => p.CreationDate);

                    case OrderBy.Last_Trial:

                        return sessions
                            .OrderBy(s => s.DateAndTime)
                            .Select(s => s.Patient)
                            .Distinct();


                }
            }


            throw new Exception();
        }
    }
}
