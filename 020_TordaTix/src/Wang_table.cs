using BradeRio;

namespace TordaTix;

// ReSharper disable once InconsistentNaming
public static class Wang_table
{
    public static double ReadALFA(ParameterSpiro LocalParameter, Patient localpatient, double patientAge)
    {
        var parameter_Iterator = (int)LocalParameter.Code;
        var gender_Iterator = (int)localpatient.Gender;
        var age_Iterator = (int)patientAge;

        var zzz = 0.0;

        if (gender_Iterator == 0)
        {
            if (parameter_Iterator == 1 ||
                parameter_Iterator == 11 ||
                parameter_Iterator == 12 ||
                parameter_Iterator == 17 ||
                parameter_Iterator == 22 ||
                parameter_Iterator == 23 ||
                parameter_Iterator == 24 ||
                parameter_Iterator == 25 ||
                parameter_Iterator == 26)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.088;
                            break;
                        case 7:
                            zzz = -0.040;
                            break;
                        case 8:
                            zzz = -0.094;
                            break;
                        case 9:
                            zzz = -0.074;
                            break;
                        case 10:
                            zzz = -0.110;
                            break;
                        case 11:
                            zzz = -0.138;
                            break;
                        case 12:
                            zzz = -0.224;
                            break;
                        case 13:
                            zzz = -0.342;
                            break;
                        case 14:
                            zzz = -0.337;
                            break;
                        case 15:
                            zzz = -0.226;
                            break;
                        case 16:
                            zzz = 0.058;
                            break;
                        case 17:
                            zzz = 0.148;
                            break;
                        case 18:
                            zzz = 0.152;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.024;
                            break;
                        case 7:
                            zzz = -0.018;
                            break;
                        case 8:
                            zzz = 0.005;
                            break;
                        case 9:
                            zzz = 0.017;
                            break;
                        case 10:
                            zzz = 0.030;
                            break;
                        case 11:
                            zzz = 0.009;
                            break;
                        case 12:
                            zzz = -0.061;
                            break;
                        case 13:
                            zzz = -0.175;
                            break;
                        case 14:
                            zzz = -0.219;
                            break;
                        case 15:
                            zzz = -0.079;
                            break;
                        case 16:
                            zzz = 0.104;
                            break;
                        case 17:
                            zzz = 0.253;
                            break;
                        case 18:
                            zzz = 0.296;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 2 || parameter_Iterator == 18)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.166;
                            break;
                        case 7:
                            zzz = -0.122;
                            break;
                        case 8:
                            zzz = -0.225;
                            break;
                        case 9:
                            zzz = -0.142;
                            break;
                        case 10:
                            zzz = -0.157;
                            break;
                        case 11:
                            zzz = -0.176;
                            break;
                        case 12:
                            zzz = -0.307;
                            break;
                        case 13:
                            zzz = -0.486;
                            break;
                        case 14:
                            zzz = -0.472;
                            break;
                        case 15:
                            zzz = -0.318;
                            break;
                        case 16:
                            zzz = 0.074;
                            break;
                        case 17:
                            zzz = 0.053;
                            break;
                        case 18:
                            zzz = 0.130;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.109;
                            break;
                        case 7:
                            zzz = -0.104;
                            break;
                        case 8:
                            zzz = -0.089;
                            break;
                        case 9:
                            zzz = -0.063;
                            break;
                        case 10:
                            zzz = -0.057;
                            break;
                        case 11:
                            zzz = -0.093;
                            break;
                        case 12:
                            zzz = -0.161;
                            break;
                        case 13:
                            zzz = -0.292;
                            break;
                        case 14:
                            zzz = -0.329;
                            break;
                        case 15:
                            zzz = -0.141;
                            break;
                        case 16:
                            zzz = 0.062;
                            break;
                        case 17:
                            zzz = 0.262;
                            break;
                        case 18:
                            zzz = 0.251;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 5)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = 0.097;
                            break;
                        case 9:
                            zzz = 0.255;
                            break;
                        case 10:
                            zzz = 0.230;
                            break;
                        case 11:
                            zzz = 0.256;
                            break;
                        case 12:
                            zzz = 0.085;
                            break;
                        case 13:
                            zzz = -0.121;
                            break;
                        case 14:
                            zzz = -0.115;
                            break;
                        case 15:
                            zzz = 0.170;
                            break;
                        case 16:
                            zzz = 0.663;
                            break;
                        case 17:
                            zzz = 0.505;
                            break;
                        case 18:
                            zzz = 0.859;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = 0.264;
                            break;
                        case 9:
                            zzz = 0.308;
                            break;
                        case 10:
                            zzz = 0.290;
                            break;
                        case 11:
                            zzz = 0.242;
                            break;
                        case 12:
                            zzz = 0.165;
                            break;
                        case 13:
                            zzz = 0.007;
                            break;
                        case 14:
                            zzz = 0.014;
                            break;
                        case 15:
                            zzz = 0.241;
                            break;
                        case 16:
                            zzz = 0.503;
                            break;
                        case 17:
                            zzz = 0.762;
                            break;
                        case 18:
                            zzz = 0.678;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 10 ||
                     parameter_Iterator == 13 ||
                     parameter_Iterator == 19 ||
                     parameter_Iterator == 21)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.091;
                            break;
                        case 7:
                            zzz = -0.091;
                            break;
                        case 8:
                            zzz = -0.118;
                            break;
                        case 9:
                            zzz = -0.079;
                            break;
                        case 10:
                            zzz = -0.047;
                            break;
                        case 11:
                            zzz = -0.048;
                            break;
                        case 12:
                            zzz = -0.084;
                            break;
                        case 13:
                            zzz = -0.141;
                            break;
                        case 14:
                            zzz = -0.123;
                            break;
                        case 15:
                            zzz = -0.070;
                            break;
                        case 16:
                            zzz = 0.018;
                            break;
                        case 17:
                            zzz = -0.095;
                            break;
                        case 18:
                            zzz = -0.041;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.078;
                            break;
                        case 7:
                            zzz = -0.086;
                            break;
                        case 8:
                            zzz = -0.091;
                            break;
                        case 9:
                            zzz = -0.086;
                            break;
                        case 10:
                            zzz = -0.081;
                            break;
                        case 11:
                            zzz = -0.101;
                            break;
                        case 12:
                            zzz = -0.101;
                            break;
                        case 13:
                            zzz = -0.116;
                            break;
                        case 14:
                            zzz = -0.106;
                            break;
                        case 15:
                            zzz = -0.060;
                            break;
                        case 16:
                            zzz = -0.045;
                            break;
                        case 17:
                            zzz = 0.008;
                            break;
                        case 18:
                            zzz = -0.054;
                            break;
                    }
                }
            }
        }

        if (gender_Iterator == 1)
        {
            if (parameter_Iterator == 1 ||
                parameter_Iterator == 11 ||
                parameter_Iterator == 12 ||
                parameter_Iterator == 17 ||
                parameter_Iterator == 22 ||
                parameter_Iterator == 23 ||
                parameter_Iterator == 24 ||
                parameter_Iterator == 25 ||
                parameter_Iterator == 26)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.172;
                            break;
                        case 7:
                            zzz = -0.135;
                            break;
                        case 8:
                            zzz = -0.176;
                            break;
                        case 9:
                            zzz = -0.200;
                            break;
                        case 10:
                            zzz = -0.230;
                            break;
                        case 11:
                            zzz = -0.204;
                            break;
                        case 12:
                            zzz = -0.107;
                            break;
                        case 13:
                            zzz = -0.042;
                            break;
                        case 14:
                            zzz = 0.105;
                            break;
                        case 15:
                            zzz = 0.253;
                            break;
                        case 16:
                            zzz = 0.111;
                            break;
                        case 17:
                            zzz = 0.205;
                            break;
                        case 18:
                            zzz = -0.042;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.013;
                            break;
                        case 7:
                            zzz = -0.062;
                            break;
                        case 8:
                            zzz = -0.055;
                            break;
                        case 9:
                            zzz = -0.039;
                            break;
                        case 10:
                            zzz = -0.068;
                            break;
                        case 11:
                            zzz = -0.120;
                            break;
                        case 12:
                            zzz = -0.174;
                            break;
                        case 13:
                            zzz = -0.061;
                            break;
                        case 14:
                            zzz = 0.139;
                            break;
                        case 15:
                            zzz = 0.210;
                            break;
                        case 16:
                            zzz = 0.226;
                            break;
                        case 17:
                            zzz = 0.214;
                            break;
                        case 18:
                            zzz = 0.195;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 2 || parameter_Iterator == 18)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.288;
                            break;
                        case 7:
                            zzz = -0.250;
                            break;
                        case 8:
                            zzz = -0.276;
                            break;
                        case 9:
                            zzz = -0.294;
                            break;
                        case 10:
                            zzz = -0.344;
                            break;
                        case 11:
                            zzz = -0.308;
                            break;
                        case 12:
                            zzz = -0.219;
                            break;
                        case 13:
                            zzz = -0.117;
                            break;
                        case 14:
                            zzz = 0.041;
                            break;
                        case 15:
                            zzz = 0.203;
                            break;
                        case 16:
                            zzz = 0.129;
                            break;
                        case 17:
                            zzz = 0.273;
                            break;
                        case 18:
                            zzz = -0.084;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.109;
                            break;
                        case 7:
                            zzz = -0.144;
                            break;
                        case 8:
                            zzz = -0.137;
                            break;
                        case 9:
                            zzz = -0.123;
                            break;
                        case 10:
                            zzz = -0.161;
                            break;
                        case 11:
                            zzz = -0.223;
                            break;
                        case 12:
                            zzz = -0.264;
                            break;
                        case 13:
                            zzz = -0.153;
                            break;
                        case 14:
                            zzz = 0.046;
                            break;
                        case 15:
                            zzz = 0.148;
                            break;
                        case 16:
                            zzz = 0.181;
                            break;
                        case 17:
                            zzz = 0.176;
                            break;
                        case 18:
                            zzz = 0.152;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 5)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = -0.283;
                            break;
                        case 9:
                            zzz = 0.025;
                            break;
                        case 10:
                            zzz = 0.051;
                            break;
                        case 11:
                            zzz = 0.078;
                            break;
                        case 12:
                            zzz = 0.225;
                            break;
                        case 13:
                            zzz = 0.418;
                            break;
                        case 14:
                            zzz = 0.574;
                            break;
                        case 15:
                            zzz = 0.599;
                            break;
                        case 16:
                            zzz = 0.653;
                            break;
                        case 17:
                            zzz = 0.713;
                            break;
                        case 18:
                            zzz = -0.209;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = 0.247;
                            break;
                        case 9:
                            zzz = 0.254;
                            break;
                        case 10:
                            zzz = 0.195;
                            break;
                        case 11:
                            zzz = 0.161;
                            break;
                        case 12:
                            zzz = 0.185;
                            break;
                        case 13:
                            zzz = 0.294;
                            break;
                        case 14:
                            zzz = 0.450;
                            break;
                        case 15:
                            zzz = 0.581;
                            break;
                        case 16:
                            zzz = 0.654;
                            break;
                        case 17:
                            zzz = 0.688;
                            break;
                        case 18:
                            zzz = 0.520;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 10 ||
                     parameter_Iterator == 13 ||
                     parameter_Iterator == 19 ||
                     parameter_Iterator == 21)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.109;
                            break;
                        case 7:
                            zzz = -0.104;
                            break;
                        case 8:
                            zzz = -0.103;
                            break;
                        case 9:
                            zzz = -0.097;
                            break;
                        case 10:
                            zzz = -0.120;
                            break;
                        case 11:
                            zzz = -0.089;
                            break;
                        case 12:
                            zzz = -0.115;
                            break;
                        case 13:
                            zzz = -0.051;
                            break;
                        case 14:
                            zzz = -0.063;
                            break;
                        case 15:
                            zzz = -0.043;
                            break;
                        case 16:
                            zzz = -0.022;
                            break;
                        case 17:
                            zzz = 0.048;
                            break;
                        case 18:
                            zzz = -0.197;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.097;
                            break;
                        case 7:
                            zzz = -0.084;
                            break;
                        case 8:
                            zzz = -0.079;
                            break;
                        case 9:
                            zzz = -0.084;
                            break;
                        case 10:
                            zzz = -0.092;
                            break;
                        case 11:
                            zzz = -0.102;
                            break;
                        case 12:
                            zzz = -0.090;
                            break;
                        case 13:
                            zzz = -0.093;
                            break;
                        case 14:
                            zzz = -0.096;
                            break;
                        case 15:
                            zzz = -0.062;
                            break;
                        case 16:
                            zzz = -0.048;
                            break;
                        case 17:
                            zzz = -0.038;
                            break;
                        case 18:
                            zzz = -0.069;
                            break;
                    }
                }
            }
        }

        return zzz;
    }

    public static double ReadBETA(ParameterSpiro LocalParameter, Patient localpatient, double patientAge)
    {
        var parameter_Iterator = (int)LocalParameter.Code;
        var gender_Iterator = (int)localpatient.Gender;

        int age_Iterator = (int)patientAge;

        var zzz = 0.0;


        if (gender_Iterator == 0)
        {
            if (parameter_Iterator == 1 ||
                parameter_Iterator == 11 ||
                parameter_Iterator == 12 ||
                parameter_Iterator == 17 ||
                parameter_Iterator == 22 ||
                parameter_Iterator == 23 ||
                parameter_Iterator == 24 ||
                parameter_Iterator == 25 ||
                parameter_Iterator == 26)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 1.961;
                            break;
                        case 7:
                            zzz = 2.040;
                            break;
                        case 8:
                            zzz = 2.323;
                            break;
                        case 9:
                            zzz = 2.308;
                            break;
                        case 10:
                            zzz = 2.417;
                            break;
                        case 11:
                            zzz = 2.453;
                            break;
                        case 12:
                            zzz = 2.710;
                            break;
                        case 13:
                            zzz = 2.975;
                            break;
                        case 14:
                            zzz = 3.035;
                            break;
                        case 15:
                            zzz = 2.889;
                            break;
                        case 16:
                            zzz = 2.425;
                            break;
                        case 17:
                            zzz = 2.310;
                            break;
                        case 18:
                            zzz = 2.341;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 2.470;
                            break;
                        case 7:
                            zzz = 2.489;
                            break;
                        case 8:
                            zzz = 2.443;
                            break;
                        case 9:
                            zzz = 2.426;
                            break;
                        case 10:
                            zzz = 2.407;
                            break;
                        case 11:
                            zzz = 2.468;
                            break;
                        case 12:
                            zzz = 2.649;
                            break;
                        case 13:
                            zzz = 2.924;
                            break;
                        case 14:
                            zzz = 3.069;
                            break;
                        case 15:
                            zzz = 2.859;
                            break;
                        case 16:
                            zzz = 2.591;
                            break;
                        case 17:
                            zzz = 2.374;
                            break;
                        case 18:
                            zzz = 2.316;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 2 || parameter_Iterator == 18)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 1.723;
                            break;
                        case 7:
                            zzz = 1.846;
                            break;
                        case 8:
                            zzz = 2.271;
                            break;
                        case 9:
                            zzz = 2.059;
                            break;
                        case 10:
                            zzz = 2.117;
                            break;
                        case 11:
                            zzz = 2.166;
                            break;
                        case 12:
                            zzz = 2.548;
                            break;
                        case 13:
                            zzz = 2.962;
                            break;
                        case 14:
                            zzz = 3.010;
                            break;
                        case 15:
                            zzz = 2.789;
                            break;
                        case 16:
                            zzz = 2.140;
                            break;
                        case 17:
                            zzz = 2.223;
                            break;
                        case 18:
                            zzz = 2.121;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 2.252;
                            break;
                        case 7:
                            zzz = 2.270;
                            break;
                        case 8:
                            zzz = 2.257;
                            break;
                        case 9:
                            zzz = 2.197;
                            break;
                        case 10:
                            zzz = 2.212;
                            break;
                        case 11:
                            zzz = 2.324;
                            break;
                        case 12:
                            zzz = 2.512;
                            break;
                        case 13:
                            zzz = 2.843;
                            break;
                        case 14:
                            zzz = 2.983;
                            break;
                        case 15:
                            zzz = 2.709;
                            break;
                        case 16:
                            zzz = 2.409;
                            break;
                        case 17:
                            zzz = 2.099;
                            break;
                        case 18:
                            zzz = 2.129;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 5)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = 1.544;
                            break;
                        case 9:
                            zzz = 1.248;
                            break;
                        case 10:
                            zzz = 1.428;
                            break;
                        case 11:
                            zzz = 1.438;
                            break;
                        case 12:
                            zzz = 1.936;
                            break;
                        case 13:
                            zzz = 2.476;
                            break;
                        case 14:
                            zzz = 2.536;
                            break;
                        case 15:
                            zzz = 2.120;
                            break;
                        case 16:
                            zzz = 1.299;
                            break;
                        case 17:
                            zzz = 1.618;
                            break;
                        case 18:
                            zzz = 1.053;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = 1.505;
                            break;
                        case 9:
                            zzz = 1.443;
                            break;
                        case 10:
                            zzz = 1.557;
                            break;
                        case 11:
                            zzz = 1.738;
                            break;
                        case 12:
                            zzz = 1.982;
                            break;
                        case 13:
                            zzz = 2.396;
                            break;
                        case 14:
                            zzz = 2.483;
                            break;
                        case 15:
                            zzz = 2.163;
                            break;
                        case 16:
                            zzz = 1.764;
                            break;
                        case 17:
                            zzz = 1.368;
                            break;
                        case 18:
                            zzz = 1.528;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 10 ||
                     parameter_Iterator == 13 ||
                     parameter_Iterator == 19 ||
                     parameter_Iterator == 21)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.152;
                            break;
                        case 7:
                            zzz = -0.153;
                            break;
                        case 8:
                            zzz = -0.104;
                            break;
                        case 9:
                            zzz = -0.218;
                            break;
                        case 10:
                            zzz = -0.303;
                            break;
                        case 11:
                            zzz = -0.263;
                            break;
                        case 12:
                            zzz = -0.162;
                            break;
                        case 13:
                            zzz = -0.018;
                            break;
                        case 14:
                            zzz = -0.050;
                            break;
                        case 15:
                            zzz = -0.140;
                            break;
                        case 16:
                            zzz = -0.289;
                            break;
                        case 17:
                            zzz = -0.087;
                            break;
                        case 18:
                            zzz = -0.190;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.248;
                            break;
                        case 7:
                            zzz = -0.220;
                            break;
                        case 8:
                            zzz = -0.199;
                            break;
                        case 9:
                            zzz = -0.206;
                            break;
                        case 10:
                            zzz = -0.209;
                            break;
                        case 11:
                            zzz = -0.147;
                            break;
                        case 12:
                            zzz = -0.133;
                            break;
                        case 13:
                            zzz = -0.085;
                            break;
                        case 14:
                            zzz = -0.087;
                            break;
                        case 15:
                            zzz = -0.155;
                            break;
                        case 16:
                            zzz = -0.178;
                            break;
                        case 17:
                            zzz = -0.272;
                            break;
                        case 18:
                            zzz = -0.170;
                            break;
                    }
                }
            }
        }

        if (gender_Iterator == 1)
        {
            if (parameter_Iterator == 1 ||
                parameter_Iterator == 11 ||
                parameter_Iterator == 12 ||
                parameter_Iterator == 17 ||
                parameter_Iterator == 22 ||
                parameter_Iterator == 23 ||
                parameter_Iterator == 24 ||
                parameter_Iterator == 25 ||
                parameter_Iterator == 26)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 2.117;
                            break;
                        case 7:
                            zzz = 2.132;
                            break;
                        case 8:
                            zzz = 2.362;
                            break;
                        case 9:
                            zzz = 2.452;
                            break;
                        case 10:
                            zzz = 2.571;
                            break;
                        case 11:
                            zzz = 2.526;
                            break;
                        case 12:
                            zzz = 2.342;
                            break;
                        case 13:
                            zzz = 2.294;
                            break;
                        case 14:
                            zzz = 2.021;
                            break;
                        case 15:
                            zzz = 1.787;
                            break;
                        case 16:
                            zzz = 2.098;
                            break;
                        case 17:
                            zzz = 1.930;
                            break;
                        case 18:
                            zzz = 2.423;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 2.007;
                            break;
                        case 7:
                            zzz = 2.385;
                            break;
                        case 8:
                            zzz = 2.381;
                            break;
                        case 9:
                            zzz = 2.351;
                            break;
                        case 10:
                            zzz = 2.458;
                            break;
                        case 11:
                            zzz = 2.617;
                            break;
                        case 12:
                            zzz = 2.776;
                            break;
                        case 13:
                            zzz = 2.576;
                            break;
                        case 14:
                            zzz = 2.208;
                            break;
                        case 15:
                            zzz = 2.099;
                            break;
                        case 16:
                            zzz = 2.097;
                            break;
                        case 17:
                            zzz = 2.146;
                            break;
                        case 18:
                            zzz = 2.179;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 2 || parameter_Iterator == 18)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 2.182;
                            break;
                        case 7:
                            zzz = 2.158;
                            break;
                        case 8:
                            zzz = 2.295;
                            break;
                        case 9:
                            zzz = 2.330;
                            break;
                        case 10:
                            zzz = 2.507;
                            break;
                        case 11:
                            zzz = 2.460;
                            break;
                        case 12:
                            zzz = 2.312;
                            break;
                        case 13:
                            zzz = 2.196;
                            break;
                        case 14:
                            zzz = 1.920;
                            break;
                        case 15:
                            zzz = 1.662;
                            break;
                        case 16:
                            zzz = 1.824;
                            break;
                        case 17:
                            zzz = 1.547;
                            break;
                        case 18:
                            zzz = 2.259;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 1.949;
                            break;
                        case 7:
                            zzz = 2.243;
                            break;
                        case 8:
                            zzz = 2.239;
                            break;
                        case 9:
                            zzz = 2.222;
                            break;
                        case 10:
                            zzz = 2.364;
                            break;
                        case 11:
                            zzz = 2.558;
                            break;
                        case 12:
                            zzz = 2.709;
                            break;
                        case 13:
                            zzz = 2.535;
                            break;
                        case 14:
                            zzz = 2.178;
                            break;
                        case 15:
                            zzz = 2.008;
                            break;
                        case 16:
                            zzz = 1.972;
                            break;
                        case 17:
                            zzz = 1.992;
                            break;
                        case 18:
                            zzz = 2.031;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 5)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = 2.990;
                            break;
                        case 9:
                            zzz = 2.062;
                            break;
                        case 10:
                            zzz = 2.028;
                            break;
                        case 11:
                            zzz = 2.006;
                            break;
                        case 12:
                            zzz = 1.804;
                            break;
                        case 13:
                            zzz = 1.504;
                            break;
                        case 14:
                            zzz = 1.257;
                            break;
                        case 15:
                            zzz = 1.281;
                            break;
                        case 16:
                            zzz = 1.175;
                            break;
                        case 17:
                            zzz = 1.067;
                            break;
                        case 18:
                            zzz = 2.896;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.000;
                            break;
                        case 7:
                            zzz = 0.000;
                            break;
                        case 8:
                            zzz = 1.668;
                            break;
                        case 9:
                            zzz = 1.710;
                            break;
                        case 10:
                            zzz = 1.933;
                            break;
                        case 11:
                            zzz = 2.091;
                            break;
                        case 12:
                            zzz = 2.120;
                            break;
                        case 13:
                            zzz = 1.976;
                            break;
                        case 14:
                            zzz = 1.711;
                            break;
                        case 15:
                            zzz = 1.486;
                            break;
                        case 16:
                            zzz = 1.366;
                            break;
                        case 17:
                            zzz = 1.290;
                            break;
                        case 18:
                            zzz = 1.622;
                            break;
                    }
                }
            }
            else if (parameter_Iterator == 10 ||
                     parameter_Iterator == 13 ||
                     parameter_Iterator == 19 ||
                     parameter_Iterator == 21)
            {
                if (localpatient.Ethnicity == EthnicCode.AfricanAmerican || localpatient.Ethnicity == EthnicCode.AfricanDescent)
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = 0.059;
                            break;
                        case 7:
                            zzz = -0.030;
                            break;
                        case 8:
                            zzz = -0.066;
                            break;
                        case 9:
                            zzz = -0.104;
                            break;
                        case 10:
                            zzz = -0.043;
                            break;
                        case 11:
                            zzz = -0.105;
                            break;
                        case 12:
                            zzz = -0.021;
                            break;
                        case 13:
                            zzz = -0.148;
                            break;
                        case 14:
                            zzz = -0.103;
                            break;
                        case 15:
                            zzz = -0.139;
                            break;
                        case 16:
                            zzz = -0.188;
                            break;
                        case 17:
                            zzz = -0.342;
                            break;
                        case 18:
                            zzz = 0.145;
                            break;
                    }
                }
                else
                {
                    switch (age_Iterator)
                    {
                        case 6:
                            zzz = -0.055;
                            break;
                        case 7:
                            zzz = -0.132;
                            break;
                        case 8:
                            zzz = -0.152;
                            break;
                        case 9:
                            zzz = -0.128;
                            break;
                        case 10:
                            zzz = -0.097;
                            break;
                        case 11:
                            zzz = -0.061;
                            break;
                        case 12:
                            zzz = -0.067;
                            break;
                        case 13:
                            zzz = -0.040;
                            break;
                        case 14:
                            zzz = -0.026;
                            break;
                        case 15:
                            zzz = -0.093;
                            break;
                        case 16:
                            zzz = -0.120;
                            break;
                        case 17:
                            zzz = -0.154;
                            break;
                        case 18:
                            zzz = -0.096;
                            break;
                    }
                }
            }
        }

        return zzz;
    }
}
