/*
 * Looks up two coefficients, alpha and beta, from fixed tables keyed by a parameter's code, the
 * patient's gender and ethnicity, and a whole-year age from 6 to 18. ReadALFA and ReadBETA share
 * one lookup scheme: enum values are cast to int, four fixed groups of parameter codes each share
 * a table, and AfricanAmerican or AfricanDescent picks one table while every other ethnicity picks
 * the other. The age is truncated to pick a row. Any key outside the tables yields 0.0 rather than
 * an error. Neither method keeps state, so they can be called in any order.
 */
using BradeRio;

namespace TordaTix;

// ReSharper disable once InconsistentNaming
public static class Wang_table
{
    /// <summary>
    /// Returns the alpha entry for the cell chosen by gender code, parameter group, ethnicity and
    /// truncated age. Only parameter.Code, patient.Gender and patient.Ethnicity are read; the age
    /// comes from patientAge, not from the patient, so the caller decides which age applies. A null
    /// parameter or patient throws NullReferenceException at the first property read. Example:
    /// gender code 1, parameter code 11, an ethnicity other than the two named, and age 9.4 give
    /// wholeAge 9 and alpha -0.039.
    /// </summary>
    public static double ReadALFA(ParameterSpiro LocalParameter, Patient localpatient, double patientAge)
    {
        // Code and gender are compared as raw integers below, so renumbering ParameterCode or the
        // gender enum silently moves parameters between groups or genders. Ethnicity, by contrast,
        // is compared by enum member, so its branches are unaffected by renumbering.
        var parameterCode = (int)LocalParameter.Code;
        var genderCode = (int)localpatient.Gender;
        // The cast truncates toward zero, so every age from 6.0 up to but not including 19.0 lands
        // on a table row. For example, 17.99 reads the 17 row and 18.5 reads the 18 row, while 5.9
        // becomes 5 and -0.5 becomes 0, and both of those fall through to the default.
        var wholeAge = (int)patientAge;

        // Stays 0.0 whenever no branch below assigns it: a gender code other than 0 or 1, a
        // parameter code in none of the four groups, or a whole age outside 6 to 18. A caller
        // cannot tell this default from a real 0.000 table entry.
        var alpha = 0.0;

        // Gender code 0 block. Its four parameter groups form an else-if chain, so a code matches
        // at most one group. Example: an integer code such as 7 is in no group and leaves alpha at
        // 0.0 for either gender.
        if (genderCode == 0)
        {
            // First group: these nine codes share every alpha entry, so for a given gender,
            // ethnicity and age, code 1 and code 26 return the same number. Adding a code here
            // without also adding it to the matching list in the gender 1 block and in ReadBETA
            // gives it values for one gender or one method only.
            if (parameterCode == 1 ||
                parameterCode == 11 ||
                parameterCode == 12 ||
                parameterCode == 17 ||
                parameterCode == 22 ||
                parameterCode == 23 ||
                parameterCode == 24 ||
                parameterCode == 25 ||
                parameterCode == 26)
            {
                // Only AfricanAmerican and AfricanDescent choose this table; every other Ethnicity
                // value, including whatever value an unset Patient carries, takes the else table.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Cases cover whole ages 6 through 18 with no default, so other ages keep 0.0.
                    // Example: age 13.7 truncates to 13 and yields -0.342; age 16 yields 0.058,
                    // the first non-negative entry as age rises in this table.
                    switch (wholeAge)
                    {
                        // First row: ages 6.0 to 6.99 all read -0.088, while 5.99 truncates to 5
                        // and gets the 0.0 default.
                        case 6:
                            alpha = -0.088;
                            break;
                        case 7:
                            alpha = -0.040;
                            break;
                        case 8:
                            alpha = -0.094;
                            break;
                        case 9:
                            alpha = -0.074;
                            break;
                        case 10:
                            alpha = -0.110;
                            break;
                        case 11:
                            alpha = -0.138;
                            break;
                        case 12:
                            alpha = -0.224;
                            break;
                        case 13:
                            alpha = -0.342;
                            break;
                        case 14:
                            alpha = -0.337;
                            break;
                        case 15:
                            alpha = -0.226;
                            break;
                        case 16:
                            alpha = 0.058;
                            break;
                        case 17:
                            alpha = 0.148;
                            break;
                        // Last row: age 18.99 still truncates to 18 and reads 0.152, while 19.0
                        // falls to the 0.0 default, so alpha drops by 0.152 at that birthday.
                        case 18:
                            alpha = 0.152;
                            break;
                    }
                }
                else
                {
                    // Same age rows for the remaining ethnicities. Example: age 10 yields 0.030
                    // here against -0.110 in the table above, so the ethnicity test alone changes
                    // alpha by 0.140 for that cell.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.024;
                            break;
                        case 7:
                            alpha = -0.018;
                            break;
                        case 8:
                            alpha = 0.005;
                            break;
                        case 9:
                            alpha = 0.017;
                            break;
                        case 10:
                            alpha = 0.030;
                            break;
                        case 11:
                            alpha = 0.009;
                            break;
                        case 12:
                            alpha = -0.061;
                            break;
                        case 13:
                            alpha = -0.175;
                            break;
                        case 14:
                            alpha = -0.219;
                            break;
                        case 15:
                            alpha = -0.079;
                            break;
                        case 16:
                            alpha = 0.104;
                            break;
                        case 17:
                            alpha = 0.253;
                            break;
                        case 18:
                            alpha = 0.296;
                            break;
                    }
                }
            }
            else if (parameterCode == 2 || parameterCode == 18)
            {
                // Second group, codes 2 and 18, for gender code 0; the ethnicity split works as in
                // the first group.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 13 yields -0.486, the most negative entry in this table, and
                    // age 18 yields 0.130.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.166;
                            break;
                        case 7:
                            alpha = -0.122;
                            break;
                        case 8:
                            alpha = -0.225;
                            break;
                        case 9:
                            alpha = -0.142;
                            break;
                        case 10:
                            alpha = -0.157;
                            break;
                        case 11:
                            alpha = -0.176;
                            break;
                        case 12:
                            alpha = -0.307;
                            break;
                        case 13:
                            alpha = -0.486;
                            break;
                        case 14:
                            alpha = -0.472;
                            break;
                        case 15:
                            alpha = -0.318;
                            break;
                        case 16:
                            alpha = 0.074;
                            break;
                        case 17:
                            alpha = 0.053;
                            break;
                        case 18:
                            alpha = 0.130;
                            break;
                    }
                }
                else
                {
                    // Example: age 17 yields 0.262 and age 18 yields 0.251, so moving to the next
                    // whole year can lower alpha as well as raise it.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.109;
                            break;
                        case 7:
                            alpha = -0.104;
                            break;
                        case 8:
                            alpha = -0.089;
                            break;
                        case 9:
                            alpha = -0.063;
                            break;
                        case 10:
                            alpha = -0.057;
                            break;
                        case 11:
                            alpha = -0.093;
                            break;
                        case 12:
                            alpha = -0.161;
                            break;
                        case 13:
                            alpha = -0.292;
                            break;
                        case 14:
                            alpha = -0.329;
                            break;
                        case 15:
                            alpha = -0.141;
                            break;
                        case 16:
                            alpha = 0.062;
                            break;
                        case 17:
                            alpha = 0.262;
                            break;
                        case 18:
                            alpha = 0.251;
                            break;
                    }
                }
            }
            else if (parameterCode == 5)
            {
                // Third group holds code 5 alone, so its entries are independent of every other
                // code's.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 18 yields 0.859 and age 13 yields -0.121.
                    switch (wholeAge)
                    {
                        // Ages 6 and 7 hold 0.000 in this table and in the other three code 5
                        // tables of this method. For code 5, those ages therefore return the same
                        // value as an uncovered age; non-zero rows start at 8.
                        case 6:
                            alpha = 0.000;
                            break;
                        case 7:
                            alpha = 0.000;
                            break;
                        case 8:
                            alpha = 0.097;
                            break;
                        case 9:
                            alpha = 0.255;
                            break;
                        case 10:
                            alpha = 0.230;
                            break;
                        case 11:
                            alpha = 0.256;
                            break;
                        case 12:
                            alpha = 0.085;
                            break;
                        case 13:
                            alpha = -0.121;
                            break;
                        case 14:
                            alpha = -0.115;
                            break;
                        case 15:
                            alpha = 0.170;
                            break;
                        case 16:
                            alpha = 0.663;
                            break;
                        case 17:
                            alpha = 0.505;
                            break;
                        case 18:
                            alpha = 0.859;
                            break;
                    }
                }
                else
                {
                    // Example: age 17 yields 0.762, the largest alpha in this table, and age 12
                    // yields 0.165.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = 0.000;
                            break;
                        case 7:
                            alpha = 0.000;
                            break;
                        case 8:
                            alpha = 0.264;
                            break;
                        case 9:
                            alpha = 0.308;
                            break;
                        case 10:
                            alpha = 0.290;
                            break;
                        case 11:
                            alpha = 0.242;
                            break;
                        case 12:
                            alpha = 0.165;
                            break;
                        case 13:
                            alpha = 0.007;
                            break;
                        case 14:
                            alpha = 0.014;
                            break;
                        case 15:
                            alpha = 0.241;
                            break;
                        case 16:
                            alpha = 0.503;
                            break;
                        case 17:
                            alpha = 0.762;
                            break;
                        case 18:
                            alpha = 0.678;
                            break;
                    }
                }
            }
            else if (parameterCode == 10 ||
                     parameterCode == 13 ||
                     parameterCode == 19 ||
                     parameterCode == 21)
            {
                // Fourth group, codes 10, 13, 19 and 21, with its own ethnicity split. For gender
                // code 0, every entry in both of its tables lies within 0.15 of zero.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: ages 6 and 7 both yield -0.091, so the truncated age can change
                    // without alpha changing.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.091;
                            break;
                        case 7:
                            alpha = -0.091;
                            break;
                        case 8:
                            alpha = -0.118;
                            break;
                        case 9:
                            alpha = -0.079;
                            break;
                        case 10:
                            alpha = -0.047;
                            break;
                        case 11:
                            alpha = -0.048;
                            break;
                        case 12:
                            alpha = -0.084;
                            break;
                        case 13:
                            alpha = -0.141;
                            break;
                        case 14:
                            alpha = -0.123;
                            break;
                        case 15:
                            alpha = -0.070;
                            break;
                        case 16:
                            alpha = 0.018;
                            break;
                        case 17:
                            alpha = -0.095;
                            break;
                        case 18:
                            alpha = -0.041;
                            break;
                    }
                }
                else
                {
                    // Example: ages 11 and 12 both yield -0.101, and age 17 yields 0.008, the one
                    // positive entry in this table.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.078;
                            break;
                        case 7:
                            alpha = -0.086;
                            break;
                        case 8:
                            alpha = -0.091;
                            break;
                        case 9:
                            alpha = -0.086;
                            break;
                        case 10:
                            alpha = -0.081;
                            break;
                        case 11:
                            alpha = -0.101;
                            break;
                        case 12:
                            alpha = -0.101;
                            break;
                        case 13:
                            alpha = -0.116;
                            break;
                        case 14:
                            alpha = -0.106;
                            break;
                        case 15:
                            alpha = -0.060;
                            break;
                        case 16:
                            alpha = -0.045;
                            break;
                        case 17:
                            alpha = 0.008;
                            break;
                        case 18:
                            alpha = -0.054;
                            break;
                    }
                }
            }
        }

        // Gender code 1 block. It is a separate if rather than else if, but only one block can run
        // because genderCode holds a single value. When this block runs, the gender 0 block was
        // skipped, so alpha is still 0.0 on entry.
        if (genderCode == 1)
        {
            // Same nine codes as the first gender 0 group; the two lists must stay identical for a
            // code to be looked up for both genders.
            if (parameterCode == 1 ||
                parameterCode == 11 ||
                parameterCode == 12 ||
                parameterCode == 17 ||
                parameterCode == 22 ||
                parameterCode == 23 ||
                parameterCode == 24 ||
                parameterCode == 25 ||
                parameterCode == 26)
            {
                // Ethnicity split as for gender code 0, but the numbers differ from the gender 0
                // tables for the same code group and age.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 10 yields -0.230 here, while the same code, ethnicity and age
                    // under gender code 0 yield -0.110.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.172;
                            break;
                        case 7:
                            alpha = -0.135;
                            break;
                        case 8:
                            alpha = -0.176;
                            break;
                        case 9:
                            alpha = -0.200;
                            break;
                        case 10:
                            alpha = -0.230;
                            break;
                        case 11:
                            alpha = -0.204;
                            break;
                        case 12:
                            alpha = -0.107;
                            break;
                        case 13:
                            alpha = -0.042;
                            break;
                        case 14:
                            alpha = 0.105;
                            break;
                        case 15:
                            alpha = 0.253;
                            break;
                        case 16:
                            alpha = 0.111;
                            break;
                        case 17:
                            alpha = 0.205;
                            break;
                        // Last row: age 18 reads -0.042. At 19 the default 0.0 applies, so alpha
                        // rises by 0.042 at that birthday.
                        case 18:
                            alpha = -0.042;
                            break;
                    }
                }
                else
                {
                    // Example: age 6 yields -0.013 and age 15 yields 0.210.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.013;
                            break;
                        case 7:
                            alpha = -0.062;
                            break;
                        case 8:
                            alpha = -0.055;
                            break;
                        case 9:
                            alpha = -0.039;
                            break;
                        case 10:
                            alpha = -0.068;
                            break;
                        case 11:
                            alpha = -0.120;
                            break;
                        case 12:
                            alpha = -0.174;
                            break;
                        case 13:
                            alpha = -0.061;
                            break;
                        case 14:
                            alpha = 0.139;
                            break;
                        case 15:
                            alpha = 0.210;
                            break;
                        case 16:
                            alpha = 0.226;
                            break;
                        case 17:
                            alpha = 0.214;
                            break;
                        case 18:
                            alpha = 0.195;
                            break;
                    }
                }
            }
            else if (parameterCode == 2 || parameterCode == 18)
            {
                // Codes 2 and 18 for gender code 1.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 10 yields -0.344, the most negative entry in this table, and
                    // age 18 yields -0.084.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.288;
                            break;
                        case 7:
                            alpha = -0.250;
                            break;
                        case 8:
                            alpha = -0.276;
                            break;
                        case 9:
                            alpha = -0.294;
                            break;
                        case 10:
                            alpha = -0.344;
                            break;
                        case 11:
                            alpha = -0.308;
                            break;
                        case 12:
                            alpha = -0.219;
                            break;
                        case 13:
                            alpha = -0.117;
                            break;
                        case 14:
                            alpha = 0.041;
                            break;
                        case 15:
                            alpha = 0.203;
                            break;
                        case 16:
                            alpha = 0.129;
                            break;
                        case 17:
                            alpha = 0.273;
                            break;
                        case 18:
                            alpha = -0.084;
                            break;
                    }
                }
                else
                {
                    // Example: age 12 yields -0.264 and age 16 yields 0.181.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.109;
                            break;
                        case 7:
                            alpha = -0.144;
                            break;
                        case 8:
                            alpha = -0.137;
                            break;
                        case 9:
                            alpha = -0.123;
                            break;
                        case 10:
                            alpha = -0.161;
                            break;
                        case 11:
                            alpha = -0.223;
                            break;
                        case 12:
                            alpha = -0.264;
                            break;
                        case 13:
                            alpha = -0.153;
                            break;
                        case 14:
                            alpha = 0.046;
                            break;
                        case 15:
                            alpha = 0.148;
                            break;
                        case 16:
                            alpha = 0.181;
                            break;
                        case 17:
                            alpha = 0.176;
                            break;
                        case 18:
                            alpha = 0.152;
                            break;
                    }
                }
            }
            else if (parameterCode == 5)
            {
                // Code 5 for gender code 1; ages 6 and 7 again read 0.000 in both tables.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 8 yields -0.283, age 9 yields 0.025 and age 18 yields -0.209.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = 0.000;
                            break;
                        case 7:
                            alpha = 0.000;
                            break;
                        case 8:
                            alpha = -0.283;
                            break;
                        case 9:
                            alpha = 0.025;
                            break;
                        case 10:
                            alpha = 0.051;
                            break;
                        case 11:
                            alpha = 0.078;
                            break;
                        case 12:
                            alpha = 0.225;
                            break;
                        case 13:
                            alpha = 0.418;
                            break;
                        case 14:
                            alpha = 0.574;
                            break;
                        case 15:
                            alpha = 0.599;
                            break;
                        case 16:
                            alpha = 0.653;
                            break;
                        case 17:
                            alpha = 0.713;
                            break;
                        case 18:
                            alpha = -0.209;
                            break;
                    }
                }
                else
                {
                    // Example: age 14 yields 0.450 and age 16 yields 0.654.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = 0.000;
                            break;
                        case 7:
                            alpha = 0.000;
                            break;
                        case 8:
                            alpha = 0.247;
                            break;
                        case 9:
                            alpha = 0.254;
                            break;
                        case 10:
                            alpha = 0.195;
                            break;
                        case 11:
                            alpha = 0.161;
                            break;
                        case 12:
                            alpha = 0.185;
                            break;
                        case 13:
                            alpha = 0.294;
                            break;
                        case 14:
                            alpha = 0.450;
                            break;
                        case 15:
                            alpha = 0.581;
                            break;
                        case 16:
                            alpha = 0.654;
                            break;
                        case 17:
                            alpha = 0.688;
                            break;
                        case 18:
                            alpha = 0.520;
                            break;
                    }
                }
            }
            else if (parameterCode == 10 ||
                     parameterCode == 13 ||
                     parameterCode == 19 ||
                     parameterCode == 21)
            {
                // Codes 10, 13, 19 and 21 for gender code 1.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 17 yields 0.048, the one positive entry here, and age 18 yields
                    // -0.197.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.109;
                            break;
                        case 7:
                            alpha = -0.104;
                            break;
                        case 8:
                            alpha = -0.103;
                            break;
                        case 9:
                            alpha = -0.097;
                            break;
                        case 10:
                            alpha = -0.120;
                            break;
                        case 11:
                            alpha = -0.089;
                            break;
                        case 12:
                            alpha = -0.115;
                            break;
                        case 13:
                            alpha = -0.051;
                            break;
                        case 14:
                            alpha = -0.063;
                            break;
                        case 15:
                            alpha = -0.043;
                            break;
                        case 16:
                            alpha = -0.022;
                            break;
                        case 17:
                            alpha = 0.048;
                            break;
                        case 18:
                            alpha = -0.197;
                            break;
                    }
                }
                else
                {
                    // Example: age 13 yields -0.093; every entry in this table is negative.
                    switch (wholeAge)
                    {
                        case 6:
                            alpha = -0.097;
                            break;
                        case 7:
                            alpha = -0.084;
                            break;
                        case 8:
                            alpha = -0.079;
                            break;
                        case 9:
                            alpha = -0.084;
                            break;
                        case 10:
                            alpha = -0.092;
                            break;
                        case 11:
                            alpha = -0.102;
                            break;
                        case 12:
                            alpha = -0.090;
                            break;
                        case 13:
                            alpha = -0.093;
                            break;
                        case 14:
                            alpha = -0.096;
                            break;
                        case 15:
                            alpha = -0.062;
                            break;
                        case 16:
                            alpha = -0.048;
                            break;
                        case 17:
                            alpha = -0.038;
                            break;
                        case 18:
                            alpha = -0.069;
                            break;
                    }
                }
            }
        }

        // Returns either a single table entry or the 0.0 default. Nothing here scales entries,
        // interpolates between ages or combines them.
        return alpha;
    }

    /// <summary>
    /// Returns the beta entry for the same key ReadALFA uses: identical casts, code groups and
    /// ethnicity test, the same 6 to 18 age rows, and a 0.0 default for anything uncovered. Keeping
    /// both methods' branch conditions in step is what lets a caller pair alpha and beta for one
    /// case. Example: gender code 0, code 1, AfricanAmerican and age 13 give alpha -0.342 and beta
    /// 2.975.
    /// </summary>
    public static double ReadBETA(ParameterSpiro LocalParameter, Patient localpatient, double patientAge)
    {
        // Raw integer comparison as in ReadALFA. A code must sit in the same group in both
        // methods, or its alpha and beta come from different groups.
        var parameterCode = (int)LocalParameter.Code;
        var genderCode = (int)localpatient.Gender;

        // Truncation as in ReadALFA, so 12.99 reads row 12 in both methods and the pair stays
        // consistent.
        int wholeAge = (int)patientAge;

        // Default for uncovered keys. For code 5 at ages 6 and 7 the tables also store 0.000, so
        // alpha and beta are both 0 there for either gender and ethnicity.
        var beta = 0.0;


        // Gender code 0 block, with the same else-if chain of four groups as ReadALFA.
        if (genderCode == 0)
        {
            // Same nine codes as ReadALFA's first group; for gender code 0, every entry in both of
            // these tables lies between 1.9 and 3.1.
            if (parameterCode == 1 ||
                parameterCode == 11 ||
                parameterCode == 12 ||
                parameterCode == 17 ||
                parameterCode == 22 ||
                parameterCode == 23 ||
                parameterCode == 24 ||
                parameterCode == 25 ||
                parameterCode == 26)
            {
                // Ethnicity split as in ReadALFA.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 6 yields 1.961 and age 14 yields 3.035, the largest entry here.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 1.961;
                            break;
                        case 7:
                            beta = 2.040;
                            break;
                        case 8:
                            beta = 2.323;
                            break;
                        case 9:
                            beta = 2.308;
                            break;
                        case 10:
                            beta = 2.417;
                            break;
                        case 11:
                            beta = 2.453;
                            break;
                        case 12:
                            beta = 2.710;
                            break;
                        case 13:
                            beta = 2.975;
                            break;
                        case 14:
                            beta = 3.035;
                            break;
                        case 15:
                            beta = 2.889;
                            break;
                        case 16:
                            beta = 2.425;
                            break;
                        case 17:
                            beta = 2.310;
                            break;
                        // Last row: age 18 reads 2.341, and at 19 the 0.0 default applies, so the
                        // returned beta falls by 2.341 at that birthday.
                        case 18:
                            beta = 2.341;
                            break;
                    }
                }
                else
                {
                    // Example: age 14 yields 3.069 and age 18 yields 2.316.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 2.470;
                            break;
                        case 7:
                            beta = 2.489;
                            break;
                        case 8:
                            beta = 2.443;
                            break;
                        case 9:
                            beta = 2.426;
                            break;
                        case 10:
                            beta = 2.407;
                            break;
                        case 11:
                            beta = 2.468;
                            break;
                        case 12:
                            beta = 2.649;
                            break;
                        case 13:
                            beta = 2.924;
                            break;
                        case 14:
                            beta = 3.069;
                            break;
                        case 15:
                            beta = 2.859;
                            break;
                        case 16:
                            beta = 2.591;
                            break;
                        case 17:
                            beta = 2.374;
                            break;
                        case 18:
                            beta = 2.316;
                            break;
                    }
                }
            }
            else if (parameterCode == 2 || parameterCode == 18)
            {
                // Codes 2 and 18 for gender code 0.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 6 yields 1.723, the smallest entry here, and age 14 yields
                    // 3.010.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 1.723;
                            break;
                        case 7:
                            beta = 1.846;
                            break;
                        case 8:
                            beta = 2.271;
                            break;
                        case 9:
                            beta = 2.059;
                            break;
                        case 10:
                            beta = 2.117;
                            break;
                        case 11:
                            beta = 2.166;
                            break;
                        case 12:
                            beta = 2.548;
                            break;
                        case 13:
                            beta = 2.962;
                            break;
                        case 14:
                            beta = 3.010;
                            break;
                        case 15:
                            beta = 2.789;
                            break;
                        case 16:
                            beta = 2.140;
                            break;
                        case 17:
                            beta = 2.223;
                            break;
                        case 18:
                            beta = 2.121;
                            break;
                    }
                }
                else
                {
                    // Example: age 9 yields 2.197 and age 17 yields 2.099.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 2.252;
                            break;
                        case 7:
                            beta = 2.270;
                            break;
                        case 8:
                            beta = 2.257;
                            break;
                        case 9:
                            beta = 2.197;
                            break;
                        case 10:
                            beta = 2.212;
                            break;
                        case 11:
                            beta = 2.324;
                            break;
                        case 12:
                            beta = 2.512;
                            break;
                        case 13:
                            beta = 2.843;
                            break;
                        case 14:
                            beta = 2.983;
                            break;
                        case 15:
                            beta = 2.709;
                            break;
                        case 16:
                            beta = 2.409;
                            break;
                        case 17:
                            beta = 2.099;
                            break;
                        case 18:
                            beta = 2.129;
                            break;
                    }
                }
            }
            else if (parameterCode == 5)
            {
                // Code 5 for gender code 0; non-zero beta rows start at 8, as in ReadALFA.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 8 yields 1.544 and age 14 yields 2.536.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 0.000;
                            break;
                        case 7:
                            beta = 0.000;
                            break;
                        case 8:
                            beta = 1.544;
                            break;
                        case 9:
                            beta = 1.248;
                            break;
                        case 10:
                            beta = 1.428;
                            break;
                        case 11:
                            beta = 1.438;
                            break;
                        case 12:
                            beta = 1.936;
                            break;
                        case 13:
                            beta = 2.476;
                            break;
                        case 14:
                            beta = 2.536;
                            break;
                        case 15:
                            beta = 2.120;
                            break;
                        case 16:
                            beta = 1.299;
                            break;
                        case 17:
                            beta = 1.618;
                            break;
                        case 18:
                            beta = 1.053;
                            break;
                    }
                }
                else
                {
                    // Example: age 13 yields 2.396 and age 18 yields 1.528.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 0.000;
                            break;
                        case 7:
                            beta = 0.000;
                            break;
                        case 8:
                            beta = 1.505;
                            break;
                        case 9:
                            beta = 1.443;
                            break;
                        case 10:
                            beta = 1.557;
                            break;
                        case 11:
                            beta = 1.738;
                            break;
                        case 12:
                            beta = 1.982;
                            break;
                        case 13:
                            beta = 2.396;
                            break;
                        case 14:
                            beta = 2.483;
                            break;
                        case 15:
                            beta = 2.163;
                            break;
                        case 16:
                            beta = 1.764;
                            break;
                        case 17:
                            beta = 1.368;
                            break;
                        case 18:
                            beta = 1.528;
                            break;
                    }
                }
            }
            else if (parameterCode == 10 ||
                     parameterCode == 13 ||
                     parameterCode == 19 ||
                     parameterCode == 21)
            {
                // Codes 10, 13, 19 and 21 for gender code 0. Unlike the other three groups, every
                // beta entry in both of these tables is negative.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 10 yields -0.303 and age 13 yields -0.018.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = -0.152;
                            break;
                        case 7:
                            beta = -0.153;
                            break;
                        case 8:
                            beta = -0.104;
                            break;
                        case 9:
                            beta = -0.218;
                            break;
                        case 10:
                            beta = -0.303;
                            break;
                        case 11:
                            beta = -0.263;
                            break;
                        case 12:
                            beta = -0.162;
                            break;
                        case 13:
                            beta = -0.018;
                            break;
                        case 14:
                            beta = -0.050;
                            break;
                        case 15:
                            beta = -0.140;
                            break;
                        case 16:
                            beta = -0.289;
                            break;
                        case 17:
                            beta = -0.087;
                            break;
                        case 18:
                            beta = -0.190;
                            break;
                    }
                }
                else
                {
                    // Example: age 6 yields -0.248 and age 17 yields -0.272.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = -0.248;
                            break;
                        case 7:
                            beta = -0.220;
                            break;
                        case 8:
                            beta = -0.199;
                            break;
                        case 9:
                            beta = -0.206;
                            break;
                        case 10:
                            beta = -0.209;
                            break;
                        case 11:
                            beta = -0.147;
                            break;
                        case 12:
                            beta = -0.133;
                            break;
                        case 13:
                            beta = -0.085;
                            break;
                        case 14:
                            beta = -0.087;
                            break;
                        case 15:
                            beta = -0.155;
                            break;
                        case 16:
                            beta = -0.178;
                            break;
                        case 17:
                            beta = -0.272;
                            break;
                        case 18:
                            beta = -0.170;
                            break;
                    }
                }
            }
        }

        // Gender code 1 block. As in ReadALFA, it runs only when the gender 0 block was skipped,
        // so beta is still 0.0 on entry.
        if (genderCode == 1)
        {
            // Same nine codes as the other three lists for this group, two in each method. A
            // change to one list needs the same change in all four.
            if (parameterCode == 1 ||
                parameterCode == 11 ||
                parameterCode == 12 ||
                parameterCode == 17 ||
                parameterCode == 22 ||
                parameterCode == 23 ||
                parameterCode == 24 ||
                parameterCode == 25 ||
                parameterCode == 26)
            {
                // Ethnicity split as before.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 11 yields 2.526 and age 15 yields 1.787.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 2.117;
                            break;
                        case 7:
                            beta = 2.132;
                            break;
                        case 8:
                            beta = 2.362;
                            break;
                        case 9:
                            beta = 2.452;
                            break;
                        case 10:
                            beta = 2.571;
                            break;
                        case 11:
                            beta = 2.526;
                            break;
                        case 12:
                            beta = 2.342;
                            break;
                        case 13:
                            beta = 2.294;
                            break;
                        case 14:
                            beta = 2.021;
                            break;
                        case 15:
                            beta = 1.787;
                            break;
                        case 16:
                            beta = 2.098;
                            break;
                        case 17:
                            beta = 1.930;
                            break;
                        // Last row: age 18 reads 2.423. At 19 the default 0.0 replaces it, so beta
                        // falls by 2.423 at that birthday.
                        case 18:
                            beta = 2.423;
                            break;
                    }
                }
                else
                {
                    // Example: age 6 yields 2.007 and age 7 yields 2.385, a row-to-row change of
                    // 0.378.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 2.007;
                            break;
                        case 7:
                            beta = 2.385;
                            break;
                        case 8:
                            beta = 2.381;
                            break;
                        case 9:
                            beta = 2.351;
                            break;
                        case 10:
                            beta = 2.458;
                            break;
                        case 11:
                            beta = 2.617;
                            break;
                        case 12:
                            beta = 2.776;
                            break;
                        case 13:
                            beta = 2.576;
                            break;
                        case 14:
                            beta = 2.208;
                            break;
                        case 15:
                            beta = 2.099;
                            break;
                        case 16:
                            beta = 2.097;
                            break;
                        case 17:
                            beta = 2.146;
                            break;
                        case 18:
                            beta = 2.179;
                            break;
                    }
                }
            }
            else if (parameterCode == 2 || parameterCode == 18)
            {
                // Codes 2 and 18 for gender code 1.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 10 yields 2.507 and age 17 yields 1.547.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 2.182;
                            break;
                        case 7:
                            beta = 2.158;
                            break;
                        case 8:
                            beta = 2.295;
                            break;
                        case 9:
                            beta = 2.330;
                            break;
                        case 10:
                            beta = 2.507;
                            break;
                        case 11:
                            beta = 2.460;
                            break;
                        case 12:
                            beta = 2.312;
                            break;
                        case 13:
                            beta = 2.196;
                            break;
                        case 14:
                            beta = 1.920;
                            break;
                        case 15:
                            beta = 1.662;
                            break;
                        case 16:
                            beta = 1.824;
                            break;
                        case 17:
                            beta = 1.547;
                            break;
                        case 18:
                            beta = 2.259;
                            break;
                    }
                }
                else
                {
                    // Example: age 12 yields 2.709 and age 18 yields 2.031.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 1.949;
                            break;
                        case 7:
                            beta = 2.243;
                            break;
                        case 8:
                            beta = 2.239;
                            break;
                        case 9:
                            beta = 2.222;
                            break;
                        case 10:
                            beta = 2.364;
                            break;
                        case 11:
                            beta = 2.558;
                            break;
                        case 12:
                            beta = 2.709;
                            break;
                        case 13:
                            beta = 2.535;
                            break;
                        case 14:
                            beta = 2.178;
                            break;
                        case 15:
                            beta = 2.008;
                            break;
                        case 16:
                            beta = 1.972;
                            break;
                        case 17:
                            beta = 1.992;
                            break;
                        case 18:
                            beta = 2.031;
                            break;
                    }
                }
            }
            else if (parameterCode == 5)
            {
                // Code 5 for gender code 1; ages 6 and 7 store 0.000 here as well.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 8 yields 2.990, age 9 yields 2.062 and age 18 yields 2.896.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 0.000;
                            break;
                        case 7:
                            beta = 0.000;
                            break;
                        case 8:
                            beta = 2.990;
                            break;
                        case 9:
                            beta = 2.062;
                            break;
                        case 10:
                            beta = 2.028;
                            break;
                        case 11:
                            beta = 2.006;
                            break;
                        case 12:
                            beta = 1.804;
                            break;
                        case 13:
                            beta = 1.504;
                            break;
                        case 14:
                            beta = 1.257;
                            break;
                        case 15:
                            beta = 1.281;
                            break;
                        case 16:
                            beta = 1.175;
                            break;
                        case 17:
                            beta = 1.067;
                            break;
                        case 18:
                            beta = 2.896;
                            break;
                    }
                }
                else
                {
                    // Example: age 12 yields 2.120 and age 16 yields 1.366.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 0.000;
                            break;
                        case 7:
                            beta = 0.000;
                            break;
                        case 8:
                            beta = 1.668;
                            break;
                        case 9:
                            beta = 1.710;
                            break;
                        case 10:
                            beta = 1.933;
                            break;
                        case 11:
                            beta = 2.091;
                            break;
                        case 12:
                            beta = 2.120;
                            break;
                        case 13:
                            beta = 1.976;
                            break;
                        case 14:
                            beta = 1.711;
                            break;
                        case 15:
                            beta = 1.486;
                            break;
                        case 16:
                            beta = 1.366;
                            break;
                        case 17:
                            beta = 1.290;
                            break;
                        case 18:
                            beta = 1.622;
                            break;
                    }
                }
            }
            else if (parameterCode == 10 ||
                     parameterCode == 13 ||
                     parameterCode == 19 ||
                     parameterCode == 21)
            {
                // Codes 10, 13, 19 and 21 for gender code 1. This matching-ethnicity table holds
                // positive entries at ages 6 and 18, so the all-negative pattern of the gender 0
                // tables does not carry over.
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    // Example: age 6 yields 0.059 and age 17 yields -0.342.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = 0.059;
                            break;
                        case 7:
                            beta = -0.030;
                            break;
                        case 8:
                            beta = -0.066;
                            break;
                        case 9:
                            beta = -0.104;
                            break;
                        case 10:
                            beta = -0.043;
                            break;
                        case 11:
                            beta = -0.105;
                            break;
                        case 12:
                            beta = -0.021;
                            break;
                        case 13:
                            beta = -0.148;
                            break;
                        case 14:
                            beta = -0.103;
                            break;
                        case 15:
                            beta = -0.139;
                            break;
                        case 16:
                            beta = -0.188;
                            break;
                        case 17:
                            beta = -0.342;
                            break;
                        case 18:
                            beta = 0.145;
                            break;
                    }
                }
                else
                {
                    // Example: age 14 yields -0.026; every entry in this table is negative.
                    switch (wholeAge)
                    {
                        case 6:
                            beta = -0.055;
                            break;
                        case 7:
                            beta = -0.132;
                            break;
                        case 8:
                            beta = -0.152;
                            break;
                        case 9:
                            beta = -0.128;
                            break;
                        case 10:
                            beta = -0.097;
                            break;
                        case 11:
                            beta = -0.061;
                            break;
                        case 12:
                            beta = -0.067;
                            break;
                        case 13:
                            beta = -0.040;
                            break;
                        case 14:
                            beta = -0.026;
                            break;
                        case 15:
                            beta = -0.093;
                            break;
                        case 16:
                            beta = -0.120;
                            break;
                        case 17:
                            beta = -0.154;
                            break;
                        case 18:
                            beta = -0.096;
                            break;
                    }
                }
            }
        }

        // Returns one table entry or the 0.0 default, with no interpolation between whole ages; a
        // fractional age reads the row of its truncated whole year.
        return beta;
    }
}
