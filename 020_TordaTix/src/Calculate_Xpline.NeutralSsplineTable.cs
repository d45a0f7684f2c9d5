/*
 * Returns one fixed coefficient for a given gender code, age in years and parameter number, read
 * from two hard-coded tables. The single method first branches on gender 0 or 1. It then scans
 * quarter-year age bands from 3.0 up to 95.0 and picks parameter 1, 2 or 3 inside the band that
 * matches. Nothing is computed, cached or shared between calls, so calls can come in any order.
 * Any input the tables do not cover ends at the final return of 0.0.
 */
namespace TordaTix
{
    internal partial class Calculate_Xpline
    {
        /// <summary>
        /// Finds the result by three nested filters: gender selects one of two tables, PatientAge
        /// selects a band [L, L + 0.25) with L running from 3.0 to 94.75, and idparameter selects
        /// one of three values. Bands touch without gaps or overlaps, so at most one band matches
        /// any age. Each band is a separate if rather than an else-if, so the search is linear: an
        /// age of 94.9 with gender 0 evaluates all 368 band tests before matching the last one. A
        /// NaN age fails every comparison and returns 0.0.
        /// </summary>
        private double FindParameterNeutralSsplineValue(int idparameter, double PatientAge, int gender)
        {
            // Ages for gender 0 are looked up in this branch. The gender 1 table below has the
            // same band layout but different values, and any gender other than 0 or 1 skips both
            // tables and returns 0.0.
            if (gender == 0)
            {
                // Lowest gender 0 band. An age of 2.99 fails the >= 3.0 test here and in every
                // later band, so it reaches the final 0.0 instead of being clamped to this band.
                if (PatientAge >= 3.0 && PatientAge < 3.25)
                {
                    // Inside a band, idparameter is tested against 1, 2 and 3 with separate ifs. A
                    // value such as 0 or 4 matches none of them and leaves the block; no later
                    // band can match the same age, so the call ends at 0.0.
                    if (idparameter == 1)
                        return 0.149455893;
                    if (idparameter == 2)
                        return 0.184307362;
                    if (idparameter == 3)
                        return 0.01755124;
                }
                // An age of exactly 3.25 lands here and not in the band before, because that
                // band's upper test is strict. Parameters 1 and 2 are lower than in the 3.0 band,
                // while parameter 3 is higher.
                if (PatientAge >= 3.25 && PatientAge < 3.5)
                {
                    if (idparameter == 1)
                        return 0.138593778;
                    if (idparameter == 2)
                        return 0.171160981;
                    if (idparameter == 3)
                        return 0.0221529;
                }
                // An age of 3.6 passes 3.6 >= 3.5 and 3.6 < 3.75. Parameters 1 and 2 keep falling
                // and parameter 3 keeps rising.
                if (PatientAge >= 3.5 && PatientAge < 3.75)
                {
                    if (idparameter == 1)
                        return 0.128543840;
                    if (idparameter == 2)
                        return 0.158994969;
                    if (idparameter == 3)
                        return 0.026377944;
                }
                // An age of 3.9 lands here. Parameter 1 is below the 3.5 band's 0.128543840 and
                // parameter 3 is above its 0.026377944.
                if (PatientAge >= 3.75 && PatientAge < 4.0)
                {
                    if (idparameter == 1)
                        return 0.119199604;
                    if (idparameter == 2)
                        return 0.147679297;
                    if (idparameter == 3)
                        return 0.030225016;
                }
                // Exactly 4.0 fails the < 4.0 test of the band above and matches here. Parameters
                // 1 and 2 continue down and parameter 3 continues up.
                if (PatientAge >= 4.0 && PatientAge < 4.25)
                {
                    if (idparameter == 1)
                        return 0.110476538;
                    if (idparameter == 2)
                        return 0.137110566;
                    if (idparameter == 3)
                        return 0.033665118;
                }
                // An age of 4.3 lands here. Parameter 2 is 0.127211229, below the 0.137110566 of
                // the band before, while parameter 3 rises.
                if (PatientAge >= 4.25 && PatientAge < 4.5)
                {
                    if (idparameter == 1)
                        return 0.102312293;
                    if (idparameter == 2)
                        return 0.127211229;
                    if (idparameter == 3)
                        return 0.03665079;
                }
                // An age of 4.6 passes both tests. Parameters 1 and 2 keep shrinking and parameter
                // 3 keeps growing.
                if (PatientAge >= 4.5 && PatientAge < 4.75)
                {
                    if (idparameter == 1)
                        return 0.094654776;
                    if (idparameter == 2)
                        return 0.117916644;
                    if (idparameter == 3)
                        return 0.039135686;
                }
                // An age of 4.8 lands here. Parameter 3 climbs further while parameters 1 and 2
                // drop again.
                if (PatientAge >= 4.75 && PatientAge < 5.0)
                {
                    if (idparameter == 1)
                        return 0.087459385;
                    if (idparameter == 2)
                        return 0.109172031;
                    if (idparameter == 3)
                        return 0.041108046;
                }
                // An age of 5.1 lands here. Parameter 1 is 0.080690062, lower than the 0.087459385
                // of the 4.75 band.
                if (PatientAge >= 5.0 && PatientAge < 5.25)
                {
                    if (idparameter == 1)
                        return 0.080690062;
                    if (idparameter == 2)
                        return 0.100933825;
                    if (idparameter == 3)
                        return 0.042596322;
                }
                // An age of 5.3 lands here. Parameters 1 and 2 fall and parameter 3 rises, though
                // by less than in the earlier bands.
                if (PatientAge >= 5.25 && PatientAge < 5.5)
                {
                    if (idparameter == 1)
                        return 0.074315006;
                    if (idparameter == 2)
                        return 0.093163853;
                    if (idparameter == 3)
                        return 0.043662055;
                }
                // An age of 5.6 lands here. The direction is unchanged: parameters 1 and 2 down,
                // parameter 3 up.
                if (PatientAge >= 5.5 && PatientAge < 5.75)
                {
                    if (idparameter == 1)
                        return 0.068305417;
                    if (idparameter == 2)
                        return 0.085827647;
                    if (idparameter == 3)
                        return 0.044381505;
                }
                // An age of 5.9 lands here. Parameter 3 is 0.044814446, still above the band
                // before.
                if (PatientAge >= 5.75 && PatientAge < 6.0)
                {
                    if (idparameter == 1)
                        return 0.062635308;
                    if (idparameter == 2)
                        return 0.078894526;
                    if (idparameter == 3)
                        return 0.044814446;
                }
                // An age of 6.1 lands here. Parameter 3 still edges up, from 0.044814446 to
                // 0.045012730.
                if (PatientAge >= 6.0 && PatientAge < 6.25)
                {
                    if (idparameter == 1)
                        return 0.057281204;
                    if (idparameter == 2)
                        return 0.072337153;
                    if (idparameter == 3)
                        return 0.045012730;
                }
                // Local peak of parameter 3 for gender 0: 0.045022960 is above both the 6.0 band's
                // and the 6.5 band's values.
                if (PatientAge >= 6.25 && PatientAge < 6.5)
                {
                    if (idparameter == 1)
                        return 0.052221750;
                    if (idparameter == 2)
                        return 0.066130609;
                    if (idparameter == 3)
                        return 0.045022960;
                }
                // From here parameter 3 turns downward along with parameters 1 and 2, so all three
                // are below the 6.25 band's values.
                if (PatientAge >= 6.5 && PatientAge < 6.75)
                {
                    if (idparameter == 1)
                        return 0.047437478;
                    if (idparameter == 2)
                        return 0.060252124;
                    if (idparameter == 3)
                        return 0.044882986;
                }
                // First gender 0 band where parameter 3 (0.044626511) exceeds parameter 1
                // (0.042910563); in the 6.5 band parameter 1 was the larger one.
                if (PatientAge >= 6.75 && PatientAge < 7.0)
                {
                    if (idparameter == 1)
                        return 0.042910563;
                    if (idparameter == 2)
                        return 0.054680771;
                    if (idparameter == 3)
                        return 0.044626511;
                }
                // An age of 7.1 lands here. All three parameters are lower than in the 6.75 band.
                if (PatientAge >= 7.0 && PatientAge < 7.25)
                {
                    if (idparameter == 1)
                        return 0.038624578;
                    if (idparameter == 2)
                        return 0.049397165;
                    if (idparameter == 3)
                        return 0.044271869;
                }
                // An age of 7.3 lands here. All three parameters keep falling.
                if (PatientAge >= 7.25 && PatientAge < 7.5)
                {
                    if (idparameter == 1)
                        return 0.034564480;
                    if (idparameter == 2)
                        return 0.044383519;
                    if (idparameter == 3)
                        return 0.043819595;
                }
                // An age of 7.6 lands here. Parameter 1 drops to 0.030716481 from 0.034564480.
                if (PatientAge >= 7.5 && PatientAge < 7.75)
                {
                    if (idparameter == 1)
                        return 0.030716481;
                    if (idparameter == 2)
                        return 0.039623524;
                    if (idparameter == 3)
                        return 0.043257301;
                }
                // An age of 7.8 lands here. All three values are again below the previous band's.
                if (PatientAge >= 7.75 && PatientAge < 8.0)
                {
                    if (idparameter == 1)
                        return 0.027067926;
                    if (idparameter == 2)
                        return 0.035102191;
                    if (idparameter == 3)
                        return 0.042569823;
                }
                // Exactly 8.0 matches here, not in the band above. All three parameters keep
                // falling.
                if (PatientAge >= 8.0 && PatientAge < 8.25)
                {
                    if (idparameter == 1)
                        return 0.023607021;
                    if (idparameter == 2)
                        return 0.030805517;
                    if (idparameter == 3)
                        return 0.041741105;
                }
                // An age of 8.4 lands here. Parameter 2 falls to 0.026719872.
                if (PatientAge >= 8.25 && PatientAge < 8.5)
                {
                    if (idparameter == 1)
                        return 0.020322364;
                    if (idparameter == 2)
                        return 0.026719872;
                    if (idparameter == 3)
                        return 0.040752118;
                }
                // An age of 8.6 lands here. Parameter 3 continues its decline from the 6.25 peak.
                if (PatientAge >= 8.5 && PatientAge < 8.75)
                {
                    if (idparameter == 1)
                        return 0.017203371;
                    if (idparameter == 2)
                        return 0.022832583;
                    if (idparameter == 3)
                        return 0.039582986;
                }
                // An age of 8.9 lands here. All three values are below the 8.5 band's.
                if (PatientAge >= 8.75 && PatientAge < 9.0)
                {
                    if (idparameter == 1)
                        return 0.014240327;
                    if (idparameter == 2)
                        return 0.019132025;
                    if (idparameter == 3)
                        return 0.038233467;
                }
                // An age of 9.1 lands here. Parameter 1 is now 0.011424295.
                if (PatientAge >= 9.0 && PatientAge < 9.25)
                {
                    if (idparameter == 1)
                        return 0.011424295;
                    if (idparameter == 2)
                        return 0.015607502;
                    if (idparameter == 3)
                        return 0.036751685;
                }
                // An age of 9.3 lands here. All three parameters keep dropping.
                if (PatientAge >= 9.25 && PatientAge < 9.5)
                {
                    if (idparameter == 1)
                        return 0.008747034;
                    if (idparameter == 2)
                        return 0.012249159;
                    if (idparameter == 3)
                        return 0.035207580;
                }
                // An age of 9.6 lands here. Parameters 1 and 2 are close to zero but still
                // positive.
                if (PatientAge >= 9.5 && PatientAge < 9.75)
                {
                    if (idparameter == 1)
                        return 0.006200837;
                    if (idparameter == 2)
                        return 0.009047749;
                    if (idparameter == 3)
                        return 0.033668013;
                }
                // An age of 9.8 lands here. Parameter 1 is 0.003777988, still positive.
                if (PatientAge >= 9.75 && PatientAge < 10.0)
                {
                    if (idparameter == 1)
                        return 0.003777988;
                    if (idparameter == 2)
                        return 0.005993827;
                    if (idparameter == 3)
                        return 0.032185617;
                }
                // Last band before gender 0's parameter 1 turns negative: its 0.001471157 is
                // positive, while the next band holds a negative value.
                if (PatientAge >= 10.0 && PatientAge < 10.25)
                {
                    if (idparameter == 1)
                        return 0.001471157;
                    if (idparameter == 2)
                        return 0.003078378;
                    if (idparameter == 3)
                        return 0.030798272;
                }
                // First negative parameter 1 for gender 0 (-0.000726394). Parameter 2 stays just
                // positive at 0.000293130.
                if (PatientAge >= 10.25 && PatientAge < 10.5)
                {
                    if (idparameter == 1)
                        return -0.000726394;
                    if (idparameter == 2)
                        return 0.000293130;
                    if (idparameter == 3)
                        return 0.029531439;
                }
                // First negative parameter 2 for gender 0. Its -0.002369527 is still above
                // parameter 1's -0.002820878.
                if (PatientAge >= 10.5 && PatientAge < 10.75)
                {
                    if (idparameter == 1)
                        return -0.002820878;
                    if (idparameter == 2)
                        return -0.002369527;
                    if (idparameter == 3)
                        return 0.028398948;
                }
                // From this band parameter 2 (-0.004916603) is below parameter 1 (-0.004818033);
                // in the 10.5 band it was above.
                if (PatientAge >= 10.75 && PatientAge < 11.0)
                {
                    if (idparameter == 1)
                        return -0.004818033;
                    if (idparameter == 2)
                        return -0.004916603;
                    if (idparameter == 3)
                        return 0.027407663;
                }
                // An age of 11.1 lands here. All three parameters keep falling.
                if (PatientAge >= 11.0 && PatientAge < 11.25)
                {
                    if (idparameter == 1)
                        return -0.006723165;
                    if (idparameter == 2)
                        return -0.007354570;
                    if (idparameter == 3)
                        return 0.026562318;
                }
                // An age of 11.3 lands here. Parameter 3 is 0.025863005, down from 0.026562318.
                if (PatientAge >= 11.25 && PatientAge < 11.5)
                {
                    if (idparameter == 1)
                        return -0.008541194;
                    if (idparameter == 2)
                        return -0.009689409;
                    if (idparameter == 3)
                        return 0.025863005;
                }
                // An age of 11.6 lands here. All three values are lower than the previous band's.
                if (PatientAge >= 11.5 && PatientAge < 11.75)
                {
                    if (idparameter == 1)
                        return -0.010276713;
                    if (idparameter == 2)
                        return -0.011926584;
                    if (idparameter == 3)
                        return 0.025303362;
                }
                // An age of 11.9 lands here. Parameters 1 and 2 become more negative.
                if (PatientAge >= 11.75 && PatientAge < 12.0)
                {
                    if (idparameter == 1)
                        return -0.011934022;
                    if (idparameter == 2)
                        return -0.014071079;
                    if (idparameter == 3)
                        return 0.024874178;
                }
                // Exactly 12.0 matches here. All three parameters keep falling.
                if (PatientAge >= 12.0 && PatientAge < 12.25)
                {
                    if (idparameter == 1)
                        return -0.013517123;
                    if (idparameter == 2)
                        return -0.016127530;
                    if (idparameter == 3)
                        return 0.024563815;
                }
                // An age of 12.4 lands here. The fall in parameter 3 slows; it is 0.024359257.
                if (PatientAge >= 12.25 && PatientAge < 12.5)
                {
                    if (idparameter == 1)
                        return -0.015029743;
                    if (idparameter == 2)
                        return -0.018100261;
                    if (idparameter == 3)
                        return 0.024359257;
                }
                // An age of 12.6 lands here. Parameter 3 is 0.024243716, only slightly below the
                // band before.
                if (PatientAge >= 12.5 && PatientAge < 12.75)
                {
                    if (idparameter == 1)
                        return -0.016475362;
                    if (idparameter == 2)
                        return -0.019993309;
                    if (idparameter == 3)
                        return 0.024243716;
                }
                // Local low for parameter 3 at 0.024198390; the 12.5 and 13.0 bands both hold
                // larger values.
                if (PatientAge >= 12.75 && PatientAge < 13.0)
                {
                    if (idparameter == 1)
                        return -0.017857228;
                    if (idparameter == 2)
                        return -0.021810449;
                    if (idparameter == 3)
                        return 0.024198390;
                }
                // Parameter 3 turns upward here (0.024204644 against 0.024198390), while
                // parameters 1 and 2 keep falling.
                if (PatientAge >= 13.0 && PatientAge < 13.25)
                {
                    if (idparameter == 1)
                        return -0.019178381;
                    if (idparameter == 2)
                        return -0.023555217;
                    if (idparameter == 3)
                        return 0.024204644;
                }
                // An age of 13.3 lands here. Parameter 3 rises while parameters 1 and 2 fall.
                if (PatientAge >= 13.25 && PatientAge < 13.5)
                {
                    if (idparameter == 1)
                        return -0.020441668;
                    if (idparameter == 2)
                        return -0.025230925;
                    if (idparameter == 3)
                        return 0.024245236;
                }
                // An age of 13.6 lands here. The same split holds: parameters 1 and 2 down,
                // parameter 3 up.
                if (PatientAge >= 13.5 && PatientAge < 13.75)
                {
                    if (idparameter == 1)
                        return -0.021649754;
                    if (idparameter == 2)
                        return -0.026840657;
                    if (idparameter == 3)
                        return 0.024304884;
                }
                // An age of 13.8 lands here. Parameter 3 rises to 0.024370920.
                if (PatientAge >= 13.75 && PatientAge < 14.0)
                {
                    if (idparameter == 1)
                        return -0.022805096;
                    if (idparameter == 2)
                        return -0.028386900;
                    if (idparameter == 3)
                        return 0.024370920;
                }
                // An age of 14.1 lands here. Parameter 3 still rises and parameters 1 and 2 still
                // fall.
                if (PatientAge >= 14.0 && PatientAge < 14.25)
                {
                    if (idparameter == 1)
                        return -0.023909971;
                    if (idparameter == 2)
                        return -0.029871683;
                    if (idparameter == 3)
                        return 0.024432178;
                }
                // An age of 14.4 lands here. Parameter 3 is 0.024476893.
                if (PatientAge >= 14.25 && PatientAge < 14.5)
                {
                    if (idparameter == 1)
                        return -0.024966521;
                    if (idparameter == 2)
                        return -0.031296943;
                    if (idparameter == 3)
                        return 0.024476893;
                }
                // Local high for parameter 3, 0.024493244, which is above both the 14.25 and 14.75
                // bands.
                if (PatientAge >= 14.5 && PatientAge < 14.75)
                {
                    if (idparameter == 1)
                        return -0.025976769;
                    if (idparameter == 2)
                        return -0.032664538;
                    if (idparameter == 3)
                        return 0.024493244;
                }
                // Parameter 3 turns down again here, so all three parameters are below the 14.5
                // band's values.
                if (PatientAge >= 14.75 && PatientAge < 15.0)
                {
                    if (idparameter == 1)
                        return -0.026942623;
                    if (idparameter == 2)
                        return -0.033976250;
                    if (idparameter == 3)
                        return 0.024471153;
                }
                // An age of 15.1 lands here. All three parameters keep falling.
                if (PatientAge >= 15.0 && PatientAge < 15.25)
                {
                    if (idparameter == 1)
                        return -0.027865889;
                    if (idparameter == 2)
                        return -0.035233793;
                    if (idparameter == 3)
                        return 0.024401900;
                }
                // An age of 15.3 lands here. Parameter 1 reaches -0.028748273.
                if (PatientAge >= 15.25 && PatientAge < 15.5)
                {
                    if (idparameter == 1)
                        return -0.028748273;
                    if (idparameter == 2)
                        return -0.036438809;
                    if (idparameter == 3)
                        return 0.024278415;
                }
                // An age of 15.6 lands here. All three values are lower than before.
                if (PatientAge >= 15.5 && PatientAge < 15.75)
                {
                    if (idparameter == 1)
                        return -0.029591392;
                    if (idparameter == 2)
                        return -0.037592879;
                    if (idparameter == 3)
                        return 0.024095070;
                }
                // An age of 15.9 lands here. The downward trend continues for all three.
                if (PatientAge >= 15.75 && PatientAge < 16.0)
                {
                    if (idparameter == 1)
                        return -0.030396777;
                    if (idparameter == 2)
                        return -0.038697519;
                    if (idparameter == 3)
                        return 0.023847746;
                }
                // Exactly 16.0 matches here. Parameter 3 drops to 0.023533943.
                if (PatientAge >= 16.0 && PatientAge < 16.25)
                {
                    if (idparameter == 1)
                        return -0.031165881;
                    if (idparameter == 2)
                        return -0.039754188;
                    if (idparameter == 3)
                        return 0.023533943;
                }
                // An age of 16.4 lands here. All three parameters keep falling.
                if (PatientAge >= 16.25 && PatientAge < 16.5)
                {
                    if (idparameter == 1)
                        return -0.031900013;
                    if (idparameter == 2)
                        return -0.040764216;
                    if (idparameter == 3)
                        return 0.023152924;
                }
                // An age of 16.6 lands here. Parameter 2 is -0.041728537.
                if (PatientAge >= 16.5 && PatientAge < 16.75)
                {
                    if (idparameter == 1)
                        return -0.032600091;
                    if (idparameter == 2)
                        return -0.041728537;
                    if (idparameter == 3)
                        return 0.022705226;
                }
                // An age of 16.9 lands here. All three values are below the 16.5 band's.
                if (PatientAge >= 16.75 && PatientAge < 17.0)
                {
                    if (idparameter == 1)
                        return -0.033266908;
                    if (idparameter == 2)
                        return -0.042647968;
                    if (idparameter == 3)
                        return 0.022191606;
                }
                // An age of 17.1 lands here. Parameter 3 falls faster than before, to 0.021612804
                // from 0.022191606.
                if (PatientAge >= 17.0 && PatientAge < 17.25)
                {
                    if (idparameter == 1)
                        return -0.033901236;
                    if (idparameter == 2)
                        return -0.043523323;
                    if (idparameter == 3)
                        return 0.021612804;
                }
                // An age of 17.4 lands here. All three parameters keep falling.
                if (PatientAge >= 17.25 && PatientAge < 17.5)
                {
                    if (idparameter == 1)
                        return -0.034503827;
                    if (idparameter == 2)
                        return -0.044355407;
                    if (idparameter == 3)
                        return 0.020969752;
                }
                // An age of 17.6 lands here. Parameter 1 reaches -0.035075414.
                if (PatientAge >= 17.5 && PatientAge < 17.75)
                {
                    if (idparameter == 1)
                        return -0.035075414;
                    if (idparameter == 2)
                        return -0.045145017;
                    if (idparameter == 3)
                        return 0.020263937;
                }
                // An age of 17.8 lands here. All three values are lower again.
                if (PatientAge >= 17.75 && PatientAge < 18.0)
                {
                    if (idparameter == 1)
                        return -0.035616711;
                    if (idparameter == 2)
                        return -0.045892945;
                    if (idparameter == 3)
                        return 0.019497286;
                }
                // Exactly 18.0 matches here. Parameter 3 falls to 0.018671858.
                if (PatientAge >= 18.0 && PatientAge < 18.25)
                {
                    if (idparameter == 1)
                        return -0.036128414;
                    if (idparameter == 2)
                        return -0.046599967;
                    if (idparameter == 3)
                        return 0.018671858;
                }
                // An age of 18.3 lands here. All three parameters keep falling.
                if (PatientAge >= 18.25 && PatientAge < 18.5)
                {
                    if (idparameter == 1)
                        return -0.036611198;
                    if (idparameter == 2)
                        return -0.047266853;
                    if (idparameter == 3)
                        return 0.017789909;
                }
                // An age of 18.6 lands here. Parameter 2 is -0.047894360.
                if (PatientAge >= 18.5 && PatientAge < 18.75)
                {
                    if (idparameter == 1)
                        return -0.037065724;
                    if (idparameter == 2)
                        return -0.047894360;
                    if (idparameter == 3)
                        return 0.016854992;
                }
                // An age of 18.9 lands here. All three parameters keep falling.
                if (PatientAge >= 18.75 && PatientAge < 19.0)
                {
                    if (idparameter == 1)
                        return -0.037492632;
                    if (idparameter == 2)
                        return -0.048483234;
                    if (idparameter == 3)
                        return 0.015870864;
                }
                // An age of 19.1 lands here. Parameter 3 drops to 0.014840877.
                if (PatientAge >= 19.0 && PatientAge < 19.25)
                {
                    if (idparameter == 1)
                        return -0.037892547;
                    if (idparameter == 2)
                        return -0.049034207;
                    if (idparameter == 3)
                        return 0.014840877;
                }
                // An age of 19.4 lands here. All three values are below the 19.0 band's.
                if (PatientAge >= 19.25 && PatientAge < 19.5)
                {
                    if (idparameter == 1)
                        return -0.038266077;
                    if (idparameter == 2)
                        return -0.049548003;
                    if (idparameter == 3)
                        return 0.013768374;
                }
                // An age of 19.6 lands here. Parameter 1 is -0.038613779.
                if (PatientAge >= 19.5 && PatientAge < 19.75)
                {
                    if (idparameter == 1)
                        return -0.038613779;
                    if (idparameter == 2)
                        return -0.050025371;
                    if (idparameter == 3)
                        return 0.012657416;
                }
                // An age of 19.8 lands here. All three parameters keep falling.
                if (PatientAge >= 19.75 && PatientAge < 20.0)
                {
                    if (idparameter == 1)
                        return -0.038936125;
                    if (idparameter == 2)
                        return -0.050467148;
                    if (idparameter == 3)
                        return 0.011512017;
                }
                // Exactly 20.0 matches here. Parameter 3 is 0.010335984.
                if (PatientAge >= 20.0 && PatientAge < 20.25)
                {
                    if (idparameter == 1)
                        return -0.039233567;
                    if (idparameter == 2)
                        return -0.050874160;
                    if (idparameter == 3)
                        return 0.010335984;
                }
                // An age of 20.3 lands here. All three parameters keep falling.
                if (PatientAge >= 20.25 && PatientAge < 20.5)
                {
                    if (idparameter == 1)
                        return -0.039506551;
                    if (idparameter == 2)
                        return -0.051247210;
                    if (idparameter == 3)
                        return 0.009133020;
                }
                // An age of 20.6 lands here. Parameter 2 is -0.051587076.
                if (PatientAge >= 20.5 && PatientAge < 20.75)
                {
                    if (idparameter == 1)
                        return -0.039755517;
                    if (idparameter == 2)
                        return -0.051587076;
                    if (idparameter == 3)
                        return 0.007906602;
                }
                // An age of 20.9 lands here. Parameter 1 falls only a little, to -0.039980894 from
                // -0.039755517.
                if (PatientAge >= 20.75 && PatientAge < 21.0)
                {
                    if (idparameter == 1)
                        return -0.039980894;
                    if (idparameter == 2)
                        return -0.051894517;
                    if (idparameter == 3)
                        return 0.006660033;
                }
                // An age of 21.1 lands here. All three parameters keep falling.
                if (PatientAge >= 21.0 && PatientAge < 21.25)
                {
                    if (idparameter == 1)
                        return -0.040183109;
                    if (idparameter == 2)
                        return -0.052170268;
                    if (idparameter == 3)
                        return 0.005396413;
                }
                // An age of 21.4 lands here. Parameter 3 is 0.004118707.
                if (PatientAge >= 21.25 && PatientAge < 21.5)
                {
                    if (idparameter == 1)
                        return -0.040362578;
                    if (idparameter == 2)
                        return -0.052415044;
                    if (idparameter == 3)
                        return 0.004118707;
                }
                // An age of 21.6 lands here. All three values are lower than before.
                if (PatientAge >= 21.5 && PatientAge < 21.75)
                {
                    if (idparameter == 1)
                        return -0.040519711;
                    if (idparameter == 2)
                        return -0.052629541;
                    if (idparameter == 3)
                        return 0.002829720;
                }
                // An age of 21.9 lands here. Parameter 3 is down to 0.001531999.
                if (PatientAge >= 21.75 && PatientAge < 22.0)
                {
                    if (idparameter == 1)
                        return -0.040654911;
                    if (idparameter == 2)
                        return -0.052814434;
                    if (idparameter == 3)
                        return 0.001531999;
                }
                // Last gender 0 band with a positive parameter 3 in this stretch (0.000227949);
                // the next band's value is negative.
                if (PatientAge >= 22.0 && PatientAge < 22.25)
                {
                    if (idparameter == 1)
                        return -0.040768573;
                    if (idparameter == 2)
                        return -0.052970381;
                    if (idparameter == 3)
                        return 0.000227949;
                }
                // First negative parameter 3 for gender 0 (-0.001079990). Parameters 1 and 2 keep
                // falling too.
                if (PatientAge >= 22.25 && PatientAge < 22.5)
                {
                    if (idparameter == 1)
                        return -0.040861085;
                    if (idparameter == 2)
                        return -0.053098019;
                    if (idparameter == 3)
                        return -0.001079990;
                }
                // An age of 22.6 lands here. All three parameters keep falling.
                if (PatientAge >= 22.5 && PatientAge < 22.75)
                {
                    if (idparameter == 1)
                        return -0.040932828;
                    if (idparameter == 2)
                        return -0.053197970;
                    if (idparameter == 3)
                        return -0.002389467;
                }
                // An age of 22.9 lands here. Parameter 1 falls only slightly, to -0.040984176.
                if (PatientAge >= 22.75 && PatientAge < 23.0)
                {
                    if (idparameter == 1)
                        return -0.040984176;
                    if (idparameter == 2)
                        return -0.053270838;
                    if (idparameter == 3)
                        return -0.003698250;
                }
                // An age of 23.1 lands here. All three values still fall.
                if (PatientAge >= 23.0 && PatientAge < 23.25)
                {
                    if (idparameter == 1)
                        return -0.041015495;
                    if (idparameter == 2)
                        return -0.053317212;
                    if (idparameter == 3)
                        return -0.005004279;
                }
                // Low point of parameters 1 and 2 for gender 0: -0.041027168 and -0.053337687 are
                // below both neighbouring bands.
                if (PatientAge >= 23.25 && PatientAge < 23.5)
                {
                    if (idparameter == 1)
                        return -0.041027168;
                    if (idparameter == 2)
                        return -0.053337687;
                    if (idparameter == 3)
                        return -0.006305684;
                }
                // Parameters 1 and 2 turn upward here, while parameter 3 keeps falling to
                // -0.007600732.
                if (PatientAge >= 23.5 && PatientAge < 23.75)
                {
                    if (idparameter == 1)
                        return -0.041019700;
                    if (idparameter == 2)
                        return -0.053333290;
                    if (idparameter == 3)
                        return -0.007600732;
                }
                // An age of 23.9 lands here. Parameters 1 and 2 rise and parameter 3 falls.
                if (PatientAge >= 23.75 && PatientAge < 24.0)
                {
                    if (idparameter == 1)
                        return -0.040993626;
                    if (idparameter == 2)
                        return -0.053303868;
                    if (idparameter == 3)
                        return -0.008887798;
                }
                // Exactly 24.0 matches here. The same split holds between the parameters.
                if (PatientAge >= 24.0 && PatientAge < 24.25)
                {
                    if (idparameter == 1)
                        return -0.040949460;
                    if (idparameter == 2)
                        return -0.053251042;
                    if (idparameter == 3)
                        return -0.010165307;
                }
                // An age of 24.3 lands here. Parameter 3 falls to -0.011431734.
                if (PatientAge >= 24.25 && PatientAge < 24.5)
                {
                    if (idparameter == 1)
                        return -0.040887701;
                    if (idparameter == 2)
                        return -0.053175207;
                    if (idparameter == 3)
                        return -0.011431734;
                }
                // An age of 24.6 lands here. Parameters 1 and 2 rise and parameter 3 falls.
                if (PatientAge >= 24.5 && PatientAge < 24.75)
                {
                    if (idparameter == 1)
                        return -0.040808829;
                    if (idparameter == 2)
                        return -0.053077033;
                    if (idparameter == 3)
                        return -0.012685512;
                }
                // An age of 24.8 lands here. Parameter 1 is -0.040713307, above the band before.
                if (PatientAge >= 24.75 && PatientAge < 25.0)
                {
                    if (idparameter == 1)
                        return -0.040713307;
                    if (idparameter == 2)
                        return -0.052957165;
                    if (idparameter == 3)
                        return -0.013925127;
                }
                // An age of 25.1 lands here. Parameter 3 keeps falling.
                if (PatientAge >= 25.0 && PatientAge < 25.25)
                {
                    if (idparameter == 1)
                        return -0.040601584;
                    if (idparameter == 2)
                        return -0.052816226;
                    if (idparameter == 3)
                        return -0.015149170;
                }
                // An age of 25.4 lands here. Parameters 1 and 2 go up and parameter 3 goes down.
                if (PatientAge >= 25.25 && PatientAge < 25.5)
                {
                    if (idparameter == 1)
                        return -0.040474093;
                    if (idparameter == 2)
                        return -0.052654818;
                    if (idparameter == 3)
                        return -0.016356260;
                }
                // An age of 25.6 lands here. Parameter 2 is -0.052473519.
                if (PatientAge >= 25.5 && PatientAge < 25.75)
                {
                    if (idparameter == 1)
                        return -0.040331253;
                    if (idparameter == 2)
                        return -0.052473519;
                    if (idparameter == 3)
                        return -0.017544681;
                }
                // An age of 25.9 lands here. The same split continues.
                if (PatientAge >= 25.75 && PatientAge < 26.0)
                {
                    if (idparameter == 1)
                        return -0.040173469;
                    if (idparameter == 2)
                        return -0.052272891;
                    if (idparameter == 3)
                        return -0.018712685;
                }
                // Exactly 26.0 matches here. Parameter 3 falls to -0.019858591.
                if (PatientAge >= 26.0 && PatientAge < 26.25)
                {
                    if (idparameter == 1)
                        return -0.040001133;
                    if (idparameter == 2)
                        return -0.052053473;
                    if (idparameter == 3)
                        return -0.019858591;
                }
                // An age of 26.4 lands here. Parameters 1 and 2 rise.
                if (PatientAge >= 26.25 && PatientAge < 26.5)
                {
                    if (idparameter == 1)
                        return -0.039814624;
                    if (idparameter == 2)
                        return -0.051815788;
                    if (idparameter == 3)
                        return -0.020980785;
                }
                // An age of 26.6 lands here. Parameter 3 is -0.022077715.
                if (PatientAge >= 26.5 && PatientAge < 26.75)
                {
                    if (idparameter == 1)
                        return -0.039614309;
                    if (idparameter == 2)
                        return -0.051560341;
                    if (idparameter == 3)
                        return -0.022077715;
                }
                // An age of 26.8 lands here. Parameters 1 and 2 go up and parameter 3 goes down.
                if (PatientAge >= 26.75 && PatientAge < 27.0)
                {
                    if (idparameter == 1)
                        return -0.039400543;
                    if (idparameter == 2)
                        return -0.051287620;
                    if (idparameter == 3)
                        return -0.023147909;
                }
                // An age of 27.1 lands here. Parameter 1 is -0.039173670.
                if (PatientAge >= 27.0 && PatientAge < 27.25)
                {
                    if (idparameter == 1)
                        return -0.039173670;
                    if (idparameter == 2)
                        return -0.050998097;
                    if (idparameter == 3)
                        return -0.024189964;
                }
                // An age of 27.3 lands here. The same split holds.
                if (PatientAge >= 27.25 && PatientAge < 27.5)
                {
                    if (idparameter == 1)
                        return -0.038934023;
                    if (idparameter == 2)
                        return -0.050692227;
                    if (idparameter == 3)
                        return -0.025202541;
                }
                // An age of 27.6 lands here. Parameter 3 is -0.026184314.
                if (PatientAge >= 27.5 && PatientAge < 27.75)
                {
                    if (idparameter == 1)
                        return -0.038681925;
                    if (idparameter == 2)
                        return -0.050370453;
                    if (idparameter == 3)
                        return -0.026184314;
                }
                // An age of 27.9 lands here. Parameters 1 and 2 rise.
                if (PatientAge >= 27.75 && PatientAge < 28.0)
                {
                    if (idparameter == 1)
                        return -0.038417691;
                    if (idparameter == 2)
                        return -0.050033201;
                    if (idparameter == 3)
                        return -0.027133962;
                }
                // Exactly 28.0 matches here. Parameter 2 is -0.049680914.
                if (PatientAge >= 28.0 && PatientAge < 28.25)
                {
                    if (idparameter == 1)
                        return -0.038141656;
                    if (idparameter == 2)
                        return -0.049680914;
                    if (idparameter == 3)
                        return -0.028050214;
                }
                // An age of 28.3 lands here. Parameter 3 keeps falling.
                if (PatientAge >= 28.25 && PatientAge < 28.5)
                {
                    if (idparameter == 1)
                        return -0.037854170;
                    if (idparameter == 2)
                        return -0.049314038;
                    if (idparameter == 3)
                        return -0.028931923;
                }
                // An age of 28.6 lands here. Parameters 1 and 2 go up and parameter 3 goes down.
                if (PatientAge >= 28.5 && PatientAge < 28.75)
                {
                    if (idparameter == 1)
                        return -0.037555575;
                    if (idparameter == 2)
                        return -0.048933008;
                    if (idparameter == 3)
                        return -0.029778186;
                }
                // An age of 28.9 lands here. Parameter 3 is -0.030588207.
                if (PatientAge >= 28.75 && PatientAge < 29.0)
                {
                    if (idparameter == 1)
                        return -0.037246198;
                    if (idparameter == 2)
                        return -0.048538243;
                    if (idparameter == 3)
                        return -0.030588207;
                }
                // An age of 29.1 lands here. Parameters 1 and 2 rise.
                if (PatientAge >= 29.0 && PatientAge < 29.25)
                {
                    if (idparameter == 1)
                        return -0.036926358;
                    if (idparameter == 2)
                        return -0.048130148;
                    if (idparameter == 3)
                        return -0.031361205;
                }
                // An age of 29.4 lands here. Parameter 3 is -0.032096402.
                if (PatientAge >= 29.25 && PatientAge < 29.5)
                {
                    if (idparameter == 1)
                        return -0.036596361;
                    if (idparameter == 2)
                        return -0.047709114;
                    if (idparameter == 3)
                        return -0.032096402;
                }
                // An age of 29.6 lands here. The same split continues.
                if (PatientAge >= 29.5 && PatientAge < 29.75)
                {
                    if (idparameter == 1)
                        return -0.036256505;
                    if (idparameter == 2)
                        return -0.047275520;
                    if (idparameter == 3)
                        return -0.032793049;
                }
                // An age of 29.8 lands here. Parameter 1 is -0.035907077.
                if (PatientAge >= 29.75 && PatientAge < 30.0)
                {
                    if (idparameter == 1)
                        return -0.035907077;
                    if (idparameter == 2)
                        return -0.046829733;
                    if (idparameter == 3)
                        return -0.033450455;
                }
                // Exactly 30.0 matches here. Parameter 3 falls to -0.034067995.
                if (PatientAge >= 30.0 && PatientAge < 30.25)
                {
                    if (idparameter == 1)
                        return -0.035548354;
                    if (idparameter == 2)
                        return -0.046372107;
                    if (idparameter == 3)
                        return -0.034067995;
                }
                // An age of 30.3 lands here. Parameters 1 and 2 go up and parameter 3 goes down.
                if (PatientAge >= 30.25 && PatientAge < 30.5)
                {
                    if (idparameter == 1)
                        return -0.035180607;
                    if (idparameter == 2)
                        return -0.045902984;
                    if (idparameter == 3)
                        return -0.034645147;
                }
                // An age of 30.6 lands here. Parameter 3 is -0.035181631.
                if (PatientAge >= 30.5 && PatientAge < 30.75)
                {
                    if (idparameter == 1)
                        return -0.034804094;
                    if (idparameter == 2)
                        return -0.045422697;
                    if (idparameter == 3)
                        return -0.035181631;
                }
                // An age of 30.9 lands here. The same split holds.
                if (PatientAge >= 30.75 && PatientAge < 31.0)
                {
                    if (idparameter == 1)
                        return -0.034419069;
                    if (idparameter == 2)
                        return -0.044931568;
                    if (idparameter == 3)
                        return -0.035677253;
                }
                // An age of 31.1 lands here. The fall in parameter 3 slows; it is -0.036131842.
                if (PatientAge >= 31.0 && PatientAge < 31.25)
                {
                    if (idparameter == 1)
                        return -0.034025774;
                    if (idparameter == 2)
                        return -0.044429906;
                    if (idparameter == 3)
                        return -0.036131842;
                }
                // An age of 31.4 lands here. Parameters 1 and 2 rise.
                if (PatientAge >= 31.25 && PatientAge < 31.5)
                {
                    if (idparameter == 1)
                        return -0.033624447;
                    if (idparameter == 2)
                        return -0.043918014;
                    if (idparameter == 3)
                        return -0.036545282;
                }
                // An age of 31.6 lands here. Parameter 3 is -0.036917567.
                if (PatientAge >= 31.5 && PatientAge < 31.75)
                {
                    if (idparameter == 1)
                        return -0.033215317;
                    if (idparameter == 2)
                        return -0.043396184;
                    if (idparameter == 3)
                        return -0.036917567;
                }
                // An age of 31.8 lands here. The same split continues.
                if (PatientAge >= 31.75 && PatientAge < 32.0)
                {
                    if (idparameter == 1)
                        return -0.032798605;
                    if (idparameter == 2)
                        return -0.042864698;
                    if (idparameter == 3)
                        return -0.037248713;
                }
                // Exactly 32.0 matches here. Parameter 3 is -0.037538767.
                if (PatientAge >= 32.0 && PatientAge < 32.25)
                {
                    if (idparameter == 1)
                        return -0.032374526;
                    if (idparameter == 2)
                        return -0.042323830;
                    if (idparameter == 3)
                        return -0.037538767;
                }
                // An age of 32.3 lands here. Parameters 1 and 2 go up and parameter 3 goes down.
                if (PatientAge >= 32.25 && PatientAge < 32.5)
                {
                    if (idparameter == 1)
                        return -0.031943290;
                    if (idparameter == 2)
                        return -0.041773847;
                    if (idparameter == 3)
                        return -0.037787807;
                }
                // An age of 32.6 lands here. Parameter 3 is -0.037996034.
                if (PatientAge >= 32.5 && PatientAge < 32.75)
                {
                    if (idparameter == 1)
                        return -0.031505096;
                    if (idparameter == 2)
                        return -0.041215005;
                    if (idparameter == 3)
                        return -0.037996034;
                }
                // An age of 32.9 lands here. The same split holds.
                if (PatientAge >= 32.75 && PatientAge < 33.0)
                {
                    if (idparameter == 1)
                        return -0.031060143;
                    if (idparameter == 2)
                        return -0.040647554;
                    if (idparameter == 3)
                        return -0.038163668;
                }
                // An age of 33.1 lands here. Parameter 3 is -0.038290925.
                if (PatientAge >= 33.0 && PatientAge < 33.25)
                {
                    if (idparameter == 1)
                        return -0.030608619;
                    if (idparameter == 2)
                        return -0.040071737;
                    if (idparameter == 3)
                        return -0.038290925;
                }
                // An age of 33.4 lands here. Parameter 3 falls only slightly, to -0.038377998.
                if (PatientAge >= 33.25 && PatientAge < 33.5)
                {
                    if (idparameter == 1)
                        return -0.030150710;
                    if (idparameter == 2)
                        return -0.039487789;
                    if (idparameter == 3)
                        return -0.038377998;
                }
                // An age of 33.6 lands here. Parameter 3 is -0.038425025.
                if (PatientAge >= 33.5 && PatientAge < 33.75)
                {
                    if (idparameter == 1)
                        return -0.029686611;
                    if (idparameter == 2)
                        return -0.038895943;
                    if (idparameter == 3)
                        return -0.038425025;
                }
                // Low point of parameter 3 for gender 0: -0.038432125 is below both the 33.5 and
                // the 34.0 bands.
                if (PatientAge >= 33.75 && PatientAge < 34.0)
                {
                    if (idparameter == 1)
                        return -0.029216521;
                    if (idparameter == 2)
                        return -0.038296430;
                    if (idparameter == 3)
                        return -0.038432125;
                }
                // From here all three parameters rise: parameter 3 turns up to -0.038399416 and
                // parameters 1 and 2 keep climbing.
                if (PatientAge >= 34.0 && PatientAge < 34.25)
                {
                    if (idparameter == 1)
                        return -0.028740637;
                    if (idparameter == 2)
                        return -0.037689471;
                    if (idparameter == 3)
                        return -0.038399416;
                }
                // An age of 34.4 lands here. Parameter 1 is -0.028259148, above the band before.
                if (PatientAge >= 34.25 && PatientAge < 34.5)
                {
                    if (idparameter == 1)
                        return -0.028259148;
                    if (idparameter == 2)
                        return -0.037075285;
                    if (idparameter == 3)
                        return -0.038327004;
                }
                // An age of 34.6 lands here. Parameter 3 is -0.038214999.
                if (PatientAge >= 34.5 && PatientAge < 34.75)
                {
                    if (idparameter == 1)
                        return -0.027772237;
                    if (idparameter == 2)
                        return -0.036454081;
                    if (idparameter == 3)
                        return -0.038214999;
                }
                // An age of 34.9 lands here. Parameter 2 is -0.035826064.
                if (PatientAge >= 34.75 && PatientAge < 35.0)
                {
                    if (idparameter == 1)
                        return -0.027280082;
                    if (idparameter == 2)
                        return -0.035826064;
                    if (idparameter == 3)
                        return -0.038063486;
                }
                // Exactly 35.0 matches here, because 35.0 < 35.0 fails in the band before. All
                // three values rise.
                if (PatientAge >= 35.0 && PatientAge < 35.25)
                {
                    if (idparameter == 1)
                        return -0.026782855;
                    if (idparameter == 2)
                        return -0.035191432;
                    if (idparameter == 3)
                        return -0.037872532;
                }
                // An age of 35.3 lands here. Parameter 1 is -0.026280722.
                if (PatientAge >= 35.25 && PatientAge < 35.5)
                {
                    if (idparameter == 1)
                        return -0.026280722;
                    if (idparameter == 2)
                        return -0.034550377;
                    if (idparameter == 3)
                        return -0.037642211;
                }
                // An age of 35.6 lands here. Parameter 3 is -0.037372631.
                if (PatientAge >= 35.5 && PatientAge < 35.75)
                {
                    if (idparameter == 1)
                        return -0.025773845;
                    if (idparameter == 2)
                        return -0.033903086;
                    if (idparameter == 3)
                        return -0.037372631;
                }
                // An age of 35.9 lands here. Parameter 2 is -0.033249739.
                if (PatientAge >= 35.75 && PatientAge < 36.0)
                {
                    if (idparameter == 1)
                        return -0.025262381;
                    if (idparameter == 2)
                        return -0.033249739;
                    if (idparameter == 3)
                        return -0.037063915;
                }
                // Exactly 36.0 matches here. All three values are above the 35.75 band's.
                if (PatientAge >= 36.0 && PatientAge < 36.25)
                {
                    if (idparameter == 1)
                        return -0.024746482;
                    if (idparameter == 2)
                        return -0.032590514;
                    if (idparameter == 3)
                        return -0.036716206;
                }
                // An age of 36.3 lands here. Parameter 1 is -0.024226296.
                if (PatientAge >= 36.25 && PatientAge < 36.5)
                {
                    if (idparameter == 1)
                        return -0.024226296;
                    if (idparameter == 2)
                        return -0.031925581;
                    if (idparameter == 3)
                        return -0.036329688;
                }
                // An age of 36.6 lands here. Parameter 3 is -0.035904622.
                if (PatientAge >= 36.5 && PatientAge < 36.75)
                {
                    if (idparameter == 1)
                        return -0.023701965;
                    if (idparameter == 2)
                        return -0.031255106;
                    if (idparameter == 3)
                        return -0.035904622;
                }
                // An age of 36.9 lands here. Parameter 2 is -0.030579251.
                if (PatientAge >= 36.75 && PatientAge < 37.0)
                {
                    if (idparameter == 1)
                        return -0.023173628;
                    if (idparameter == 2)
                        return -0.030579251;
                    if (idparameter == 3)
                        return -0.035441292;
                }
                // Exactly 37.0 matches here. All three parameters keep rising.
                if (PatientAge >= 37.0 && PatientAge < 37.25)
                {
                    if (idparameter == 1)
                        return -0.022641419;
                    if (idparameter == 2)
                        return -0.029898173;
                    if (idparameter == 3)
                        return -0.034939952;
                }
                // An age of 37.3 lands here. Parameter 1 is -0.022105471.
                if (PatientAge >= 37.25 && PatientAge < 37.5)
                {
                    if (idparameter == 1)
                        return -0.022105471;
                    if (idparameter == 2)
                        return -0.029212023;
                    if (idparameter == 3)
                        return -0.034400872;
                }
                // An age of 37.6 lands here. Parameter 3 is -0.033824379.
                if (PatientAge >= 37.5 && PatientAge < 37.75)
                {
                    if (idparameter == 1)
                        return -0.021565908;
                    if (idparameter == 2)
                        return -0.028520951;
                    if (idparameter == 3)
                        return -0.033824379;
                }
                // An age of 37.9 lands here. Parameter 2 is -0.027825101.
                if (PatientAge >= 37.75 && PatientAge < 38.0)
                {
                    if (idparameter == 1)
                        return -0.021022854;
                    if (idparameter == 2)
                        return -0.027825101;
                    if (idparameter == 3)
                        return -0.033210809;
                }
                // Exactly 38.0 matches here. All three values are higher than before.
                if (PatientAge >= 38.0 && PatientAge < 38.25)
                {
                    if (idparameter == 1)
                        return -0.020476429;
                    if (idparameter == 2)
                        return -0.027124612;
                    if (idparameter == 3)
                        return -0.032560508;
                }
                // An age of 38.3 lands here. Parameter 1 is -0.019926748.
                if (PatientAge >= 38.25 && PatientAge < 38.5)
                {
                    if (idparameter == 1)
                        return -0.019926748;
                    if (idparameter == 2)
                        return -0.026419620;
                    if (idparameter == 3)
                        return -0.031873847;
                }
                // An age of 38.6 lands here. Parameter 3 is -0.031151208.
                if (PatientAge >= 38.5 && PatientAge < 38.75)
                {
                    if (idparameter == 1)
                        return -0.019373924;
                    if (idparameter == 2)
                        return -0.025710259;
                    if (idparameter == 3)
                        return -0.031151208;
                }
                // An age of 38.9 lands here. Parameter 2 is -0.024996657.
                if (PatientAge >= 38.75 && PatientAge < 39.0)
                {
                    if (idparameter == 1)
                        return -0.018818067;
                    if (idparameter == 2)
                        return -0.024996657;
                    if (idparameter == 3)
                        return -0.030392952;
                }
                // Exactly 39.0 matches here. All three parameters keep rising.
                if (PatientAge >= 39.0 && PatientAge < 39.25)
                {
                    if (idparameter == 1)
                        return -0.018259282;
                    if (idparameter == 2)
                        return -0.024278940;
                    if (idparameter == 3)
                        return -0.029599422;
                }
                // An age of 39.3 lands here. Parameter 1 is -0.017697672.
                if (PatientAge >= 39.25 && PatientAge < 39.5)
                {
                    if (idparameter == 1)
                        return -0.017697672;
                    if (idparameter == 2)
                        return -0.023557229;
                    if (idparameter == 3)
                        return -0.028770970;
                }
                // An age of 39.6 lands here. Parameter 3 is -0.027908004.
                if (PatientAge >= 39.5 && PatientAge < 39.75)
                {
                    if (idparameter == 1)
                        return -0.017133338;
                    if (idparameter == 2)
                        return -0.022831643;
                    if (idparameter == 3)
                        return -0.027908004;
                }
                // An age of 39.9 lands here. Parameter 2 is -0.022102298.
                if (PatientAge >= 39.75 && PatientAge < 40.0)
                {
                    if (idparameter == 1)
                        return -0.016566378;
                    if (idparameter == 2)
                        return -0.022102298;
                    if (idparameter == 3)
                        return -0.027010938;
                }
                // Exactly 40.0 matches here. An age of 39.9999 still falls in the band before, so
                // computed ages near a boundary depend on rounding.
                if (PatientAge >= 40.0 && PatientAge < 40.25)
                {
                    if (idparameter == 1)
                        return -0.015996891;
                    if (idparameter == 2)
                        return -0.021369316;
                    if (idparameter == 3)
                        return -0.026080176;
                }
                // An age of 40.3 lands here. Parameter 1 is -0.015424992.
                if (PatientAge >= 40.25 && PatientAge < 40.5)
                {
                    if (idparameter == 1)
                        return -0.015424992;
                    if (idparameter == 2)
                        return -0.020632840;
                    if (idparameter == 3)
                        return -0.025116118;
                }
                // An age of 40.6 lands here. Parameter 3 is -0.024119172.
                if (PatientAge >= 40.5 && PatientAge < 40.75)
                {
                    if (idparameter == 1)
                        return -0.014850794;
                    if (idparameter == 2)
                        return -0.019893012;
                    if (idparameter == 3)
                        return -0.024119172;
                }
                // An age of 40.9 lands here. Parameter 2 is -0.019149970.
                if (PatientAge >= 40.75 && PatientAge < 41.0)
                {
                    if (idparameter == 1)
                        return -0.014274406;
                    if (idparameter == 2)
                        return -0.019149970;
                    if (idparameter == 3)
                        return -0.023089744;
                }
                // Exactly 41.0 matches here. All three parameters keep rising.
                if (PatientAge >= 41.0 && PatientAge < 41.25)
                {
                    if (idparameter == 1)
                        return -0.013695933;
                    if (idparameter == 2)
                        return -0.018403848;
                    if (idparameter == 3)
                        return -0.022028226;
                }
                // An age of 41.3 lands here. Parameter 1 is -0.013115479.
                if (PatientAge >= 41.25 && PatientAge < 41.5)
                {
                    if (idparameter == 1)
                        return -0.013115479;
                    if (idparameter == 2)
                        return -0.017654776;
                    if (idparameter == 3)
                        return -0.020935001;
                }
                // An age of 41.6 lands here. Parameter 3 is -0.019810437.
                if (PatientAge >= 41.5 && PatientAge < 41.75)
                {
                    if (idparameter == 1)
                        return -0.012533143;
                    if (idparameter == 2)
                        return -0.016902881;
                    if (idparameter == 3)
                        return -0.019810437;
                }
                // An age of 41.9 lands here. Parameter 2 is -0.016148285.
                if (PatientAge >= 41.75 && PatientAge < 42.0)
                {
                    if (idparameter == 1)
                        return -0.011949023;
                    if (idparameter == 2)
                        return -0.016148285;
                    if (idparameter == 3)
                        return -0.018654887;
                }
                // Exactly 42.0 matches here. All three values are higher than before.
                if (PatientAge >= 42.0 && PatientAge < 42.25)
                {
                    if (idparameter == 1)
                        return -0.011363211;
                    if (idparameter == 2)
                        return -0.015391107;
                    if (idparameter == 3)
                        return -0.017468703;
                }
                // An age of 42.3 lands here. Parameter 1 is -0.010775799.
                if (PatientAge >= 42.25 && PatientAge < 42.5)
                {
                    if (idparameter == 1)
                        return -0.010775799;
                    if (idparameter == 2)
                        return -0.014631464;
                    if (idparameter == 3)
                        return -0.016252268;
                }
                // An age of 42.6 lands here. Parameter 3 is -0.015006035.
                if (PatientAge >= 42.5 && PatientAge < 42.75)
                {
                    if (idparameter == 1)
                        return -0.010186877;
                    if (idparameter == 2)
                        return -0.013869468;
                    if (idparameter == 3)
                        return -0.015006035;
                }
                // An age of 42.9 lands here. Parameter 2 is -0.013105228.
                if (PatientAge >= 42.75 && PatientAge < 43.0)
                {
                    if (idparameter == 1)
                        return -0.009596528;
                    if (idparameter == 2)
                        return -0.013105228;
                    if (idparameter == 3)
                        return -0.013730463;
                }
                // Exactly 43.0 matches here. All three parameters keep rising.
                if (PatientAge >= 43.0 && PatientAge < 43.25)
                {
                    if (idparameter == 1)
                        return -0.009004838;
                    if (idparameter == 2)
                        return -0.012338500;
                    if (idparameter == 3)
                        return -0.012426010;
                }
                // An age of 43.3 lands here. Parameter 1 is -0.008411887.
                if (PatientAge >= 43.25 && PatientAge < 43.5)
                {
                    if (idparameter == 1)
                        return -0.008411887;
                    if (idparameter == 2)
                        return -0.011570438;
                    if (idparameter == 3)
                        return -0.011093151;
                }
                // An age of 43.6 lands here. Parameter 3 is -0.009732389.
                if (PatientAge >= 43.5 && PatientAge < 43.75)
                {
                    if (idparameter == 1)
                        return -0.007817752;
                    if (idparameter == 2)
                        return -0.010800091;
                    if (idparameter == 3)
                        return -0.009732389;
                }
                // An age of 43.9 lands here. Parameter 2 is -0.010027908.
                if (PatientAge >= 43.75 && PatientAge < 44.0)
                {
                    if (idparameter == 1)
                        return -0.007222512;
                    if (idparameter == 2)
                        return -0.010027908;
                    if (idparameter == 3)
                        return -0.008344222;
                }
                // Exactly 44.0 matches here. All three values are higher than before.
                if (PatientAge >= 44.0 && PatientAge < 44.25)
                {
                    if (idparameter == 1)
                        return -0.006626239;
                    if (idparameter == 2)
                        return -0.009253983;
                    if (idparameter == 3)
                        return -0.006929132;
                }
                // An age of 44.3 lands here. Parameter 1 is -0.006029005.
                if (PatientAge >= 44.25 && PatientAge < 44.5)
                {
                    if (idparameter == 1)
                        return -0.006029005;
                    if (idparameter == 2)
                        return -0.008478407;
                    if (idparameter == 3)
                        return -0.005487604;
                }
                // An age of 44.6 lands here. Parameter 3 is -0.004020150.
                if (PatientAge >= 44.5 && PatientAge < 44.75)
                {
                    if (idparameter == 1)
                        return -0.005430881;
                    if (idparameter == 2)
                        return -0.007701271;
                    if (idparameter == 3)
                        return -0.004020150;
                }
                // An age of 44.9 lands here. Parameter 2 is -0.006922662.
                if (PatientAge >= 44.75 && PatientAge < 45.0)
                {
                    if (idparameter == 1)
                        return -0.004831934;
                    if (idparameter == 2)
                        return -0.006922662;
                    if (idparameter == 3)
                        return -0.002527274;
                }
                // Last gender 0 band with a negative parameter 3 in this stretch (-0.001009467);
                // the next band's value is positive.
                if (PatientAge >= 45.0 && PatientAge < 45.25)
                {
                    if (idparameter == 1)
                        return -0.004232229;
                    if (idparameter == 2)
                        return -0.006142663;
                    if (idparameter == 3)
                        return -0.001009467;
                }
                // Parameter 3 is positive again here (0.000532769), while parameters 1 and 2 are
                // still negative.
                if (PatientAge >= 45.25 && PatientAge < 45.5)
                {
                    if (idparameter == 1)
                        return -0.003631832;
                    if (idparameter == 2)
                        return -0.005361358;
                    if (idparameter == 3)
                        return 0.000532769;
                }
                // An age of 45.6 lands here. Parameter 3 is 0.002098882 and all three values still
                // rise.
                if (PatientAge >= 45.5 && PatientAge < 45.75)
                {
                    if (idparameter == 1)
                        return -0.003030803;
                    if (idparameter == 2)
                        return -0.004578825;
                    if (idparameter == 3)
                        return 0.002098882;
                }
                // An age of 45.9 lands here. Parameter 1 is -0.002429203.
                if (PatientAge >= 45.75 && PatientAge < 46.0)
                {
                    if (idparameter == 1)
                        return -0.002429203;
                    if (idparameter == 2)
                        return -0.003795143;
                    if (idparameter == 3)
                        return 0.003688313;
                }
                // Exactly 46.0 matches here. All three parameters keep rising.
                if (PatientAge >= 46.0 && PatientAge < 46.25)
                {
                    if (idparameter == 1)
                        return -0.001827090;
                    if (idparameter == 2)
                        return -0.003010387;
                    if (idparameter == 3)
                        return 0.005300503;
                }
                // An age of 46.3 lands here. Parameter 3 is 0.006934894.
                if (PatientAge >= 46.25 && PatientAge < 46.5)
                {
                    if (idparameter == 1)
                        return -0.001224522;
                    if (idparameter == 2)
                        return -0.002224631;
                    if (idparameter == 3)
                        return 0.006934894;
                }
                // An age of 46.6 lands here. Parameter 1 is -0.000621554.
                if (PatientAge >= 46.5 && PatientAge < 46.75)
                {
                    if (idparameter == 1)
                        return -0.000621554;
                    if (idparameter == 2)
                        return -0.001437946;
                    if (idparameter == 3)
                        return 0.008590905;
                }
                // Last band with a negative parameter 1 for gender 0: -0.000018200. Parameter 2 is
                // also still negative.
                if (PatientAge >= 46.75 && PatientAge < 47.0)
                {
                    if (idparameter == 1)
                        return -0.000018200;
                    if (idparameter == 2)
                        return -0.000650401;
                    if (idparameter == 3)
                        return 0.010267956;
                }
                // Parameters 1 and 2 are both positive from this band on (0.000585371 and
                // 0.000137935).
                if (PatientAge >= 47.0 && PatientAge < 47.25)
                {
                    if (idparameter == 1)
                        return 0.000585371;
                    if (idparameter == 2)
                        return 0.000137935;
                    if (idparameter == 3)
                        return 0.011965483;
                }
                // An age of 47.3 lands here. Parameter 1 (0.001189225) is still above parameter 2
                // (0.000926998).
                if (PatientAge >= 47.25 && PatientAge < 47.5)
                {
                    if (idparameter == 1)
                        return 0.001189225;
                    if (idparameter == 2)
                        return 0.000926998;
                    if (idparameter == 3)
                        return 0.013682929;
                }
                // An age of 47.6 lands here. Parameter 2 (0.001716724) is still just below
                // parameter 1 (0.001793275).
                if (PatientAge >= 47.5 && PatientAge < 47.75)
                {
                    if (idparameter == 1)
                        return 0.001793275;
                    if (idparameter == 2)
                        return 0.001716724;
                    if (idparameter == 3)
                        return 0.015419752;
                }
                // From this band parameter 2 (0.002507049) is above parameter 1 (0.002397471), the
                // reverse of the 47.5 band.
                if (PatientAge >= 47.75 && PatientAge < 48.0)
                {
                    if (idparameter == 1)
                        return 0.002397471;
                    if (idparameter == 2)
                        return 0.002507049;
                    if (idparameter == 3)
                        return 0.017175427;
                }
                // Exactly 48.0 matches here. All three parameters keep rising.
                if (PatientAge >= 48.0 && PatientAge < 48.25)
                {
                    if (idparameter == 1)
                        return 0.003001762;
                    if (idparameter == 2)
                        return 0.003297898;
                    if (idparameter == 3)
                        return 0.018949450;
                }
                // An age of 48.3 lands here. Parameter 1 is 0.003606091.
                if (PatientAge >= 48.25 && PatientAge < 48.5)
                {
                    if (idparameter == 1)
                        return 0.003606091;
                    if (idparameter == 2)
                        return 0.004089186;
                    if (idparameter == 3)
                        return 0.020741347;
                }
                // An age of 48.6 lands here. Parameter 3 is 0.022550727.
                if (PatientAge >= 48.5 && PatientAge < 48.75)
                {
                    if (idparameter == 1)
                        return 0.004210404;
                    if (idparameter == 2)
                        return 0.004880829;
                    if (idparameter == 3)
                        return 0.022550727;
                }
                // An age of 48.9 lands here. Parameter 2 is 0.005672745.
                if (PatientAge >= 48.75 && PatientAge < 49.0)
                {
                    if (idparameter == 1)
                        return 0.004814648;
                    if (idparameter == 2)
                        return 0.005672745;
                    if (idparameter == 3)
                        return 0.024377222;
                }
                // Exactly 49.0 matches here. All three values are higher than before.
                if (PatientAge >= 49.0 && PatientAge < 49.25)
                {
                    if (idparameter == 1)
                        return 0.005418772;
                    if (idparameter == 2)
                        return 0.006464856;
                    if (idparameter == 3)
                        return 0.026220461;
                }
                // An age of 49.3 lands here. Parameter 1 is 0.006022726.
                if (PatientAge >= 49.25 && PatientAge < 49.5)
                {
                    if (idparameter == 1)
                        return 0.006022726;
                    if (idparameter == 2)
                        return 0.007257085;
                    if (idparameter == 3)
                        return 0.028080074;
                }
                // An age of 49.6 lands here. Parameter 3 is 0.029955659.
                if (PatientAge >= 49.5 && PatientAge < 49.75)
                {
                    if (idparameter == 1)
                        return 0.006626460;
                    if (idparameter == 2)
                        return 0.008049357;
                    if (idparameter == 3)
                        return 0.029955659;
                }
                // An age of 49.9 lands here. Parameter 2 is 0.008841600.
                if (PatientAge >= 49.75 && PatientAge < 50.0)
                {
                    if (idparameter == 1)
                        return 0.007229928;
                    if (idparameter == 2)
                        return 0.008841600;
                    if (idparameter == 3)
                        return 0.031846813;
                }
                // Exactly 50.0 matches here. Parameter 1 steps up by about 0.0006 per band here
                // (0.007229928 to 0.007833085).
                if (PatientAge >= 50.0 && PatientAge < 50.25)
                {
                    if (idparameter == 1)
                        return 0.007833085;
                    if (idparameter == 2)
                        return 0.009633744;
                    if (idparameter == 3)
                        return 0.033753141;
                }
                // An age of 50.3 lands here. Parameter 1 is 0.008435886.
                if (PatientAge >= 50.25 && PatientAge < 50.5)
                {
                    if (idparameter == 1)
                        return 0.008435886;
                    if (idparameter == 2)
                        return 0.010425720;
                    if (idparameter == 3)
                        return 0.035674245;
                }
                // An age of 50.6 lands here. Parameter 3 is 0.037609715.
                if (PatientAge >= 50.5 && PatientAge < 50.75)
                {
                    if (idparameter == 1)
                        return 0.009038287;
                    if (idparameter == 2)
                        return 0.011217462;
                    if (idparameter == 3)
                        return 0.037609715;
                }
                // An age of 50.9 lands here. Parameter 2 is 0.012008905.
                if (PatientAge >= 50.75 && PatientAge < 51.0)
                {
                    if (idparameter == 1)
                        return 0.009640248;
                    if (idparameter == 2)
                        return 0.012008905;
                    if (idparameter == 3)
                        return 0.039559142;
                }
                // Exactly 51.0 matches here. All three parameters keep rising.
                if (PatientAge >= 51.0 && PatientAge < 51.25)
                {
                    if (idparameter == 1)
                        return 0.010241727;
                    if (idparameter == 2)
                        return 0.012799988;
                    if (idparameter == 3)
                        return 0.041522129;
                }
                // An age of 51.3 lands here. Parameter 1 is 0.010842685.
                if (PatientAge >= 51.25 && PatientAge < 51.5)
                {
                    if (idparameter == 1)
                        return 0.010842685;
                    if (idparameter == 2)
                        return 0.013590648;
                    if (idparameter == 3)
                        return 0.043498275;
                }
                // An age of 51.6 lands here. Parameter 3 is 0.045487160.
                if (PatientAge >= 51.5 && PatientAge < 51.75)
                {
                    if (idparameter == 1)
                        return 0.011443085;
                    if (idparameter == 2)
                        return 0.014380826;
                    if (idparameter == 3)
                        return 0.045487160;
                }
                // An age of 51.9 lands here. Parameter 2 is 0.015170467.
                if (PatientAge >= 51.75 && PatientAge < 52.0)
                {
                    if (idparameter == 1)
                        return 0.012042888;
                    if (idparameter == 2)
                        return 0.015170467;
                    if (idparameter == 3)
                        return 0.047488369;
                }
                // Exactly 52.0 matches here. All three values are higher than before.
                if (PatientAge >= 52.0 && PatientAge < 52.25)
                {
                    if (idparameter == 1)
                        return 0.012642058;
                    if (idparameter == 2)
                        return 0.015959512;
                    if (idparameter == 3)
                        return 0.049501500;
                }
                // An age of 52.3 lands here. Parameter 1 is 0.013240562.
                if (PatientAge >= 52.25 && PatientAge < 52.5)
                {
                    if (idparameter == 1)
                        return 0.013240562;
                    if (idparameter == 2)
                        return 0.016747910;
                    if (idparameter == 3)
                        return 0.051526157;
                }
                // An age of 52.6 lands here. Parameter 3 is 0.053561945.
                if (PatientAge >= 52.5 && PatientAge < 52.75)
                {
                    if (idparameter == 1)
                        return 0.013838365;
                    if (idparameter == 2)
                        return 0.017535606;
                    if (idparameter == 3)
                        return 0.053561945;
                }
                // An age of 52.9 lands here. Parameter 2 is 0.018322550.
                if (PatientAge >= 52.75 && PatientAge < 53.0)
                {
                    if (idparameter == 1)
                        return 0.014435433;
                    if (idparameter == 2)
                        return 0.018322550;
                    if (idparameter == 3)
                        return 0.055608475;
                }
                // Exactly 53.0 matches here. All three parameters keep rising.
                if (PatientAge >= 53.0 && PatientAge < 53.25)
                {
                    if (idparameter == 1)
                        return 0.015031736;
                    if (idparameter == 2)
                        return 0.019108692;
                    if (idparameter == 3)
                        return 0.057665355;
                }
                // An age of 53.3 lands here. Parameter 1 is 0.015627242.
                if (PatientAge >= 53.25 && PatientAge < 53.5)
                {
                    if (idparameter == 1)
                        return 0.015627242;
                    if (idparameter == 2)
                        return 0.019893984;
                    if (idparameter == 3)
                        return 0.059732195;
                }
                // An age of 53.6 lands here. Parameter 3 is 0.061808616.
                if (PatientAge >= 53.5 && PatientAge < 53.75)
                {
                    if (idparameter == 1)
                        return 0.016221921;
                    if (idparameter == 2)
                        return 0.020678379;
                    if (idparameter == 3)
                        return 0.061808616;
                }
                // An age of 53.9 lands here. Parameter 2 is 0.021461831.
                if (PatientAge >= 53.75 && PatientAge < 54.0)
                {
                    if (idparameter == 1)
                        return 0.016815744;
                    if (idparameter == 2)
                        return 0.021461831;
                    if (idparameter == 3)
                        return 0.063894248;
                }
                // Exactly 54.0 matches here. All three values are higher than before.
                if (PatientAge >= 54.0 && PatientAge < 54.25)
                {
                    if (idparameter == 1)
                        return 0.017408682;
                    if (idparameter == 2)
                        return 0.022244298;
                    if (idparameter == 3)
                        return 0.065988728;
                }
                // An age of 54.3 lands here. Parameter 1 is 0.018000709.
                if (PatientAge >= 54.25 && PatientAge < 54.5)
                {
                    if (idparameter == 1)
                        return 0.018000709;
                    if (idparameter == 2)
                        return 0.023025735;
                    if (idparameter == 3)
                        return 0.068091695;
                }
                // An age of 54.6 lands here. Parameter 3 is 0.070202794.
                if (PatientAge >= 54.5 && PatientAge < 54.75)
                {
                    if (idparameter == 1)
                        return 0.018591798;
                    if (idparameter == 2)
                        return 0.023806101;
                    if (idparameter == 3)
                        return 0.070202794;
                }
                // An age of 54.9 lands here. Parameter 2 is 0.024585356.
                if (PatientAge >= 54.75 && PatientAge < 55.0)
                {
                    if (idparameter == 1)
                        return 0.019181922;
                    if (idparameter == 2)
                        return 0.024585356;
                    if (idparameter == 3)
                        return 0.072321675;
                }
                // Exactly 55.0 matches here. All three parameters keep rising.
                if (PatientAge >= 55.0 && PatientAge < 55.25)
                {
                    if (idparameter == 1)
                        return 0.019771057;
                    if (idparameter == 2)
                        return 0.025363460;
                    if (idparameter == 3)
                        return 0.074447997;
                }
                // An age of 55.3 lands here. Parameter 1 is 0.020359179.
                if (PatientAge >= 55.25 && PatientAge < 55.5)
                {
                    if (idparameter == 1)
                        return 0.020359179;
                    if (idparameter == 2)
                        return 0.026140376;
                    if (idparameter == 3)
                        return 0.076581435;
                }
                // An age of 55.6 lands here. Parameter 3 is 0.078721676.
                if (PatientAge >= 55.5 && PatientAge < 55.75)
                {
                    if (idparameter == 1)
                        return 0.020946264;
                    if (idparameter == 2)
                        return 0.026916067;
                    if (idparameter == 3)
                        return 0.078721676;
                }
                // An age of 55.9 lands here. Parameter 2 is 0.027690496.
                if (PatientAge >= 55.75 && PatientAge < 56.0)
                {
                    if (idparameter == 1)
                        return 0.021532289;
                    if (idparameter == 2)
                        return 0.027690496;
                    if (idparameter == 3)
                        return 0.080868420;
                }
                // Exactly 56.0 matches here. All three values are higher than before.
                if (PatientAge >= 56.0 && PatientAge < 56.25)
                {
                    if (idparameter == 1)
                        return 0.022117233;
                    if (idparameter == 2)
                        return 0.028463630;
                    if (idparameter == 3)
                        return 0.083021379;
                }
                // An age of 56.3 lands here. Parameter 1 is 0.022701074.
                if (PatientAge >= 56.25 && PatientAge < 56.5)
                {
                    if (idparameter == 1)
                        return 0.022701074;
                    if (idparameter == 2)
                        return 0.029235434;
                    if (idparameter == 3)
                        return 0.085180262;
                }
                // An age of 56.6 lands here. Parameter 3 is 0.087344769.
                if (PatientAge >= 56.5 && PatientAge < 56.75)
                {
                    if (idparameter == 1)
                        return 0.023283790;
                    if (idparameter == 2)
                        return 0.030005875;
                    if (idparameter == 3)
                        return 0.087344769;
                }
                // An age of 56.9 lands here. Parameter 2 is 0.030774922.
                if (PatientAge >= 56.75 && PatientAge < 57.0)
                {
                    if (idparameter == 1)
                        return 0.023865363;
                    if (idparameter == 2)
                        return 0.030774922;
                    if (idparameter == 3)
                        return 0.089514611;
                }
                // Exactly 57.0 matches here. All three parameters keep rising.
                if (PatientAge >= 57.0 && PatientAge < 57.25)
                {
                    if (idparameter == 1)
                        return 0.024445772;
                    if (idparameter == 2)
                        return 0.031542545;
                    if (idparameter == 3)
                        return 0.091689499;
                }
                // An age of 57.3 lands here. Parameter 1 is 0.025025000.
                if (PatientAge >= 57.25 && PatientAge < 57.5)
                {
                    if (idparameter == 1)
                        return 0.025025000;
                    if (idparameter == 2)
                        return 0.032308712;
                    if (idparameter == 3)
                        return 0.093869141;
                }
                // An age of 57.6 lands here. Parameter 3 is 0.096053223.
                if (PatientAge >= 57.5 && PatientAge < 57.75)
                {
                    if (idparameter == 1)
                        return 0.025603028;
                    if (idparameter == 2)
                        return 0.033073397;
                    if (idparameter == 3)
                        return 0.096053223;
                }
                // An age of 57.9 lands here. Parameter 2 is 0.033836572.
                if (PatientAge >= 57.75 && PatientAge < 58.0)
                {
                    if (idparameter == 1)
                        return 0.026179840;
                    if (idparameter == 2)
                        return 0.033836572;
                    if (idparameter == 3)
                        return 0.098241428;
                }
                // First gender 0 band with parameter 3 above 0.1 (0.100433447, against 0.098241428
                // in the band before).
                if (PatientAge >= 58.0 && PatientAge < 58.25)
                {
                    if (idparameter == 1)
                        return 0.026755420;
                    if (idparameter == 2)
                        return 0.034598212;
                    if (idparameter == 3)
                        return 0.100433447;
                }
                // An age of 58.3 lands here. Parameter 1 is 0.027329755.
                if (PatientAge >= 58.25 && PatientAge < 58.5)
                {
                    if (idparameter == 1)
                        return 0.027329755;
                    if (idparameter == 2)
                        return 0.035358291;
                    if (idparameter == 3)
                        return 0.102628977;
                }
                // An age of 58.6 lands here. Parameter 3 is 0.104827733.
                if (PatientAge >= 58.5 && PatientAge < 58.75)
                {
                    if (idparameter == 1)
                        return 0.027902827;
                    if (idparameter == 2)
                        return 0.036116785;
                    if (idparameter == 3)
                        return 0.104827733;
                }
                // An age of 58.9 lands here. Parameter 2 is 0.036873671.
                if (PatientAge >= 58.75 && PatientAge < 59.0)
                {
                    if (idparameter == 1)
                        return 0.028474625;
                    if (idparameter == 2)
                        return 0.036873671;
                    if (idparameter == 3)
                        return 0.107029437;
                }
                // Exactly 59.0 matches here. All three parameters keep rising.
                if (PatientAge >= 59.0 && PatientAge < 59.25)
                {
                    if (idparameter == 1)
                        return 0.029045133;
                    if (idparameter == 2)
                        return 0.037628925;
                    if (idparameter == 3)
                        return 0.109233818;
                }
                // An age of 59.3 lands here. Parameter 1 is 0.029614339.
                if (PatientAge >= 59.25 && PatientAge < 59.5)
                {
                    if (idparameter == 1)
                        return 0.029614339;
                    if (idparameter == 2)
                        return 0.038382526;
                    if (idparameter == 3)
                        return 0.111440611;
                }
                // An age of 59.6 lands here. Parameter 3 is 0.113649561.
                if (PatientAge >= 59.5 && PatientAge < 59.75)
                {
                    if (idparameter == 1)
                        return 0.030182230;
                    if (idparameter == 2)
                        return 0.039134452;
                    if (idparameter == 3)
                        return 0.113649561;
                }
                // An age of 59.9 lands here. Parameter 2 is 0.039884683.
                if (PatientAge >= 59.75 && PatientAge < 60.0)
                {
                    if (idparameter == 1)
                        return 0.030748794;
                    if (idparameter == 2)
                        return 0.039884683;
                    if (idparameter == 3)
                        return 0.115860426;
                }
                // Exactly 60.0 matches here. Parameter 3 steps up by about 0.0022 per band here
                // (0.115860426 to 0.118072970).
                if (PatientAge >= 60.0 && PatientAge < 60.25)
                {
                    if (idparameter == 1)
                        return 0.031314018;
                    if (idparameter == 2)
                        return 0.040633199;
                    if (idparameter == 3)
                        return 0.118072970;
                }
                // An age of 60.3 lands here. Parameter 1 is 0.031877891.
                if (PatientAge >= 60.25 && PatientAge < 60.5)
                {
                    if (idparameter == 1)
                        return 0.031877891;
                    if (idparameter == 2)
                        return 0.041379979;
                    if (idparameter == 3)
                        return 0.120286958;
                }
                // An age of 60.6 lands here. Parameter 3 is 0.122502132.
                if (PatientAge >= 60.5 && PatientAge < 60.75)
                {
                    if (idparameter == 1)
                        return 0.032440402;
                    if (idparameter == 2)
                        return 0.042125006;
                    if (idparameter == 3)
                        return 0.122502132;
                }
                // An age of 60.9 lands here. Parameter 2 is 0.042868261.
                if (PatientAge >= 60.75 && PatientAge < 61.0)
                {
                    if (idparameter == 1)
                        return 0.033001541;
                    if (idparameter == 2)
                        return 0.042868261;
                    if (idparameter == 3)
                        return 0.124718233;
                }
                // Exactly 61.0 matches here. All three values are higher than before.
                if (PatientAge >= 61.0 && PatientAge < 61.25)
                {
                    if (idparameter == 1)
                        return 0.033561296;
                    if (idparameter == 2)
                        return 0.043609727;
                    if (idparameter == 3)
                        return 0.126935006;
                }
                // An age of 61.3 lands here. Parameter 1 is 0.034119659.
                if (PatientAge >= 61.25 && PatientAge < 61.5)
                {
                    if (idparameter == 1)
                        return 0.034119659;
                    if (idparameter == 2)
                        return 0.044349387;
                    if (idparameter == 3)
                        return 0.129152207;
                }
                // An age of 61.6 lands here. Parameter 3 is 0.131369604.
                if (PatientAge >= 61.5 && PatientAge < 61.75)
                {
                    if (idparameter == 1)
                        return 0.034676619;
                    if (idparameter == 2)
                        return 0.045087224;
                    if (idparameter == 3)
                        return 0.131369604;
                }
                // An age of 61.9 lands here. Parameter 2 is 0.045823222.
                if (PatientAge >= 61.75 && PatientAge < 62.0)
                {
                    if (idparameter == 1)
                        return 0.035232167;
                    if (idparameter == 2)
                        return 0.045823222;
                    if (idparameter == 3)
                        return 0.133586973;
                }
                // Exactly 62.0 matches here. All three parameters keep rising.
                if (PatientAge >= 62.0 && PatientAge < 62.25)
                {
                    if (idparameter == 1)
                        return 0.035786295;
                    if (idparameter == 2)
                        return 0.046557367;
                    if (idparameter == 3)
                        return 0.135804097;
                }
                // An age of 62.3 lands here. Parameter 1 is 0.036338993.
                if (PatientAge >= 62.25 && PatientAge < 62.5)
                {
                    if (idparameter == 1)
                        return 0.036338993;
                    if (idparameter == 2)
                        return 0.047289644;
                    if (idparameter == 3)
                        return 0.138020760;
                }
                // An age of 62.6 lands here. Parameter 3 is 0.140236731.
                if (PatientAge >= 62.5 && PatientAge < 62.75)
                {
                    if (idparameter == 1)
                        return 0.036890254;
                    if (idparameter == 2)
                        return 0.048020037;
                    if (idparameter == 3)
                        return 0.140236731;
                }
                // An age of 62.9 lands here. Parameter 2 is 0.048748535.
                if (PatientAge >= 62.75 && PatientAge < 63.0)
                {
                    if (idparameter == 1)
                        return 0.037440070;
                    if (idparameter == 2)
                        return 0.048748535;
                    if (idparameter == 3)
                        return 0.142451781;
                }
                // Exactly 63.0 matches here. All three values are higher than before.
                if (PatientAge >= 63.0 && PatientAge < 63.25)
                {
                    if (idparameter == 1)
                        return 0.037988433;
                    if (idparameter == 2)
                        return 0.049475123;
                    if (idparameter == 3)
                        return 0.144665683;
                }
                // An age of 63.3 lands here. Parameter 1 is 0.038535336.
                if (PatientAge >= 63.25 && PatientAge < 63.5)
                {
                    if (idparameter == 1)
                        return 0.038535336;
                    if (idparameter == 2)
                        return 0.050199788;
                    if (idparameter == 3)
                        return 0.146878215;
                }
                // An age of 63.6 lands here. Parameter 3 is 0.149089165.
                if (PatientAge >= 63.5 && PatientAge < 63.75)
                {
                    if (idparameter == 1)
                        return 0.039080772;
                    if (idparameter == 2)
                        return 0.050922519;
                    if (idparameter == 3)
                        return 0.149089165;
                }
                // An age of 63.9 lands here. Parameter 2 is 0.051643303.
                if (PatientAge >= 63.75 && PatientAge < 64.0)
                {
                    if (idparameter == 1)
                        return 0.039624734;
                    if (idparameter == 2)
                        return 0.051643303;
                    if (idparameter == 3)
                        return 0.151298328;
                }
                // Exactly 64.0 matches here. All three parameters keep rising.
                if (PatientAge >= 64.0 && PatientAge < 64.25)
                {
                    if (idparameter == 1)
                        return 0.040167216;
                    if (idparameter == 2)
                        return 0.052362129;
                    if (idparameter == 3)
                        return 0.153505505;
                }
                // An age of 64.3 lands here. Parameter 1 is 0.040708212.
                if (PatientAge >= 64.25 && PatientAge < 64.5)
                {
                    if (idparameter == 1)
                        return 0.040708212;
                    if (idparameter == 2)
                        return 0.053078986;
                    if (idparameter == 3)
                        return 0.155710499;
                }
                // An age of 64.6 lands here. Parameter 3 is 0.157913119.
                if (PatientAge >= 64.5 && PatientAge < 64.75)
                {
                    if (idparameter == 1)
                        return 0.041247716;
                    if (idparameter == 2)
                        return 0.053793864;
                    if (idparameter == 3)
                        return 0.157913119;
                }
                // An age of 64.9 lands here. Parameter 2 is 0.054506752.
                if (PatientAge >= 64.75 && PatientAge < 65.0)
                {
                    if (idparameter == 1)
                        return 0.041785722;
                    if (idparameter == 2)
                        return 0.054506752;
                    if (idparameter == 3)
                        return 0.160113179;
                }
                // Exactly 65.0 matches here. All three values are higher than before.
                if (PatientAge >= 65.0 && PatientAge < 65.25)
                {
                    if (idparameter == 1)
                        return 0.042322224;
                    if (idparameter == 2)
                        return 0.055217640;
                    if (idparameter == 3)
                        return 0.162310495;
                }
                // An age of 65.3 lands here. Parameter 1 is 0.042857219.
                if (PatientAge >= 65.25 && PatientAge < 65.5)
                {
                    if (idparameter == 1)
                        return 0.042857219;
                    if (idparameter == 2)
                        return 0.055926520;
                    if (idparameter == 3)
                        return 0.164504894;
                }
                // An age of 65.6 lands here. Parameter 3 is 0.166696219.
                if (PatientAge >= 65.5 && PatientAge < 65.75)
                {
                    if (idparameter == 1)
                        return 0.043390700;
                    if (idparameter == 2)
                        return 0.056633383;
                    if (idparameter == 3)
                        return 0.166696219;
                }
                // An age of 65.9 lands here. Parameter 2 is 0.057338218.
                if (PatientAge >= 65.75 && PatientAge < 66.0)
                {
                    if (idparameter == 1)
                        return 0.043922664;
                    if (idparameter == 2)
                        return 0.057338218;
                    if (idparameter == 3)
                        return 0.168884318;
                }
                // Exactly 66.0 matches here. All three parameters keep rising.
                if (PatientAge >= 66.0 && PatientAge < 66.25)
                {
                    if (idparameter == 1)
                        return 0.044453106;
                    if (idparameter == 2)
                        return 0.058041020;
                    if (idparameter == 3)
                        return 0.171069048;
                }
                // An age of 66.3 lands here. Parameter 1 is 0.044982021.
                if (PatientAge >= 66.25 && PatientAge < 66.5)
                {
                    if (idparameter == 1)
                        return 0.044982021;
                    if (idparameter == 2)
                        return 0.058741779;
                    if (idparameter == 3)
                        return 0.173250267;
                }
                // An age of 66.6 lands here. Parameter 3 is 0.175427849.
                if (PatientAge >= 66.5 && PatientAge < 66.75)
                {
                    if (idparameter == 1)
                        return 0.045509406;
                    if (idparameter == 2)
                        return 0.059440488;
                    if (idparameter == 3)
                        return 0.175427849;
                }
                // An age of 66.9 lands here. Parameter 2 is 0.060137139.
                if (PatientAge >= 66.75 && PatientAge < 67.0)
                {
                    if (idparameter == 1)
                        return 0.046035257;
                    if (idparameter == 2)
                        return 0.060137139;
                    if (idparameter == 3)
                        return 0.177601671;
                }
                // Exactly 67.0 matches here. All three values are higher than before.
                if (PatientAge >= 67.0 && PatientAge < 67.25)
                {
                    if (idparameter == 1)
                        return 0.046559571;
                    if (idparameter == 2)
                        return 0.060831727;
                    if (idparameter == 3)
                        return 0.179771615;
                }
                // An age of 67.3 lands here. Parameter 1 is 0.047082344.
                if (PatientAge >= 67.25 && PatientAge < 67.5)
                {
                    if (idparameter == 1)
                        return 0.047082344;
                    if (idparameter == 2)
                        return 0.061524244;
                    if (idparameter == 3)
                        return 0.181937564;
                }
                // An age of 67.6 lands here. Parameter 3 is 0.184099415.
                if (PatientAge >= 67.5 && PatientAge < 67.75)
                {
                    if (idparameter == 1)
                        return 0.047603573;
                    if (idparameter == 2)
                        return 0.062214683;
                    if (idparameter == 3)
                        return 0.184099415;
                }
                // An age of 67.9 lands here. Parameter 2 is 0.062903040.
                if (PatientAge >= 67.75 && PatientAge < 68.0)
                {
                    if (idparameter == 1)
                        return 0.048123255;
                    if (idparameter == 2)
                        return 0.062903040;
                    if (idparameter == 3)
                        return 0.186257070;
                }
                // Exactly 68.0 matches here. All three parameters keep rising.
                if (PatientAge >= 68.0 && PatientAge < 68.25)
                {
                    if (idparameter == 1)
                        return 0.048641387;
                    if (idparameter == 2)
                        return 0.063589309;
                    if (idparameter == 3)
                        return 0.188410433;
                }
                // An age of 68.3 lands here. Parameter 1 is 0.049157967.
                if (PatientAge >= 68.25 && PatientAge < 68.5)
                {
                    if (idparameter == 1)
                        return 0.049157967;
                    if (idparameter == 2)
                        return 0.064273483;
                    if (idparameter == 3)
                        return 0.190559412;
                }
                // An age of 68.6 lands here. Parameter 3 is 0.192703925.
                if (PatientAge >= 68.5 && PatientAge < 68.75)
                {
                    if (idparameter == 1)
                        return 0.049672992;
                    if (idparameter == 2)
                        return 0.064955558;
                    if (idparameter == 3)
                        return 0.192703925;
                }
                // An age of 68.9 lands here. Parameter 2 is 0.065635532.
                if (PatientAge >= 68.75 && PatientAge < 69.0)
                {
                    if (idparameter == 1)
                        return 0.050186462;
                    if (idparameter == 2)
                        return 0.065635532;
                    if (idparameter == 3)
                        return 0.194843891;
                }
                // Exactly 69.0 matches here. All three values are higher than before.
                if (PatientAge >= 69.0 && PatientAge < 69.25)
                {
                    if (idparameter == 1)
                        return 0.050698380;
                    if (idparameter == 2)
                        return 0.066313411;
                    if (idparameter == 3)
                        return 0.196979232;
                }
                // An age of 69.3 lands here. Parameter 1 is 0.051208751.
                if (PatientAge >= 69.25 && PatientAge < 69.5)
                {
                    if (idparameter == 1)
                        return 0.051208751;
                    if (idparameter == 2)
                        return 0.066989202;
                    if (idparameter == 3)
                        return 0.199109876;
                }
                // First gender 0 band with parameter 3 above 0.2 (0.201235755, against 0.199109876
                // in the band before).
                if (PatientAge >= 69.5 && PatientAge < 69.75)
                {
                    if (idparameter == 1)
                        return 0.051717581;
                    if (idparameter == 2)
                        return 0.067662911;
                    if (idparameter == 3)
                        return 0.201235755;
                }
                // An age of 69.9 lands here. Parameter 2 is 0.068334547.
                if (PatientAge >= 69.75 && PatientAge < 70.0)
                {
                    if (idparameter == 1)
                        return 0.052224872;
                    if (idparameter == 2)
                        return 0.068334547;
                    if (idparameter == 3)
                        return 0.203356801;
                }
                // Exactly 70.0 matches here. All three parameters keep rising.
                if (PatientAge >= 70.0 && PatientAge < 70.25)
                {
                    if (idparameter == 1)
                        return 0.052730630;
                    if (idparameter == 2)
                        return 0.069004114;
                    if (idparameter == 3)
                        return 0.205472949;
                }
                // An age of 70.3 lands here. Parameter 1 is 0.053234860.
                if (PatientAge >= 70.25 && PatientAge < 70.5)
                {
                    if (idparameter == 1)
                        return 0.053234860;
                    if (idparameter == 2)
                        return 0.069671622;
                    if (idparameter == 3)
                        return 0.207584138;
                }
                // An age of 70.6 lands here. Parameter 3 is 0.209690323.
                if (PatientAge >= 70.5 && PatientAge < 70.75)
                {
                    if (idparameter == 1)
                        return 0.053737566;
                    if (idparameter == 2)
                        return 0.070337076;
                    if (idparameter == 3)
                        return 0.209690323;
                }
                // An age of 70.9 lands here. Parameter 2 is 0.071000484.
                if (PatientAge >= 70.75 && PatientAge < 71.0)
                {
                    if (idparameter == 1)
                        return 0.054238752;
                    if (idparameter == 2)
                        return 0.071000484;
                    if (idparameter == 3)
                        return 0.211791460;
                }
                // Exactly 71.0 matches here. All three values are higher than before.
                if (PatientAge >= 71.0 && PatientAge < 71.25)
                {
                    if (idparameter == 1)
                        return 0.054738424;
                    if (idparameter == 2)
                        return 0.071661853;
                    if (idparameter == 3)
                        return 0.213887511;
                }
                // An age of 71.3 lands here. Parameter 1 is 0.055236586.
                if (PatientAge >= 71.25 && PatientAge < 71.5)
                {
                    if (idparameter == 1)
                        return 0.055236586;
                    if (idparameter == 2)
                        return 0.072321190;
                    if (idparameter == 3)
                        return 0.215978436;
                }
                // An age of 71.6 lands here. Parameter 3 is 0.218064202.
                if (PatientAge >= 71.5 && PatientAge < 71.75)
                {
                    if (idparameter == 1)
                        return 0.055733243;
                    if (idparameter == 2)
                        return 0.072978501;
                    if (idparameter == 3)
                        return 0.218064202;
                }
                // An age of 71.9 lands here. Parameter 2 is 0.073633794.
                if (PatientAge >= 71.75 && PatientAge < 72.0)
                {
                    if (idparameter == 1)
                        return 0.056228399;
                    if (idparameter == 2)
                        return 0.073633794;
                    if (idparameter == 3)
                        return 0.220144778;
                }
                // Exactly 72.0 matches here. All three parameters keep rising.
                if (PatientAge >= 72.0 && PatientAge < 72.25)
                {
                    if (idparameter == 1)
                        return 0.056722060;
                    if (idparameter == 2)
                        return 0.074287076;
                    if (idparameter == 3)
                        return 0.222220130;
                }
                // An age of 72.3 lands here. Parameter 1 is 0.057214229.
                if (PatientAge >= 72.25 && PatientAge < 72.5)
                {
                    if (idparameter == 1)
                        return 0.057214229;
                    if (idparameter == 2)
                        return 0.074938354;
                    if (idparameter == 3)
                        return 0.224290225;
                }
                // An age of 72.6 lands here. Parameter 3 is 0.226355034.
                if (PatientAge >= 72.5 && PatientAge < 72.75)
                {
                    if (idparameter == 1)
                        return 0.057704912;
                    if (idparameter == 2)
                        return 0.075587635;
                    if (idparameter == 3)
                        return 0.226355034;
                }
                // An age of 72.9 lands here. Parameter 2 is 0.076234926.
                if (PatientAge >= 72.75 && PatientAge < 73.0)
                {
                    if (idparameter == 1)
                        return 0.058194114;
                    if (idparameter == 2)
                        return 0.076234926;
                    if (idparameter == 3)
                        return 0.228414528;
                }
                // Exactly 73.0 matches here. All three values are higher than before.
                if (PatientAge >= 73.0 && PatientAge < 73.25)
                {
                    if (idparameter == 1)
                        return 0.058681838;
                    if (idparameter == 2)
                        return 0.076880233;
                    if (idparameter == 3)
                        return 0.230468683;
                }
                // An age of 73.3 lands here. Parameter 1 is 0.059168090.
                if (PatientAge >= 73.25 && PatientAge < 73.5)
                {
                    if (idparameter == 1)
                        return 0.059168090;
                    if (idparameter == 2)
                        return 0.077523564;
                    if (idparameter == 3)
                        return 0.232517471;
                }
                // An age of 73.6 lands here. Parameter 3 is 0.234560872.
                if (PatientAge >= 73.5 && PatientAge < 73.75)
                {
                    if (idparameter == 1)
                        return 0.059652875;
                    if (idparameter == 2)
                        return 0.078164926;
                    if (idparameter == 3)
                        return 0.234560872;
                }
                // An age of 73.9 lands here. Parameter 2 is 0.078804326.
                if (PatientAge >= 73.75 && PatientAge < 74.0)
                {
                    if (idparameter == 1)
                        return 0.060136197;
                    if (idparameter == 2)
                        return 0.078804326;
                    if (idparameter == 3)
                        return 0.236598867;
                }
                // Exactly 74.0 matches here. All three parameters keep rising.
                if (PatientAge >= 74.0 && PatientAge < 74.25)
                {
                    if (idparameter == 1)
                        return 0.060618061;
                    if (idparameter == 2)
                        return 0.079441771;
                    if (idparameter == 3)
                        return 0.238631437;
                }
                // An age of 74.3 lands here. Parameter 1 is 0.061098472.
                if (PatientAge >= 74.25 && PatientAge < 74.5)
                {
                    if (idparameter == 1)
                        return 0.061098472;
                    if (idparameter == 2)
                        return 0.080077267;
                    if (idparameter == 3)
                        return 0.240658567;
                }
                // An age of 74.6 lands here. Parameter 3 is 0.242680246.
                if (PatientAge >= 74.5 && PatientAge < 74.75)
                {
                    if (idparameter == 1)
                        return 0.061577434;
                    if (idparameter == 2)
                        return 0.080710822;
                    if (idparameter == 3)
                        return 0.242680246;
                }
                // An age of 74.9 lands here. Parameter 2 is 0.081342442.
                if (PatientAge >= 74.75 && PatientAge < 75.0)
                {
                    if (idparameter == 1)
                        return 0.062054952;
                    if (idparameter == 2)
                        return 0.081342442;
                    if (idparameter == 3)
                        return 0.244696464;
                }
                // Exactly 75.0 matches here. All three values are higher than before.
                if (PatientAge >= 75.0 && PatientAge < 75.25)
                {
                    if (idparameter == 1)
                        return 0.062531032;
                    if (idparameter == 2)
                        return 0.081972135;
                    if (idparameter == 3)
                        return 0.246707212;
                }
                // An age of 75.3 lands here. Parameter 1 is 0.063005677.
                if (PatientAge >= 75.25 && PatientAge < 75.5)
                {
                    if (idparameter == 1)
                        return 0.063005677;
                    if (idparameter == 2)
                        return 0.082599908;
                    if (idparameter == 3)
                        return 0.248712479;
                }
                // An age of 75.6 lands here. Parameter 3 is 0.250712261.
                if (PatientAge >= 75.5 && PatientAge < 75.75)
                {
                    if (idparameter == 1)
                        return 0.063478893;
                    if (idparameter == 2)
                        return 0.083225766;
                    if (idparameter == 3)
                        return 0.250712261;
                }
                // An age of 75.9 lands here. Parameter 2 is 0.083849718.
                if (PatientAge >= 75.75 && PatientAge < 76.0)
                {
                    if (idparameter == 1)
                        return 0.063950683;
                    if (idparameter == 2)
                        return 0.083849718;
                    if (idparameter == 3)
                        return 0.252706550;
                }
                // Exactly 76.0 matches here. All three parameters keep rising.
                if (PatientAge >= 76.0 && PatientAge < 76.25)
                {
                    if (idparameter == 1)
                        return 0.064421054;
                    if (idparameter == 2)
                        return 0.084471770;
                    if (idparameter == 3)
                        return 0.254695343;
                }
                // An age of 76.3 lands here. Parameter 1 is 0.064890010.
                if (PatientAge >= 76.25 && PatientAge < 76.5)
                {
                    if (idparameter == 1)
                        return 0.064890010;
                    if (idparameter == 2)
                        return 0.085091929;
                    if (idparameter == 3)
                        return 0.256678632;
                }
                // An age of 76.6 lands here. Parameter 3 is 0.258656407.
                if (PatientAge >= 76.5 && PatientAge < 76.75)
                {
                    if (idparameter == 1)
                        return 0.065357555;
                    if (idparameter == 2)
                        return 0.085710202;
                    if (idparameter == 3)
                        return 0.258656407;
                }
                // An age of 76.9 lands here. Parameter 2 is 0.086326595.
                if (PatientAge >= 76.75 && PatientAge < 77.0)
                {
                    if (idparameter == 1)
                        return 0.065823694;
                    if (idparameter == 2)
                        return 0.086326595;
                    if (idparameter == 3)
                        return 0.260628661;
                }
                // Exactly 77.0 matches here. All three values are higher than before.
                if (PatientAge >= 77.0 && PatientAge < 77.25)
                {
                    if (idparameter == 1)
                        return 0.066288432;
                    if (idparameter == 2)
                        return 0.086941116;
                    if (idparameter == 3)
                        return 0.262595384;
                }
                // An age of 77.3 lands here. Parameter 1 is 0.066751774.
                if (PatientAge >= 77.25 && PatientAge < 77.5)
                {
                    if (idparameter == 1)
                        return 0.066751774;
                    if (idparameter == 2)
                        return 0.087553770;
                    if (idparameter == 3)
                        return 0.264556570;
                }
                // An age of 77.6 lands here. Parameter 3 is 0.266512217.
                if (PatientAge >= 77.5 && PatientAge < 77.75)
                {
                    if (idparameter == 1)
                        return 0.067213724;
                    if (idparameter == 2)
                        return 0.088164566;
                    if (idparameter == 3)
                        return 0.266512217;
                }
                // An age of 77.9 lands here. Parameter 2 is 0.088773510.
                if (PatientAge >= 77.75 && PatientAge < 78.0)
                {
                    if (idparameter == 1)
                        return 0.067674287;
                    if (idparameter == 2)
                        return 0.088773510;
                    if (idparameter == 3)
                        return 0.268462322;
                }
                // Exactly 78.0 matches here. All three parameters keep rising.
                if (PatientAge >= 78.0 && PatientAge < 78.25)
                {
                    if (idparameter == 1)
                        return 0.068133468;
                    if (idparameter == 2)
                        return 0.089380608;
                    if (idparameter == 3)
                        return 0.270406884;
                }
                // An age of 78.3 lands here. Parameter 1 is 0.068591271.
                if (PatientAge >= 78.25 && PatientAge < 78.5)
                {
                    if (idparameter == 1)
                        return 0.068591271;
                    if (idparameter == 2)
                        return 0.089985868;
                    if (idparameter == 3)
                        return 0.272345905;
                }
                // An age of 78.6 lands here. Parameter 3 is 0.274279389.
                if (PatientAge >= 78.5 && PatientAge < 78.75)
                {
                    if (idparameter == 1)
                        return 0.069047702;
                    if (idparameter == 2)
                        return 0.090589295;
                    if (idparameter == 3)
                        return 0.274279389;
                }
                // An age of 78.9 lands here. Parameter 2 is 0.091190897.
                if (PatientAge >= 78.75 && PatientAge < 79.0)
                {
                    if (idparameter == 1)
                        return 0.069502764;
                    if (idparameter == 2)
                        return 0.091190897;
                    if (idparameter == 3)
                        return 0.276207344;
                }
                // Exactly 79.0 matches here. All three values are higher than before.
                if (PatientAge >= 79.0 && PatientAge < 79.25)
                {
                    if (idparameter == 1)
                        return 0.069956463;
                    if (idparameter == 2)
                        return 0.091790681;
                    if (idparameter == 3)
                        return 0.278129776;
                }
                // An age of 79.3 lands here. Parameter 1 is 0.070408804.
                if (PatientAge >= 79.25 && PatientAge < 79.5)
                {
                    if (idparameter == 1)
                        return 0.070408804;
                    if (idparameter == 2)
                        return 0.092388653;
                    if (idparameter == 3)
                        return 0.280046689;
                }
                // An age of 79.6 lands here. Parameter 3 is 0.281958087.
                if (PatientAge >= 79.5 && PatientAge < 79.75)
                {
                    if (idparameter == 1)
                        return 0.070859790;
                    if (idparameter == 2)
                        return 0.092984819;
                    if (idparameter == 3)
                        return 0.281958087;
                }
                // An age of 79.9 lands here. Parameter 2 is 0.093579187.
                if (PatientAge >= 79.75 && PatientAge < 80.0)
                {
                    if (idparameter == 1)
                        return 0.071309426;
                    if (idparameter == 2)
                        return 0.093579187;
                    if (idparameter == 3)
                        return 0.283863971;
                }
                // Exactly 80.0 matches here. All three parameters keep rising.
                if (PatientAge >= 80.0 && PatientAge < 80.25)
                {
                    if (idparameter == 1)
                        return 0.071757718;
                    if (idparameter == 2)
                        return 0.094171762;
                    if (idparameter == 3)
                        return 0.285764342;
                }
                // An age of 80.3 lands here. Parameter 1 is 0.072204670.
                if (PatientAge >= 80.25 && PatientAge < 80.5)
                {
                    if (idparameter == 1)
                        return 0.072204670;
                    if (idparameter == 2)
                        return 0.094762552;
                    if (idparameter == 3)
                        return 0.287659206;
                }
                // An age of 80.6 lands here. Parameter 3 is 0.289548573.
                if (PatientAge >= 80.5 && PatientAge < 80.75)
                {
                    if (idparameter == 1)
                        return 0.072650286;
                    if (idparameter == 2)
                        return 0.095351563;
                    if (idparameter == 3)
                        return 0.289548573;
                }
                // An age of 80.9 lands here. Parameter 2 is 0.095938802.
                if (PatientAge >= 80.75 && PatientAge < 81.0)
                {
                    if (idparameter == 1)
                        return 0.073094571;
                    if (idparameter == 2)
                        return 0.095938802;
                    if (idparameter == 3)
                        return 0.291432459;
                }
                // Exactly 81.0 matches here. All three values are higher than before.
                if (PatientAge >= 81.0 && PatientAge < 81.25)
                {
                    if (idparameter == 1)
                        return 0.073537530;
                    if (idparameter == 2)
                        return 0.096524275;
                    if (idparameter == 3)
                        return 0.293310880;
                }
                // An age of 81.3 lands here. Parameter 1 is 0.073979168.
                if (PatientAge >= 81.25 && PatientAge < 81.5)
                {
                    if (idparameter == 1)
                        return 0.073979168;
                    if (idparameter == 2)
                        return 0.097107989;
                    if (idparameter == 3)
                        return 0.295183855;
                }
                // An age of 81.6 lands here. Parameter 3 is 0.297051402.
                if (PatientAge >= 81.5 && PatientAge < 81.75)
                {
                    if (idparameter == 1)
                        return 0.074419488;
                    if (idparameter == 2)
                        return 0.097689950;
                    if (idparameter == 3)
                        return 0.297051402;
                }
                // An age of 81.9 lands here. Parameter 2 is 0.098270165.
                if (PatientAge >= 81.75 && PatientAge < 82.0)
                {
                    if (idparameter == 1)
                        return 0.074858496;
                    if (idparameter == 2)
                        return 0.098270165;
                    if (idparameter == 3)
                        return 0.298913541;
                }
                // First gender 0 band with parameter 3 above 0.3 (0.300770291, against 0.298913541
                // in the band before).
                if (PatientAge >= 82.0 && PatientAge < 82.25)
                {
                    if (idparameter == 1)
                        return 0.075296195;
                    if (idparameter == 2)
                        return 0.098848639;
                    if (idparameter == 3)
                        return 0.300770291;
                }
                // An age of 82.3 lands here. Parameter 1 is 0.075732592.
                if (PatientAge >= 82.25 && PatientAge < 82.5)
                {
                    if (idparameter == 1)
                        return 0.075732592;
                    if (idparameter == 2)
                        return 0.099425381;
                    if (idparameter == 3)
                        return 0.302621674;
                }
                // First gender 0 band with parameter 2 above 0.1 (0.100000397, against 0.099425381
                // in the band before).
                if (PatientAge >= 82.5 && PatientAge < 82.75)
                {
                    if (idparameter == 1)
                        return 0.076167691;
                    if (idparameter == 2)
                        return 0.100000397;
                    if (idparameter == 3)
                        return 0.304467707;
                }
                // An age of 82.9 lands here. Parameter 3 is 0.306308409.
                if (PatientAge >= 82.75 && PatientAge < 83.0)
                {
                    if (idparameter == 1)
                        return 0.076601501;
                    if (idparameter == 2)
                        return 0.100573699;
                    if (idparameter == 3)
                        return 0.306308409;
                }
                // Exactly 83.0 matches here. All three parameters keep rising.
                if (PatientAge >= 83.0 && PatientAge < 83.25)
                {
                    if (idparameter == 1)
                        return 0.077034028;
                    if (idparameter == 2)
                        return 0.101145296;
                    if (idparameter == 3)
                        return 0.308143798;
                }
                // An age of 83.3 lands here. Parameter 1 is 0.077465280.
                if (PatientAge >= 83.25 && PatientAge < 83.5)
                {
                    if (idparameter == 1)
                        return 0.077465280;
                    if (idparameter == 2)
                        return 0.101715197;
                    if (idparameter == 3)
                        return 0.309973891;
                }
                // An age of 83.6 lands here. Parameter 3 is 0.311798707.
                if (PatientAge >= 83.5 && PatientAge < 83.75)
                {
                    if (idparameter == 1)
                        return 0.077895263;
                    if (idparameter == 2)
                        return 0.102283413;
                    if (idparameter == 3)
                        return 0.311798707;
                }
                // An age of 83.9 lands here. Parameter 2 is 0.102849953.
                if (PatientAge >= 83.75 && PatientAge < 84.0)
                {
                    if (idparameter == 1)
                        return 0.078323986;
                    if (idparameter == 2)
                        return 0.102849953;
                    if (idparameter == 3)
                        return 0.313618262;
                }
                // Exactly 84.0 matches here. All three values are higher than before.
                if (PatientAge >= 84.0 && PatientAge < 84.25)
                {
                    if (idparameter == 1)
                        return 0.078751454;
                    if (idparameter == 2)
                        return 0.103414826;
                    if (idparameter == 3)
                        return 0.315432574;
                }
                // An age of 84.3 lands here. Parameter 1 is 0.079177675.
                if (PatientAge >= 84.25 && PatientAge < 84.5)
                {
                    if (idparameter == 1)
                        return 0.079177675;
                    if (idparameter == 2)
                        return 0.103978043;
                    if (idparameter == 3)
                        return 0.317241660;
                }
                // An age of 84.6 lands here. Parameter 3 is 0.319045536.
                if (PatientAge >= 84.5 && PatientAge < 84.75)
                {
                    if (idparameter == 1)
                        return 0.079602656;
                    if (idparameter == 2)
                        return 0.104539612;
                    if (idparameter == 3)
                        return 0.319045536;
                }
                // An age of 84.9 lands here. Parameter 2 is 0.105099542.
                if (PatientAge >= 84.75 && PatientAge < 85.0)
                {
                    if (idparameter == 1)
                        return 0.080026404;
                    if (idparameter == 2)
                        return 0.105099542;
                    if (idparameter == 3)
                        return 0.320844219;
                }
                // Exactly 85.0 matches here. All three parameters keep rising.
                if (PatientAge >= 85.0 && PatientAge < 85.25)
                {
                    if (idparameter == 1)
                        return 0.080448924;
                    if (idparameter == 2)
                        return 0.105657843;
                    if (idparameter == 3)
                        return 0.322637725;
                }
                // An age of 85.3 lands here. Parameter 1 is 0.080870225.
                if (PatientAge >= 85.25 && PatientAge < 85.5)
                {
                    if (idparameter == 1)
                        return 0.080870225;
                    if (idparameter == 2)
                        return 0.106214524;
                    if (idparameter == 3)
                        return 0.324426071;
                }
                // An age of 85.6 lands here. Parameter 3 is 0.326209278.
                if (PatientAge >= 85.5 && PatientAge < 85.75)
                {
                    if (idparameter == 1)
                        return 0.081290313;
                    if (idparameter == 2)
                        return 0.106769595;
                    if (idparameter == 3)
                        return 0.326209278;
                }
                // An age of 85.9 lands here. Parameter 2 is 0.107323063.
                if (PatientAge >= 85.75 && PatientAge < 86.0)
                {
                    if (idparameter == 1)
                        return 0.081709194;
                    if (idparameter == 2)
                        return 0.107323063;
                    if (idparameter == 3)
                        return 0.327987368;
                }
                // Exactly 86.0 matches here. All three values are higher than before.
                if (PatientAge >= 86.0 && PatientAge < 86.25)
                {
                    if (idparameter == 1)
                        return 0.082126875;
                    if (idparameter == 2)
                        return 0.107874938;
                    if (idparameter == 3)
                        return 0.329760361;
                }
                // An age of 86.3 lands here. Parameter 1 is 0.082543362.
                if (PatientAge >= 86.25 && PatientAge < 86.5)
                {
                    if (idparameter == 1)
                        return 0.082543362;
                    if (idparameter == 2)
                        return 0.108425229;
                    if (idparameter == 3)
                        return 0.331528280;
                }
                // An age of 86.6 lands here. Parameter 3 is 0.333291143.
                if (PatientAge >= 86.5 && PatientAge < 86.75)
                {
                    if (idparameter == 1)
                        return 0.082958662;
                    if (idparameter == 2)
                        return 0.108973944;
                    if (idparameter == 3)
                        return 0.333291143;
                }
                // An age of 86.9 lands here. Parameter 2 is 0.109521092.
                if (PatientAge >= 86.75 && PatientAge < 87.0)
                {
                    if (idparameter == 1)
                        return 0.083372781;
                    if (idparameter == 2)
                        return 0.109521092;
                    if (idparameter == 3)
                        return 0.335048971;
                }
                // Exactly 87.0 matches here. All three parameters keep rising.
                if (PatientAge >= 87.0 && PatientAge < 87.25)
                {
                    if (idparameter == 1)
                        return 0.083785727;
                    if (idparameter == 2)
                        return 0.110066682;
                    if (idparameter == 3)
                        return 0.336801784;
                }
                // An age of 87.3 lands here. Parameter 1 is 0.084197504.
                if (PatientAge >= 87.25 && PatientAge < 87.5)
                {
                    if (idparameter == 1)
                        return 0.084197504;
                    if (idparameter == 2)
                        return 0.110610723;
                    if (idparameter == 3)
                        return 0.338549603;
                }
                // An age of 87.6 lands here. Parameter 3 is 0.340292453.
                if (PatientAge >= 87.5 && PatientAge < 87.75)
                {
                    if (idparameter == 1)
                        return 0.084608119;
                    if (idparameter == 2)
                        return 0.111153222;
                    if (idparameter == 3)
                        return 0.340292453;
                }
                // An age of 87.9 lands here. Parameter 2 is 0.111694188.
                if (PatientAge >= 87.75 && PatientAge < 88.0)
                {
                    if (idparameter == 1)
                        return 0.085017578;
                    if (idparameter == 2)
                        return 0.111694188;
                    if (idparameter == 3)
                        return 0.342030359;
                }
                // Exactly 88.0 matches here. All three values are higher than before.
                if (PatientAge >= 88.0 && PatientAge < 88.25)
                {
                    if (idparameter == 1)
                        return 0.085425888;
                    if (idparameter == 2)
                        return 0.112233630;
                    if (idparameter == 3)
                        return 0.343763346;
                }
                // An age of 88.3 lands here. Parameter 1 is 0.085833055.
                if (PatientAge >= 88.25 && PatientAge < 88.5)
                {
                    if (idparameter == 1)
                        return 0.085833055;
                    if (idparameter == 2)
                        return 0.112771555;
                    if (idparameter == 3)
                        return 0.345491441;
                }
                // An age of 88.6 lands here. Parameter 3 is 0.347214670.
                if (PatientAge >= 88.5 && PatientAge < 88.75)
                {
                    if (idparameter == 1)
                        return 0.086239085;
                    if (idparameter == 2)
                        return 0.113307973;
                    if (idparameter == 3)
                        return 0.347214670;
                }
                // An age of 88.9 lands here. Parameter 2 is 0.113842891.
                if (PatientAge >= 88.75 && PatientAge < 89.0)
                {
                    if (idparameter == 1)
                        return 0.086643983;
                    if (idparameter == 2)
                        return 0.113842891;
                    if (idparameter == 3)
                        return 0.348933058;
                }
                // Exactly 89.0 matches here. All three parameters keep rising.
                if (PatientAge >= 89.0 && PatientAge < 89.25)
                {
                    if (idparameter == 1)
                        return 0.087047756;
                    if (idparameter == 2)
                        return 0.114376316;
                    if (idparameter == 3)
                        return 0.350646630;
                }
                // An age of 89.3 lands here. Parameter 1 is 0.087450409.
                if (PatientAge >= 89.25 && PatientAge < 89.5)
                {
                    if (idparameter == 1)
                        return 0.087450409;
                    if (idparameter == 2)
                        return 0.114908258;
                    if (idparameter == 3)
                        return 0.352355414;
                }
                // An age of 89.6 lands here. Parameter 3 is 0.354059434.
                if (PatientAge >= 89.5 && PatientAge < 89.75)
                {
                    if (idparameter == 1)
                        return 0.087851949;
                    if (idparameter == 2)
                        return 0.115438724;
                    if (idparameter == 3)
                        return 0.354059434;
                }
                // An age of 89.9 lands here. Parameter 2 is 0.115967722.
                if (PatientAge >= 89.75 && PatientAge < 90.0)
                {
                    if (idparameter == 1)
                        return 0.088252381;
                    if (idparameter == 2)
                        return 0.115967722;
                    if (idparameter == 3)
                        return 0.355758716;
                }
                // Exactly 90.0 matches here. Parameter 1 now steps up by only about 0.0004 per
                // band (0.088252381 to 0.088651712).
                if (PatientAge >= 90.0 && PatientAge < 90.25)
                {
                    if (idparameter == 1)
                        return 0.088651712;
                    if (idparameter == 2)
                        return 0.116495259;
                    if (idparameter == 3)
                        return 0.357453286;
                }
                // An age of 90.3 lands here. Parameter 1 is 0.089049946.
                if (PatientAge >= 90.25 && PatientAge < 90.5)
                {
                    if (idparameter == 1)
                        return 0.089049946;
                    if (idparameter == 2)
                        return 0.117021345;
                    if (idparameter == 3)
                        return 0.359143169;
                }
                // An age of 90.6 lands here. Parameter 3 is 0.360828390.
                if (PatientAge >= 90.5 && PatientAge < 90.75)
                {
                    if (idparameter == 1)
                        return 0.089447090;
                    if (idparameter == 2)
                        return 0.117545985;
                    if (idparameter == 3)
                        return 0.360828390;
                }
                // An age of 90.9 lands here. Parameter 2 is 0.118069188.
                if (PatientAge >= 90.75 && PatientAge < 91.0)
                {
                    if (idparameter == 1)
                        return 0.089843148;
                    if (idparameter == 2)
                        return 0.118069188;
                    if (idparameter == 3)
                        return 0.362508972;
                }
                // Exactly 91.0 matches here. All three values are higher than before.
                if (PatientAge >= 91.0 && PatientAge < 91.25)
                {
                    if (idparameter == 1)
                        return 0.090238127;
                    if (idparameter == 2)
                        return 0.118590961;
                    if (idparameter == 3)
                        return 0.364184941;
                }
                // An age of 91.3 lands here. Parameter 1 is 0.090632032.
                if (PatientAge >= 91.25 && PatientAge < 91.5)
                {
                    if (idparameter == 1)
                        return 0.090632032;
                    if (idparameter == 2)
                        return 0.119111312;
                    if (idparameter == 3)
                        return 0.365856321;
                }
                // An age of 91.6 lands here. Parameter 3 is 0.367523134.
                if (PatientAge >= 91.5 && PatientAge < 91.75)
                {
                    if (idparameter == 1)
                        return 0.091024869;
                    if (idparameter == 2)
                        return 0.119630248;
                    if (idparameter == 3)
                        return 0.367523134;
                }
                // An age of 91.9 lands here. Parameter 2 is 0.120147777.
                if (PatientAge >= 91.75 && PatientAge < 92.0)
                {
                    if (idparameter == 1)
                        return 0.091416643;
                    if (idparameter == 2)
                        return 0.120147777;
                    if (idparameter == 3)
                        return 0.369185406;
                }
                // Exactly 92.0 matches here. All three parameters keep rising.
                if (PatientAge >= 92.0 && PatientAge < 92.25)
                {
                    if (idparameter == 1)
                        return 0.091807362;
                    if (idparameter == 2)
                        return 0.120663908;
                    if (idparameter == 3)
                        return 0.370843159;
                }
                // An age of 92.3 lands here. Parameter 1 is 0.092197030.
                if (PatientAge >= 92.25 && PatientAge < 92.5)
                {
                    if (idparameter == 1)
                        return 0.092197030;
                    if (idparameter == 2)
                        return 0.121178647;
                    if (idparameter == 3)
                        return 0.372496417;
                }
                // An age of 92.6 lands here. Parameter 3 is 0.374145204.
                if (PatientAge >= 92.5 && PatientAge < 92.75)
                {
                    if (idparameter == 1)
                        return 0.092585653;
                    if (idparameter == 2)
                        return 0.121692002;
                    if (idparameter == 3)
                        return 0.374145204;
                }
                // An age of 92.9 lands here. Parameter 2 is 0.122203980.
                if (PatientAge >= 92.75 && PatientAge < 93.0)
                {
                    if (idparameter == 1)
                        return 0.092973235;
                    if (idparameter == 2)
                        return 0.122203980;
                    if (idparameter == 3)
                        return 0.375789544;
                }
                // Exactly 93.0 matches here. All three values are higher than before.
                if (PatientAge >= 93.0 && PatientAge < 93.25)
                {
                    if (idparameter == 1)
                        return 0.093359781;
                    if (idparameter == 2)
                        return 0.122714586;
                    if (idparameter == 3)
                        return 0.377429460;
                }
                // An age of 93.3 lands here. Parameter 1 is 0.093745296.
                if (PatientAge >= 93.25 && PatientAge < 93.5)
                {
                    if (idparameter == 1)
                        return 0.093745296;
                    if (idparameter == 2)
                        return 0.123223828;
                    if (idparameter == 3)
                        return 0.379064976;
                }
                // An age of 93.6 lands here. Parameter 3 is 0.380696114.
                if (PatientAge >= 93.5 && PatientAge < 93.75)
                {
                    if (idparameter == 1)
                        return 0.094129784;
                    if (idparameter == 2)
                        return 0.123731712;
                    if (idparameter == 3)
                        return 0.380696114;
                }
                // An age of 93.9 lands here. Parameter 2 is 0.124238244.
                if (PatientAge >= 93.75 && PatientAge < 94.0)
                {
                    if (idparameter == 1)
                        return 0.094513251;
                    if (idparameter == 2)
                        return 0.124238244;
                    if (idparameter == 3)
                        return 0.382322899;
                }
                // Exactly 94.0 matches here. All three parameters keep rising.
                if (PatientAge >= 94.0 && PatientAge < 94.25)
                {
                    if (idparameter == 1)
                        return 0.094895700;
                    if (idparameter == 2)
                        return 0.124743431;
                    if (idparameter == 3)
                        return 0.383945353;
                }
                // An age of 94.3 lands here. Parameter 1 is 0.095277137.
                if (PatientAge >= 94.25 && PatientAge < 94.5)
                {
                    if (idparameter == 1)
                        return 0.095277137;
                    if (idparameter == 2)
                        return 0.125247280;
                    if (idparameter == 3)
                        return 0.385563499;
                }
                // An age of 94.6 lands here. Parameter 3 is 0.387177359.
                if (PatientAge >= 94.5 && PatientAge < 94.75)
                {
                    if (idparameter == 1)
                        return 0.095657566;
                    if (idparameter == 2)
                        return 0.125749796;
                    if (idparameter == 3)
                        return 0.387177359;
                }
                // Highest gender 0 band, holding that table's largest values for all three
                // parameters. An age of exactly 95.0 fails the < 95.0 test, matches nothing and
                // returns 0.0.
                if (PatientAge >= 94.75 && PatientAge < 95.0)
                {
                    if (idparameter == 1)
                        return 0.096036991;
                    if (idparameter == 2)
                        return 0.126250986;
                    if (idparameter == 3)
                        return 0.388786956;
                }
            }
            else if (gender == 1)
            {
                // Reached only when gender is exactly 1; this is the table's lowest band. At age
                // 3.1, parameter 1 is 0.268665390 here against 0.149455893 in the gender 0 table,
                // and ages under 3.0 still return 0.0.
                if (PatientAge >= 3.0 && PatientAge < 3.25)
                {
                    if (idparameter == 1)
                        return 0.268665390;
                    if (idparameter == 2)
                        return 0.313300389;
                    if (idparameter == 3)
                        return 0.080526237;
                }
                // An age of exactly 3.25 lands here. All three gender 1 parameters fall from the
                // 3.0 band; parameter 1 is 0.247291282.
                if (PatientAge >= 3.25 && PatientAge < 3.5)
                {
                    if (idparameter == 1)
                        return 0.247291282;
                    if (idparameter == 2)
                        return 0.288280448;
                    if (idparameter == 3)
                        return 0.077631527;
                }
                // An age of 3.6 lands here. Parameter 2 is 0.265145552 and all three values keep
                // falling.
                if (PatientAge >= 3.5 && PatientAge < 3.75)
                {
                    if (idparameter == 1)
                        return 0.227528531;
                    if (idparameter == 2)
                        return 0.265145552;
                    if (idparameter == 3)
                        return 0.074930735;
                }
                // An age of 3.9 lands here. Parameter 3 is 0.072381303; unlike gender 0, this
                // table's parameter 3 falls from the start.
                if (PatientAge >= 3.75 && PatientAge < 4.0)
                {
                    if (idparameter == 1)
                        return 0.209176950;
                    if (idparameter == 2)
                        return 0.243660411;
                    if (idparameter == 3)
                        return 0.072381303;
                }
                // Exactly 4.0 matches here. All three parameters are lower than in the 3.75 band.
                if (PatientAge >= 4.0 && PatientAge < 4.25)
                {
                    if (idparameter == 1)
                        return 0.192097646;
                    if (idparameter == 2)
                        return 0.223661208;
                    if (idparameter == 3)
                        return 0.069945704;
                }
                // An age of 4.3 lands here. Parameter 1 is 0.176174950.
                if (PatientAge >= 4.25 && PatientAge < 4.5)
                {
                    if (idparameter == 1)
                        return 0.176174950;
                    if (idparameter == 2)
                        return 0.205011666;
                    if (idparameter == 3)
                        return 0.067589726;
                }
                // An age of 4.6 lands here. Parameter 2 is 0.187599579.
                if (PatientAge >= 4.5 && PatientAge < 4.75)
                {
                    if (idparameter == 1)
                        return 0.161313729;
                    if (idparameter == 2)
                        return 0.187599579;
                    if (idparameter == 3)
                        return 0.065283288;
                }
                // An age of 4.8 lands here. Parameter 3 is 0.063005418.
                if (PatientAge >= 4.75 && PatientAge < 5.0)
                {
                    if (idparameter == 1)
                        return 0.147444278;
                    if (idparameter == 2)
                        return 0.171342117;
                    if (idparameter == 3)
                        return 0.063005418;
                }
                // Exactly 5.0 matches here. All three parameters keep falling.
                if (PatientAge >= 5.0 && PatientAge < 5.25)
                {
                    if (idparameter == 1)
                        return 0.134502704;
                    if (idparameter == 2)
                        return 0.156163622;
                    if (idparameter == 3)
                        return 0.060745687;
                }
                // An age of 5.3 lands here. Parameter 1 is 0.122430067.
                if (PatientAge >= 5.25 && PatientAge < 5.5)
                {
                    if (idparameter == 1)
                        return 0.122430067;
                    if (idparameter == 2)
                        return 0.141994266;
                    if (idparameter == 3)
                        return 0.058496974;
                }
                // An age of 5.6 lands here. Parameter 2 is 0.128779429.
                if (PatientAge >= 5.5 && PatientAge < 5.75)
                {
                    if (idparameter == 1)
                        return 0.111182404;
                    if (idparameter == 2)
                        return 0.128779429;
                    if (idparameter == 3)
                        return 0.056259790;
                }
                // An age of 5.9 lands here. Parameter 3 is 0.054039438.
                if (PatientAge >= 5.75 && PatientAge < 6.0)
                {
                    if (idparameter == 1)
                        return 0.100721949;
                    if (idparameter == 2)
                        return 0.116471401;
                    if (idparameter == 3)
                        return 0.054039438;
                }
                // Exactly 6.0 matches here. All three values are lower than before.
                if (PatientAge >= 6.0 && PatientAge < 6.25)
                {
                    if (idparameter == 1)
                        return 0.091010919;
                    if (idparameter == 2)
                        return 0.105023469;
                    if (idparameter == 3)
                        return 0.051845823;
                }
                // An age of 6.3 lands here. Parameter 1 is 0.082012215.
                if (PatientAge >= 6.25 && PatientAge < 6.5)
                {
                    if (idparameter == 1)
                        return 0.082012215;
                    if (idparameter == 2)
                        return 0.094390462;
                    if (idparameter == 3)
                        return 0.049692078;
                }
                // An age of 6.6 lands here. Parameter 2 is 0.084528851.
                if (PatientAge >= 6.5 && PatientAge < 6.75)
                {
                    if (idparameter == 1)
                        return 0.073690041;
                    if (idparameter == 2)
                        return 0.084528851;
                    if (idparameter == 3)
                        return 0.047589678;
                }
                // An age of 6.9 lands here. Parameter 3 is 0.045544128.
                if (PatientAge >= 6.75 && PatientAge < 7.0)
                {
                    if (idparameter == 1)
                        return 0.066010098;
                    if (idparameter == 2)
                        return 0.075397095;
                    if (idparameter == 3)
                        return 0.045544128;
                }
                // Exactly 7.0 matches here. All three parameters keep falling.
                if (PatientAge >= 7.0 && PatientAge < 7.25)
                {
                    if (idparameter == 1)
                        return 0.058939630;
                    if (idparameter == 2)
                        return 0.066955942;
                    if (idparameter == 3)
                        return 0.043555518;
                }
                // An age of 7.3 lands here. Parameter 1 is 0.052447494.
                if (PatientAge >= 7.25 && PatientAge < 7.5)
                {
                    if (idparameter == 1)
                        return 0.052447494;
                    if (idparameter == 2)
                        return 0.059168418;
                    if (idparameter == 3)
                        return 0.041618684;
                }
                // An age of 7.6 lands here. Parameter 2 is 0.051999337.
                if (PatientAge >= 7.5 && PatientAge < 7.75)
                {
                    if (idparameter == 1)
                        return 0.046503680;
                    if (idparameter == 2)
                        return 0.051999337;
                    if (idparameter == 3)
                        return 0.039726691;
                }
                // An age of 7.9 lands here. Parameter 3 is 0.037872312.
                if (PatientAge >= 7.75 && PatientAge < 8.0)
                {
                    if (idparameter == 1)
                        return 0.041073944;
                    if (idparameter == 2)
                        return 0.045410721;
                    if (idparameter == 3)
                        return 0.037872312;
                }
                // Exactly 8.0 matches here. All three values are lower than before.
                if (PatientAge >= 8.0 && PatientAge < 8.25)
                {
                    if (idparameter == 1)
                        return 0.036122984;
                    if (idparameter == 2)
                        return 0.039364403;
                    if (idparameter == 3)
                        return 0.036047020;
                }
                // An age of 8.3 lands here. Parameter 1 is 0.031618633.
                if (PatientAge >= 8.25 && PatientAge < 8.5)
                {
                    if (idparameter == 1)
                        return 0.031618633;
                    if (idparameter == 2)
                        return 0.033825477;
                    if (idparameter == 3)
                        return 0.034243441;
                }
                // An age of 8.6 lands here. Parameter 2 is 0.028762004.
                if (PatientAge >= 8.5 && PatientAge < 8.75)
                {
                    if (idparameter == 1)
                        return 0.027531571;
                    if (idparameter == 2)
                        return 0.028762004;
                    if (idparameter == 3)
                        return 0.032456688;
                }
                // Last gender 1 band in this stretch where parameter 2 (0.024144699) is above
                // parameter 1 (0.023835014).
                if (PatientAge >= 8.75 && PatientAge < 9.0)
                {
                    if (idparameter == 1)
                        return 0.023835014;
                    if (idparameter == 2)
                        return 0.024144699;
                    if (idparameter == 3)
                        return 0.030682778;
                }
                // Parameter 1 (0.020503561) is above parameter 2 (0.019945763) here, the reverse
                // of the 8.75 band.
                if (PatientAge >= 9.0 && PatientAge < 9.25)
                {
                    if (idparameter == 1)
                        return 0.020503561;
                    if (idparameter == 2)
                        return 0.019945763;
                    if (idparameter == 3)
                        return 0.028926881;
                }
                // An age of 9.3 lands here. Parameter 2 is 0.016129752.
                if (PatientAge >= 9.25 && PatientAge < 9.5)
                {
                    if (idparameter == 1)
                        return 0.017504253;
                    if (idparameter == 2)
                        return 0.016129752;
                    if (idparameter == 3)
                        return 0.027199170;
                }
                // An age of 9.6 lands here. Parameter 3 is 0.025508116.
                if (PatientAge >= 9.5 && PatientAge < 9.75)
                {
                    if (idparameter == 1)
                        return 0.014801576;
                    if (idparameter == 2)
                        return 0.012658692;
                    if (idparameter == 3)
                        return 0.025508116;
                }
                // An age of 9.9 lands here. Parameter 1 is 0.012363893.
                if (PatientAge >= 9.75 && PatientAge < 10.0)
                {
                    if (idparameter == 1)
                        return 0.012363893;
                    if (idparameter == 2)
                        return 0.009498632;
                    if (idparameter == 3)
                        return 0.023860817;
                }
                // Exactly 10.0 matches here. All three parameters keep falling.
                if (PatientAge >= 10.0 && PatientAge < 10.25)
                {
                    if (idparameter == 1)
                        return 0.010163041;
                    if (idparameter == 2)
                        return 0.006619247;
                    if (idparameter == 3)
                        return 0.022262836;
                }
                // An age of 10.3 lands here. Parameter 2 is 0.003993386.
                if (PatientAge >= 10.25 && PatientAge < 10.5)
                {
                    if (idparameter == 1)
                        return 0.008173904;
                    if (idparameter == 2)
                        return 0.003993386;
                    if (idparameter == 3)
                        return 0.020716771;
                }
                // Last gender 1 band with a positive parameter 2 (0.001596692); the next band's
                // value is negative.
                if (PatientAge >= 10.5 && PatientAge < 10.75)
                {
                    if (idparameter == 1)
                        return 0.006374035;
                    if (idparameter == 2)
                        return 0.001596692;
                    if (idparameter == 3)
                        return 0.019223017;
                }
                // First negative parameter 2 for gender 1 (-0.000592797), while parameters 1 and 3
                // are still positive.
                if (PatientAge >= 10.75 && PatientAge < 11.0)
                {
                    if (idparameter == 1)
                        return 0.004743263;
                    if (idparameter == 2)
                        return -0.000592797;
                    if (idparameter == 3)
                        return 0.017780285;
                }
                // An age of 11.1 lands here. Parameter 1 is 0.003261599.
                if (PatientAge >= 11.0 && PatientAge < 11.25)
                {
                    if (idparameter == 1)
                        return 0.003261599;
                    if (idparameter == 2)
                        return -0.002596684;
                    if (idparameter == 3)
                        return 0.016386321;
                }
                // An age of 11.3 lands here. Parameter 3 is 0.015039025.
                if (PatientAge >= 11.25 && PatientAge < 11.5)
                {
                    if (idparameter == 1)
                        return 0.001909129;
                    if (idparameter == 2)
                        return -0.004436324;
                    if (idparameter == 3)
                        return 0.015039025;
                }
                // Last gender 1 band with a positive parameter 1 (0.000667958); the next band's
                // value is negative.
                if (PatientAge >= 11.5 && PatientAge < 11.75)
                {
                    if (idparameter == 1)
                        return 0.000667958;
                    if (idparameter == 2)
                        return -0.006130980;
                    if (idparameter == 3)
                        return 0.013735544;
                }
                // First negative parameter 1 for gender 1 (-0.000477921); only parameter 3 remains
                // positive.
                if (PatientAge >= 11.75 && PatientAge < 12.0)
                {
                    if (idparameter == 1)
                        return -0.000477921;
                    if (idparameter == 2)
                        return -0.007697960;
                    if (idparameter == 3)
                        return 0.012473357;
                }
                // Exactly 12.0 matches here. All three parameters keep falling.
                if (PatientAge >= 12.0 && PatientAge < 12.25)
                {
                    if (idparameter == 1)
                        return -0.001542841;
                    if (idparameter == 2)
                        return -0.009152836;
                    if (idparameter == 3)
                        return 0.011249676;
                }
                // An age of 12.4 lands here. Parameter 2 is -0.010509632.
                if (PatientAge >= 12.25 && PatientAge < 12.5)
                {
                    if (idparameter == 1)
                        return -0.002539650;
                    if (idparameter == 2)
                        return -0.010509632;
                    if (idparameter == 3)
                        return 0.010061673;
                }
                // An age of 12.6 lands here. Parameter 3 is 0.008906173.
                if (PatientAge >= 12.5 && PatientAge < 12.75)
                {
                    if (idparameter == 1)
                        return -0.003479867;
                    if (idparameter == 2)
                        return -0.011780991;
                    if (idparameter == 3)
                        return 0.008906173;
                }
                // An age of 12.9 lands here. Parameter 1 is -0.004373833.
                if (PatientAge >= 12.75 && PatientAge < 13.0)
                {
                    if (idparameter == 1)
                        return -0.004373833;
                    if (idparameter == 2)
                        return -0.012978324;
                    if (idparameter == 3)
                        return 0.007780630;
                }
                // Exactly 13.0 matches here. All three values are lower than before.
                if (PatientAge >= 13.0 && PatientAge < 13.25)
                {
                    if (idparameter == 1)
                        return -0.005230790;
                    if (idparameter == 2)
                        return -0.014111829;
                    if (idparameter == 3)
                        return 0.006683240;
                }
                // An age of 13.3 lands here. Parameter 2 is -0.015189926.
                if (PatientAge >= 13.25 && PatientAge < 13.5)
                {
                    if (idparameter == 1)
                        return -0.006058712;
                    if (idparameter == 2)
                        return -0.015189926;
                    if (idparameter == 3)
                        return 0.005612291;
                }
                // An age of 13.6 lands here. Parameter 3 is 0.004566151.
                if (PatientAge >= 13.5 && PatientAge < 13.75)
                {
                    if (idparameter == 1)
                        return -0.006864622;
                    if (idparameter == 2)
                        return -0.016219896;
                    if (idparameter == 3)
                        return 0.004566151;
                }
                // An age of 13.9 lands here. Parameter 1 is -0.007654838.
                if (PatientAge >= 13.75 && PatientAge < 14.0)
                {
                    if (idparameter == 1)
                        return -0.007654838;
                    if (idparameter == 2)
                        return -0.017208344;
                    if (idparameter == 3)
                        return 0.003543593;
                }
                // Exactly 14.0 matches here. All three parameters keep falling.
                if (PatientAge >= 14.0 && PatientAge < 14.25)
                {
                    if (idparameter == 1)
                        return -0.008435044;
                    if (idparameter == 2)
                        return -0.018161267;
                    if (idparameter == 3)
                        return 0.002543650;
                }
                // An age of 14.4 lands here. Parameter 2 is -0.019084116.
                if (PatientAge >= 14.25 && PatientAge < 14.5)
                {
                    if (idparameter == 1)
                        return -0.009210354;
                    if (idparameter == 2)
                        return -0.019084116;
                    if (idparameter == 3)
                        return 0.001565448;
                }
                // Last gender 1 band with a positive parameter 3 in this stretch (0.000607958).
                if (PatientAge >= 14.5 && PatientAge < 14.75)
                {
                    if (idparameter == 1)
                        return -0.009985369;
                    if (idparameter == 2)
                        return -0.019981846;
                    if (idparameter == 3)
                        return 0.000607958;
                }
                // First negative parameter 3 for gender 1 (-0.000329721), so all three values are
                // negative from here.
                if (PatientAge >= 14.75 && PatientAge < 15.0)
                {
                    if (idparameter == 1)
                        return -0.010764225;
                    if (idparameter == 2)
                        return -0.020858964;
                    if (idparameter == 3)
                        return -0.000329721;
                }
                // Exactly 15.0 matches here. All three parameters keep falling.
                if (PatientAge >= 15.0 && PatientAge < 15.25)
                {
                    if (idparameter == 1)
                        return -0.011550642;
                    if (idparameter == 2)
                        return -0.021719570;
                    if (idparameter == 3)
                        return -0.001248480;
                }
                // An age of 15.3 lands here. Parameter 1 is -0.012347960.
                if (PatientAge >= 15.25 && PatientAge < 15.5)
                {
                    if (idparameter == 1)
                        return -0.012347960;
                    if (idparameter == 2)
                        return -0.022567395;
                    if (idparameter == 3)
                        return -0.002149073;
                }
                // An age of 15.6 lands here. Parameter 3 is -0.003032036.
                if (PatientAge >= 15.5 && PatientAge < 15.75)
                {
                    if (idparameter == 1)
                        return -0.013159162;
                    if (idparameter == 2)
                        return -0.023405825;
                    if (idparameter == 3)
                        return -0.003032036;
                }
                // An age of 15.9 lands here. Parameter 2 is -0.024237441.
                if (PatientAge >= 15.75 && PatientAge < 16.0)
                {
                    if (idparameter == 1)
                        return -0.013986062;
                    if (idparameter == 2)
                        return -0.024237441;
                    if (idparameter == 3)
                        return -0.003897727;
                }
                // Exactly 16.0 matches here. All three values are lower than before.
                if (PatientAge >= 16.0 && PatientAge < 16.25)
                {
                    if (idparameter == 1)
                        return -0.014829047;
                    if (idparameter == 2)
                        return -0.025063881;
                    if (idparameter == 3)
                        return -0.004746278;
                }
                // An age of 16.3 lands here. Parameter 1 is -0.015688345.
                if (PatientAge >= 16.25 && PatientAge < 16.5)
                {
                    if (idparameter == 1)
                        return -0.015688345;
                    if (idparameter == 2)
                        return -0.025886584;
                    if (idparameter == 3)
                        return -0.005577625;
                }
                // An age of 16.6 lands here. Parameter 3 is -0.006391723.
                if (PatientAge >= 16.5 && PatientAge < 16.75)
                {
                    if (idparameter == 1)
                        return -0.016564132;
                    if (idparameter == 2)
                        return -0.026706864;
                    if (idparameter == 3)
                        return -0.006391723;
                }
                // An age of 16.9 lands here. Parameter 2 is -0.027525920.
                if (PatientAge >= 16.75 && PatientAge < 17.0)
                {
                    if (idparameter == 1)
                        return -0.017456541;
                    if (idparameter == 2)
                        return -0.027525920;
                    if (idparameter == 3)
                        return -0.007188664;
                }
                // Exactly 17.0 matches here. All three parameters keep falling.
                if (PatientAge >= 17.0 && PatientAge < 17.25)
                {
                    if (idparameter == 1)
                        return -0.018365664;
                    if (idparameter == 2)
                        return -0.028344845;
                    if (idparameter == 3)
                        return -0.007968582;
                }
                // An age of 17.3 lands here. Parameter 1 is -0.019291558.
                if (PatientAge >= 17.25 && PatientAge < 17.5)
                {
                    if (idparameter == 1)
                        return -0.019291558;
                    if (idparameter == 2)
                        return -0.029164636;
                    if (idparameter == 3)
                        return -0.008731663;
                }
                // An age of 17.6 lands here. Parameter 3 is -0.009478100.
                if (PatientAge >= 17.5 && PatientAge < 17.75)
                {
                    if (idparameter == 1)
                        return -0.020234248;
                    if (idparameter == 2)
                        return -0.029986204;
                    if (idparameter == 3)
                        return -0.009478100;
                }
                // An age of 17.9 lands here. Parameter 2 is -0.030810378.
                if (PatientAge >= 17.75 && PatientAge < 18.0)
                {
                    if (idparameter == 1)
                        return -0.021193730;
                    if (idparameter == 2)
                        return -0.030810378;
                    if (idparameter == 3)
                        return -0.010208079;
                }
                // Exactly 18.0 matches here. All three values are lower than before.
                if (PatientAge >= 18.0 && PatientAge < 18.25)
                {
                    if (idparameter == 1)
                        return -0.022169975;
                    if (idparameter == 2)
                        return -0.031637911;
                    if (idparameter == 3)
                        return -0.010921835;
                }
                // An age of 18.3 lands here. Parameter 1 is -0.023162931.
                if (PatientAge >= 18.25 && PatientAge < 18.5)
                {
                    if (idparameter == 1)
                        return -0.023162931;
                    if (idparameter == 2)
                        return -0.032469492;
                    if (idparameter == 3)
                        return -0.011619668;
                }
                // An age of 18.6 lands here. Parameter 3 is -0.012302024.
                if (PatientAge >= 18.5 && PatientAge < 18.75)
                {
                    if (idparameter == 1)
                        return -0.024172528;
                    if (idparameter == 2)
                        return -0.033305744;
                    if (idparameter == 3)
                        return -0.012302024;
                }
                // An age of 18.9 lands here. Parameter 2 is -0.034147093.
                if (PatientAge >= 18.75 && PatientAge < 19.0)
                {
                    if (idparameter == 1)
                        return -0.025198482;
                    if (idparameter == 2)
                        return -0.034147093;
                    if (idparameter == 3)
                        return -0.012969396;
                }
                // Exactly 19.0 matches here. All three parameters keep falling.
                if (PatientAge >= 19.0 && PatientAge < 19.25)
                {
                    if (idparameter == 1)
                        return -0.026239075;
                    if (idparameter == 2)
                        return -0.034992853;
                    if (idparameter == 3)
                        return -0.013622212;
                }
                // An age of 19.3 lands here. Parameter 1 is -0.027292050.
                if (PatientAge >= 19.25 && PatientAge < 19.5)
                {
                    if (idparameter == 1)
                        return -0.027292050;
                    if (idparameter == 2)
                        return -0.035841901;
                    if (idparameter == 3)
                        return -0.014260787;
                }
                // An age of 19.6 lands here. Parameter 3 is -0.014885384.
                if (PatientAge >= 19.5 && PatientAge < 19.75)
                {
                    if (idparameter == 1)
                        return -0.028355303;
                    if (idparameter == 2)
                        return -0.036693191;
                    if (idparameter == 3)
                        return -0.014885384;
                }
                // An age of 19.9 lands here. Parameter 2 is -0.037545753.
                if (PatientAge >= 19.75 && PatientAge < 20.0)
                {
                    if (idparameter == 1)
                        return -0.029426871;
                    if (idparameter == 2)
                        return -0.037545753;
                    if (idparameter == 3)
                        return -0.015496245;
                }
                // Exactly 20.0 matches here. All three values are lower than before.
                if (PatientAge >= 20.0 && PatientAge < 20.25)
                {
                    if (idparameter == 1)
                        return -0.030504927;
                    if (idparameter == 2)
                        return -0.038398682;
                    if (idparameter == 3)
                        return -0.016093567;
                }
                // An age of 20.3 lands here. Parameter 1 is -0.031587769.
                if (PatientAge >= 20.25 && PatientAge < 20.5)
                {
                    if (idparameter == 1)
                        return -0.031587769;
                    if (idparameter == 2)
                        return -0.039251141;
                    if (idparameter == 3)
                        return -0.016677547;
                }
                // An age of 20.6 lands here. Parameter 3 is -0.017248381.
                if (PatientAge >= 20.5 && PatientAge < 20.75)
                {
                    if (idparameter == 1)
                        return -0.032673810;
                    if (idparameter == 2)
                        return -0.040102350;
                    if (idparameter == 3)
                        return -0.017248381;
                }
                // An age of 20.9 lands here. Parameter 2 is -0.040951585.
                if (PatientAge >= 20.75 && PatientAge < 21.0)
                {
                    if (idparameter == 1)
                        return -0.033761571;
                    if (idparameter == 2)
                        return -0.040951585;
                    if (idparameter == 3)
                        return -0.017806264;
                }
                // Exactly 21.0 matches here. All three parameters keep falling.
                if (PatientAge >= 21.0 && PatientAge < 21.25)
                {
                    if (idparameter == 1)
                        return -0.034849674;
                    if (idparameter == 2)
                        return -0.041798173;
                    if (idparameter == 3)
                        return -0.018351395;
                }
                // An age of 21.3 lands here. Parameter 1 is -0.035936835.
                if (PatientAge >= 21.25 && PatientAge < 21.5)
                {
                    if (idparameter == 1)
                        return -0.035936835;
                    if (idparameter == 2)
                        return -0.042641491;
                    if (idparameter == 3)
                        return -0.018883953;
                }
                // An age of 21.6 lands here. Parameter 3 is -0.019404038.
                if (PatientAge >= 21.5 && PatientAge < 21.75)
                {
                    if (idparameter == 1)
                        return -0.037021857;
                    if (idparameter == 2)
                        return -0.043480959;
                    if (idparameter == 3)
                        return -0.019404038;
                }
                // An age of 21.9 lands here. Parameter 2 is -0.044316039.
                if (PatientAge >= 21.75 && PatientAge < 22.0)
                {
                    if (idparameter == 1)
                        return -0.038103626;
                    if (idparameter == 2)
                        return -0.044316039;
                    if (idparameter == 3)
                        return -0.019911739;
                }
                // Exactly 22.0 matches here. All three values are lower than before.
                if (PatientAge >= 22.0 && PatientAge < 22.25)
                {
                    if (idparameter == 1)
                        return -0.039181104;
                    if (idparameter == 2)
                        return -0.045146233;
                    if (idparameter == 3)
                        return -0.020407135;
                }
                // An age of 22.3 lands here. Parameter 1 is -0.040253324.
                if (PatientAge >= 22.25 && PatientAge < 22.5)
                {
                    if (idparameter == 1)
                        return -0.040253324;
                    if (idparameter == 2)
                        return -0.045971078;
                    if (idparameter == 3)
                        return -0.020890282;
                }
                // An age of 22.6 lands here. Parameter 3 is -0.021361156.
                if (PatientAge >= 22.5 && PatientAge < 22.75)
                {
                    if (idparameter == 1)
                        return -0.041319333;
                    if (idparameter == 2)
                        return -0.046790090;
                    if (idparameter == 3)
                        return -0.021361156;
                }
                // An age of 22.9 lands here. Parameter 2 is -0.047602180.
                if (PatientAge >= 22.75 && PatientAge < 23.0)
                {
                    if (idparameter == 1)
                        return -0.042377635;
                    if (idparameter == 2)
                        return -0.047602180;
                    if (idparameter == 3)
                        return -0.021819688;
                }
                // Exactly 23.0 matches here. All three parameters keep falling.
                if (PatientAge >= 23.0 && PatientAge < 23.25)
                {
                    if (idparameter == 1)
                        return -0.043426446;
                    if (idparameter == 2)
                        return -0.048405921;
                    if (idparameter == 3)
                        return -0.022265797;
                }
                // An age of 23.3 lands here. Parameter 1 is -0.044464093.
                if (PatientAge >= 23.25 && PatientAge < 23.5)
                {
                    if (idparameter == 1)
                        return -0.044464093;
                    if (idparameter == 2)
                        return -0.049199977;
                    if (idparameter == 3)
                        return -0.022699429;
                }
                // An age of 23.6 lands here. Parameter 3 is -0.023120605.
                if (PatientAge >= 23.5 && PatientAge < 23.75)
                {
                    if (idparameter == 1)
                        return -0.045489020;
                    if (idparameter == 2)
                        return -0.049983104;
                    if (idparameter == 3)
                        return -0.023120605;
                }
                // An age of 23.9 lands here. Parameter 2 is -0.050754142.
                if (PatientAge >= 23.75 && PatientAge < 24.0)
                {
                    if (idparameter == 1)
                        return -0.046499773;
                    if (idparameter == 2)
                        return -0.050754142;
                    if (idparameter == 3)
                        return -0.023529361;
                }
                // Exactly 24.0 matches here. All three values are lower than before.
                if (PatientAge >= 24.0 && PatientAge < 24.25)
                {
                    if (idparameter == 1)
                        return -0.047495000;
                    if (idparameter == 2)
                        return -0.051512011;
                    if (idparameter == 3)
                        return -0.023925738;
                }
                // An age of 24.3 lands here. Parameter 1 is -0.048473443.
                if (PatientAge >= 24.25 && PatientAge < 24.5)
                {
                    if (idparameter == 1)
                        return -0.048473443;
                    if (idparameter == 2)
                        return -0.052255708;
                    if (idparameter == 3)
                        return -0.024309772;
                }
                // An age of 24.6 lands here. Parameter 3 is -0.024681470.
                if (PatientAge >= 24.5 && PatientAge < 24.75)
                {
                    if (idparameter == 1)
                        return -0.049433929;
                    if (idparameter == 2)
                        return -0.052984297;
                    if (idparameter == 3)
                        return -0.024681470;
                }
                // An age of 24.9 lands here. Parameter 2 is -0.053696913.
                if (PatientAge >= 24.75 && PatientAge < 25.0)
                {
                    if (idparameter == 1)
                        return -0.050375369;
                    if (idparameter == 2)
                        return -0.053696913;
                    if (idparameter == 3)
                        return -0.025040809;
                }
                // Exactly 25.0 matches here. All three parameters keep falling.
                if (PatientAge >= 25.0 && PatientAge < 25.25)
                {
                    if (idparameter == 1)
                        return -0.051296751;
                    if (idparameter == 2)
                        return -0.054392748;
                    if (idparameter == 3)
                        return -0.025387753;
                }
                // An age of 25.3 lands here. Parameter 1 is -0.052197135.
                if (PatientAge >= 25.25 && PatientAge < 25.5)
                {
                    if (idparameter == 1)
                        return -0.052197135;
                    if (idparameter == 2)
                        return -0.055071056;
                    if (idparameter == 3)
                        return -0.025722253;
                }
                // An age of 25.6 lands here. Parameter 3 is -0.026044201.
                if (PatientAge >= 25.5 && PatientAge < 25.75)
                {
                    if (idparameter == 1)
                        return -0.053075649;
                    if (idparameter == 2)
                        return -0.055731144;
                    if (idparameter == 3)
                        return -0.026044201;
                }
                // An age of 25.9 lands here. Parameter 2 is -0.056372372.
                if (PatientAge >= 25.75 && PatientAge < 26.0)
                {
                    if (idparameter == 1)
                        return -0.053931487;
                    if (idparameter == 2)
                        return -0.056372372;
                    if (idparameter == 3)
                        return -0.026353481;
                }
                // Exactly 26.0 matches here. All three values are lower than before.
                if (PatientAge >= 26.0 && PatientAge < 26.25)
                {
                    if (idparameter == 1)
                        return -0.054763900;
                    if (idparameter == 2)
                        return -0.056994145;
                    if (idparameter == 3)
                        return -0.026649986;
                }
                // An age of 26.3 lands here. Parameter 1 is -0.055572198.
                if (PatientAge >= 26.25 && PatientAge < 26.5)
                {
                    if (idparameter == 1)
                        return -0.055572198;
                    if (idparameter == 2)
                        return -0.057595918;
                    if (idparameter == 3)
                        return -0.026933591;
                }
                // An age of 26.6 lands here. Parameter 3 is -0.027204135.
                if (PatientAge >= 26.5 && PatientAge < 26.75)
                {
                    if (idparameter == 1)
                        return -0.056355743;
                    if (idparameter == 2)
                        return -0.058177185;
                    if (idparameter == 3)
                        return -0.027204135;
                }
                // An age of 26.9 lands here. Parameter 2 is -0.058737482.
                if (PatientAge >= 26.75 && PatientAge < 27.0)
                {
                    if (idparameter == 1)
                        return -0.057113947;
                    if (idparameter == 2)
                        return -0.058737482;
                    if (idparameter == 3)
                        return -0.027461456;
                }
                // Exactly 27.0 matches here. All three parameters keep falling.
                if (PatientAge >= 27.0 && PatientAge < 27.25)
                {
                    if (idparameter == 1)
                        return -0.057846269;
                    if (idparameter == 2)
                        return -0.059276379;
                    if (idparameter == 3)
                        return -0.027705410;
                }
                // An age of 27.3 lands here. Parameter 1 is -0.058552184.
                if (PatientAge >= 27.25 && PatientAge < 27.5)
                {
                    if (idparameter == 1)
                        return -0.058552184;
                    if (idparameter == 2)
                        return -0.059793386;
                    if (idparameter == 3)
                        return -0.027935854;
                }
                // An age of 27.6 lands here. Parameter 3 is -0.028152580.
                if (PatientAge >= 27.5 && PatientAge < 27.75)
                {
                    if (idparameter == 1)
                        return -0.059231177;
                    if (idparameter == 2)
                        return -0.060287942;
                    if (idparameter == 3)
                        return -0.028152580;
                }
                // An age of 27.9 lands here. Parameter 2 is -0.060759523.
                if (PatientAge >= 27.75 && PatientAge < 28.0)
                {
                    if (idparameter == 1)
                        return -0.059882776;
                    if (idparameter == 2)
                        return -0.060759523;
                    if (idparameter == 3)
                        return -0.028355363;
                }
                // Exactly 28.0 matches here. All three values are lower than before.
                if (PatientAge >= 28.0 && PatientAge < 28.25)
                {
                    if (idparameter == 1)
                        return -0.060506549;
                    if (idparameter == 2)
                        return -0.061207648;
                    if (idparameter == 3)
                        return -0.028543983;
                }
                // An age of 28.3 lands here. Parameter 1 is -0.061102100.
                if (PatientAge >= 28.25 && PatientAge < 28.5)
                {
                    if (idparameter == 1)
                        return -0.061102100;
                    if (idparameter == 2)
                        return -0.061631871;
                    if (idparameter == 3)
                        return -0.028718229;
                }
                // An age of 28.6 lands here. Parameter 3 is -0.028877899.
                if (PatientAge >= 28.5 && PatientAge < 28.75)
                {
                    if (idparameter == 1)
                        return -0.061669069;
                    if (idparameter == 2)
                        return -0.062031784;
                    if (idparameter == 3)
                        return -0.028877899;
                }
                // An age of 28.9 lands here. Parameter 2 is -0.062407010.
                if (PatientAge >= 28.75 && PatientAge < 29.0)
                {
                    if (idparameter == 1)
                        return -0.062207131;
                    if (idparameter == 2)
                        return -0.062407010;
                    if (idparameter == 3)
                        return -0.029022808;
                }
                // Parameter 1 (-0.062715991) is still just above parameter 2 (-0.062757208) in
                // this band.
                if (PatientAge >= 29.0 && PatientAge < 29.25)
                {
                    if (idparameter == 1)
                        return -0.062715991;
                    if (idparameter == 2)
                        return -0.062757208;
                    if (idparameter == 3)
                        return -0.029152780;
                }
                // Parameter 1 (-0.063195385) drops below parameter 2 (-0.063082064) here, the
                // reverse of the 29.0 band.
                if (PatientAge >= 29.25 && PatientAge < 29.5)
                {
                    if (idparameter == 1)
                        return -0.063195385;
                    if (idparameter == 2)
                        return -0.063082064;
                    if (idparameter == 3)
                        return -0.029267656;
                }
                // An age of 29.6 lands here. Parameter 3 is -0.029367323.
                if (PatientAge >= 29.5 && PatientAge < 29.75)
                {
                    if (idparameter == 1)
                        return -0.063645074;
                    if (idparameter == 2)
                        return -0.063381294;
                    if (idparameter == 3)
                        return -0.029367323;
                }
                // An age of 29.9 lands here. Parameter 1 is -0.064064850.
                if (PatientAge >= 29.75 && PatientAge < 30.0)
                {
                    if (idparameter == 1)
                        return -0.064064850;
                    if (idparameter == 2)
                        return -0.063654639;
                    if (idparameter == 3)
                        return -0.029451700;
                }
                // Exactly 30.0 matches here. All three parameters keep falling.
                if (PatientAge >= 30.0 && PatientAge < 30.25)
                {
                    if (idparameter == 1)
                        return -0.064454526;
                    if (idparameter == 2)
                        return -0.063901867;
                    if (idparameter == 3)
                        return -0.029520715;
                }
                // An age of 30.3 lands here. Parameter 2 is -0.064122770.
                if (PatientAge >= 30.25 && PatientAge < 30.5)
                {
                    if (idparameter == 1)
                        return -0.064813939;
                    if (idparameter == 2)
                        return -0.064122770;
                    if (idparameter == 3)
                        return -0.029574291;
                }
                // An age of 30.6 lands here. Parameter 3 is -0.029612323, falling only slightly.
                if (PatientAge >= 30.5 && PatientAge < 30.75)
                {
                    if (idparameter == 1)
                        return -0.065142951;
                    if (idparameter == 2)
                        return -0.064317162;
                    if (idparameter == 3)
                        return -0.029612323;
                }
                // An age of 30.9 lands here. Parameter 1 is -0.065441441.
                if (PatientAge >= 30.75 && PatientAge < 31.0)
                {
                    if (idparameter == 1)
                        return -0.065441441;
                    if (idparameter == 2)
                        return -0.064484877;
                    if (idparameter == 3)
                        return -0.029634695;
                }
                // Low point of parameter 3 for gender 1: -0.029641288 is below both the 30.75 and
                // the 31.25 bands.
                if (PatientAge >= 31.0 && PatientAge < 31.25)
                {
                    if (idparameter == 1)
                        return -0.065709309;
                    if (idparameter == 2)
                        return -0.064625772;
                    if (idparameter == 3)
                        return -0.029641288;
                }
                // Parameter 3 turns upward here (-0.029631988), while parameters 1 and 2 keep
                // falling.
                if (PatientAge >= 31.25 && PatientAge < 31.5)
                {
                    if (idparameter == 1)
                        return -0.065946474;
                    if (idparameter == 2)
                        return -0.064739719;
                    if (idparameter == 3)
                        return -0.029631988;
                }
                // An age of 31.6 lands here. Parameter 1 is -0.066152873 and parameter 3 keeps
                // rising.
                if (PatientAge >= 31.5 && PatientAge < 31.75)
                {
                    if (idparameter == 1)
                        return -0.066152873;
                    if (idparameter == 2)
                        return -0.064826612;
                    if (idparameter == 3)
                        return -0.029606697;
                }
                // An age of 31.9 lands here. Parameter 3 is -0.029565330; parameters 1 and 2 still
                // fall.
                if (PatientAge >= 31.75 && PatientAge < 32.0)
                {
                    if (idparameter == 1)
                        return -0.066328456;
                    if (idparameter == 2)
                        return -0.064886358;
                    if (idparameter == 3)
                        return -0.029565330;
                }
                // Exactly 32.0 matches here. Parameters 1 and 2 fall and parameter 3 rises.
                if (PatientAge >= 32.0 && PatientAge < 32.25)
                {
                    if (idparameter == 1)
                        return -0.066473193;
                    if (idparameter == 2)
                        return -0.064918883;
                    if (idparameter == 3)
                        return -0.029507811;
                }
                // Low point of parameter 2 for gender 1: -0.064924127 is below both the 32.0 and
                // the 32.5 bands.
                if (PatientAge >= 32.25 && PatientAge < 32.5)
                {
                    if (idparameter == 1)
                        return -0.066587065;
                    if (idparameter == 2)
                        return -0.064924127;
                    if (idparameter == 3)
                        return -0.029434052;
                }
                // Parameter 2 turns upward here (-0.064902050) and parameter 3 keeps rising; only
                // parameter 1 still falls.
                if (PatientAge >= 32.5 && PatientAge < 32.75)
                {
                    if (idparameter == 1)
                        return -0.066670075;
                    if (idparameter == 2)
                        return -0.064902050;
                    if (idparameter == 3)
                        return -0.029343937;
                }
                // An age of 32.9 lands here. Parameter 1 is -0.066722374, still falling.
                if (PatientAge >= 32.75 && PatientAge < 33.0)
                {
                    if (idparameter == 1)
                        return -0.066722374;
                    if (idparameter == 2)
                        return -0.064852772;
                    if (idparameter == 3)
                        return -0.029237351;
                }
                // Low point of parameter 1 for gender 1: -0.066744244 is below both the 32.75 and
                // the 33.25 bands.
                if (PatientAge >= 33.0 && PatientAge < 33.25)
                {
                    if (idparameter == 1)
                        return -0.066744244;
                    if (idparameter == 2)
                        return -0.064776551;
                    if (idparameter == 3)
                        return -0.029114184;
                }
                // From here all three gender 1 parameters rise; parameter 1 is -0.066735971.
                if (PatientAge >= 33.25 && PatientAge < 33.5)
                {
                    if (idparameter == 1)
                        return -0.066735971;
                    if (idparameter == 2)
                        return -0.064673648;
                    if (idparameter == 3)
                        return -0.028974329;
                }
                // An age of 33.6 lands here. Parameter 3 is -0.028817690.
                if (PatientAge >= 33.5 && PatientAge < 33.75)
                {
                    if (idparameter == 1)
                        return -0.066697839;
                    if (idparameter == 2)
                        return -0.064544323;
                    if (idparameter == 3)
                        return -0.028817690;
                }
                // An age of 33.9 lands here. Parameter 1 is -0.066630132.
                if (PatientAge >= 33.75 && PatientAge < 34.0)
                {
                    if (idparameter == 1)
                        return -0.066630132;
                    if (idparameter == 2)
                        return -0.064388836;
                    if (idparameter == 3)
                        return -0.028644174;
                }
                // Exactly 34.0 matches here. All three values are higher than before.
                if (PatientAge >= 34.0 && PatientAge < 34.25)
                {
                    if (idparameter == 1)
                        return -0.066533134;
                    if (idparameter == 2)
                        return -0.064207446;
                    if (idparameter == 3)
                        return -0.028453694;
                }
                // An age of 34.3 lands here. Parameter 2 is -0.064000408.
                if (PatientAge >= 34.25 && PatientAge < 34.5)
                {
                    if (idparameter == 1)
                        return -0.066407124;
                    if (idparameter == 2)
                        return -0.064000408;
                    if (idparameter == 3)
                        return -0.028246166;
                }
                // An age of 34.6 lands here. Parameter 3 is -0.028021478.
                if (PatientAge >= 34.5 && PatientAge < 34.75)
                {
                    if (idparameter == 1)
                        return -0.066252384;
                    if (idparameter == 2)
                        return -0.063767977;
                    if (idparameter == 3)
                        return -0.028021478;
                }
                // An age of 34.9 lands here. Parameter 1 is -0.066069192.
                if (PatientAge >= 34.75 && PatientAge < 35.0)
                {
                    if (idparameter == 1)
                        return -0.066069192;
                    if (idparameter == 2)
                        return -0.063510408;
                    if (idparameter == 3)
                        return -0.027779521;
                }
                // Exactly 35.0 matches here. All three parameters keep rising.
                if (PatientAge >= 35.0 && PatientAge < 35.25)
                {
                    if (idparameter == 1)
                        return -0.065857825;
                    if (idparameter == 2)
                        return -0.063227952;
                    if (idparameter == 3)
                        return -0.027520198;
                }
                // An age of 35.3 lands here. Parameter 2 is -0.062920858.
                if (PatientAge >= 35.25 && PatientAge < 35.5)
                {
                    if (idparameter == 1)
                        return -0.065618558;
                    if (idparameter == 2)
                        return -0.062920858;
                    if (idparameter == 3)
                        return -0.027243418;
                }
                // An age of 35.6 lands here. Parameter 3 is -0.026949102.
                if (PatientAge >= 35.5 && PatientAge < 35.75)
                {
                    if (idparameter == 1)
                        return -0.065351665;
                    if (idparameter == 2)
                        return -0.062589376;
                    if (idparameter == 3)
                        return -0.026949102;
                }
                // An age of 35.9 lands here. Parameter 1 is -0.065057419.
                if (PatientAge >= 35.75 && PatientAge < 36.0)
                {
                    if (idparameter == 1)
                        return -0.065057419;
                    if (idparameter == 2)
                        return -0.062233753;
                    if (idparameter == 3)
                        return -0.026637179;
                }
                // Exactly 36.0 matches here. All three values are higher than before.
                if (PatientAge >= 36.0 && PatientAge < 36.25)
                {
                    if (idparameter == 1)
                        return -0.064736088;
                    if (idparameter == 2)
                        return -0.061854231;
                    if (idparameter == 3)
                        return -0.026307581;
                }
                // An age of 36.3 lands here. Parameter 2 is -0.061451055.
                if (PatientAge >= 36.25 && PatientAge < 36.5)
                {
                    if (idparameter == 1)
                        return -0.064387941;
                    if (idparameter == 2)
                        return -0.061451055;
                    if (idparameter == 3)
                        return -0.025960248;
                }
                // An age of 36.6 lands here. Parameter 3 is -0.025595139.
                if (PatientAge >= 36.5 && PatientAge < 36.75)
                {
                    if (idparameter == 1)
                        return -0.064013245;
                    if (idparameter == 2)
                        return -0.061024466;
                    if (idparameter == 3)
                        return -0.025595139;
                }
                // An age of 36.9 lands here. Parameter 1 is -0.063612263.
                if (PatientAge >= 36.75 && PatientAge < 37.0)
                {
                    if (idparameter == 1)
                        return -0.063612263;
                    if (idparameter == 2)
                        return -0.060574701;
                    if (idparameter == 3)
                        return -0.025212224;
                }
                // Exactly 37.0 matches here. All three parameters keep rising.
                if (PatientAge >= 37.0 && PatientAge < 37.25)
                {
                    if (idparameter == 1)
                        return -0.063185257;
                    if (idparameter == 2)
                        return -0.060101998;
                    if (idparameter == 3)
                        return -0.024811479;
                }
                // An age of 37.3 lands here. Parameter 2 is -0.059606591.
                if (PatientAge >= 37.25 && PatientAge < 37.5)
                {
                    if (idparameter == 1)
                        return -0.062732488;
                    if (idparameter == 2)
                        return -0.059606591;
                    if (idparameter == 3)
                        return -0.024392889;
                }
                // An age of 37.6 lands here. Parameter 3 is -0.023956434.
                if (PatientAge >= 37.5 && PatientAge < 37.75)
                {
                    if (idparameter == 1)
                        return -0.062254213;
                    if (idparameter == 2)
                        return -0.059088713;
                    if (idparameter == 3)
                        return -0.023956434;
                }
                // An age of 37.9 lands here. Parameter 1 is -0.061750689.
                if (PatientAge >= 37.75 && PatientAge < 38.0)
                {
                    if (idparameter == 1)
                        return -0.061750689;
                    if (idparameter == 2)
                        return -0.058548595;
                    if (idparameter == 3)
                        return -0.023502104;
                }
                // Exactly 38.0 matches here. All three values are higher than before.
                if (PatientAge >= 38.0 && PatientAge < 38.25)
                {
                    if (idparameter == 1)
                        return -0.061222168;
                    if (idparameter == 2)
                        return -0.057986465;
                    if (idparameter == 3)
                        return -0.023029890;
                }
                // An age of 38.3 lands here. Parameter 2 is -0.057402549.
                if (PatientAge >= 38.25 && PatientAge < 38.5)
                {
                    if (idparameter == 1)
                        return -0.060668902;
                    if (idparameter == 2)
                        return -0.057402549;
                    if (idparameter == 3)
                        return -0.022539783;
                }
                // An age of 38.6 lands here. Parameter 3 is -0.022031774.
                if (PatientAge >= 38.5 && PatientAge < 38.75)
                {
                    if (idparameter == 1)
                        return -0.060091139;
                    if (idparameter == 2)
                        return -0.056797072;
                    if (idparameter == 3)
                        return -0.022031774;
                }
                // An age of 38.9 lands here. Parameter 1 is -0.059489128.
                if (PatientAge >= 38.75 && PatientAge < 39.0)
                {
                    if (idparameter == 1)
                        return -0.059489128;
                    if (idparameter == 2)
                        return -0.056170255;
                    if (idparameter == 3)
                        return -0.021505862;
                }
                // Exactly 39.0 matches here. All three parameters keep rising.
                if (PatientAge >= 39.0 && PatientAge < 39.25)
                {
                    if (idparameter == 1)
                        return -0.058863112;
                    if (idparameter == 2)
                        return -0.055522320;
                    if (idparameter == 3)
                        return -0.020962052;
                }
                // An age of 39.3 lands here. Parameter 2 is -0.054853562.
                if (PatientAge >= 39.25 && PatientAge < 39.5)
                {
                    if (idparameter == 1)
                        return -0.058213429;
                    if (idparameter == 2)
                        return -0.054853562;
                    if (idparameter == 3)
                        return -0.020400368;
                }
                // An age of 39.6 lands here. Parameter 3 is -0.019820854.
                if (PatientAge >= 39.5 && PatientAge < 39.75)
                {
                    if (idparameter == 1)
                        return -0.057540660;
                    if (idparameter == 2)
                        return -0.054164481;
                    if (idparameter == 3)
                        return -0.019820854;
                }
                // An age of 39.9 lands here. Parameter 1 is -0.056845411.
                if (PatientAge >= 39.75 && PatientAge < 40.0)
                {
                    if (idparameter == 1)
                        return -0.056845411;
                    if (idparameter == 2)
                        return -0.053455599;
                    if (idparameter == 3)
                        return -0.019223559;
                }
                // Exactly 40.0 matches here; an age of 39.9999 still falls in the band before. All
                // three values rise.
                if (PatientAge >= 40.0 && PatientAge < 40.25)
                {
                    if (idparameter == 1)
                        return -0.056128272;
                    if (idparameter == 2)
                        return -0.052727422;
                    if (idparameter == 3)
                        return -0.018608539;
                }
                // An age of 40.3 lands here. Parameter 2 is -0.051980442.
                if (PatientAge >= 40.25 && PatientAge < 40.5)
                {
                    if (idparameter == 1)
                        return -0.055389816;
                    if (idparameter == 2)
                        return -0.051980442;
                    if (idparameter == 3)
                        return -0.017975858;
                }
                // An age of 40.6 lands here. Parameter 3 is -0.017325590.
                if (PatientAge >= 40.5 && PatientAge < 40.75)
                {
                    if (idparameter == 1)
                        return -0.054630604;
                    if (idparameter == 2)
                        return -0.051215142;
                    if (idparameter == 3)
                        return -0.017325590;
                }
                // An age of 40.9 lands here. Parameter 1 is -0.053851178.
                if (PatientAge >= 40.75 && PatientAge < 41.0)
                {
                    if (idparameter == 1)
                        return -0.053851178;
                    if (idparameter == 2)
                        return -0.050431988;
                    if (idparameter == 3)
                        return -0.016657815;
                }
                // Exactly 41.0 matches here. All three parameters keep rising.
                if (PatientAge >= 41.0 && PatientAge < 41.25)
                {
                    if (idparameter == 1)
                        return -0.053052068;
                    if (idparameter == 2)
                        return -0.049631436;
                    if (idparameter == 3)
                        return -0.015972615;
                }
                // An age of 41.3 lands here. Parameter 2 is -0.048813930.
                if (PatientAge >= 41.25 && PatientAge < 41.5)
                {
                    if (idparameter == 1)
                        return -0.052233791;
                    if (idparameter == 2)
                        return -0.048813930;
                    if (idparameter == 3)
                        return -0.015270087;
                }
                // An age of 41.6 lands here. Parameter 3 is -0.014550367.
                if (PatientAge >= 41.5 && PatientAge < 41.75)
                {
                    if (idparameter == 1)
                        return -0.051396850;
                    if (idparameter == 2)
                        return -0.047979904;
                    if (idparameter == 3)
                        return -0.014550367;
                }
                // An age of 41.9 lands here. Parameter 1 is -0.050541732.
                if (PatientAge >= 41.75 && PatientAge < 42.0)
                {
                    if (idparameter == 1)
                        return -0.050541732;
                    if (idparameter == 2)
                        return -0.047129777;
                    if (idparameter == 3)
                        return -0.013813603;
                }
                // Exactly 42.0 matches here. All three values are higher than before.
                if (PatientAge >= 42.0 && PatientAge < 42.25)
                {
                    if (idparameter == 1)
                        return -0.049668916;
                    if (idparameter == 2)
                        return -0.046263962;
                    if (idparameter == 3)
                        return -0.013059946;
                }
                // An age of 42.3 lands here. Parameter 2 is -0.045382858.
                if (PatientAge >= 42.25 && PatientAge < 42.5)
                {
                    if (idparameter == 1)
                        return -0.048778866;
                    if (idparameter == 2)
                        return -0.045382858;
                    if (idparameter == 3)
                        return -0.012289555;
                }
                // An age of 42.6 lands here. Parameter 3 is -0.011502605.
                if (PatientAge >= 42.5 && PatientAge < 42.75)
                {
                    if (idparameter == 1)
                        return -0.047872033;
                    if (idparameter == 2)
                        return -0.044486855;
                    if (idparameter == 3)
                        return -0.011502605;
                }
                // An age of 42.9 lands here. Parameter 1 is -0.046948860.
                if (PatientAge >= 42.75 && PatientAge < 43.0)
                {
                    if (idparameter == 1)
                        return -0.046948860;
                    if (idparameter == 2)
                        return -0.043576333;
                    if (idparameter == 3)
                        return -0.010699277;
                }
                // Exactly 43.0 matches here. All three parameters keep rising.
                if (PatientAge >= 43.0 && PatientAge < 43.25)
                {
                    if (idparameter == 1)
                        return -0.046009776;
                    if (idparameter == 2)
                        return -0.042651664;
                    if (idparameter == 3)
                        return -0.009879752;
                }
                // An age of 43.3 lands here. Parameter 2 is -0.041713208.
                if (PatientAge >= 43.25 && PatientAge < 43.5)
                {
                    if (idparameter == 1)
                        return -0.045055200;
                    if (idparameter == 2)
                        return -0.041713208;
                    if (idparameter == 3)
                        return -0.009044224;
                }
                // An age of 43.6 lands here. Parameter 3 is -0.008192897.
                if (PatientAge >= 43.5 && PatientAge < 43.75)
                {
                    if (idparameter == 1)
                        return -0.044085540;
                    if (idparameter == 2)
                        return -0.040761319;
                    if (idparameter == 3)
                        return -0.008192897;
                }
                // An age of 43.9 lands here. Parameter 1 is -0.043101194.
                if (PatientAge >= 43.75 && PatientAge < 44.0)
                {
                    if (idparameter == 1)
                        return -0.043101194;
                    if (idparameter == 2)
                        return -0.039796339;
                    if (idparameter == 3)
                        return -0.007325970;
                }
                // Exactly 44.0 matches here. All three values are higher than before.
                if (PatientAge >= 44.0 && PatientAge < 44.25)
                {
                    if (idparameter == 1)
                        return -0.042102551;
                    if (idparameter == 2)
                        return -0.038818604;
                    if (idparameter == 3)
                        return -0.006443637;
                }
                // An age of 44.3 lands here. Parameter 2 is -0.037828441.
                if (PatientAge >= 44.25 && PatientAge < 44.5)
                {
                    if (idparameter == 1)
                        return -0.041089988;
                    if (idparameter == 2)
                        return -0.037828441;
                    if (idparameter == 3)
                        return -0.005546084;
                }
                // An age of 44.6 lands here. Parameter 3 is -0.004633501.
                if (PatientAge >= 44.5 && PatientAge < 44.75)
                {
                    if (idparameter == 1)
                        return -0.040063875;
                    if (idparameter == 2)
                        return -0.036826169;
                    if (idparameter == 3)
                        return -0.004633501;
                }
                // An age of 44.9 lands here. Parameter 1 is -0.039024572.
                if (PatientAge >= 44.75 && PatientAge < 45.0)
                {
                    if (idparameter == 1)
                        return -0.039024572;
                    if (idparameter == 2)
                        return -0.035812098;
                    if (idparameter == 3)
                        return -0.003706078;
                }
                // Exactly 45.0 matches here. All three parameters keep rising.
                if (PatientAge >= 45.0 && PatientAge < 45.25)
                {
                    if (idparameter == 1)
                        return -0.037972429;
                    if (idparameter == 2)
                        return -0.034786534;
                    if (idparameter == 3)
                        return -0.002764011;
                }
                // An age of 45.3 lands here. Parameter 2 is -0.033749770.
                if (PatientAge >= 45.25 && PatientAge < 45.5)
                {
                    if (idparameter == 1)
                        return -0.036907788;
                    if (idparameter == 2)
                        return -0.033749770;
                    if (idparameter == 3)
                        return -0.001807502;
                }
                // Last gender 1 band with a negative parameter 3 in this stretch (-0.000836784).
                if (PatientAge >= 45.5 && PatientAge < 45.75)
                {
                    if (idparameter == 1)
                        return -0.035830985;
                    if (idparameter == 2)
                        return -0.032702098;
                    if (idparameter == 3)
                        return -0.000836784;
                }
                // Parameter 3 is positive again here (0.000147902), while parameters 1 and 2 stay
                // negative.
                if (PatientAge >= 45.75 && PatientAge < 46.0)
                {
                    if (idparameter == 1)
                        return -0.034742344;
                    if (idparameter == 2)
                        return -0.031643798;
                    if (idparameter == 3)
                        return 0.000147902;
                }
                // Exactly 46.0 matches here. All three values are higher than before.
                if (PatientAge >= 46.0 && PatientAge < 46.25)
                {
                    if (idparameter == 1)
                        return -0.033642183;
                    if (idparameter == 2)
                        return -0.030575146;
                    if (idparameter == 3)
                        return 0.001146320;
                }
                // An age of 46.3 lands here. Parameter 1 is -0.032530813.
                if (PatientAge >= 46.25 && PatientAge < 46.5)
                {
                    if (idparameter == 1)
                        return -0.032530813;
                    if (idparameter == 2)
                        return -0.029496411;
                    if (idparameter == 3)
                        return 0.002158235;
                }
                // An age of 46.6 lands here. Parameter 3 is 0.003183381.
                if (PatientAge >= 46.5 && PatientAge < 46.75)
                {
                    if (idparameter == 1)
                        return -0.031408536;
                    if (idparameter == 2)
                        return -0.028407854;
                    if (idparameter == 3)
                        return 0.003183381;
                }
                // An age of 46.9 lands here. Parameter 2 is -0.027309733.
                if (PatientAge >= 46.75 && PatientAge < 47.0)
                {
                    if (idparameter == 1)
                        return -0.030275648;
                    if (idparameter == 2)
                        return -0.027309733;
                    if (idparameter == 3)
                        return 0.004221496;
                }
                // Exactly 47.0 matches here. All three parameters keep rising.
                if (PatientAge >= 47.0 && PatientAge < 47.25)
                {
                    if (idparameter == 1)
                        return -0.029132437;
                    if (idparameter == 2)
                        return -0.026202299;
                    if (idparameter == 3)
                        return 0.005272321;
                }
                // An age of 47.3 lands here. Parameter 1 is -0.027979250.
                if (PatientAge >= 47.25 && PatientAge < 47.5)
                {
                    if (idparameter == 1)
                        return -0.027979250;
                    if (idparameter == 2)
                        return -0.025085853;
                    if (idparameter == 3)
                        return 0.006335607;
                }
                // An age of 47.6 lands here. Parameter 3 is 0.007411112.
                if (PatientAge >= 47.5 && PatientAge < 47.75)
                {
                    if (idparameter == 1)
                        return -0.026816511;
                    if (idparameter == 2)
                        return -0.023960769;
                    if (idparameter == 3)
                        return 0.007411112;
                }
                // An age of 47.9 lands here. Parameter 2 is -0.022827418.
                if (PatientAge >= 47.75 && PatientAge < 48.0)
                {
                    if (idparameter == 1)
                        return -0.025644638;
                    if (idparameter == 2)
                        return -0.022827418;
                    if (idparameter == 3)
                        return 0.008498597;
                }
                // Exactly 48.0 matches here. All three values are higher than before.
                if (PatientAge >= 48.0 && PatientAge < 48.25)
                {
                    if (idparameter == 1)
                        return -0.024464041;
                    if (idparameter == 2)
                        return -0.021686160;
                    if (idparameter == 3)
                        return 0.009597827;
                }
                // An age of 48.3 lands here. Parameter 1 is -0.023275117.
                if (PatientAge >= 48.25 && PatientAge < 48.5)
                {
                    if (idparameter == 1)
                        return -0.023275117;
                    if (idparameter == 2)
                        return -0.020537346;
                    if (idparameter == 3)
                        return 0.010708564;
                }
                // An age of 48.6 lands here. Parameter 3 is 0.011830572.
                if (PatientAge >= 48.5 && PatientAge < 48.75)
                {
                    if (idparameter == 1)
                        return -0.022078252;
                    if (idparameter == 2)
                        return -0.019381317;
                    if (idparameter == 3)
                        return 0.011830572;
                }
                // An age of 48.9 lands here. Parameter 2 is -0.018218406.
                if (PatientAge >= 48.75 && PatientAge < 49.0)
                {
                    if (idparameter == 1)
                        return -0.020873824;
                    if (idparameter == 2)
                        return -0.018218406;
                    if (idparameter == 3)
                        return 0.012963615;
                }
                // Exactly 49.0 matches here. All three parameters keep rising.
                if (PatientAge >= 49.0 && PatientAge < 49.25)
                {
                    if (idparameter == 1)
                        return -0.019662200;
                    if (idparameter == 2)
                        return -0.017048938;
                    if (idparameter == 3)
                        return 0.014107461;
                }
                // An age of 49.3 lands here. Parameter 1 is -0.018443737.
                if (PatientAge >= 49.25 && PatientAge < 49.5)
                {
                    if (idparameter == 1)
                        return -0.018443737;
                    if (idparameter == 2)
                        return -0.015873226;
                    if (idparameter == 3)
                        return 0.015261871;
                }
                // An age of 49.6 lands here. Parameter 3 is 0.016426599.
                if (PatientAge >= 49.5 && PatientAge < 49.75)
                {
                    if (idparameter == 1)
                        return -0.017218782;
                    if (idparameter == 2)
                        return -0.014691580;
                    if (idparameter == 3)
                        return 0.016426599;
                }
                // An age of 49.9 lands here. Parameter 2 is -0.013504298.
                if (PatientAge >= 49.75 && PatientAge < 50.0)
                {
                    if (idparameter == 1)
                        return -0.015987674;
                    if (idparameter == 2)
                        return -0.013504298;
                    if (idparameter == 3)
                        return 0.017601398;
                }
                // Exactly 50.0 matches here. Parameter 1 steps up by about 0.0012 per band here
                // (-0.015987674 to -0.014750744).
                if (PatientAge >= 50.0 && PatientAge < 50.25)
                {
                    if (idparameter == 1)
                        return -0.014750744;
                    if (idparameter == 2)
                        return -0.012311671;
                    if (idparameter == 3)
                        return 0.018786028;
                }
                // An age of 50.3 lands here. Parameter 1 is -0.013508312.
                if (PatientAge >= 50.25 && PatientAge < 50.5)
                {
                    if (idparameter == 1)
                        return -0.013508312;
                    if (idparameter == 2)
                        return -0.011113983;
                    if (idparameter == 3)
                        return 0.019980255;
                }
                // An age of 50.6 lands here. Parameter 3 is 0.021183826.
                if (PatientAge >= 50.5 && PatientAge < 50.75)
                {
                    if (idparameter == 1)
                        return -0.012260691;
                    if (idparameter == 2)
                        return -0.009911511;
                    if (idparameter == 3)
                        return 0.021183826;
                }
                // An age of 50.9 lands here. Parameter 2 is -0.008704525.
                if (PatientAge >= 50.75 && PatientAge < 51.0)
                {
                    if (idparameter == 1)
                        return -0.011008186;
                    if (idparameter == 2)
                        return -0.008704525;
                    if (idparameter == 3)
                        return 0.022396491;
                }
                // Exactly 51.0 matches here. All three parameters keep rising.
                if (PatientAge >= 51.0 && PatientAge < 51.25)
                {
                    if (idparameter == 1)
                        return -0.009751093;
                    if (idparameter == 2)
                        return -0.007493286;
                    if (idparameter == 3)
                        return 0.023618005;
                }
                // An age of 51.3 lands here. Parameter 1 is -0.008489702.
                if (PatientAge >= 51.25 && PatientAge < 51.5)
                {
                    if (idparameter == 1)
                        return -0.008489702;
                    if (idparameter == 2)
                        return -0.006278049;
                    if (idparameter == 3)
                        return 0.024848125;
                }
                // An age of 51.6 lands here. Parameter 3 is 0.026086606.
                if (PatientAge >= 51.5 && PatientAge < 51.75)
                {
                    if (idparameter == 1)
                        return -0.007224294;
                    if (idparameter == 2)
                        return -0.005059065;
                    if (idparameter == 3)
                        return 0.026086606;
                }
                // An age of 51.9 lands here. Parameter 2 is -0.003836576.
                if (PatientAge >= 51.75 && PatientAge < 52.0)
                {
                    if (idparameter == 1)
                        return -0.005955144;
                    if (idparameter == 2)
                        return -0.003836576;
                    if (idparameter == 3)
                        return 0.027333210;
                }
                // Exactly 52.0 matches here. All three values are higher than before.
                if (PatientAge >= 52.0 && PatientAge < 52.25)
                {
                    if (idparameter == 1)
                        return -0.004682517;
                    if (idparameter == 2)
                        return -0.002610817;
                    if (idparameter == 3)
                        return 0.028587701;
                }
                // An age of 52.3 lands here. Parameter 1 is -0.003406675.
                if (PatientAge >= 52.25 && PatientAge < 52.5)
                {
                    if (idparameter == 1)
                        return -0.003406675;
                    if (idparameter == 2)
                        return -0.001382019;
                    if (idparameter == 3)
                        return 0.029849846;
                }
                // Last gender 1 band with a negative parameter 2 (-0.000150406).
                if (PatientAge >= 52.5 && PatientAge < 52.75)
                {
                    if (idparameter == 1)
                        return -0.002127871;
                    if (idparameter == 2)
                        return -0.000150406;
                    if (idparameter == 3)
                        return 0.031119410;
                }
                // Parameter 2 is positive here (0.001083803), while parameter 1 is still negative
                // (-0.000846351).
                if (PatientAge >= 52.75 && PatientAge < 53.0)
                {
                    if (idparameter == 1)
                        return -0.000846351;
                    if (idparameter == 2)
                        return 0.001083803;
                    if (idparameter == 3)
                        return 0.032396162;
                }
                // Parameter 1 is positive from this band on (0.000437644), so all three gender 1
                // values are positive again.
                if (PatientAge >= 53.0 && PatientAge < 53.25)
                {
                    if (idparameter == 1)
                        return 0.000437644;
                    if (idparameter == 2)
                        return 0.002320395;
                    if (idparameter == 3)
                        return 0.033679874;
                }
                // An age of 53.3 lands here. Parameter 3 is 0.034970326.
                if (PatientAge >= 53.25 && PatientAge < 53.5)
                {
                    if (idparameter == 1)
                        return 0.001723880;
                    if (idparameter == 2)
                        return 0.003559163;
                    if (idparameter == 3)
                        return 0.034970326;
                }
                // An age of 53.6 lands here. Parameter 1 is 0.003012129.
                if (PatientAge >= 53.5 && PatientAge < 53.75)
                {
                    if (idparameter == 1)
                        return 0.003012129;
                    if (idparameter == 2)
                        return 0.004799905;
                    if (idparameter == 3)
                        return 0.036267301;
                }
                // An age of 53.9 lands here. Parameter 2 is 0.006042424.
                if (PatientAge >= 53.75 && PatientAge < 54.0)
                {
                    if (idparameter == 1)
                        return 0.004302168;
                    if (idparameter == 2)
                        return 0.006042424;
                    if (idparameter == 3)
                        return 0.037570585;
                }
                // Exactly 54.0 matches here. All three parameters keep rising.
                if (PatientAge >= 54.0 && PatientAge < 54.25)
                {
                    if (idparameter == 1)
                        return 0.005593781;
                    if (idparameter == 2)
                        return 0.007286528;
                    if (idparameter == 3)
                        return 0.038879969;
                }
                // An age of 54.3 lands here. Parameter 3 is 0.040195248.
                if (PatientAge >= 54.25 && PatientAge < 54.5)
                {
                    if (idparameter == 1)
                        return 0.006886757;
                    if (idparameter == 2)
                        return 0.008532031;
                    if (idparameter == 3)
                        return 0.040195248;
                }
                // An age of 54.6 lands here. Parameter 1 is 0.008180891.
                if (PatientAge >= 54.5 && PatientAge < 54.75)
                {
                    if (idparameter == 1)
                        return 0.008180891;
                    if (idparameter == 2)
                        return 0.009778749;
                    if (idparameter == 3)
                        return 0.041516215;
                }
                // An age of 54.9 lands here. Parameter 2 is 0.011026506.
                if (PatientAge >= 54.75 && PatientAge < 55.0)
                {
                    if (idparameter == 1)
                        return 0.009475983;
                    if (idparameter == 2)
                        return 0.011026506;
                    if (idparameter == 3)
                        return 0.042842662;
                }
                // Exactly 55.0 matches here. All three values are higher than before.
                if (PatientAge >= 55.0 && PatientAge < 55.25)
                {
                    if (idparameter == 1)
                        return 0.010771837;
                    if (idparameter == 2)
                        return 0.012275129;
                    if (idparameter == 3)
                        return 0.044174387;
                }
                // An age of 55.3 lands here. Parameter 3 is 0.045511192.
                if (PatientAge >= 55.25 && PatientAge < 55.5)
                {
                    if (idparameter == 1)
                        return 0.012068264;
                    if (idparameter == 2)
                        return 0.013524449;
                    if (idparameter == 3)
                        return 0.045511192;
                }
                // An age of 55.6 lands here. Parameter 1 is 0.013365079.
                if (PatientAge >= 55.5 && PatientAge < 55.75)
                {
                    if (idparameter == 1)
                        return 0.013365079;
                    if (idparameter == 2)
                        return 0.014774302;
                    if (idparameter == 3)
                        return 0.046852881;
                }
                // An age of 55.9 lands here. Parameter 2 is 0.016024528.
                if (PatientAge >= 55.75 && PatientAge < 56.0)
                {
                    if (idparameter == 1)
                        return 0.014662100;
                    if (idparameter == 2)
                        return 0.016024528;
                    if (idparameter == 3)
                        return 0.048199257;
                }
                // Exactly 56.0 matches here. All three parameters keep rising.
                if (PatientAge >= 56.0 && PatientAge < 56.25)
                {
                    if (idparameter == 1)
                        return 0.015959154;
                    if (idparameter == 2)
                        return 0.017274972;
                    if (idparameter == 3)
                        return 0.049550130;
                }
                // An age of 56.3 lands here. Parameter 3 is 0.050905309.
                if (PatientAge >= 56.25 && PatientAge < 56.5)
                {
                    if (idparameter == 1)
                        return 0.017256069;
                    if (idparameter == 2)
                        return 0.018525481;
                    if (idparameter == 3)
                        return 0.050905309;
                }
                // An age of 56.6 lands here. Parameter 1 is 0.018552678.
                if (PatientAge >= 56.5 && PatientAge < 56.75)
                {
                    if (idparameter == 1)
                        return 0.018552678;
                    if (idparameter == 2)
                        return 0.019775907;
                    if (idparameter == 3)
                        return 0.052264604;
                }
                // An age of 56.9 lands here. Parameter 2 is 0.021026114.
                if (PatientAge >= 56.75 && PatientAge < 57.0)
                {
                    if (idparameter == 1)
                        return 0.019848832;
                    if (idparameter == 2)
                        return 0.021026114;
                    if (idparameter == 3)
                        return 0.053627827;
                }
                // Exactly 57.0 matches here. All three values are higher than before.
                if (PatientAge >= 57.0 && PatientAge < 57.25)
                {
                    if (idparameter == 1)
                        return 0.021144425;
                    if (idparameter == 2)
                        return 0.022275989;
                    if (idparameter == 3)
                        return 0.054994794;
                }
                // An age of 57.3 lands here. Parameter 3 is 0.056365323.
                if (PatientAge >= 57.25 && PatientAge < 57.5)
                {
                    if (idparameter == 1)
                        return 0.022439359;
                    if (idparameter == 2)
                        return 0.023525426;
                    if (idparameter == 3)
                        return 0.056365323;
                }
                // An age of 57.6 lands here. Parameter 1 is 0.023733539.
                if (PatientAge >= 57.5 && PatientAge < 57.75)
                {
                    if (idparameter == 1)
                        return 0.023733539;
                    if (idparameter == 2)
                        return 0.024774323;
                    if (idparameter == 3)
                        return 0.057739236;
                }
                // An age of 57.9 lands here. Parameter 2 is 0.026022577.
                if (PatientAge >= 57.75 && PatientAge < 58.0)
                {
                    if (idparameter == 1)
                        return 0.025026872;
                    if (idparameter == 2)
                        return 0.026022577;
                    if (idparameter == 3)
                        return 0.059116358;
                }
                // Exactly 58.0 matches here. All three parameters keep rising.
                if (PatientAge >= 58.0 && PatientAge < 58.25)
                {
                    if (idparameter == 1)
                        return 0.026319268;
                    if (idparameter == 2)
                        return 0.027270092;
                    if (idparameter == 3)
                        return 0.060496516;
                }
                // An age of 58.3 lands here. Parameter 3 is 0.061879537.
                if (PatientAge >= 58.25 && PatientAge < 58.5)
                {
                    if (idparameter == 1)
                        return 0.027610639;
                    if (idparameter == 2)
                        return 0.028516771;
                    if (idparameter == 3)
                        return 0.061879537;
                }
                // An age of 58.6 lands here. Parameter 1 is 0.028900899.
                if (PatientAge >= 58.5 && PatientAge < 58.75)
                {
                    if (idparameter == 1)
                        return 0.028900899;
                    if (idparameter == 2)
                        return 0.029762522;
                    if (idparameter == 3)
                        return 0.063265240;
                }
                // An age of 58.9 lands here. Parameter 2 is 0.031007254.
                if (PatientAge >= 58.75 && PatientAge < 59.0)
                {
                    if (idparameter == 1)
                        return 0.030189965;
                    if (idparameter == 2)
                        return 0.031007254;
                    if (idparameter == 3)
                        return 0.064653451;
                }
                // Exactly 59.0 matches here. All three values are higher than before.
                if (PatientAge >= 59.0 && PatientAge < 59.25)
                {
                    if (idparameter == 1)
                        return 0.031477755;
                    if (idparameter == 2)
                        return 0.032250877;
                    if (idparameter == 3)
                        return 0.066043998;
                }
                // An age of 59.3 lands here. Parameter 3 is 0.067436715.
                if (PatientAge >= 59.25 && PatientAge < 59.5)
                {
                    if (idparameter == 1)
                        return 0.032764191;
                    if (idparameter == 2)
                        return 0.033493307;
                    if (idparameter == 3)
                        return 0.067436715;
                }
                // An age of 59.6 lands here. Parameter 1 is 0.034049194.
                if (PatientAge >= 59.5 && PatientAge < 59.75)
                {
                    if (idparameter == 1)
                        return 0.034049194;
                    if (idparameter == 2)
                        return 0.034734459;
                    if (idparameter == 3)
                        return 0.068831428;
                }
                // An age of 59.9 lands here. Parameter 2 is 0.035974251.
                if (PatientAge >= 59.75 && PatientAge < 60.0)
                {
                    if (idparameter == 1)
                        return 0.035332691;
                    if (idparameter == 2)
                        return 0.035974251;
                    if (idparameter == 3)
                        return 0.070227968;
                }
                // Exactly 60.0 matches here. Parameter 3 steps up by about 0.0014 per band here
                // (0.070227968 to 0.071626168).
                if (PatientAge >= 60.0 && PatientAge < 60.25)
                {
                    if (idparameter == 1)
                        return 0.036614607;
                    if (idparameter == 2)
                        return 0.037212604;
                    if (idparameter == 3)
                        return 0.071626168;
                }
                // An age of 60.3 lands here. Parameter 3 is 0.073025865.
                if (PatientAge >= 60.25 && PatientAge < 60.5)
                {
                    if (idparameter == 1)
                        return 0.037894872;
                    if (idparameter == 2)
                        return 0.038449400;
                    if (idparameter == 3)
                        return 0.073025865;
                }
                // An age of 60.6 lands here. Parameter 1 is 0.039173416.
                if (PatientAge >= 60.5 && PatientAge < 60.75)
                {
                    if (idparameter == 1)
                        return 0.039173416;
                    if (idparameter == 2)
                        return 0.039684684;
                    if (idparameter == 3)
                        return 0.074426892;
                }
                // An age of 60.9 lands here. Parameter 2 is 0.040918261.
                if (PatientAge >= 60.75 && PatientAge < 61.0)
                {
                    if (idparameter == 1)
                        return 0.040450171;
                    if (idparameter == 2)
                        return 0.040918261;
                    if (idparameter == 3)
                        return 0.075829089;
                }
                // Exactly 61.0 matches here. All three parameters keep rising.
                if (PatientAge >= 61.0 && PatientAge < 61.25)
                {
                    if (idparameter == 1)
                        return 0.041725073;
                    if (idparameter == 2)
                        return 0.042150101;
                    if (idparameter == 3)
                        return 0.077232297;
                }
                // An age of 61.3 lands here. Parameter 3 is 0.078636368.
                if (PatientAge >= 61.25 && PatientAge < 61.5)
                {
                    if (idparameter == 1)
                        return 0.042998056;
                    if (idparameter == 2)
                        return 0.043380133;
                    if (idparameter == 3)
                        return 0.078636368;
                }
                // An age of 61.6 lands here. Parameter 1 is 0.044269058.
                if (PatientAge >= 61.5 && PatientAge < 61.75)
                {
                    if (idparameter == 1)
                        return 0.044269058;
                    if (idparameter == 2)
                        return 0.044608289;
                    if (idparameter == 3)
                        return 0.080041161;
                }
                // An age of 61.9 lands here. Parameter 2 is 0.045834504.
                if (PatientAge >= 61.75 && PatientAge < 62.0)
                {
                    if (idparameter == 1)
                        return 0.045538019;
                    if (idparameter == 2)
                        return 0.045834504;
                    if (idparameter == 3)
                        return 0.081446545;
                }
                // Exactly 62.0 matches here. All three values are higher than before.
                if (PatientAge >= 62.0 && PatientAge < 62.25)
                {
                    if (idparameter == 1)
                        return 0.046804880;
                    if (idparameter == 2)
                        return 0.047058712;
                    if (idparameter == 3)
                        return 0.082852388;
                }
                // An age of 62.3 lands here. Parameter 3 is 0.084258563.
                if (PatientAge >= 62.25 && PatientAge < 62.5)
                {
                    if (idparameter == 1)
                        return 0.048069582;
                    if (idparameter == 2)
                        return 0.048280850;
                    if (idparameter == 3)
                        return 0.084258563;
                }
                // An age of 62.6 lands here. Parameter 1 is 0.049332071.
                if (PatientAge >= 62.5 && PatientAge < 62.75)
                {
                    if (idparameter == 1)
                        return 0.049332071;
                    if (idparameter == 2)
                        return 0.049500859;
                    if (idparameter == 3)
                        return 0.085664945;
                }
                // An age of 62.9 lands here. Parameter 2 is 0.050718677.
                if (PatientAge >= 62.75 && PatientAge < 63.0)
                {
                    if (idparameter == 1)
                        return 0.050592291;
                    if (idparameter == 2)
                        return 0.050718677;
                    if (idparameter == 3)
                        return 0.087071413;
                }
                // Exactly 63.0 matches here. All three parameters keep rising.
                if (PatientAge >= 63.0 && PatientAge < 63.25)
                {
                    if (idparameter == 1)
                        return 0.051850189;
                    if (idparameter == 2)
                        return 0.051934248;
                    if (idparameter == 3)
                        return 0.088477845;
                }
                // Parameter 1 (0.053105715) is still below parameter 2 (0.053147514) in this band.
                if (PatientAge >= 63.25 && PatientAge < 63.5)
                {
                    if (idparameter == 1)
                        return 0.053105715;
                    if (idparameter == 2)
                        return 0.053147514;
                    if (idparameter == 3)
                        return 0.089884128;
                }
                // Parameter 1 (0.054358817) moves just above parameter 2 (0.054358421) here, the
                // reverse of the 63.25 band.
                if (PatientAge >= 63.5 && PatientAge < 63.75)
                {
                    if (idparameter == 1)
                        return 0.054358817;
                    if (idparameter == 2)
                        return 0.054358421;
                    if (idparameter == 3)
                        return 0.091290157;
                }
                // An age of 63.9 lands here. Parameter 3 is 0.092695830.
                if (PatientAge >= 63.75 && PatientAge < 64.0)
                {
                    if (idparameter == 1)
                        return 0.055609447;
                    if (idparameter == 2)
                        return 0.055566915;
                    if (idparameter == 3)
                        return 0.092695830;
                }
                // Exactly 64.0 matches here. All three values are higher than before.
                if (PatientAge >= 64.0 && PatientAge < 64.25)
                {
                    if (idparameter == 1)
                        return 0.056857557;
                    if (idparameter == 2)
                        return 0.056772944;
                    if (idparameter == 3)
                        return 0.094101050;
                }
                // An age of 64.3 lands here. Parameter 1 is 0.058103101.
                if (PatientAge >= 64.25 && PatientAge < 64.5)
                {
                    if (idparameter == 1)
                        return 0.058103101;
                    if (idparameter == 2)
                        return 0.057976458;
                    if (idparameter == 3)
                        return 0.095505717;
                }
                // An age of 64.6 lands here. Parameter 2 is 0.059177408.
                if (PatientAge >= 64.5 && PatientAge < 64.75)
                {
                    if (idparameter == 1)
                        return 0.059346035;
                    if (idparameter == 2)
                        return 0.059177408;
                    if (idparameter == 3)
                        return 0.096909732;
                }
                // An age of 64.9 lands here. Parameter 3 is 0.098312995.
                if (PatientAge >= 64.75 && PatientAge < 65.0)
                {
                    if (idparameter == 1)
                        return 0.060586313;
                    if (idparameter == 2)
                        return 0.060375745;
                    if (idparameter == 3)
                        return 0.098312995;
                }
                // Exactly 65.0 matches here. All three parameters keep rising.
                if (PatientAge >= 65.0 && PatientAge < 65.25)
                {
                    if (idparameter == 1)
                        return 0.061823895;
                    if (idparameter == 2)
                        return 0.061571423;
                    if (idparameter == 3)
                        return 0.099715411;
                }
                // First gender 1 band with parameter 3 above 0.1 (0.101116884, against 0.099715411
                // in the band before).
                if (PatientAge >= 65.25 && PatientAge < 65.5)
                {
                    if (idparameter == 1)
                        return 0.063058739;
                    if (idparameter == 2)
                        return 0.062764396;
                    if (idparameter == 3)
                        return 0.101116884;
                }
                // An age of 65.6 lands here. Parameter 1 is 0.064290804.
                if (PatientAge >= 65.5 && PatientAge < 65.75)
                {
                    if (idparameter == 1)
                        return 0.064290804;
                    if (idparameter == 2)
                        return 0.063954621;
                    if (idparameter == 3)
                        return 0.102517317;
                }
                // An age of 65.9 lands here. Parameter 2 is 0.065142054.
                if (PatientAge >= 65.75 && PatientAge < 66.0)
                {
                    if (idparameter == 1)
                        return 0.065520051;
                    if (idparameter == 2)
                        return 0.065142054;
                    if (idparameter == 3)
                        return 0.103916611;
                }
                // Exactly 66.0 matches here. All three values are higher than before.
                if (PatientAge >= 66.0 && PatientAge < 66.25)
                {
                    if (idparameter == 1)
                        return 0.066746443;
                    if (idparameter == 2)
                        return 0.066326654;
                    if (idparameter == 3)
                        return 0.105314674;
                }
                // An age of 66.3 lands here. Parameter 3 is 0.106711416.
                if (PatientAge >= 66.25 && PatientAge < 66.5)
                {
                    if (idparameter == 1)
                        return 0.067969942;
                    if (idparameter == 2)
                        return 0.067508381;
                    if (idparameter == 3)
                        return 0.106711416;
                }
                // An age of 66.6 lands here. Parameter 1 is 0.069190513.
                if (PatientAge >= 66.5 && PatientAge < 66.75)
                {
                    if (idparameter == 1)
                        return 0.069190513;
                    if (idparameter == 2)
                        return 0.068687194;
                    if (idparameter == 3)
                        return 0.108106747;
                }
                // An age of 66.9 lands here. Parameter 2 is 0.069863056.
                if (PatientAge >= 66.75 && PatientAge < 67.0)
                {
                    if (idparameter == 1)
                        return 0.070408121;
                    if (idparameter == 2)
                        return 0.069863056;
                    if (idparameter == 3)
                        return 0.109500577;
                }
                // Exactly 67.0 matches here. All three parameters keep rising.
                if (PatientAge >= 67.0 && PatientAge < 67.25)
                {
                    if (idparameter == 1)
                        return 0.071622733;
                    if (idparameter == 2)
                        return 0.071035930;
                    if (idparameter == 3)
                        return 0.110892819;
                }
                // An age of 67.3 lands here. Parameter 3 is 0.112283384.
                if (PatientAge >= 67.25 && PatientAge < 67.5)
                {
                    if (idparameter == 1)
                        return 0.072834314;
                    if (idparameter == 2)
                        return 0.072205778;
                    if (idparameter == 3)
                        return 0.112283384;
                }
                // An age of 67.6 lands here. Parameter 1 is 0.074042835.
                if (PatientAge >= 67.5 && PatientAge < 67.75)
                {
                    if (idparameter == 1)
                        return 0.074042835;
                    if (idparameter == 2)
                        return 0.073372567;
                    if (idparameter == 3)
                        return 0.113672192;
                }
                // An age of 67.9 lands here. Parameter 2 is 0.074536262.
                if (PatientAge >= 67.75 && PatientAge < 68.0)
                {
                    if (idparameter == 1)
                        return 0.075248263;
                    if (idparameter == 2)
                        return 0.074536262;
                    if (idparameter == 3)
                        return 0.115059161;
                }
                // Exactly 68.0 matches here. All three values are higher than before.
                if (PatientAge >= 68.0 && PatientAge < 68.25)
                {
                    if (idparameter == 1)
                        return 0.076450568;
                    if (idparameter == 2)
                        return 0.075696830;
                    if (idparameter == 3)
                        return 0.116444212;
                }
                // An age of 68.3 lands here. Parameter 3 is 0.117827268.
                if (PatientAge >= 68.25 && PatientAge < 68.5)
                {
                    if (idparameter == 1)
                        return 0.077649728;
                    if (idparameter == 2)
                        return 0.076854245;
                    if (idparameter == 3)
                        return 0.117827268;
                }
                // An age of 68.6 lands here. Parameter 1 is 0.078845736.
                if (PatientAge >= 68.5 && PatientAge < 68.75)
                {
                    if (idparameter == 1)
                        return 0.078845736;
                    if (idparameter == 2)
                        return 0.078008502;
                    if (idparameter == 3)
                        return 0.119208245;
                }
                // An age of 68.9 lands here. Parameter 2 is 0.079159603.
                if (PatientAge >= 68.75 && PatientAge < 69.0)
                {
                    if (idparameter == 1)
                        return 0.080038590;
                    if (idparameter == 2)
                        return 0.079159603;
                    if (idparameter == 3)
                        return 0.120587065;
                }
                // Exactly 69.0 matches here. All three parameters keep rising.
                if (PatientAge >= 69.0 && PatientAge < 69.25)
                {
                    if (idparameter == 1)
                        return 0.081228290;
                    if (idparameter == 2)
                        return 0.080307548;
                    if (idparameter == 3)
                        return 0.121963649;
                }
                // An age of 69.3 lands here. Parameter 3 is 0.123337920.
                if (PatientAge >= 69.25 && PatientAge < 69.5)
                {
                    if (idparameter == 1)
                        return 0.082414833;
                    if (idparameter == 2)
                        return 0.081452336;
                    if (idparameter == 3)
                        return 0.123337920;
                }
                // An age of 69.6 lands here. Parameter 1 is 0.083598218.
                if (PatientAge >= 69.5 && PatientAge < 69.75)
                {
                    if (idparameter == 1)
                        return 0.083598218;
                    if (idparameter == 2)
                        return 0.082593969;
                    if (idparameter == 3)
                        return 0.124709800;
                }
                // An age of 69.9 lands here. Parameter 2 is 0.083732447.
                if (PatientAge >= 69.75 && PatientAge < 70.0)
                {
                    if (idparameter == 1)
                        return 0.084778446;
                    if (idparameter == 2)
                        return 0.083732447;
                    if (idparameter == 3)
                        return 0.126079215;
                }
                // Exactly 70.0 matches here. All three values are higher than before.
                if (PatientAge >= 70.0 && PatientAge < 70.25)
                {
                    if (idparameter == 1)
                        return 0.085955514;
                    if (idparameter == 2)
                        return 0.084867772;
                    if (idparameter == 3)
                        return 0.127446089;
                }
                // An age of 70.3 lands here. Parameter 3 is 0.128810351.
                if (PatientAge >= 70.25 && PatientAge < 70.5)
                {
                    if (idparameter == 1)
                        return 0.087129423;
                    if (idparameter == 2)
                        return 0.085999946;
                    if (idparameter == 3)
                        return 0.128810351;
                }
                // An age of 70.6 lands here. Parameter 1 is 0.088300173.
                if (PatientAge >= 70.5 && PatientAge < 70.75)
                {
                    if (idparameter == 1)
                        return 0.088300173;
                    if (idparameter == 2)
                        return 0.087128969;
                    if (idparameter == 3)
                        return 0.130171928;
                }
                // An age of 70.9 lands here. Parameter 2 is 0.088254844.
                if (PatientAge >= 70.75 && PatientAge < 71.0)
                {
                    if (idparameter == 1)
                        return 0.089467764;
                    if (idparameter == 2)
                        return 0.088254844;
                    if (idparameter == 3)
                        return 0.131530751;
                }
                // Exactly 71.0 matches here. All three parameters keep rising.
                if (PatientAge >= 71.0 && PatientAge < 71.25)
                {
                    if (idparameter == 1)
                        return 0.090632196;
                    if (idparameter == 2)
                        return 0.089377572;
                    if (idparameter == 3)
                        return 0.132886752;
                }
                // An age of 71.3 lands here. Parameter 3 is 0.134239865.
                if (PatientAge >= 71.25 && PatientAge < 71.5)
                {
                    if (idparameter == 1)
                        return 0.091793470;
                    if (idparameter == 2)
                        return 0.090497157;
                    if (idparameter == 3)
                        return 0.134239865;
                }
                // An age of 71.6 lands here. Parameter 1 is 0.092951587.
                if (PatientAge >= 71.5 && PatientAge < 71.75)
                {
                    if (idparameter == 1)
                        return 0.092951587;
                    if (idparameter == 2)
                        return 0.091613599;
                    if (idparameter == 3)
                        return 0.135590027;
                }
                // An age of 71.9 lands here. Parameter 2 is 0.092726901.
                if (PatientAge >= 71.75 && PatientAge < 72.0)
                {
                    if (idparameter == 1)
                        return 0.094106547;
                    if (idparameter == 2)
                        return 0.092726901;
                    if (idparameter == 3)
                        return 0.136937182;
                }
                // Exactly 72.0 matches here. All three values are higher than before.
                if (PatientAge >= 72.0 && PatientAge < 72.25)
                {
                    if (idparameter == 1)
                        return 0.095258352;
                    if (idparameter == 2)
                        return 0.093837067;
                    if (idparameter == 3)
                        return 0.138281271;
                }
                // An age of 72.3 lands here. Parameter 3 is 0.139622242.
                if (PatientAge >= 72.25 && PatientAge < 72.5)
                {
                    if (idparameter == 1)
                        return 0.096407003;
                    if (idparameter == 2)
                        return 0.094944099;
                    if (idparameter == 3)
                        return 0.139622242;
                }
                // An age of 72.6 lands here. Parameter 1 is 0.097552501.
                if (PatientAge >= 72.5 && PatientAge < 72.75)
                {
                    if (idparameter == 1)
                        return 0.097552501;
                    if (idparameter == 2)
                        return 0.096048000;
                    if (idparameter == 3)
                        return 0.140960047;
                }
                // An age of 72.9 lands here. Parameter 2 is 0.097148773.
                if (PatientAge >= 72.75 && PatientAge < 73.0)
                {
                    if (idparameter == 1)
                        return 0.098694850;
                    if (idparameter == 2)
                        return 0.097148773;
                    if (idparameter == 3)
                        return 0.142294642;
                }
                // Exactly 73.0 matches here. All three parameters keep rising.
                if (PatientAge >= 73.0 && PatientAge < 73.25)
                {
                    if (idparameter == 1)
                        return 0.099834049;
                    if (idparameter == 2)
                        return 0.098246421;
                    if (idparameter == 3)
                        return 0.143625983;
                }
                // First gender 1 band with parameter 1 above 0.1 (0.100970102, against 0.099834049
                // in the band before).
                if (PatientAge >= 73.25 && PatientAge < 73.5)
                {
                    if (idparameter == 1)
                        return 0.100970102;
                    if (idparameter == 2)
                        return 0.099340949;
                    if (idparameter == 3)
                        return 0.144954030;
                }
                // An age of 73.6 lands here. Parameter 3 is 0.146278747.
                if (PatientAge >= 73.5 && PatientAge < 73.75)
                {
                    if (idparameter == 1)
                        return 0.102103010;
                    if (idparameter == 2)
                        return 0.100432358;
                    if (idparameter == 3)
                        return 0.146278747;
                }
                // An age of 73.9 lands here. Parameter 2 is 0.101520654.
                if (PatientAge >= 73.75 && PatientAge < 74.0)
                {
                    if (idparameter == 1)
                        return 0.103232777;
                    if (idparameter == 2)
                        return 0.101520654;
                    if (idparameter == 3)
                        return 0.147600102;
                }
                // Exactly 74.0 matches here. All three values are higher than before.
                if (PatientAge >= 74.0 && PatientAge < 74.25)
                {
                    if (idparameter == 1)
                        return 0.104359404;
                    if (idparameter == 2)
                        return 0.102605840;
                    if (idparameter == 3)
                        return 0.148918067;
                }
                // An age of 74.3 lands here. Parameter 1 is 0.105482895.
                if (PatientAge >= 74.25 && PatientAge < 74.5)
                {
                    if (idparameter == 1)
                        return 0.105482895;
                    if (idparameter == 2)
                        return 0.103687920;
                    if (idparameter == 3)
                        return 0.150232614;
                }
                // An age of 74.6 lands here. Parameter 3 is 0.151543718.
                if (PatientAge >= 74.5 && PatientAge < 74.75)
                {
                    if (idparameter == 1)
                        return 0.106603252;
                    if (idparameter == 2)
                        return 0.104766898;
                    if (idparameter == 3)
                        return 0.151543718;
                }
                // An age of 74.9 lands here. Parameter 2 is 0.105842778.
                if (PatientAge >= 74.75 && PatientAge < 75.0)
                {
                    if (idparameter == 1)
                        return 0.107720478;
                    if (idparameter == 2)
                        return 0.105842778;
                    if (idparameter == 3)
                        return 0.152851361;
                }
                // Exactly 75.0 matches here. All three parameters keep rising.
                if (PatientAge >= 75.0 && PatientAge < 75.25)
                {
                    if (idparameter == 1)
                        return 0.108834577;
                    if (idparameter == 2)
                        return 0.106915564;
                    if (idparameter == 3)
                        return 0.154155521;
                }
                // An age of 75.3 lands here. Parameter 1 is 0.109945552.
                if (PatientAge >= 75.25 && PatientAge < 75.5)
                {
                    if (idparameter == 1)
                        return 0.109945552;
                    if (idparameter == 2)
                        return 0.107985262;
                    if (idparameter == 3)
                        return 0.155456180;
                }
                // An age of 75.6 lands here. Parameter 3 is 0.156753321.
                if (PatientAge >= 75.5 && PatientAge < 75.75)
                {
                    if (idparameter == 1)
                        return 0.111053406;
                    if (idparameter == 2)
                        return 0.109051875;
                    if (idparameter == 3)
                        return 0.156753321;
                }
                // An age of 75.9 lands here. Parameter 2 is 0.110115409.
                if (PatientAge >= 75.75 && PatientAge < 76.0)
                {
                    if (idparameter == 1)
                        return 0.112158143;
                    if (idparameter == 2)
                        return 0.110115409;
                    if (idparameter == 3)
                        return 0.158046926;
                }
                // Exactly 76.0 matches here. All three values are higher than before.
                if (PatientAge >= 76.0 && PatientAge < 76.25)
                {
                    if (idparameter == 1)
                        return 0.113259766;
                    if (idparameter == 2)
                        return 0.111175867;
                    if (idparameter == 3)
                        return 0.159336978;
                }
                // An age of 76.3 lands here. Parameter 1 is 0.114358280.
                if (PatientAge >= 76.25 && PatientAge < 76.5)
                {
                    if (idparameter == 1)
                        return 0.114358280;
                    if (idparameter == 2)
                        return 0.112233255;
                    if (idparameter == 3)
                        return 0.160623465;
                }
                // An age of 76.6 lands here. Parameter 3 is 0.161906378.
                if (PatientAge >= 76.5 && PatientAge < 76.75)
                {
                    if (idparameter == 1)
                        return 0.115453689;
                    if (idparameter == 2)
                        return 0.113287579;
                    if (idparameter == 3)
                        return 0.161906378;
                }
                // An age of 76.9 lands here. Parameter 2 is 0.114338842.
                if (PatientAge >= 76.75 && PatientAge < 77.0)
                {
                    if (idparameter == 1)
                        return 0.116545995;
                    if (idparameter == 2)
                        return 0.114338842;
                    if (idparameter == 3)
                        return 0.163185714;
                }
                // Exactly 77.0 matches here. All three parameters keep rising.
                if (PatientAge >= 77.0 && PatientAge < 77.25)
                {
                    if (idparameter == 1)
                        return 0.117635204;
                    if (idparameter == 2)
                        return 0.115387050;
                    if (idparameter == 3)
                        return 0.164461469;
                }
                // An age of 77.3 lands here. Parameter 1 is 0.118721320.
                if (PatientAge >= 77.25 && PatientAge < 77.5)
                {
                    if (idparameter == 1)
                        return 0.118721320;
                    if (idparameter == 2)
                        return 0.116432208;
                    if (idparameter == 3)
                        return 0.165733639;
                }
                // An age of 77.6 lands here. Parameter 3 is 0.167002219.
                if (PatientAge >= 77.5 && PatientAge < 77.75)
                {
                    if (idparameter == 1)
                        return 0.119804348;
                    if (idparameter == 2)
                        return 0.117474322;
                    if (idparameter == 3)
                        return 0.167002219;
                }
                // An age of 77.9 lands here. Parameter 2 is 0.118513397.
                if (PatientAge >= 77.75 && PatientAge < 78.0)
                {
                    if (idparameter == 1)
                        return 0.120884291;
                    if (idparameter == 2)
                        return 0.118513397;
                    if (idparameter == 3)
                        return 0.168267206;
                }
                // Exactly 78.0 matches here. All three values are higher than before.
                if (PatientAge >= 78.0 && PatientAge < 78.25)
                {
                    if (idparameter == 1)
                        return 0.121961154;
                    if (idparameter == 2)
                        return 0.119549439;
                    if (idparameter == 3)
                        return 0.169528598;
                }
                // An age of 78.3 lands here. Parameter 1 is 0.123034943.
                if (PatientAge >= 78.25 && PatientAge < 78.5)
                {
                    if (idparameter == 1)
                        return 0.123034943;
                    if (idparameter == 2)
                        return 0.120582453;
                    if (idparameter == 3)
                        return 0.170786390;
                }
                // An age of 78.6 lands here. Parameter 3 is 0.172040582.
                if (PatientAge >= 78.5 && PatientAge < 78.75)
                {
                    if (idparameter == 1)
                        return 0.124105661;
                    if (idparameter == 2)
                        return 0.121612444;
                    if (idparameter == 3)
                        return 0.172040582;
                }
                // An age of 78.9 lands here. Parameter 2 is 0.122639419.
                if (PatientAge >= 78.75 && PatientAge < 79.0)
                {
                    if (idparameter == 1)
                        return 0.125173314;
                    if (idparameter == 2)
                        return 0.122639419;
                    if (idparameter == 3)
                        return 0.173291176;
                }
                // Exactly 79.0 matches here. All three parameters keep rising.
                if (PatientAge >= 79.0 && PatientAge < 79.25)
                {
                    if (idparameter == 1)
                        return 0.126237907;
                    if (idparameter == 2)
                        return 0.123663383;
                    if (idparameter == 3)
                        return 0.174538172;
                }
                // An age of 79.3 lands here. Parameter 1 is 0.127299444.
                if (PatientAge >= 79.25 && PatientAge < 79.5)
                {
                    if (idparameter == 1)
                        return 0.127299444;
                    if (idparameter == 2)
                        return 0.124684343;
                    if (idparameter == 3)
                        return 0.175781570;
                }
                // An age of 79.6 lands here. Parameter 3 is 0.177021374.
                if (PatientAge >= 79.5 && PatientAge < 79.75)
                {
                    if (idparameter == 1)
                        return 0.128357931;
                    if (idparameter == 2)
                        return 0.125702303;
                    if (idparameter == 3)
                        return 0.177021374;
                }
                // An age of 79.9 lands here. Parameter 2 is 0.126717271.
                if (PatientAge >= 79.75 && PatientAge < 80.0)
                {
                    if (idparameter == 1)
                        return 0.129413374;
                    if (idparameter == 2)
                        return 0.126717271;
                    if (idparameter == 3)
                        return 0.178257586;
                }
                // Exactly 80.0 matches here. All three values are higher than before.
                if (PatientAge >= 80.0 && PatientAge < 80.25)
                {
                    if (idparameter == 1)
                        return 0.130465777;
                    if (idparameter == 2)
                        return 0.127729251;
                    if (idparameter == 3)
                        return 0.179490209;
                }
                // An age of 80.3 lands here. Parameter 1 is 0.131515145.
                if (PatientAge >= 80.25 && PatientAge < 80.5)
                {
                    if (idparameter == 1)
                        return 0.131515145;
                    if (idparameter == 2)
                        return 0.128738251;
                    if (idparameter == 3)
                        return 0.180719247;
                }
                // An age of 80.6 lands here. Parameter 3 is 0.181944707.
                if (PatientAge >= 80.5 && PatientAge < 80.75)
                {
                    if (idparameter == 1)
                        return 0.132561485;
                    if (idparameter == 2)
                        return 0.129744276;
                    if (idparameter == 3)
                        return 0.181944707;
                }
                // An age of 80.9 lands here. Parameter 2 is 0.130747332.
                if (PatientAge >= 80.75 && PatientAge < 81.0)
                {
                    if (idparameter == 1)
                        return 0.133604802;
                    if (idparameter == 2)
                        return 0.130747332;
                    if (idparameter == 3)
                        return 0.183166598;
                }
                // Exactly 81.0 matches here. All three parameters keep rising.
                if (PatientAge >= 81.0 && PatientAge < 81.25)
                {
                    if (idparameter == 1)
                        return 0.134645100;
                    if (idparameter == 2)
                        return 0.131747427;
                    if (idparameter == 3)
                        return 0.184384927;
                }
                // An age of 81.3 lands here. Parameter 1 is 0.135682387.
                if (PatientAge >= 81.25 && PatientAge < 81.5)
                {
                    if (idparameter == 1)
                        return 0.135682387;
                    if (idparameter == 2)
                        return 0.132744566;
                    if (idparameter == 3)
                        return 0.185599703;
                }
                // An age of 81.6 lands here. Parameter 3 is 0.186810938.
                if (PatientAge >= 81.5 && PatientAge < 81.75)
                {
                    if (idparameter == 1)
                        return 0.136716667;
                    if (idparameter == 2)
                        return 0.133738754;
                    if (idparameter == 3)
                        return 0.186810938;
                }
                // An age of 81.9 lands here. Parameter 2 is 0.134730000.
                if (PatientAge >= 81.75 && PatientAge < 82.0)
                {
                    if (idparameter == 1)
                        return 0.137747947;
                    if (idparameter == 2)
                        return 0.134730000;
                    if (idparameter == 3)
                        return 0.188018641;
                }
                // Exactly 82.0 matches here. All three values are higher than before.
                if (PatientAge >= 82.0 && PatientAge < 82.25)
                {
                    if (idparameter == 1)
                        return 0.138776234;
                    if (idparameter == 2)
                        return 0.135718311;
                    if (idparameter == 3)
                        return 0.189222825;
                }
                // An age of 82.3 lands here. Parameter 1 is 0.139801537.
                if (PatientAge >= 82.25 && PatientAge < 82.5)
                {
                    if (idparameter == 1)
                        return 0.139801537;
                    if (idparameter == 2)
                        return 0.136703698;
                    if (idparameter == 3)
                        return 0.190423499;
                }
                // An age of 82.6 lands here. Parameter 3 is 0.191620676.
                if (PatientAge >= 82.5 && PatientAge < 82.75)
                {
                    if (idparameter == 1)
                        return 0.140823873;
                    if (idparameter == 2)
                        return 0.137686177;
                    if (idparameter == 3)
                        return 0.191620676;
                }
                // An age of 82.9 lands here. Parameter 2 is 0.138665764.
                if (PatientAge >= 82.75 && PatientAge < 83.0)
                {
                    if (idparameter == 1)
                        return 0.141843256;
                    if (idparameter == 2)
                        return 0.138665764;
                    if (idparameter == 3)
                        return 0.192814370;
                }
                // Exactly 83.0 matches here. All three parameters keep rising.
                if (PatientAge >= 83.0 && PatientAge < 83.25)
                {
                    if (idparameter == 1)
                        return 0.142859703;
                    if (idparameter == 2)
                        return 0.139642476;
                    if (idparameter == 3)
                        return 0.194004593;
                }
                // An age of 83.3 lands here. Parameter 1 is 0.143873227.
                if (PatientAge >= 83.25 && PatientAge < 83.5)
                {
                    if (idparameter == 1)
                        return 0.143873227;
                    if (idparameter == 2)
                        return 0.140616328;
                    if (idparameter == 3)
                        return 0.195191357;
                }
                // An age of 83.6 lands here. Parameter 3 is 0.196374678.
                if (PatientAge >= 83.5 && PatientAge < 83.75)
                {
                    if (idparameter == 1)
                        return 0.144883844;
                    if (idparameter == 2)
                        return 0.141587335;
                    if (idparameter == 3)
                        return 0.196374678;
                }
                // An age of 83.9 lands here. Parameter 2 is 0.142555514.
                if (PatientAge >= 83.75 && PatientAge < 84.0)
                {
                    if (idparameter == 1)
                        return 0.145891569;
                    if (idparameter == 2)
                        return 0.142555514;
                    if (idparameter == 3)
                        return 0.197554569;
                }
                // Exactly 84.0 matches here. All three values are higher than before.
                if (PatientAge >= 84.0 && PatientAge < 84.25)
                {
                    if (idparameter == 1)
                        return 0.146896415;
                    if (idparameter == 2)
                        return 0.143520879;
                    if (idparameter == 3)
                        return 0.198731045;
                }
                // An age of 84.3 lands here. Parameter 3 is 0.199904121, the last gender 1 value
                // below 0.2 for that parameter.
                if (PatientAge >= 84.25 && PatientAge < 84.5)
                {
                    if (idparameter == 1)
                        return 0.147898398;
                    if (idparameter == 2)
                        return 0.144483446;
                    if (idparameter == 3)
                        return 0.199904121;
                }
                // First gender 1 band with parameter 3 above 0.2 (0.201073810).
                if (PatientAge >= 84.5 && PatientAge < 84.75)
                {
                    if (idparameter == 1)
                        return 0.148897531;
                    if (idparameter == 2)
                        return 0.145443229;
                    if (idparameter == 3)
                        return 0.201073810;
                }
                // An age of 84.9 lands here. Parameter 2 is 0.146400245.
                if (PatientAge >= 84.75 && PatientAge < 85.0)
                {
                    if (idparameter == 1)
                        return 0.149893830;
                    if (idparameter == 2)
                        return 0.146400245;
                    if (idparameter == 3)
                        return 0.202240127;
                }
                // Exactly 85.0 matches here. All three parameters keep rising.
                if (PatientAge >= 85.0 && PatientAge < 85.25)
                {
                    if (idparameter == 1)
                        return 0.150887308;
                    if (idparameter == 2)
                        return 0.147354507;
                    if (idparameter == 3)
                        return 0.203403085;
                }
                // An age of 85.3 lands here. Parameter 1 is 0.151877980.
                if (PatientAge >= 85.25 && PatientAge < 85.5)
                {
                    if (idparameter == 1)
                        return 0.151877980;
                    if (idparameter == 2)
                        return 0.148306031;
                    if (idparameter == 3)
                        return 0.204562700;
                }
                // An age of 85.6 lands here. Parameter 3 is 0.205718986.
                if (PatientAge >= 85.5 && PatientAge < 85.75)
                {
                    if (idparameter == 1)
                        return 0.152865858;
                    if (idparameter == 2)
                        return 0.149254830;
                    if (idparameter == 3)
                        return 0.205718986;
                }
                // An age of 85.9 lands here. Parameter 2 is 0.150200921.
                if (PatientAge >= 85.75 && PatientAge < 86.0)
                {
                    if (idparameter == 1)
                        return 0.153850958;
                    if (idparameter == 2)
                        return 0.150200921;
                    if (idparameter == 3)
                        return 0.206871960;
                }
                // Exactly 86.0 matches here. All three values are higher than before.
                if (PatientAge >= 86.0 && PatientAge < 86.25)
                {
                    if (idparameter == 1)
                        return 0.154833293;
                    if (idparameter == 2)
                        return 0.151144316;
                    if (idparameter == 3)
                        return 0.208021636;
                }
                // An age of 86.3 lands here. Parameter 1 is 0.155812877.
                if (PatientAge >= 86.25 && PatientAge < 86.5)
                {
                    if (idparameter == 1)
                        return 0.155812877;
                    if (idparameter == 2)
                        return 0.152085030;
                    if (idparameter == 3)
                        return 0.209168031;
                }
                // An age of 86.6 lands here. Parameter 3 is 0.210311159.
                if (PatientAge >= 86.5 && PatientAge < 86.75)
                {
                    if (idparameter == 1)
                        return 0.156789723;
                    if (idparameter == 2)
                        return 0.153023078;
                    if (idparameter == 3)
                        return 0.210311159;
                }
                // An age of 86.9 lands here. Parameter 2 is 0.153958474.
                if (PatientAge >= 86.75 && PatientAge < 87.0)
                {
                    if (idparameter == 1)
                        return 0.157763845;
                    if (idparameter == 2)
                        return 0.153958474;
                    if (idparameter == 3)
                        return 0.211451037;
                }
                // Exactly 87.0 matches here. All three parameters keep rising.
                if (PatientAge >= 87.0 && PatientAge < 87.25)
                {
                    if (idparameter == 1)
                        return 0.158735256;
                    if (idparameter == 2)
                        return 0.154891231;
                    if (idparameter == 3)
                        return 0.212587680;
                }
                // An age of 87.3 lands here. Parameter 1 is 0.159703969.
                if (PatientAge >= 87.25 && PatientAge < 87.5)
                {
                    if (idparameter == 1)
                        return 0.159703969;
                    if (idparameter == 2)
                        return 0.155821363;
                    if (idparameter == 3)
                        return 0.213721103;
                }
                // An age of 87.6 lands here. Parameter 3 is 0.214851322.
                if (PatientAge >= 87.5 && PatientAge < 87.75)
                {
                    if (idparameter == 1)
                        return 0.160669998;
                    if (idparameter == 2)
                        return 0.156748885;
                    if (idparameter == 3)
                        return 0.214851322;
                }
                // An age of 87.9 lands here. Parameter 2 is 0.157673809.
                if (PatientAge >= 87.75 && PatientAge < 88.0)
                {
                    if (idparameter == 1)
                        return 0.161633355;
                    if (idparameter == 2)
                        return 0.157673809;
                    if (idparameter == 3)
                        return 0.215978351;
                }
                // Exactly 88.0 matches here. All three values are higher than before.
                if (PatientAge >= 88.0 && PatientAge < 88.25)
                {
                    if (idparameter == 1)
                        return 0.162594055;
                    if (idparameter == 2)
                        return 0.158596149;
                    if (idparameter == 3)
                        return 0.217102204;
                }
                // An age of 88.3 lands here. Parameter 1 is 0.163552108.
                if (PatientAge >= 88.25 && PatientAge < 88.5)
                {
                    if (idparameter == 1)
                        return 0.163552108;
                    if (idparameter == 2)
                        return 0.159515919;
                    if (idparameter == 3)
                        return 0.218222898;
                }
                // An age of 88.6 lands here. Parameter 3 is 0.219340446.
                if (PatientAge >= 88.5 && PatientAge < 88.75)
                {
                    if (idparameter == 1)
                        return 0.164507529;
                    if (idparameter == 2)
                        return 0.160433132;
                    if (idparameter == 3)
                        return 0.219340446;
                }
                // An age of 88.9 lands here. Parameter 2 is 0.161347801.
                if (PatientAge >= 88.75 && PatientAge < 89.0)
                {
                    if (idparameter == 1)
                        return 0.165460331;
                    if (idparameter == 2)
                        return 0.161347801;
                    if (idparameter == 3)
                        return 0.220454866;
                }
                // Exactly 89.0 matches here. All three parameters keep rising.
                if (PatientAge >= 89.0 && PatientAge < 89.25)
                {
                    if (idparameter == 1)
                        return 0.166410525;
                    if (idparameter == 2)
                        return 0.162259939;
                    if (idparameter == 3)
                        return 0.221566172;
                }
                // An age of 89.3 lands here. Parameter 1 is 0.167358124.
                if (PatientAge >= 89.25 && PatientAge < 89.5)
                {
                    if (idparameter == 1)
                        return 0.167358124;
                    if (idparameter == 2)
                        return 0.163169559;
                    if (idparameter == 3)
                        return 0.222674379;
                }
                // An age of 89.6 lands here. Parameter 3 is 0.223779504.
                if (PatientAge >= 89.5 && PatientAge < 89.75)
                {
                    if (idparameter == 1)
                        return 0.168303141;
                    if (idparameter == 2)
                        return 0.164076675;
                    if (idparameter == 3)
                        return 0.223779504;
                }
                // An age of 89.9 lands here. Parameter 2 is 0.164981299.
                if (PatientAge >= 89.75 && PatientAge < 90.0)
                {
                    if (idparameter == 1)
                        return 0.169245588;
                    if (idparameter == 2)
                        return 0.164981299;
                    if (idparameter == 3)
                        return 0.224881562;
                }
                // Exactly 90.0 matches here. Parameter 1 steps up by about 0.0009 per band here
                // (0.169245588 to 0.170185478).
                if (PatientAge >= 90.0 && PatientAge < 90.25)
                {
                    if (idparameter == 1)
                        return 0.170185478;
                    if (idparameter == 2)
                        return 0.165883443;
                    if (idparameter == 3)
                        return 0.225980570;
                }
                // An age of 90.3 lands here. Parameter 1 is 0.171122822.
                if (PatientAge >= 90.25 && PatientAge < 90.5)
                {
                    if (idparameter == 1)
                        return 0.171122822;
                    if (idparameter == 2)
                        return 0.166783121;
                    if (idparameter == 3)
                        return 0.227076542;
                }
                // An age of 90.6 lands here. Parameter 3 is 0.228169494.
                if (PatientAge >= 90.5 && PatientAge < 90.75)
                {
                    if (idparameter == 1)
                        return 0.172057633;
                    if (idparameter == 2)
                        return 0.167680344;
                    if (idparameter == 3)
                        return 0.228169494;
                }
                // An age of 90.9 lands here. Parameter 2 is 0.168575126.
                if (PatientAge >= 90.75 && PatientAge < 91.0)
                {
                    if (idparameter == 1)
                        return 0.172989923;
                    if (idparameter == 2)
                        return 0.168575126;
                    if (idparameter == 3)
                        return 0.229259442;
                }
                // Exactly 91.0 matches here. All three values are higher than before.
                if (PatientAge >= 91.0 && PatientAge < 91.25)
                {
                    if (idparameter == 1)
                        return 0.173919703;
                    if (idparameter == 2)
                        return 0.169467478;
                    if (idparameter == 3)
                        return 0.230346400;
                }
                // An age of 91.3 lands here. Parameter 1 is 0.174846986.
                if (PatientAge >= 91.25 && PatientAge < 91.5)
                {
                    if (idparameter == 1)
                        return 0.174846986;
                    if (idparameter == 2)
                        return 0.170357413;
                    if (idparameter == 3)
                        return 0.231430384;
                }
                // An age of 91.6 lands here. Parameter 3 is 0.232511410.
                if (PatientAge >= 91.5 && PatientAge < 91.75)
                {
                    if (idparameter == 1)
                        return 0.175771783;
                    if (idparameter == 2)
                        return 0.171244943;
                    if (idparameter == 3)
                        return 0.232511410;
                }
                // An age of 91.9 lands here. Parameter 2 is 0.172130080.
                if (PatientAge >= 91.75 && PatientAge < 92.0)
                {
                    if (idparameter == 1)
                        return 0.176694106;
                    if (idparameter == 2)
                        return 0.172130080;
                    if (idparameter == 3)
                        return 0.233589493;
                }
                // Exactly 92.0 matches here. All three parameters keep rising.
                if (PatientAge >= 92.0 && PatientAge < 92.25)
                {
                    if (idparameter == 1)
                        return 0.177613968;
                    if (idparameter == 2)
                        return 0.173012837;
                    if (idparameter == 3)
                        return 0.234664648;
                }
                // An age of 92.3 lands here. Parameter 1 is 0.178531378.
                if (PatientAge >= 92.25 && PatientAge < 92.5)
                {
                    if (idparameter == 1)
                        return 0.178531378;
                    if (idparameter == 2)
                        return 0.173893224;
                    if (idparameter == 3)
                        return 0.235736890;
                }
                // An age of 92.6 lands here. Parameter 3 is 0.236806235.
                if (PatientAge >= 92.5 && PatientAge < 92.75)
                {
                    if (idparameter == 1)
                        return 0.179446350;
                    if (idparameter == 2)
                        return 0.174771254;
                    if (idparameter == 3)
                        return 0.236806235;
                }
                // An age of 92.9 lands here. Parameter 2 is 0.175646938.
                if (PatientAge >= 92.75 && PatientAge < 93.0)
                {
                    if (idparameter == 1)
                        return 0.180358892;
                    if (idparameter == 2)
                        return 0.175646938;
                    if (idparameter == 3)
                        return 0.237872698;
                }
                // Exactly 93.0 matches here. All three values are higher than before.
                if (PatientAge >= 93.0 && PatientAge < 93.25)
                {
                    if (idparameter == 1)
                        return 0.181269017;
                    if (idparameter == 2)
                        return 0.176520288;
                    if (idparameter == 3)
                        return 0.238936294;
                }
                // An age of 93.3 lands here. Parameter 1 is 0.182176735.
                if (PatientAge >= 93.25 && PatientAge < 93.5)
                {
                    if (idparameter == 1)
                        return 0.182176735;
                    if (idparameter == 2)
                        return 0.177391314;
                    if (idparameter == 3)
                        return 0.239997039;
                }
                // An age of 93.6 lands here. Parameter 3 is 0.241054946.
                if (PatientAge >= 93.5 && PatientAge < 93.75)
                {
                    if (idparameter == 1)
                        return 0.183082059;
                    if (idparameter == 2)
                        return 0.178260029;
                    if (idparameter == 3)
                        return 0.241054946;
                }
                // An age of 93.9 lands here. Parameter 2 is 0.179126446.
                if (PatientAge >= 93.75 && PatientAge < 94.0)
                {
                    if (idparameter == 1)
                        return 0.183985002;
                    if (idparameter == 2)
                        return 0.179126446;
                    if (idparameter == 3)
                        return 0.242110032;
                }
                // Exactly 94.0 matches here. All three parameters keep rising.
                if (PatientAge >= 94.0 && PatientAge < 94.25)
                {
                    if (idparameter == 1)
                        return 0.184885577;
                    if (idparameter == 2)
                        return 0.179990577;
                    if (idparameter == 3)
                        return 0.243162310;
                }
                // An age of 94.3 lands here. Parameter 1 is 0.185783796.
                if (PatientAge >= 94.25 && PatientAge < 94.5)
                {
                    if (idparameter == 1)
                        return 0.185783796;
                    if (idparameter == 2)
                        return 0.180852434;
                    if (idparameter == 3)
                        return 0.244211795;
                }
                // An age of 94.6 lands here. Parameter 3 is 0.245258502.
                if (PatientAge >= 94.5 && PatientAge < 94.75)
                {
                    if (idparameter == 1)
                        return 0.186679663;
                    if (idparameter == 2)
                        return 0.181712024;
                    if (idparameter == 3)
                        return 0.245258502;
                }
                // Highest gender 1 band, holding that table's largest values for all three
                // parameters. An age of exactly 95.0 or more fails every test and returns 0.0.
                if (PatientAge >= 94.75 && PatientAge < 95.0)
                {
                    if (idparameter == 1)
                        return 0.187573182;
                    if (idparameter == 2)
                        return 0.182569354;
                    if (idparameter == 3)
                        return 0.246302444;
                }
            }

            // Reached by every input that no table covers: an age below 3.0, of 95.0 or more, or
            // NaN; a gender other than 0 or 1; or an idparameter other than 1 to 3. No entry in
            // either table is exactly 0.0, so a caller can recognise this result by its value.
            return 0.0d;
        }
    }

}
