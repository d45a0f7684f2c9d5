/*
 * Holds a fixed step-function table of coefficients keyed by gender, quarter-year age band and a
 * parameter number from 1 to 3. One private method walks an if/else chain: gender picks one of two
 * blocks, the age picks one of 368 contiguous bands from 3 up to 95, and the parameter number
 * picks one of three constants. No fields are read or written, so the result depends only on the
 * three arguments. A caller receives 0 for any combination outside the table.
 */
namespace TordaTix
{
	internal partial class Calculate_Xpline
	{
		/// <summary>
		/// Finds the band by linear scan, so late ages pass many failed tests first. Lower band
		/// bounds are inclusive and upper ones exclusive: age 25 misses [24.75, 25) and takes the
		/// [25, 25.25) entry. Returns 0 for a gender other than 0 or 1, for an age below 3 or at or
		/// above 95 (exactly 95 included), for NaN, since every comparison with it is false, and
		/// for an idparameter outside 1 to 3.
		/// </summary>
		private double FindParameterNeutralMsplineValue(
			int idparameter,
			double PatientAge,
			int gender
		)
		{
			// Only the values 0 and 1 select a block; the two blocks cover the same bands with
			// different constants.
			if (gender == 0)
			{
				// Bands start at 3; a younger age fails every test in this chain and drops to the
				// final return of 0.
				if (PatientAge >= 3 && PatientAge < 3.25)
				{
					// Band 0 of 368. Age 3.1 with idparameter 3 stops here and returns
					// -0.034939538; an idparameter of 4 matches none of the three tests, leaves
					// the whole else-if chain and ends at return 0.
					if (idparameter == 1)
						return -0.056942565;
					else if (idparameter == 2)
						return -0.119775594;
					else if (idparameter == 3)
						return -0.034939538;
				}
				else if (PatientAge >= 3.25 && PatientAge < 3.5)
				{
					// Band 1. Stepping from band 0 raises parameter 1 by 0.002679792 and parameter
					// 2 by 0.00582014.
					if (idparameter == 1)
						return -0.054262773;
					else if (idparameter == 2)
						return -0.113955454;
					else if (idparameter == 3)
						return -0.033925617;
				}
				else if (PatientAge >= 3.5 && PatientAge < 3.75)
				{
					if (idparameter == 1)
						return -0.051746703;
					else if (idparameter == 2)
						return -0.108403308;
					else if (idparameter == 3)
						return -0.033064707;
				}
				else if (PatientAge >= 3.75 && PatientAge < 4)
				{
					if (idparameter == 1)
						return -0.049393772;
					else if (idparameter == 2)
						return -0.103089676;
					else if (idparameter == 3)
						return -0.032374779;
				}
				else if (PatientAge >= 4 && PatientAge < 4.25)
				{
					// Band 4. Parameter 3 is still climbing here, from -0.034939538 at band 0
					// toward -0.031372024 in band 7, after which it turns down again.
					if (idparameter == 1)
						return -0.047217613;
					else if (idparameter == 2)
						return -0.098034902;
					else if (idparameter == 3)
						return -0.031865347;
				}
				else if (PatientAge >= 4.25 && PatientAge < 4.5)
				{
					if (idparameter == 1)
						return -0.045284107;
					else if (idparameter == 2)
						return -0.093400837;
					else if (idparameter == 3)
						return -0.03153899;
				}
				else if (PatientAge >= 4.5 && PatientAge < 4.75)
				{
					if (idparameter == 1)
						return -0.043646706;
					else if (idparameter == 2)
						return -0.089323742;
					else if (idparameter == 3)
						return -0.031379908;
				}
				else if (PatientAge >= 4.75 && PatientAge < 5)
				{
					// Band 7 holds the highest parameter 3 value before age 6; the following bands
					// lower it to -0.032117366 in band 12, age 6 to 6.25.
					if (idparameter == 1)
						return -0.042334031;
					else if (idparameter == 2)
						return -0.085870633;
					else if (idparameter == 3)
						return -0.031372024;
				}
				else if (PatientAge >= 5 && PatientAge < 5.25)
				{
					// Band 8. Age 5 exactly falls here rather than in band 7 because the upper
					// bound of [4.75, 5) is exclusive; with idparameter 2 it returns -0.08301778.
					if (idparameter == 1)
						return -0.0413502;
					else if (idparameter == 2)
						return -0.08301778;
					else if (idparameter == 3)
						return -0.031492321;
				}
				else if (PatientAge >= 5.25 && PatientAge < 5.5)
				{
					if (idparameter == 1)
						return -0.04069062;
					else if (idparameter == 2)
						return -0.080725362;
					else if (idparameter == 3)
						return -0.031687496;
				}
				else if (PatientAge >= 5.5 && PatientAge < 5.75)
				{
					if (idparameter == 1)
						return -0.040346354;
					else if (idparameter == 2)
						return -0.078954147;
					else if (idparameter == 3)
						return -0.031892379;
				}
				else if (PatientAge >= 5.75 && PatientAge < 6)
				{
					// Band 11 gives parameter 1 a local high of -0.040287043; bands 12 to 26 push
					// it back down to -0.050444675 at age 9.5.
					if (idparameter == 1)
						return -0.040287043;
					else if (idparameter == 2)
						return -0.077625596;
					else if (idparameter == 3)
						return -0.032050965;
				}
				else if (PatientAge >= 6 && PatientAge < 6.25)
				{
					// Band 12 is the low point of parameter 3's early dip, -0.032117366; from band
					// 13 it climbs toward its peak in band 66.
					if (idparameter == 1)
						return -0.040465397;
					else if (idparameter == 2)
						return -0.076629683;
					else if (idparameter == 3)
						return -0.032117366;
				}
				else if (PatientAge >= 6.25 && PatientAge < 6.5)
				{
					if (idparameter == 1)
						return -0.04084118;
					else if (idparameter == 2)
						return -0.075875612;
					else if (idparameter == 3)
						return -0.032066548;
				}
				else if (PatientAge >= 6.5 && PatientAge < 6.75)
				{
					if (idparameter == 1)
						return -0.041380921;
					else if (idparameter == 2)
						return -0.075290208;
					else if (idparameter == 3)
						return -0.031893944;
				}
				else if (PatientAge >= 6.75 && PatientAge < 7)
				{
					if (idparameter == 1)
						return -0.042055096;
					else if (idparameter == 2)
						return -0.074832888;
					else if (idparameter == 3)
						return -0.031598629;
				}
				else if (PatientAge >= 7 && PatientAge < 7.25)
				{
					// Band 16. For age 7, parameter 2 is -0.074514202 in this gender 0 block,
					// while the gender 1 block returns -0.123387223 for the same band.
					if (idparameter == 1)
						return -0.042835353;
					else if (idparameter == 2)
						return -0.074514202;
					else if (idparameter == 3)
						return -0.031175746;
				}
				else if (PatientAge >= 7.25 && PatientAge < 7.5)
				{
					if (idparameter == 1)
						return -0.043697519;
					else if (idparameter == 2)
						return -0.074347806;
					else if (idparameter == 3)
						return -0.03062899;
				}
				else if (PatientAge >= 7.5 && PatientAge < 7.75)
				{
					// Band 18 is where parameter 2 pauses: -0.074343502 here, then slightly lower
					// through band 23 (-0.07570389 at age 8.75) before climbing again.
					if (idparameter == 1)
						return -0.044621396;
					else if (idparameter == 2)
						return -0.074343502;
					else if (idparameter == 3)
						return -0.029974671;
				}
				else if (PatientAge >= 7.75 && PatientAge < 8)
				{
					if (idparameter == 1)
						return -0.045590069;
					else if (idparameter == 2)
						return -0.074508043;
					else if (idparameter == 3)
						return -0.029235174;
				}
				else if (PatientAge >= 8 && PatientAge < 8.25)
				{
					if (idparameter == 1)
						return -0.046580545;
					else if (idparameter == 2)
						return -0.074823324;
					else if (idparameter == 3)
						return -0.028435729;
				}
				else if (PatientAge >= 8.25 && PatientAge < 8.5)
				{
					if (idparameter == 1)
						return -0.047541628;
					else if (idparameter == 2)
						return -0.0751916;
					else if (idparameter == 3)
						return -0.027599974;
				}
				else if (PatientAge >= 8.5 && PatientAge < 8.75)
				{
					if (idparameter == 1)
						return -0.048423714;
					else if (idparameter == 2)
						return -0.07551283;
					else if (idparameter == 3)
						return -0.026746036;
				}
				else if (PatientAge >= 8.75 && PatientAge < 9)
				{
					// Band 23, the bottom of parameter 2's second dip; from band 24 on it rises
					// until its peak at age 22.25.
					if (idparameter == 1)
						return -0.049185894;
					else if (idparameter == 2)
						return -0.07570389;
					else if (idparameter == 3)
						return -0.025882223;
				}
				else if (PatientAge >= 9 && PatientAge < 9.25)
				{
					if (idparameter == 1)
						return -0.04979453;
					else if (idparameter == 2)
						return -0.075695829;
					else if (idparameter == 3)
						return -0.024978945;
				}
				else if (PatientAge >= 9.25 && PatientAge < 9.5)
				{
					if (idparameter == 1)
						return -0.05022208;
					else if (idparameter == 2)
						return -0.075431615;
					else if (idparameter == 3)
						return -0.023989789;
				}
				else if (PatientAge >= 9.5 && PatientAge < 9.75)
				{
					// Band 26 is the low point of parameter 1 between its local high at age 5.75
					// and its peak at age 24.75.
					if (idparameter == 1)
						return -0.050444675;
					else if (idparameter == 2)
						return -0.074860414;
					else if (idparameter == 3)
						return -0.022875358;
				}
				else if (PatientAge >= 9.75 && PatientAge < 10)
				{
					if (idparameter == 1)
						return -0.050434067;
					else if (idparameter == 2)
						return -0.073916845;
					else if (idparameter == 3)
						return -0.021609078;
				}
				else if (PatientAge >= 10 && PatientAge < 10.25)
				{
					// Band 28. Over the two years from band 20 (age 8) to here, parameter 3 rises
					// from -0.028435729 to -0.020173925, a gain of 0.008261804.
					if (idparameter == 1)
						return -0.050163799;
					else if (idparameter == 2)
						return -0.072537805;
					else if (idparameter == 3)
						return -0.020173925;
				}
				else if (PatientAge >= 10.25 && PatientAge < 10.5)
				{
					if (idparameter == 1)
						return -0.049612291;
					else if (idparameter == 2)
						return -0.070671054;
					else if (idparameter == 3)
						return -0.01856;
				}
				else if (PatientAge >= 10.5 && PatientAge < 10.75)
				{
					if (idparameter == 1)
						return -0.04876212;
					else if (idparameter == 2)
						return -0.068273636;
					else if (idparameter == 3)
						return -0.016764709;
				}
				else if (PatientAge >= 10.75 && PatientAge < 11)
				{
					if (idparameter == 1)
						return -0.047599405;
					else if (idparameter == 2)
						return -0.065310536;
					else if (idparameter == 3)
						return -0.014790651;
				}
				else if (PatientAge >= 11 && PatientAge < 11.25)
				{
					// Band 32. Parameter 2 climbs 0.003557007 from band 31 to here, whereas around
					// band 20 it was still falling.
					if (idparameter == 1)
						return -0.046113283;
					else if (idparameter == 2)
						return -0.061753529;
					else if (idparameter == 3)
						return -0.012645459;
				}
				else if (PatientAge >= 11.25 && PatientAge < 11.5)
				{
					if (idparameter == 1)
						return -0.044295848;
					else if (idparameter == 2)
						return -0.057581415;
					else if (idparameter == 3)
						return -0.010342114;
				}
				else if (PatientAge >= 11.5 && PatientAge < 11.75)
				{
					if (idparameter == 1)
						return -0.042152399;
					else if (idparameter == 2)
						return -0.052812865;
					else if (idparameter == 3)
						return -0.007899562;
				}
				else if (PatientAge >= 11.75 && PatientAge < 12)
				{
					if (idparameter == 1)
						return -0.039700947;
					else if (idparameter == 2)
						return -0.047505135;
					else if (idparameter == 3)
						return -0.005341256;
				}
				else if (PatientAge >= 12 && PatientAge < 12.25)
				{
					// Band 36. Parameter 3 is -0.00269177 here, its last negative value before the
					// sign change in the next band.
					if (idparameter == 1)
						return -0.036958928;
					else if (idparameter == 2)
						return -0.041712276;
					else if (idparameter == 3)
						return -0.00269177;
				}
				else if (PatientAge >= 12.25 && PatientAge < 12.5)
				{
					// Band 37 is the first band where parameter 3 is positive, 2.39E-05 in
					// exponent form; it stays positive through band 156.
					if (idparameter == 1)
						return -0.033942579;
					else if (idparameter == 2)
						return -0.035483352;
					else if (idparameter == 3)
						return 2.39E-05;
				}
				else if (PatientAge >= 12.5 && PatientAge < 12.75)
				{
					if (idparameter == 1)
						return -0.030667035;
					else if (idparameter == 2)
						return -0.028862958;
					else if (idparameter == 3)
						return 0.002779972;
				}
				else if (PatientAge >= 12.75 && PatientAge < 13)
				{
					if (idparameter == 1)
						return -0.027146425;
					else if (idparameter == 2)
						return -0.021891672;
					else if (idparameter == 3)
						return 0.005550851;
				}
				else if (PatientAge >= 13 && PatientAge < 13.25)
				{
					if (idparameter == 1)
						return -0.02339395;
					else if (idparameter == 2)
						return -0.01460646;
					else if (idparameter == 3)
						return 0.008311922;
				}
				else if (PatientAge >= 13.25 && PatientAge < 13.5)
				{
					if (idparameter == 1)
						return -0.019421961;
					else if (idparameter == 2)
						return -0.007041031;
					else if (idparameter == 3)
						return 0.011040879;
				}
				else if (PatientAge >= 13.5 && PatientAge < 13.75)
				{
					// Band 42: parameter 2 turns positive here (0.000772006) and stays so through
					// band 187, age 49.75.
					if (idparameter == 1)
						return -0.015243034;
					else if (idparameter == 2)
						return 0.000772006;
					else if (idparameter == 3)
						return 0.013717783;
				}
				else if (PatientAge >= 13.75 && PatientAge < 14)
				{
					if (idparameter == 1)
						return -0.010885127;
					else if (idparameter == 2)
						return 0.008773402;
					else if (idparameter == 3)
						return 0.016325151;
				}
				else if (PatientAge >= 14 && PatientAge < 14.25)
				{
					if (idparameter == 1)
						return -0.006386638;
					else if (idparameter == 2)
						return 0.016886095;
					else if (idparameter == 3)
						return 0.018847292;
				}
				else if (PatientAge >= 14.25 && PatientAge < 14.5)
				{
					if (idparameter == 1)
						return -0.001782701;
					else if (idparameter == 2)
						return 0.025040024;
					else if (idparameter == 3)
						return 0.0212696;
				}
				else if (PatientAge >= 14.5 && PatientAge < 14.75)
				{
					// Band 46: parameter 1 becomes positive (0.002894871), so from this band to
					// band 156 all three gender 0 parameters are above zero.
					if (idparameter == 1)
						return 0.002894871;
					else if (idparameter == 2)
						return 0.033172115;
					else if (idparameter == 3)
						return 0.023579136;
				}
				else if (PatientAge >= 14.75 && PatientAge < 15)
				{
					if (idparameter == 1)
						return 0.007617271;
					else if (idparameter == 2)
						return 0.041225603;
					else if (idparameter == 3)
						return 0.025765707;
				}
				else if (PatientAge >= 15 && PatientAge < 15.25)
				{
					if (idparameter == 1)
						return 0.012358413;
					else if (idparameter == 2)
						return 0.049149418;
					else if (idparameter == 3)
						return 0.027821511;
				}
				else if (PatientAge >= 15.25 && PatientAge < 15.5)
				{
					if (idparameter == 1)
						return 0.017094676;
					else if (idparameter == 2)
						return 0.056897642;
					else if (idparameter == 3)
						return 0.029740964;
				}
				else if (PatientAge >= 15.5 && PatientAge < 15.75)
				{
					if (idparameter == 1)
						return 0.021804675;
					else if (idparameter == 2)
						return 0.064429016;
					else if (idparameter == 3)
						return 0.031520366;
				}
				else if (PatientAge >= 15.75 && PatientAge < 16)
				{
					if (idparameter == 1)
						return 0.026469057;
					else if (idparameter == 2)
						return 0.071706506;
					else if (idparameter == 3)
						return 0.033158149;
				}
				else if (PatientAge >= 16 && PatientAge < 16.25)
				{
					// Band 52. Here gender 0 and gender 1 almost agree on parameter 1 (0.031070313
					// against 0.031886451), and their parameter 2 values differ by only
					// 0.000574197.
					if (idparameter == 1)
						return 0.031070313;
					else if (idparameter == 2)
						return 0.078696905;
					else if (idparameter == 3)
						return 0.034654166;
				}
				else if (PatientAge >= 16.25 && PatientAge < 16.5)
				{
					if (idparameter == 1)
						return 0.035592604;
					else if (idparameter == 2)
						return 0.085373739;
					else if (idparameter == 3)
						return 0.036009509;
				}
				else if (PatientAge >= 16.5 && PatientAge < 16.75)
				{
					if (idparameter == 1)
						return 0.040021563;
					else if (idparameter == 2)
						return 0.091728764;
					else if (idparameter == 3)
						return 0.037227498;
				}
				else if (PatientAge >= 16.75 && PatientAge < 17)
				{
					if (idparameter == 1)
						return 0.044344203;
					else if (idparameter == 2)
						return 0.09775948;
					else if (idparameter == 3)
						return 0.038312872;
				}
				else if (PatientAge >= 17 && PatientAge < 17.25)
				{
					// Band 56. Parameter 1 goes up by 0.004204615 from band 55.
					if (idparameter == 1)
						return 0.048548818;
					else if (idparameter == 2)
						return 0.10346408;
					else if (idparameter == 3)
						return 0.039270883;
				}
				else if (PatientAge >= 17.25 && PatientAge < 17.5)
				{
					if (idparameter == 1)
						return 0.052624865;
					else if (idparameter == 2)
						return 0.108841384;
					else if (idparameter == 3)
						return 0.040106827;
				}
				else if (PatientAge >= 17.5 && PatientAge < 17.75)
				{
					if (idparameter == 1)
						return 0.056562868;
					else if (idparameter == 2)
						return 0.113890765;
					else if (idparameter == 3)
						return 0.040826321;
				}
				else if (PatientAge >= 17.75 && PatientAge < 18)
				{
					if (idparameter == 1)
						return 0.060354319;
					else if (idparameter == 2)
						return 0.118612098;
					else if (idparameter == 3)
						return 0.041435324;
				}
				else if (PatientAge >= 18 && PatientAge < 18.25)
				{
					// Band 60. Between age 16 (band 52) and here parameter 2 rises by 0.044308798,
					// from 0.078696905 to 0.123005703.
					if (idparameter == 1)
						return 0.063991603;
					else if (idparameter == 2)
						return 0.123005703;
					else if (idparameter == 3)
						return 0.041939718;
				}
				else if (PatientAge >= 18.25 && PatientAge < 18.5)
				{
					if (idparameter == 1)
						return 0.067467915;
					else if (idparameter == 2)
						return 0.127072297;
					else if (idparameter == 3)
						return 0.042345354;
				}
				else if (PatientAge >= 18.5 && PatientAge < 18.75)
				{
					if (idparameter == 1)
						return 0.070777195;
					else if (idparameter == 2)
						return 0.130812954;
					else if (idparameter == 3)
						return 0.042658641;
				}
				else if (PatientAge >= 18.75 && PatientAge < 19)
				{
					if (idparameter == 1)
						return 0.073914063;
					else if (idparameter == 2)
						return 0.134229065;
					else if (idparameter == 3)
						return 0.042886016;
				}
				else if (PatientAge >= 19 && PatientAge < 19.25)
				{
					if (idparameter == 1)
						return 0.076873763;
					else if (idparameter == 2)
						return 0.137322301;
					else if (idparameter == 3)
						return 0.043033726;
				}
				else if (PatientAge >= 19.25 && PatientAge < 19.5)
				{
					if (idparameter == 1)
						return 0.079652118;
					else if (idparameter == 2)
						return 0.140094604;
					else if (idparameter == 3)
						return 0.043107697;
				}
				else if (PatientAge >= 19.5 && PatientAge < 19.75)
				{
					// Band 66 holds parameter 3's maximum for gender 0, 0.043113368; it then falls
					// to -0.063462279 in the last band.
					if (idparameter == 1)
						return 0.082248345;
					else if (idparameter == 2)
						return 0.142553;
					else if (idparameter == 3)
						return 0.043113368;
				}
				else if (PatientAge >= 19.75 && PatientAge < 20)
				{
					if (idparameter == 1)
						return 0.084668541;
					else if (idparameter == 2)
						return 0.144715578;
					else if (idparameter == 3)
						return 0.043055735;
				}
				else if (PatientAge >= 20 && PatientAge < 20.25)
				{
					// Band 68. Age 20.2 with gender 0 and idparameter 1 ends here after bands 0 to
					// 67 fail their tests, and returns 0.086919473.
					if (idparameter == 1)
						return 0.086919473;
					else if (idparameter == 2)
						return 0.146600993;
					else if (idparameter == 3)
						return 0.042939412;
				}
				else if (PatientAge >= 20.25 && PatientAge < 20.5)
				{
					if (idparameter == 1)
						return 0.089007595;
					else if (idparameter == 2)
						return 0.148226832;
					else if (idparameter == 3)
						return 0.042768847;
				}
				else if (PatientAge >= 20.5 && PatientAge < 20.75)
				{
					if (idparameter == 1)
						return 0.090939061;
					else if (idparameter == 2)
						return 0.149609679;
					else if (idparameter == 3)
						return 0.042548586;
				}
				else if (PatientAge >= 20.75 && PatientAge < 21)
				{
					if (idparameter == 1)
						return 0.092719741;
					else if (idparameter == 2)
						return 0.150765184;
					else if (idparameter == 3)
						return 0.042283077;
				}
				else if (PatientAge >= 21 && PatientAge < 21.25)
				{
					// Band 72. Parameter 3 is already past its peak here, 0.041976643, which is
					// 0.001136725 below band 66.
					if (idparameter == 1)
						return 0.094355241;
					else if (idparameter == 2)
						return 0.151708117;
					else if (idparameter == 3)
						return 0.041976643;
				}
				else if (PatientAge >= 21.25 && PatientAge < 21.5)
				{
					if (idparameter == 1)
						return 0.095850915;
					else if (idparameter == 2)
						return 0.152452425;
					else if (idparameter == 3)
						return 0.041633364;
				}
				else if (PatientAge >= 21.5 && PatientAge < 21.75)
				{
					if (idparameter == 1)
						return 0.097211879;
					else if (idparameter == 2)
						return 0.153011281;
					else if (idparameter == 3)
						return 0.041256878;
				}
				else if (PatientAge >= 21.75 && PatientAge < 22)
				{
					if (idparameter == 1)
						return 0.098443024;
					else if (idparameter == 2)
						return 0.153397135;
					else if (idparameter == 3)
						return 0.040850533;
				}
				else if (PatientAge >= 22 && PatientAge < 22.25)
				{
					if (idparameter == 1)
						return 0.099549029;
					else if (idparameter == 2)
						return 0.153621752;
					else if (idparameter == 3)
						return 0.040417461;
				}
				else if (PatientAge >= 22.25 && PatientAge < 22.5)
				{
					// Band 77 is the peak of parameter 2 for gender 0, 0.15369626; the bands on
					// either side, 0.153621752 and 0.153631182, are within 0.0001 of it.
					if (idparameter == 1)
						return 0.100534369;
					else if (idparameter == 2)
						return 0.15369626;
					else if (idparameter == 3)
						return 0.039960552;
				}
				else if (PatientAge >= 22.5 && PatientAge < 22.75)
				{
					if (idparameter == 1)
						return 0.101403331;
					else if (idparameter == 2)
						return 0.153631182;
					else if (idparameter == 3)
						return 0.039482359;
				}
				else if (PatientAge >= 22.75 && PatientAge < 23)
				{
					if (idparameter == 1)
						return 0.102160019;
					else if (idparameter == 2)
						return 0.153436475;
					else if (idparameter == 3)
						return 0.0389853;
				}
				else if (PatientAge >= 23 && PatientAge < 23.25)
				{
					if (idparameter == 1)
						return 0.102808364;
					else if (idparameter == 2)
						return 0.153121563;
					else if (idparameter == 3)
						return 0.038471711;
				}
				else if (PatientAge >= 23.25 && PatientAge < 23.5)
				{
					if (idparameter == 1)
						return 0.103352414;
					else if (idparameter == 2)
						return 0.152695354;
					else if (idparameter == 3)
						return 0.037943744;
				}
				else if (PatientAge >= 23.5 && PatientAge < 23.75)
				{
					if (idparameter == 1)
						return 0.103797587;
					else if (idparameter == 2)
						return 0.152166213;
					else if (idparameter == 3)
						return 0.037403189;
				}
				else if (PatientAge >= 23.75 && PatientAge < 24)
				{
					if (idparameter == 1)
						return 0.10414958;
					else if (idparameter == 2)
						return 0.151542039;
					else if (idparameter == 3)
						return 0.03685169;
				}
				else if (PatientAge >= 24 && PatientAge < 24.25)
				{
					if (idparameter == 1)
						return 0.104413805;
					else if (idparameter == 2)
						return 0.150830316;
					else if (idparameter == 3)
						return 0.036290841;
				}
				else if (PatientAge >= 24.25 && PatientAge < 24.5)
				{
					if (idparameter == 1)
						return 0.10459541;
					else if (idparameter == 2)
						return 0.150038139;
					else if (idparameter == 3)
						return 0.035722131;
				}
				else if (PatientAge >= 24.5 && PatientAge < 24.75)
				{
					if (idparameter == 1)
						return 0.104699293;
					else if (idparameter == 2)
						return 0.149172229;
					else if (idparameter == 3)
						return 0.035146854;
				}
				else if (PatientAge >= 24.75 && PatientAge < 25)
				{
					// Band 87 is the maximum of parameter 1 for gender 0, 0.104730112; it starts a
					// decline that reaches -0.291490141 in the final band.
					if (idparameter == 1)
						return 0.104730112;
					else if (idparameter == 2)
						return 0.148238961;
					else if (idparameter == 3)
						return 0.034566225;
				}
				else if (PatientAge >= 25 && PatientAge < 25.25)
				{
					// Band 88. Age 25 itself falls here, not in band 87, so parameter 1 for age 25
					// is 0.104692301, just below the peak.
					if (idparameter == 1)
						return 0.104692301;
					else if (idparameter == 2)
						return 0.147244378;
					else if (idparameter == 3)
						return 0.033981428;
				}
				else if (PatientAge >= 25.25 && PatientAge < 25.5)
				{
					if (idparameter == 1)
						return 0.10459008;
					else if (idparameter == 2)
						return 0.146194214;
					else if (idparameter == 3)
						return 0.033393577;
				}
				else if (PatientAge >= 25.5 && PatientAge < 25.75)
				{
					if (idparameter == 1)
						return 0.104427469;
					else if (idparameter == 2)
						return 0.145093904;
					else if (idparameter == 3)
						return 0.032803597;
				}
				else if (PatientAge >= 25.75 && PatientAge < 26)
				{
					if (idparameter == 1)
						return 0.104208294;
					else if (idparameter == 2)
						return 0.143948606;
					else if (idparameter == 3)
						return 0.032212316;
				}
				else if (PatientAge >= 26 && PatientAge < 26.25)
				{
					// Band 92. Parameter 2 has lost 0.010933045 since its band 77 peak and is
					// 0.142763215 here.
					if (idparameter == 1)
						return 0.103936201;
					else if (idparameter == 2)
						return 0.142763215;
					else if (idparameter == 3)
						return 0.031620531;
				}
				else if (PatientAge >= 26.25 && PatientAge < 26.5)
				{
					if (idparameter == 1)
						return 0.103614664;
					else if (idparameter == 2)
						return 0.141542372;
					else if (idparameter == 3)
						return 0.031029015;
				}
				else if (PatientAge >= 26.5 && PatientAge < 26.75)
				{
					if (idparameter == 1)
						return 0.103246992;
					else if (idparameter == 2)
						return 0.140290484;
					else if (idparameter == 3)
						return 0.030438422;
				}
				else if (PatientAge >= 26.75 && PatientAge < 27)
				{
					if (idparameter == 1)
						return 0.102836341;
					else if (idparameter == 2)
						return 0.139011733;
					else if (idparameter == 3)
						return 0.029849329;
				}
				else if (PatientAge >= 27 && PatientAge < 27.25)
				{
					if (idparameter == 1)
						return 0.102385718;
					else if (idparameter == 2)
						return 0.137710088;
					else if (idparameter == 3)
						return 0.029262244;
				}
				else if (PatientAge >= 27.25 && PatientAge < 27.5)
				{
					if (idparameter == 1)
						return 0.101897992;
					else if (idparameter == 2)
						return 0.136389316;
					else if (idparameter == 3)
						return 0.028677634;
				}
				else if (PatientAge >= 27.5 && PatientAge < 27.75)
				{
					if (idparameter == 1)
						return 0.101375896;
					else if (idparameter == 2)
						return 0.135052993;
					else if (idparameter == 3)
						return 0.028095899;
				}
				else if (PatientAge >= 27.75 && PatientAge < 28)
				{
					if (idparameter == 1)
						return 0.10082202;
					else if (idparameter == 2)
						return 0.13370446;
					else if (idparameter == 3)
						return 0.027517402;
				}
				else if (PatientAge >= 28 && PatientAge < 28.25)
				{
					// Band 100. From age 22 (band 76) to here parameter 3 drops from 0.040417461
					// to 0.026942503, a loss of 0.013474958.
					if (idparameter == 1)
						return 0.100238459;
					else if (idparameter == 2)
						return 0.132345912;
					else if (idparameter == 3)
						return 0.026942503;
				}
				else if (PatientAge >= 28.25 && PatientAge < 28.5)
				{
					if (idparameter == 1)
						return 0.099626887;
					else if (idparameter == 2)
						return 0.130978568;
					else if (idparameter == 3)
						return 0.026371535;
				}
				else if (PatientAge >= 28.5 && PatientAge < 28.75)
				{
					if (idparameter == 1)
						return 0.098988891;
					else if (idparameter == 2)
						return 0.129603563;
					else if (idparameter == 3)
						return 0.025804734;
				}
				else if (PatientAge >= 28.75 && PatientAge < 29)
				{
					if (idparameter == 1)
						return 0.098325994;
					else if (idparameter == 2)
						return 0.128221973;
					else if (idparameter == 3)
						return 0.025242287;
				}
				else if (PatientAge >= 29 && PatientAge < 29.25)
				{
					if (idparameter == 1)
						return 0.097639652;
					else if (idparameter == 2)
						return 0.126834828;
					else if (idparameter == 3)
						return 0.0246844;
				}
				else if (PatientAge >= 29.25 && PatientAge < 29.5)
				{
					if (idparameter == 1)
						return 0.096931261;
					else if (idparameter == 2)
						return 0.125443106;
					else if (idparameter == 3)
						return 0.024131279;
				}
				else if (PatientAge >= 29.5 && PatientAge < 29.75)
				{
					if (idparameter == 1)
						return 0.096202159;
					else if (idparameter == 2)
						return 0.124047741;
					else if (idparameter == 3)
						return 0.023583073;
				}
				else if (PatientAge >= 29.75 && PatientAge < 30)
				{
					if (idparameter == 1)
						return 0.095453625;
					else if (idparameter == 2)
						return 0.122649622;
					else if (idparameter == 3)
						return 0.023039887;
				}
				else if (PatientAge >= 30 && PatientAge < 30.25)
				{
					// Band 108. Parameter 1 is 0.094686887 here against 0.0965914 for gender 1 in
					// the same band, one band before gender 1's parameter 1 peak.
					if (idparameter == 1)
						return 0.094686887;
					else if (idparameter == 2)
						return 0.121249596;
					else if (idparameter == 3)
						return 0.022501808;
				}
				else if (PatientAge >= 30.25 && PatientAge < 30.5)
				{
					if (idparameter == 1)
						return 0.09390312;
					else if (idparameter == 2)
						return 0.11984847;
					else if (idparameter == 3)
						return 0.021968905;
				}
				else if (PatientAge >= 30.5 && PatientAge < 30.75)
				{
					if (idparameter == 1)
						return 0.093103452;
					else if (idparameter == 2)
						return 0.118447015;
					else if (idparameter == 3)
						return 0.021441167;
				}
				else if (PatientAge >= 30.75 && PatientAge < 31)
				{
					if (idparameter == 1)
						return 0.092288964;
					else if (idparameter == 2)
						return 0.117045962;
					else if (idparameter == 3)
						return 0.020918542;
				}
				else if (PatientAge >= 31 && PatientAge < 31.25)
				{
					if (idparameter == 1)
						return 0.091460691;
					else if (idparameter == 2)
						return 0.11564601;
					else if (idparameter == 3)
						return 0.020400952;
				}
				else if (PatientAge >= 31.25 && PatientAge < 31.5)
				{
					if (idparameter == 1)
						return 0.090619626;
					else if (idparameter == 2)
						return 0.114247825;
					else if (idparameter == 3)
						return 0.019888292;
				}
				else if (PatientAge >= 31.5 && PatientAge < 31.75)
				{
					if (idparameter == 1)
						return 0.089766723;
					else if (idparameter == 2)
						return 0.11285204;
					else if (idparameter == 3)
						return 0.019380366;
				}
				else if (PatientAge >= 31.75 && PatientAge < 32)
				{
					if (idparameter == 1)
						return 0.088902894;
					else if (idparameter == 2)
						return 0.11145926;
					else if (idparameter == 3)
						return 0.018876933;
				}
				else if (PatientAge >= 32 && PatientAge < 32.25)
				{
					// Band 116. Parameter 3 is 0.018377747, under half of its band 66 peak.
					if (idparameter == 1)
						return 0.088029015;
					else if (idparameter == 2)
						return 0.110070059;
					else if (idparameter == 3)
						return 0.018377747;
				}
				else if (PatientAge >= 32.25 && PatientAge < 32.5)
				{
					if (idparameter == 1)
						return 0.087145926;
					else if (idparameter == 2)
						return 0.108684985;
					else if (idparameter == 3)
						return 0.017882577;
				}
				else if (PatientAge >= 32.5 && PatientAge < 32.75)
				{
					if (idparameter == 1)
						return 0.086254434;
					else if (idparameter == 2)
						return 0.107304559;
					else if (idparameter == 3)
						return 0.0173912;
				}
				else if (PatientAge >= 32.75 && PatientAge < 33)
				{
					if (idparameter == 1)
						return 0.085355312;
					else if (idparameter == 2)
						return 0.105929279;
					else if (idparameter == 3)
						return 0.016903399;
				}
				else if (PatientAge >= 33 && PatientAge < 33.25)
				{
					if (idparameter == 1)
						return 0.084449302;
					else if (idparameter == 2)
						return 0.104559617;
					else if (idparameter == 3)
						return 0.016418939;
				}
				else if (PatientAge >= 33.25 && PatientAge < 33.5)
				{
					if (idparameter == 1)
						return 0.083537089;
					else if (idparameter == 2)
						return 0.103195985;
					else if (idparameter == 3)
						return 0.015937573;
				}
				else if (PatientAge >= 33.5 && PatientAge < 33.75)
				{
					if (idparameter == 1)
						return 0.08261885;
					else if (idparameter == 2)
						return 0.101838102;
					else if (idparameter == 3)
						return 0.015458996;
				}
				else if (PatientAge >= 33.75 && PatientAge < 34)
				{
					if (idparameter == 1)
						return 0.081694336;
					else if (idparameter == 2)
						return 0.100485103;
					else if (idparameter == 3)
						return 0.014982889;
				}
				else if (PatientAge >= 34 && PatientAge < 34.25)
				{
					if (idparameter == 1)
						return 0.080763297;
					else if (idparameter == 2)
						return 0.099136143;
					else if (idparameter == 3)
						return 0.014508933;
				}
				else if (PatientAge >= 34.25 && PatientAge < 34.5)
				{
					if (idparameter == 1)
						return 0.079825496;
					else if (idparameter == 2)
						return 0.097790409;
					else if (idparameter == 3)
						return 0.014036849;
				}
				else if (PatientAge >= 34.5 && PatientAge < 34.75)
				{
					if (idparameter == 1)
						return 0.078880711;
					else if (idparameter == 2)
						return 0.096447126;
					else if (idparameter == 3)
						return 0.013566473;
				}
				else if (PatientAge >= 34.75 && PatientAge < 35)
				{
					if (idparameter == 1)
						return 0.07792873;
					else if (idparameter == 2)
						return 0.095105549;
					else if (idparameter == 3)
						return 0.01309769;
				}
				else if (PatientAge >= 35 && PatientAge < 35.25)
				{
					// Band 128. From age 30 (band 108) parameter 2 falls by 0.027484629 to
					// 0.093764967.
					if (idparameter == 1)
						return 0.076969355;
					else if (idparameter == 2)
						return 0.093764967;
					else if (idparameter == 3)
						return 0.012630404;
				}
				else if (PatientAge >= 35.25 && PatientAge < 35.5)
				{
					if (idparameter == 1)
						return 0.076002399;
					else if (idparameter == 2)
						return 0.092424697;
					else if (idparameter == 3)
						return 0.012164561;
				}
				else if (PatientAge >= 35.5 && PatientAge < 35.75)
				{
					if (idparameter == 1)
						return 0.075027684;
					else if (idparameter == 2)
						return 0.091084086;
					else if (idparameter == 3)
						return 0.011700136;
				}
				else if (PatientAge >= 35.75 && PatientAge < 36)
				{
					if (idparameter == 1)
						return 0.074045046;
					else if (idparameter == 2)
						return 0.089742509;
					else if (idparameter == 3)
						return 0.011237103;
				}
				else if (PatientAge >= 36 && PatientAge < 36.25)
				{
					if (idparameter == 1)
						return 0.073054326;
					else if (idparameter == 2)
						return 0.088399368;
					else if (idparameter == 3)
						return 0.010775431;
				}
				else if (PatientAge >= 36.25 && PatientAge < 36.5)
				{
					if (idparameter == 1)
						return 0.072055379;
					else if (idparameter == 2)
						return 0.087054089;
					else if (idparameter == 3)
						return 0.010315107;
				}
				else if (PatientAge >= 36.5 && PatientAge < 36.75)
				{
					if (idparameter == 1)
						return 0.071048067;
					else if (idparameter == 2)
						return 0.085706124;
					else if (idparameter == 3)
						return 0.009856156;
				}
				else if (PatientAge >= 36.75 && PatientAge < 37)
				{
					if (idparameter == 1)
						return 0.070032261;
					else if (idparameter == 2)
						return 0.084354948;
					else if (idparameter == 3)
						return 0.00939863;
				}
				else if (PatientAge >= 37 && PatientAge < 37.25)
				{
					if (idparameter == 1)
						return 0.069007839;
					else if (idparameter == 2)
						return 0.083000059;
					else if (idparameter == 3)
						return 0.008942585;
				}
				else if (PatientAge >= 37.25 && PatientAge < 37.5)
				{
					if (idparameter == 1)
						return 0.067974689;
					else if (idparameter == 2)
						return 0.081640976;
					else if (idparameter == 3)
						return 0.008488068;
				}
				else if (PatientAge >= 37.5 && PatientAge < 37.75)
				{
					// Band 138. Age 37.6 with gender 0 and idparameter 1 fails the tests for bands
					// 0 to 137, matches this one and returns 0.066932706.
					if (idparameter == 1)
						return 0.066932706;
					else if (idparameter == 2)
						return 0.080277239;
					else if (idparameter == 3)
						return 0.008035079;
				}
				else if (PatientAge >= 37.75 && PatientAge < 38)
				{
					if (idparameter == 1)
						return 0.06588179;
					else if (idparameter == 2)
						return 0.078908408;
					else if (idparameter == 3)
						return 0.007583618;
				}
				else if (PatientAge >= 38 && PatientAge < 38.25)
				{
					if (idparameter == 1)
						return 0.064821851;
					else if (idparameter == 2)
						return 0.077534064;
					else if (idparameter == 3)
						return 0.007133684;
				}
				else if (PatientAge >= 38.25 && PatientAge < 38.5)
				{
					if (idparameter == 1)
						return 0.063752803;
					else if (idparameter == 2)
						return 0.076153802;
					else if (idparameter == 3)
						return 0.006685275;
				}
				else if (PatientAge >= 38.5 && PatientAge < 38.75)
				{
					if (idparameter == 1)
						return 0.062674569;
					else if (idparameter == 2)
						return 0.07476724;
					else if (idparameter == 3)
						return 0.006238411;
				}
				else if (PatientAge >= 38.75 && PatientAge < 39)
				{
					if (idparameter == 1)
						return 0.061587075;
					else if (idparameter == 2)
						return 0.07337401;
					else if (idparameter == 3)
						return 0.005793124;
				}
				else if (PatientAge >= 39 && PatientAge < 39.25)
				{
					if (idparameter == 1)
						return 0.060490255;
					else if (idparameter == 2)
						return 0.07197376;
					else if (idparameter == 3)
						return 0.005349458;
				}
				else if (PatientAge >= 39.25 && PatientAge < 39.5)
				{
					if (idparameter == 1)
						return 0.059384048;
					else if (idparameter == 2)
						return 0.070566155;
					else if (idparameter == 3)
						return 0.004907443;
				}
				else if (PatientAge >= 39.5 && PatientAge < 39.75)
				{
					if (idparameter == 1)
						return 0.058268397;
					else if (idparameter == 2)
						return 0.069150874;
					else if (idparameter == 3)
						return 0.004467099;
				}
				else if (PatientAge >= 39.75 && PatientAge < 40)
				{
					if (idparameter == 1)
						return 0.057143252;
					else if (idparameter == 2)
						return 0.067727613;
					else if (idparameter == 3)
						return 0.004028433;
				}
				else if (PatientAge >= 40 && PatientAge < 40.25)
				{
					// Band 148. Age 40.1, gender 0: idparameter 1 gives 0.056008528, 2 gives
					// 0.06629601 and 3 gives 0.003591451, against 0.077084193, 0.087995951 and
					// 0.002464665 for gender 1.
					if (idparameter == 1)
						return 0.056008528;
					else if (idparameter == 2)
						return 0.06629601;
					else if (idparameter == 3)
						return 0.003591451;
				}
				else if (PatientAge >= 40.25 && PatientAge < 40.5)
				{
					if (idparameter == 1)
						return 0.054864057;
					else if (idparameter == 2)
						return 0.064855563;
					else if (idparameter == 3)
						return 0.003156162;
				}
				else if (PatientAge >= 40.5 && PatientAge < 40.75)
				{
					if (idparameter == 1)
						return 0.053709668;
					else if (idparameter == 2)
						return 0.063405765;
					else if (idparameter == 3)
						return 0.002722596;
				}
				else if (PatientAge >= 40.75 && PatientAge < 41)
				{
					if (idparameter == 1)
						return 0.052545197;
					else if (idparameter == 2)
						return 0.061946131;
					else if (idparameter == 3)
						return 0.002290793;
				}
				else if (PatientAge >= 41 && PatientAge < 41.25)
				{
					if (idparameter == 1)
						return 0.05137049;
					else if (idparameter == 2)
						return 0.060476196;
					else if (idparameter == 3)
						return 0.001860799;
				}
				else if (PatientAge >= 41.25 && PatientAge < 41.5)
				{
					if (idparameter == 1)
						return 0.050185402;
					else if (idparameter == 2)
						return 0.058995517;
					else if (idparameter == 3)
						return 0.001432648;
				}
				else if (PatientAge >= 41.5 && PatientAge < 41.75)
				{
					if (idparameter == 1)
						return 0.048989794;
					else if (idparameter == 2)
						return 0.057503667;
					else if (idparameter == 3)
						return 0.001006361;
				}
				else if (PatientAge >= 41.75 && PatientAge < 42)
				{
					if (idparameter == 1)
						return 0.047783539;
					else if (idparameter == 2)
						return 0.056000239;
					else if (idparameter == 3)
						return 0.000581943;
				}
				else if (PatientAge >= 42 && PatientAge < 42.25)
				{
					if (idparameter == 1)
						return 0.046566513;
					else if (idparameter == 2)
						return 0.054484844;
					else if (idparameter == 3)
						return 0.000159386;
				}
				else if (PatientAge >= 42.25 && PatientAge < 42.5)
				{
					// Band 157: parameter 3 turns negative (-0.000261316) and stays negative to
					// the last band.
					if (idparameter == 1)
						return 0.045338602;
					else if (idparameter == 2)
						return 0.052957109;
					else if (idparameter == 3)
						return -0.000261316;
				}
				else if (PatientAge >= 42.5 && PatientAge < 42.75)
				{
					if (idparameter == 1)
						return 0.044099697;
					else if (idparameter == 2)
						return 0.051416678;
					else if (idparameter == 3)
						return -0.000680136;
				}
				else if (PatientAge >= 42.75 && PatientAge < 43)
				{
					if (idparameter == 1)
						return 0.042849698;
					else if (idparameter == 2)
						return 0.04986321;
					else if (idparameter == 3)
						return -0.001097037;
				}
				else if (PatientAge >= 43 && PatientAge < 43.25)
				{
					if (idparameter == 1)
						return 0.041588509;
					else if (idparameter == 2)
						return 0.048296381;
					else if (idparameter == 3)
						return -0.001511981;
				}
				else if (PatientAge >= 43.25 && PatientAge < 43.5)
				{
					if (idparameter == 1)
						return 0.040316042;
					else if (idparameter == 2)
						return 0.04671588;
					else if (idparameter == 3)
						return -0.001924938;
				}
				else if (PatientAge >= 43.5 && PatientAge < 43.75)
				{
					if (idparameter == 1)
						return 0.039032214;
					else if (idparameter == 2)
						return 0.045121411;
					else if (idparameter == 3)
						return -0.002335884;
				}
				else if (PatientAge >= 43.75 && PatientAge < 44)
				{
					if (idparameter == 1)
						return 0.037736948;
					else if (idparameter == 2)
						return 0.043512691;
					else if (idparameter == 3)
						return -0.002744805;
				}
				else if (PatientAge >= 44 && PatientAge < 44.25)
				{
					if (idparameter == 1)
						return 0.036430171;
					else if (idparameter == 2)
						return 0.04188945;
					else if (idparameter == 3)
						return -0.003151699;
				}
				else if (PatientAge >= 44.25 && PatientAge < 44.5)
				{
					if (idparameter == 1)
						return 0.035111819;
					else if (idparameter == 2)
						return 0.040251431;
					else if (idparameter == 3)
						return -0.00355657;
				}
				else if (PatientAge >= 44.5 && PatientAge < 44.75)
				{
					if (idparameter == 1)
						return 0.033781829;
					else if (idparameter == 2)
						return 0.03859839;
					else if (idparameter == 3)
						return -0.003959413;
				}
				else if (PatientAge >= 44.75 && PatientAge < 45)
				{
					if (idparameter == 1)
						return 0.032440144;
					else if (idparameter == 2)
						return 0.036930093;
					else if (idparameter == 3)
						return -0.004360223;
				}
				else if (PatientAge >= 45 && PatientAge < 45.25)
				{
					// Band 168. Parameter 1 has fallen 0.024921814 since age 40 (band 148), from
					// 0.056008528 to 0.031086714.
					if (idparameter == 1)
						return 0.031086714;
					else if (idparameter == 2)
						return 0.035246319;
					else if (idparameter == 3)
						return -0.004759005;
				}
				else if (PatientAge >= 45.25 && PatientAge < 45.5)
				{
					if (idparameter == 1)
						return 0.029721489;
					else if (idparameter == 2)
						return 0.033546857;
					else if (idparameter == 3)
						return -0.005155784;
				}
				else if (PatientAge >= 45.5 && PatientAge < 45.75)
				{
					if (idparameter == 1)
						return 0.028344428;
					else if (idparameter == 2)
						return 0.031831507;
					else if (idparameter == 3)
						return -0.005550617;
				}
				else if (PatientAge >= 45.75 && PatientAge < 46)
				{
					if (idparameter == 1)
						return 0.026955491;
					else if (idparameter == 2)
						return 0.030100079;
					else if (idparameter == 3)
						return -0.005943572;
				}
				else if (PatientAge >= 46 && PatientAge < 46.25)
				{
					if (idparameter == 1)
						return 0.025554642;
					else if (idparameter == 2)
						return 0.028352392;
					else if (idparameter == 3)
						return -0.006334722;
				}
				else if (PatientAge >= 46.25 && PatientAge < 46.5)
				{
					if (idparameter == 1)
						return 0.024141852;
					else if (idparameter == 2)
						return 0.026588275;
					else if (idparameter == 3)
						return -0.006724152;
				}
				else if (PatientAge >= 46.5 && PatientAge < 46.75)
				{
					if (idparameter == 1)
						return 0.022717092;
					else if (idparameter == 2)
						return 0.024807568;
					else if (idparameter == 3)
						return -0.007111954;
				}
				else if (PatientAge >= 46.75 && PatientAge < 47)
				{
					if (idparameter == 1)
						return 0.021280337;
					else if (idparameter == 2)
						return 0.023010116;
					else if (idparameter == 3)
						return -0.00749822;
				}
				else if (PatientAge >= 47 && PatientAge < 47.25)
				{
					if (idparameter == 1)
						return 0.019831568;
					else if (idparameter == 2)
						return 0.021195775;
					else if (idparameter == 3)
						return -0.007883047;
				}
				else if (PatientAge >= 47.25 && PatientAge < 47.5)
				{
					if (idparameter == 1)
						return 0.018370767;
					else if (idparameter == 2)
						return 0.019364409;
					else if (idparameter == 3)
						return -0.008266525;
				}
				else if (PatientAge >= 47.5 && PatientAge < 47.75)
				{
					// Band 178. Parameters 1 and 2 are close here, 0.016897919 and 0.01751589;
					// from band 180 parameter 1 is the larger of the two.
					if (idparameter == 1)
						return 0.016897919;
					else if (idparameter == 2)
						return 0.01751589;
					else if (idparameter == 3)
						return -0.008648726;
				}
				else if (PatientAge >= 47.75 && PatientAge < 48)
				{
					if (idparameter == 1)
						return 0.015413021;
					else if (idparameter == 2)
						return 0.015650106;
					else if (idparameter == 3)
						return -0.009029712;
				}
				else if (PatientAge >= 48 && PatientAge < 48.25)
				{
					if (idparameter == 1)
						return 0.013916223;
					else if (idparameter == 2)
						return 0.01376715;
					else if (idparameter == 3)
						return -0.00940954;
				}
				else if (PatientAge >= 48.25 && PatientAge < 48.5)
				{
					if (idparameter == 1)
						return 0.012407804;
					else if (idparameter == 2)
						return 0.011867282;
					else if (idparameter == 3)
						return -0.009788254;
				}
				else if (PatientAge >= 48.5 && PatientAge < 48.75)
				{
					if (idparameter == 1)
						return 0.010888041;
					else if (idparameter == 2)
						return 0.009950768;
					else if (idparameter == 3)
						return -0.010165848;
				}
				else if (PatientAge >= 48.75 && PatientAge < 49)
				{
					if (idparameter == 1)
						return 0.009357207;
					else if (idparameter == 2)
						return 0.008017865;
					else if (idparameter == 3)
						return -0.010542305;
				}
				else if (PatientAge >= 49 && PatientAge < 49.25)
				{
					if (idparameter == 1)
						return 0.007815566;
					else if (idparameter == 2)
						return 0.006068828;
					else if (idparameter == 3)
						return -0.010917616;
				}
				else if (PatientAge >= 49.25 && PatientAge < 49.5)
				{
					if (idparameter == 1)
						return 0.006263378;
					else if (idparameter == 2)
						return 0.004103907;
					else if (idparameter == 3)
						return -0.011291769;
				}
				else if (PatientAge >= 49.5 && PatientAge < 49.75)
				{
					if (idparameter == 1)
						return 0.004700898;
					else if (idparameter == 2)
						return 0.002123347;
					else if (idparameter == 3)
						return -0.011664739;
				}
				else if (PatientAge >= 49.75 && PatientAge < 50)
				{
					// Band 187 is the last with parameter 2 positive, 0.00012739.
					if (idparameter == 1)
						return 0.003128373;
					else if (idparameter == 2)
						return 0.00012739;
					else if (idparameter == 3)
						return -0.012036503;
				}
				else if (PatientAge >= 50 && PatientAge < 50.25)
				{
					// Band 188: parameter 2 becomes negative (-0.001883729) while parameter 1 is
					// still positive at 0.001546046.
					if (idparameter == 1)
						return 0.001546046;
					else if (idparameter == 2)
						return -0.001883729;
					else if (idparameter == 3)
						return -0.012407048;
				}
				else if (PatientAge >= 50.25 && PatientAge < 50.5)
				{
					// Band 189: parameter 1 becomes negative, -4.58E-05, so from here to band 367
					// all three gender 0 parameters are below zero.
					if (idparameter == 1)
						return -4.58E-05;
					else if (idparameter == 2)
						return -0.003909776;
					else if (idparameter == 3)
						return -0.012776372;
				}
				else if (PatientAge >= 50.5 && PatientAge < 50.75)
				{
					if (idparameter == 1)
						return -0.001647068;
					else if (idparameter == 2)
						return -0.005950523;
					else if (idparameter == 3)
						return -0.013144495;
				}
				else if (PatientAge >= 50.75 && PatientAge < 51)
				{
					if (idparameter == 1)
						return -0.003257396;
					else if (idparameter == 2)
						return -0.008005745;
					else if (idparameter == 3)
						return -0.013511449;
				}
				else if (PatientAge >= 51 && PatientAge < 51.25)
				{
					if (idparameter == 1)
						return -0.004876606;
					else if (idparameter == 2)
						return -0.010075221;
					else if (idparameter == 3)
						return -0.013877272;
				}
				else if (PatientAge >= 51.25 && PatientAge < 51.5)
				{
					if (idparameter == 1)
						return -0.00650448;
					else if (idparameter == 2)
						return -0.012158735;
					else if (idparameter == 3)
						return -0.014242002;
				}
				else if (PatientAge >= 51.5 && PatientAge < 51.75)
				{
					if (idparameter == 1)
						return -0.008140806;
					else if (idparameter == 2)
						return -0.014256074;
					else if (idparameter == 3)
						return -0.014605669;
				}
				else if (PatientAge >= 51.75 && PatientAge < 52)
				{
					if (idparameter == 1)
						return -0.009785375;
					else if (idparameter == 2)
						return -0.016367027;
					else if (idparameter == 3)
						return -0.014968299;
				}
				else if (PatientAge >= 52 && PatientAge < 52.25)
				{
					if (idparameter == 1)
						return -0.011437984;
					else if (idparameter == 2)
						return -0.018491388;
					else if (idparameter == 3)
						return -0.015329917;
				}
				else if (PatientAge >= 52.25 && PatientAge < 52.5)
				{
					if (idparameter == 1)
						return -0.013098433;
					else if (idparameter == 2)
						return -0.020628956;
					else if (idparameter == 3)
						return -0.015690551;
				}
				else if (PatientAge >= 52.5 && PatientAge < 52.75)
				{
					// Band 190. Parameter 3 is -0.016050213, down 0.003643165 from its value at
					// age 50.
					if (idparameter == 1)
						return -0.014766526;
					else if (idparameter == 2)
						return -0.022779531;
					else if (idparameter == 3)
						return -0.016050213;
				}
				else if (PatientAge >= 52.75 && PatientAge < 53)
				{
					if (idparameter == 1)
						return -0.016442073;
					else if (idparameter == 2)
						return -0.024942918;
					else if (idparameter == 3)
						return -0.016408921;
				}
				else if (PatientAge >= 53 && PatientAge < 53.25)
				{
					if (idparameter == 1)
						return -0.018124886;
					else if (idparameter == 2)
						return -0.027118923;
					else if (idparameter == 3)
						return -0.016766695;
				}
				else if (PatientAge >= 53.25 && PatientAge < 53.5)
				{
					if (idparameter == 1)
						return -0.019814782;
					else if (idparameter == 2)
						return -0.029307358;
					else if (idparameter == 3)
						return -0.017123547;
				}
				else if (PatientAge >= 53.5 && PatientAge < 53.75)
				{
					if (idparameter == 1)
						return -0.021511583;
					else if (idparameter == 2)
						return -0.031508036;
					else if (idparameter == 3)
						return -0.017479464;
				}
				else if (PatientAge >= 53.75 && PatientAge < 54)
				{
					if (idparameter == 1)
						return -0.023215111;
					else if (idparameter == 2)
						return -0.033720775;
					else if (idparameter == 3)
						return -0.017834433;
				}
				else if (PatientAge >= 54 && PatientAge < 54.25)
				{
					if (idparameter == 1)
						return -0.024925196;
					else if (idparameter == 2)
						return -0.035945394;
					else if (idparameter == 3)
						return -0.018188443;
				}
				else if (PatientAge >= 54.25 && PatientAge < 54.5)
				{
					if (idparameter == 1)
						return -0.02664167;
					else if (idparameter == 2)
						return -0.038181717;
					else if (idparameter == 3)
						return -0.018541485;
				}
				else if (PatientAge >= 54.5 && PatientAge < 54.75)
				{
					if (idparameter == 1)
						return -0.028364366;
					else if (idparameter == 2)
						return -0.040429568;
					else if (idparameter == 3)
						return -0.018893538;
				}
				else if (PatientAge >= 54.75 && PatientAge < 55)
				{
					if (idparameter == 1)
						return -0.030093124;
					else if (idparameter == 2)
						return -0.042688778;
					else if (idparameter == 3)
						return -0.019244581;
				}
				else if (PatientAge >= 55 && PatientAge < 55.25)
				{
					// Band 208. Parameter 2 here is -0.044959178 for gender 0 and -0.020078246 for
					// gender 1, a gap of 0.024880932.
					if (idparameter == 1)
						return -0.031827787;
					else if (idparameter == 2)
						return -0.044959178;
					else if (idparameter == 3)
						return -0.019594596;
				}
				else if (PatientAge >= 55.25 && PatientAge < 55.5)
				{
					if (idparameter == 1)
						return -0.033568198;
					else if (idparameter == 2)
						return -0.0472406;
					else if (idparameter == 3)
						return -0.019943573;
				}
				else if (PatientAge >= 55.5 && PatientAge < 55.75)
				{
					if (idparameter == 1)
						return -0.035314207;
					else if (idparameter == 2)
						return -0.049532884;
					else if (idparameter == 3)
						return -0.020291501;
				}
				else if (PatientAge >= 55.75 && PatientAge < 56)
				{
					if (idparameter == 1)
						return -0.037065664;
					else if (idparameter == 2)
						return -0.051835867;
					else if (idparameter == 3)
						return -0.020638364;
				}
				else if (PatientAge >= 56 && PatientAge < 56.25)
				{
					if (idparameter == 1)
						return -0.038822425;
					else if (idparameter == 2)
						return -0.054149393;
					else if (idparameter == 3)
						return -0.020984153;
				}
				else if (PatientAge >= 56.25 && PatientAge < 56.5)
				{
					if (idparameter == 1)
						return -0.040584347;
					else if (idparameter == 2)
						return -0.056473305;
					else if (idparameter == 3)
						return -0.021328857;
				}
				else if (PatientAge >= 56.5 && PatientAge < 56.75)
				{
					if (idparameter == 1)
						return -0.042351291;
					else if (idparameter == 2)
						return -0.058807451;
					else if (idparameter == 3)
						return -0.021672465;
				}
				else if (PatientAge >= 56.75 && PatientAge < 57)
				{
					if (idparameter == 1)
						return -0.044123119;
					else if (idparameter == 2)
						return -0.061151681;
					else if (idparameter == 3)
						return -0.02201497;
				}
				else if (PatientAge >= 57 && PatientAge < 57.25)
				{
					if (idparameter == 1)
						return -0.045899697;
					else if (idparameter == 2)
						return -0.063505845;
					else if (idparameter == 3)
						return -0.022356371;
				}
				else if (PatientAge >= 57.25 && PatientAge < 57.5)
				{
					if (idparameter == 1)
						return -0.047680889;
					else if (idparameter == 2)
						return -0.065869786;
					else if (idparameter == 3)
						return -0.02269667;
				}
				else if (PatientAge >= 57.5 && PatientAge < 57.75)
				{
					// Band 218. Age 57.5 exactly starts this band; 57.49 stays in band 217 and
					// gets -0.065869786 for parameter 2 instead of -0.068243156.
					if (idparameter == 1)
						return -0.049466466;
					else if (idparameter == 2)
						return -0.068243156;
					else if (idparameter == 3)
						return -0.023035862;
				}
				else if (PatientAge >= 57.75 && PatientAge < 58)
				{
					if (idparameter == 1)
						return -0.051256144;
					else if (idparameter == 2)
						return -0.070625485;
					else if (idparameter == 3)
						return -0.02337394;
				}
				else if (PatientAge >= 58 && PatientAge < 58.25)
				{
					if (idparameter == 1)
						return -0.053049639;
					else if (idparameter == 2)
						return -0.073016305;
					else if (idparameter == 3)
						return -0.023710902;
				}
				else if (PatientAge >= 58.25 && PatientAge < 58.5)
				{
					if (idparameter == 1)
						return -0.054846677;
					else if (idparameter == 2)
						return -0.075415163;
					else if (idparameter == 3)
						return -0.024046751;
				}
				else if (PatientAge >= 58.5 && PatientAge < 58.75)
				{
					if (idparameter == 1)
						return -0.05664699;
					else if (idparameter == 2)
						return -0.077821613;
					else if (idparameter == 3)
						return -0.024381503;
				}
				else if (PatientAge >= 58.75 && PatientAge < 59)
				{
					if (idparameter == 1)
						return -0.058450314;
					else if (idparameter == 2)
						return -0.080235222;
					else if (idparameter == 3)
						return -0.024715176;
				}
				else if (PatientAge >= 59 && PatientAge < 59.25)
				{
					if (idparameter == 1)
						return -0.060256395;
					else if (idparameter == 2)
						return -0.082655565;
					else if (idparameter == 3)
						return -0.025047792;
				}
				else if (PatientAge >= 59.25 && PatientAge < 59.5)
				{
					if (idparameter == 1)
						return -0.062064981;
					else if (idparameter == 2)
						return -0.085082228;
					else if (idparameter == 3)
						return -0.025379371;
				}
				else if (PatientAge >= 59.5 && PatientAge < 59.75)
				{
					if (idparameter == 1)
						return -0.063875828;
					else if (idparameter == 2)
						return -0.087514805;
					else if (idparameter == 3)
						return -0.025709917;
				}
				else if (PatientAge >= 59.75 && PatientAge < 60)
				{
					if (idparameter == 1)
						return -0.065688698;
					else if (idparameter == 2)
						return -0.089952901;
					else if (idparameter == 3)
						return -0.02603943;
				}
				else if (PatientAge >= 60 && PatientAge < 60.25)
				{
					// Band 228. The step to the next band lowers parameter 1 by 0.001816221, to
					// -0.069319578.
					if (idparameter == 1)
						return -0.067503357;
					else if (idparameter == 2)
						return -0.092396128;
					else if (idparameter == 3)
						return -0.026367909;
				}
				else if (PatientAge >= 60.25 && PatientAge < 60.5)
				{
					if (idparameter == 1)
						return -0.069319578;
					else if (idparameter == 2)
						return -0.094844108;
					else if (idparameter == 3)
						return -0.026695356;
				}
				else if (PatientAge >= 60.5 && PatientAge < 60.75)
				{
					if (idparameter == 1)
						return -0.071137139;
					else if (idparameter == 2)
						return -0.097296472;
					else if (idparameter == 3)
						return -0.027021783;
				}
				else if (PatientAge >= 60.75 && PatientAge < 61)
				{
					if (idparameter == 1)
						return -0.072955821;
					else if (idparameter == 2)
						return -0.099752858;
					else if (idparameter == 3)
						return -0.027347208;
				}
				else if (PatientAge >= 61 && PatientAge < 61.25)
				{
					if (idparameter == 1)
						return -0.074775414;
					else if (idparameter == 2)
						return -0.102212913;
					else if (idparameter == 3)
						return -0.027671649;
				}
				else if (PatientAge >= 61.25 && PatientAge < 61.5)
				{
					if (idparameter == 1)
						return -0.076595709;
					else if (idparameter == 2)
						return -0.104676293;
					else if (idparameter == 3)
						return -0.027995128;
				}
				else if (PatientAge >= 61.5 && PatientAge < 61.75)
				{
					if (idparameter == 1)
						return -0.078416504;
					else if (idparameter == 2)
						return -0.10714266;
					else if (idparameter == 3)
						return -0.028317659;
				}
				else if (PatientAge >= 61.75 && PatientAge < 62)
				{
					if (idparameter == 1)
						return -0.080237603;
					else if (idparameter == 2)
						return -0.109611685;
					else if (idparameter == 3)
						return -0.028639262;
				}
				else if (PatientAge >= 62 && PatientAge < 62.25)
				{
					if (idparameter == 1)
						return -0.082058811;
					else if (idparameter == 2)
						return -0.112083045;
					else if (idparameter == 3)
						return -0.028959947;
				}
				else if (PatientAge >= 62.25 && PatientAge < 62.5)
				{
					if (idparameter == 1)
						return -0.08387994;
					else if (idparameter == 2)
						return -0.114556426;
					else if (idparameter == 3)
						return -0.029279731;
				}
				else if (PatientAge >= 62.5 && PatientAge < 62.75)
				{
					// Band 238. The next band lowers parameter 3 by 0.000318035, to -0.029916666.
					if (idparameter == 1)
						return -0.085700806;
					else if (idparameter == 2)
						return -0.11703152;
					else if (idparameter == 3)
						return -0.029598631;
				}
				else if (PatientAge >= 62.75 && PatientAge < 63)
				{
					if (idparameter == 1)
						return -0.08752123;
					else if (idparameter == 2)
						return -0.119508027;
					else if (idparameter == 3)
						return -0.029916666;
				}
				else if (PatientAge >= 63 && PatientAge < 63.25)
				{
					if (idparameter == 1)
						return -0.089341034;
					else if (idparameter == 2)
						return -0.121985652;
					else if (idparameter == 3)
						return -0.030233855;
				}
				else if (PatientAge >= 63.25 && PatientAge < 63.5)
				{
					if (idparameter == 1)
						return -0.091160049;
					else if (idparameter == 2)
						return -0.124464109;
					else if (idparameter == 3)
						return -0.030550215;
				}
				else if (PatientAge >= 63.5 && PatientAge < 63.75)
				{
					if (idparameter == 1)
						return -0.092978106;
					else if (idparameter == 2)
						return -0.126943118;
					else if (idparameter == 3)
						return -0.030865754;
				}
				else if (PatientAge >= 63.75 && PatientAge < 64)
				{
					if (idparameter == 1)
						return -0.094795041;
					else if (idparameter == 2)
						return -0.129422402;
					else if (idparameter == 3)
						return -0.031180476;
				}
				else if (PatientAge >= 64 && PatientAge < 64.25)
				{
					if (idparameter == 1)
						return -0.096610696;
					else if (idparameter == 2)
						return -0.131901696;
					else if (idparameter == 3)
						return -0.031494384;
				}
				else if (PatientAge >= 64.25 && PatientAge < 64.5)
				{
					if (idparameter == 1)
						return -0.098424914;
					else if (idparameter == 2)
						return -0.134380736;
					else if (idparameter == 3)
						return -0.031807482;
				}
				else if (PatientAge >= 64.5 && PatientAge < 64.75)
				{
					if (idparameter == 1)
						return -0.100237541;
					else if (idparameter == 2)
						return -0.136859266;
					else if (idparameter == 3)
						return -0.032119781;
				}
				else if (PatientAge >= 64.75 && PatientAge < 65)
				{
					if (idparameter == 1)
						return -0.102048431;
					else if (idparameter == 2)
						return -0.139337037;
					else if (idparameter == 3)
						return -0.032431297;
				}
				else if (PatientAge >= 65 && PatientAge < 65.25)
				{
					// Band 248. Over ages 60 to 65 parameter 2 drops by 0.049417676 and parameter
					// 3 by 0.006374133.
					if (idparameter == 1)
						return -0.103857437;
					else if (idparameter == 2)
						return -0.141813804;
					else if (idparameter == 3)
						return -0.032742042;
				}
				else if (PatientAge >= 65.25 && PatientAge < 65.5)
				{
					if (idparameter == 1)
						return -0.105664417;
					else if (idparameter == 2)
						return -0.144289328;
					else if (idparameter == 3)
						return -0.033052033;
				}
				else if (PatientAge >= 65.5 && PatientAge < 65.75)
				{
					if (idparameter == 1)
						return -0.107469234;
					else if (idparameter == 2)
						return -0.146763375;
					else if (idparameter == 3)
						return -0.033361282;
				}
				else if (PatientAge >= 65.75 && PatientAge < 66)
				{
					if (idparameter == 1)
						return -0.109271751;
					else if (idparameter == 2)
						return -0.149235717;
					else if (idparameter == 3)
						return -0.033669805;
				}
				else if (PatientAge >= 66 && PatientAge < 66.25)
				{
					if (idparameter == 1)
						return -0.111071836;
					else if (idparameter == 2)
						return -0.151706132;
					else if (idparameter == 3)
						return -0.033977614;
				}
				else if (PatientAge >= 66.25 && PatientAge < 66.5)
				{
					if (idparameter == 1)
						return -0.112869361;
					else if (idparameter == 2)
						return -0.154174401;
					else if (idparameter == 3)
						return -0.034284722;
				}
				else if (PatientAge >= 66.5 && PatientAge < 66.75)
				{
					if (idparameter == 1)
						return -0.1146642;
					else if (idparameter == 2)
						return -0.156640311;
					else if (idparameter == 3)
						return -0.034591137;
				}
				else if (PatientAge >= 66.75 && PatientAge < 67)
				{
					if (idparameter == 1)
						return -0.116456229;
					else if (idparameter == 2)
						return -0.159103655;
					else if (idparameter == 3)
						return -0.034896865;
				}
				else if (PatientAge >= 67 && PatientAge < 67.25)
				{
					if (idparameter == 1)
						return -0.118245329;
					else if (idparameter == 2)
						return -0.161564228;
					else if (idparameter == 3)
						return -0.035201913;
				}
				else if (PatientAge >= 67.25 && PatientAge < 67.5)
				{
					if (idparameter == 1)
						return -0.120031382;
					else if (idparameter == 2)
						return -0.164021833;
					else if (idparameter == 3)
						return -0.035506283;
				}
				else if (PatientAge >= 67.5 && PatientAge < 67.75)
				{
					// Band 258. Parameter 2 is 0.002454443 lower than in band 257.
					if (idparameter == 1)
						return -0.121814275;
					else if (idparameter == 2)
						return -0.166476276;
					else if (idparameter == 3)
						return -0.035809959;
				}
				else if (PatientAge >= 67.75 && PatientAge < 68)
				{
					if (idparameter == 1)
						return -0.123593896;
					else if (idparameter == 2)
						return -0.168927365;
					else if (idparameter == 3)
						return -0.036112923;
				}
				else if (PatientAge >= 68 && PatientAge < 68.25)
				{
					if (idparameter == 1)
						return -0.125370135;
					else if (idparameter == 2)
						return -0.171374918;
					else if (idparameter == 3)
						return -0.036415157;
				}
				else if (PatientAge >= 68.25 && PatientAge < 68.5)
				{
					if (idparameter == 1)
						return -0.127142886;
					else if (idparameter == 2)
						return -0.173818752;
					else if (idparameter == 3)
						return -0.036716643;
				}
				else if (PatientAge >= 68.5 && PatientAge < 68.75)
				{
					if (idparameter == 1)
						return -0.128912046;
					else if (idparameter == 2)
						return -0.17625869;
					else if (idparameter == 3)
						return -0.037017357;
				}
				else if (PatientAge >= 68.75 && PatientAge < 69)
				{
					if (idparameter == 1)
						return -0.13067753;
					else if (idparameter == 2)
						return -0.178694583;
					else if (idparameter == 3)
						return -0.037317276;
				}
				else if (PatientAge >= 69 && PatientAge < 69.25)
				{
					if (idparameter == 1)
						return -0.132439298;
					else if (idparameter == 2)
						return -0.181126344;
					else if (idparameter == 3)
						return -0.037616377;
				}
				else if (PatientAge >= 69.25 && PatientAge < 69.5)
				{
					if (idparameter == 1)
						return -0.134197317;
					else if (idparameter == 2)
						return -0.183553895;
					else if (idparameter == 3)
						return -0.037914639;
				}
				else if (PatientAge >= 69.5 && PatientAge < 69.75)
				{
					if (idparameter == 1)
						return -0.135951557;
					else if (idparameter == 2)
						return -0.185977165;
					else if (idparameter == 3)
						return -0.038212044;
				}
				else if (PatientAge >= 69.75 && PatientAge < 70)
				{
					if (idparameter == 1)
						return -0.137701986;
					else if (idparameter == 2)
						return -0.188396079;
					else if (idparameter == 3)
						return -0.038508574;
				}
				else if (PatientAge >= 70 && PatientAge < 70.25)
				{
					// Band 268. Parameter 1 here, -0.139448577, is 0.014006028 lower than gender
					// 1's -0.125442549.
					if (idparameter == 1)
						return -0.139448577;
					else if (idparameter == 2)
						return -0.190810569;
					else if (idparameter == 3)
						return -0.03880421;
				}
				else if (PatientAge >= 70.25 && PatientAge < 70.5)
				{
					if (idparameter == 1)
						return -0.141191299;
					else if (idparameter == 2)
						return -0.193220565;
					else if (idparameter == 3)
						return -0.039098936;
				}
				else if (PatientAge >= 70.5 && PatientAge < 70.75)
				{
					if (idparameter == 1)
						return -0.142930126;
					else if (idparameter == 2)
						return -0.195626;
					else if (idparameter == 3)
						return -0.03939273;
				}
				else if (PatientAge >= 70.75 && PatientAge < 71)
				{
					if (idparameter == 1)
						return -0.144665031;
					else if (idparameter == 2)
						return -0.19802681;
					else if (idparameter == 3)
						return -0.039685568;
				}
				else if (PatientAge >= 71 && PatientAge < 71.25)
				{
					if (idparameter == 1)
						return -0.146395987;
					else if (idparameter == 2)
						return -0.200422931;
					else if (idparameter == 3)
						return -0.03997743;
				}
				else if (PatientAge >= 71.25 && PatientAge < 71.5)
				{
					if (idparameter == 1)
						return -0.14812297;
					else if (idparameter == 2)
						return -0.202814301;
					else if (idparameter == 3)
						return -0.040268298;
				}
				else if (PatientAge >= 71.5 && PatientAge < 71.75)
				{
					if (idparameter == 1)
						return -0.149845955;
					else if (idparameter == 2)
						return -0.20520086;
					else if (idparameter == 3)
						return -0.040558156;
				}
				else if (PatientAge >= 71.75 && PatientAge < 72)
				{
					if (idparameter == 1)
						return -0.151564919;
					else if (idparameter == 2)
						return -0.20758255;
					else if (idparameter == 3)
						return -0.04084699;
				}
				else if (PatientAge >= 72 && PatientAge < 72.25)
				{
					if (idparameter == 1)
						return -0.153279838;
					else if (idparameter == 2)
						return -0.209959313;
					else if (idparameter == 3)
						return -0.04113479;
				}
				else if (PatientAge >= 72.25 && PatientAge < 72.5)
				{
					if (idparameter == 1)
						return -0.154990691;
					else if (idparameter == 2)
						return -0.212331093;
					else if (idparameter == 3)
						return -0.041421545;
				}
				else if (PatientAge >= 72.5 && PatientAge < 72.75)
				{
					// Band 278. Parameter 1 is -0.156697457, 0.013241884 below the gender 1 value
					// for the same band.
					if (idparameter == 1)
						return -0.156697457;
					else if (idparameter == 2)
						return -0.214697837;
					else if (idparameter == 3)
						return -0.04170725;
				}
				else if (PatientAge >= 72.75 && PatientAge < 73)
				{
					if (idparameter == 1)
						return -0.158400114;
					else if (idparameter == 2)
						return -0.217059492;
					else if (idparameter == 3)
						return -0.041991899;
				}
				else if (PatientAge >= 73 && PatientAge < 73.25)
				{
					if (idparameter == 1)
						return -0.160098642;
					else if (idparameter == 2)
						return -0.219416006;
					else if (idparameter == 3)
						return -0.04227549;
				}
				else if (PatientAge >= 73.25 && PatientAge < 73.5)
				{
					if (idparameter == 1)
						return -0.161793024;
					else if (idparameter == 2)
						return -0.22176733;
					else if (idparameter == 3)
						return -0.042558019;
				}
				else if (PatientAge >= 73.5 && PatientAge < 73.75)
				{
					if (idparameter == 1)
						return -0.163483238;
					else if (idparameter == 2)
						return -0.224113414;
					else if (idparameter == 3)
						return -0.042839482;
				}
				else if (PatientAge >= 73.75 && PatientAge < 74)
				{
					if (idparameter == 1)
						return -0.165169269;
					else if (idparameter == 2)
						return -0.226454213;
					else if (idparameter == 3)
						return -0.043119876;
				}
				else if (PatientAge >= 74 && PatientAge < 74.25)
				{
					if (idparameter == 1)
						return -0.166851098;
					else if (idparameter == 2)
						return -0.228789679;
					else if (idparameter == 3)
						return -0.043399198;
				}
				else if (PatientAge >= 74.25 && PatientAge < 74.5)
				{
					if (idparameter == 1)
						return -0.168528709;
					else if (idparameter == 2)
						return -0.231119767;
					else if (idparameter == 3)
						return -0.043677446;
				}
				else if (PatientAge >= 74.5 && PatientAge < 74.75)
				{
					if (idparameter == 1)
						return -0.170202086;
					else if (idparameter == 2)
						return -0.233444435;
					else if (idparameter == 3)
						return -0.043954622;
				}
				else if (PatientAge >= 74.75 && PatientAge < 75)
				{
					if (idparameter == 1)
						return -0.171871212;
					else if (idparameter == 2)
						return -0.23576364;
					else if (idparameter == 3)
						return -0.044230727;
				}
				else if (PatientAge >= 75 && PatientAge < 75.25)
				{
					// Band 288. From age 70, parameter 1 has fallen by 0.034087497 to
					// -0.173536074.
					if (idparameter == 1)
						return -0.173536074;
					else if (idparameter == 2)
						return -0.238077342;
					else if (idparameter == 3)
						return -0.044505761;
				}
				else if (PatientAge >= 75.25 && PatientAge < 75.5)
				{
					if (idparameter == 1)
						return -0.175196656;
					else if (idparameter == 2)
						return -0.240385499;
					else if (idparameter == 3)
						return -0.044779728;
				}
				else if (PatientAge >= 75.5 && PatientAge < 75.75)
				{
					if (idparameter == 1)
						return -0.176852945;
					else if (idparameter == 2)
						return -0.242688073;
					else if (idparameter == 3)
						return -0.045052628;
				}
				else if (PatientAge >= 75.75 && PatientAge < 76)
				{
					if (idparameter == 1)
						return -0.178504928;
					else if (idparameter == 2)
						return -0.244985027;
					else if (idparameter == 3)
						return -0.045324463;
				}
				else if (PatientAge >= 76 && PatientAge < 76.25)
				{
					if (idparameter == 1)
						return -0.180152592;
					else if (idparameter == 2)
						return -0.247276324;
					else if (idparameter == 3)
						return -0.045595232;
				}
				else if (PatientAge >= 76.25 && PatientAge < 76.5)
				{
					if (idparameter == 1)
						return -0.181795924;
					else if (idparameter == 2)
						return -0.249561928;
					else if (idparameter == 3)
						return -0.04586494;
				}
				else if (PatientAge >= 76.5 && PatientAge < 76.75)
				{
					if (idparameter == 1)
						return -0.183434913;
					else if (idparameter == 2)
						return -0.251841804;
					else if (idparameter == 3)
						return -0.046133591;
				}
				else if (PatientAge >= 76.75 && PatientAge < 77)
				{
					if (idparameter == 1)
						return -0.185069547;
					else if (idparameter == 2)
						return -0.25411592;
					else if (idparameter == 3)
						return -0.046401195;
				}
				else if (PatientAge >= 77 && PatientAge < 77.25)
				{
					if (idparameter == 1)
						return -0.186699817;
					else if (idparameter == 2)
						return -0.256384243;
					else if (idparameter == 3)
						return -0.046667758;
				}
				else if (PatientAge >= 77.25 && PatientAge < 77.5)
				{
					if (idparameter == 1)
						return -0.188325711;
					else if (idparameter == 2)
						return -0.258646741;
					else if (idparameter == 3)
						return -0.04693329;
				}
				else if (PatientAge >= 77.5 && PatientAge < 77.75)
				{
					// Band 298. Parameter 3 is 0.000264509 lower than in band 297.
					if (idparameter == 1)
						return -0.189947219;
					else if (idparameter == 2)
						return -0.260903384;
					else if (idparameter == 3)
						return -0.047197799;
				}
				else if (PatientAge >= 77.75 && PatientAge < 78)
				{
					if (idparameter == 1)
						return -0.191564333;
					else if (idparameter == 2)
						return -0.263154141;
					else if (idparameter == 3)
						return -0.047461295;
				}
				else if (PatientAge >= 78 && PatientAge < 78.25)
				{
					if (idparameter == 1)
						return -0.193177044;
					else if (idparameter == 2)
						return -0.265398986;
					else if (idparameter == 3)
						return -0.047723786;
				}
				else if (PatientAge >= 78.25 && PatientAge < 78.5)
				{
					if (idparameter == 1)
						return -0.194785342;
					else if (idparameter == 2)
						return -0.267637888;
					else if (idparameter == 3)
						return -0.047985281;
				}
				else if (PatientAge >= 78.5 && PatientAge < 78.75)
				{
					if (idparameter == 1)
						return -0.19638922;
					else if (idparameter == 2)
						return -0.269870822;
					else if (idparameter == 3)
						return -0.048245787;
				}
				else if (PatientAge >= 78.75 && PatientAge < 79)
				{
					if (idparameter == 1)
						return -0.19798867;
					else if (idparameter == 2)
						return -0.272097762;
					else if (idparameter == 3)
						return -0.048505313;
				}
				else if (PatientAge >= 79 && PatientAge < 79.25)
				{
					if (idparameter == 1)
						return -0.199583686;
					else if (idparameter == 2)
						return -0.274318682;
					else if (idparameter == 3)
						return -0.048763867;
				}
				else if (PatientAge >= 79.25 && PatientAge < 79.5)
				{
					if (idparameter == 1)
						return -0.201174259;
					else if (idparameter == 2)
						return -0.276533557;
					else if (idparameter == 3)
						return -0.049021458;
				}
				else if (PatientAge >= 79.5 && PatientAge < 79.75)
				{
					if (idparameter == 1)
						return -0.202760384;
					else if (idparameter == 2)
						return -0.278742365;
					else if (idparameter == 3)
						return -0.049278096;
				}
				else if (PatientAge >= 79.75 && PatientAge < 80)
				{
					if (idparameter == 1)
						return -0.204342055;
					else if (idparameter == 2)
						return -0.280945083;
					else if (idparameter == 3)
						return -0.049533794;
				}
				else if (PatientAge >= 80 && PatientAge < 80.25)
				{
					// Band 308. The next band lowers parameter 2 by 0.002190471, to -0.285332159.
					if (idparameter == 1)
						return -0.205919265;
					else if (idparameter == 2)
						return -0.283141688;
					else if (idparameter == 3)
						return -0.049788563;
				}
				else if (PatientAge >= 80.25 && PatientAge < 80.5)
				{
					if (idparameter == 1)
						return -0.20749201;
					else if (idparameter == 2)
						return -0.285332159;
					else if (idparameter == 3)
						return -0.050042413;
				}
				else if (PatientAge >= 80.5 && PatientAge < 80.75)
				{
					if (idparameter == 1)
						return -0.209060284;
					else if (idparameter == 2)
						return -0.287516476;
					else if (idparameter == 3)
						return -0.050295355;
				}
				else if (PatientAge >= 80.75 && PatientAge < 81)
				{
					if (idparameter == 1)
						return -0.210624083;
					else if (idparameter == 2)
						return -0.289694618;
					else if (idparameter == 3)
						return -0.0505474;
				}
				else if (PatientAge >= 81 && PatientAge < 81.25)
				{
					if (idparameter == 1)
						return -0.212183402;
					else if (idparameter == 2)
						return -0.291866568;
					else if (idparameter == 3)
						return -0.050798558;
				}
				else if (PatientAge >= 81.25 && PatientAge < 81.5)
				{
					if (idparameter == 1)
						return -0.213738238;
					else if (idparameter == 2)
						return -0.294032305;
					else if (idparameter == 3)
						return -0.051048837;
				}
				else if (PatientAge >= 81.5 && PatientAge < 81.75)
				{
					if (idparameter == 1)
						return -0.215288587;
					else if (idparameter == 2)
						return -0.296191814;
					else if (idparameter == 3)
						return -0.051298246;
				}
				else if (PatientAge >= 81.75 && PatientAge < 82)
				{
					if (idparameter == 1)
						return -0.216834445;
					else if (idparameter == 2)
						return -0.298345076;
					else if (idparameter == 3)
						return -0.051546793;
				}
				else if (PatientAge >= 82 && PatientAge < 82.25)
				{
					if (idparameter == 1)
						return -0.21837581;
					else if (idparameter == 2)
						return -0.300492075;
					else if (idparameter == 3)
						return -0.051794487;
				}
				else if (PatientAge >= 82.25 && PatientAge < 82.5)
				{
					if (idparameter == 1)
						return -0.219912679;
					else if (idparameter == 2)
						return -0.302632799;
					else if (idparameter == 3)
						return -0.052041336;
				}
				else if (PatientAge >= 82.5 && PatientAge < 82.75)
				{
					// Band 318. Parameter 2 is -0.304767258, 0.038582301 below gender 1 in this
					// band.
					if (idparameter == 1)
						return -0.221445066;
					else if (idparameter == 2)
						return -0.304767258;
					else if (idparameter == 3)
						return -0.052287345;
				}
				else if (PatientAge >= 82.75 && PatientAge < 83)
				{
					if (idparameter == 1)
						return -0.222972994;
					else if (idparameter == 2)
						return -0.306895487;
					else if (idparameter == 3)
						return -0.052532524;
				}
				else if (PatientAge >= 83 && PatientAge < 83.25)
				{
					if (idparameter == 1)
						return -0.224496486;
					else if (idparameter == 2)
						return -0.309017518;
					else if (idparameter == 3)
						return -0.052776879;
				}
				else if (PatientAge >= 83.25 && PatientAge < 83.5)
				{
					if (idparameter == 1)
						return -0.226015566;
					else if (idparameter == 2)
						return -0.311133385;
					else if (idparameter == 3)
						return -0.053020418;
				}
				else if (PatientAge >= 83.5 && PatientAge < 83.75)
				{
					if (idparameter == 1)
						return -0.227530256;
					else if (idparameter == 2)
						return -0.313243119;
					else if (idparameter == 3)
						return -0.053263148;
				}
				else if (PatientAge >= 83.75 && PatientAge < 84)
				{
					if (idparameter == 1)
						return -0.229040579;
					else if (idparameter == 2)
						return -0.315346752;
					else if (idparameter == 3)
						return -0.053505077;
				}
				else if (PatientAge >= 84 && PatientAge < 84.25)
				{
					if (idparameter == 1)
						return -0.230546559;
					else if (idparameter == 2)
						return -0.317444317;
					else if (idparameter == 3)
						return -0.053746213;
				}
				else if (PatientAge >= 84.25 && PatientAge < 84.5)
				{
					if (idparameter == 1)
						return -0.232048217;
					else if (idparameter == 2)
						return -0.319535846;
					else if (idparameter == 3)
						return -0.053986564;
				}
				else if (PatientAge >= 84.5 && PatientAge < 84.75)
				{
					if (idparameter == 1)
						return -0.233545576;
					else if (idparameter == 2)
						return -0.32162137;
					else if (idparameter == 3)
						return -0.054226138;
				}
				else if (PatientAge >= 84.75 && PatientAge < 85)
				{
					if (idparameter == 1)
						return -0.235038658;
					else if (idparameter == 2)
						return -0.323700919;
					else if (idparameter == 3)
						return -0.054464944;
				}
				else if (PatientAge >= 85 && PatientAge < 85.25)
				{
					// Band 328. Parameter 3 here is -0.054702992, against -0.033051396 for gender
					// 1.
					if (idparameter == 1)
						return -0.236527485;
					else if (idparameter == 2)
						return -0.325774525;
					else if (idparameter == 3)
						return -0.054702992;
				}
				else if (PatientAge >= 85.25 && PatientAge < 85.5)
				{
					if (idparameter == 1)
						return -0.238012079;
					else if (idparameter == 2)
						return -0.32784222;
					else if (idparameter == 3)
						return -0.054940288;
				}
				else if (PatientAge >= 85.5 && PatientAge < 85.75)
				{
					if (idparameter == 1)
						return -0.239492462;
					else if (idparameter == 2)
						return -0.329904032;
					else if (idparameter == 3)
						return -0.055176842;
				}
				else if (PatientAge >= 85.75 && PatientAge < 86)
				{
					if (idparameter == 1)
						return -0.240968655;
					else if (idparameter == 2)
						return -0.331959993;
					else if (idparameter == 3)
						return -0.05541266;
				}
				else if (PatientAge >= 86 && PatientAge < 86.25)
				{
					if (idparameter == 1)
						return -0.242440679;
					else if (idparameter == 2)
						return -0.334010132;
					else if (idparameter == 3)
						return -0.05564775;
				}
				else if (PatientAge >= 86.25 && PatientAge < 86.5)
				{
					if (idparameter == 1)
						return -0.243908556;
					else if (idparameter == 2)
						return -0.33605448;
					else if (idparameter == 3)
						return -0.05588212;
				}
				else if (PatientAge >= 86.5 && PatientAge < 86.75)
				{
					if (idparameter == 1)
						return -0.245372307;
					else if (idparameter == 2)
						return -0.338093066;
					else if (idparameter == 3)
						return -0.056115776;
				}
				else if (PatientAge >= 86.75 && PatientAge < 87)
				{
					if (idparameter == 1)
						return -0.246831952;
					else if (idparameter == 2)
						return -0.340125919;
					else if (idparameter == 3)
						return -0.056348726;
				}
				else if (PatientAge >= 87 && PatientAge < 87.25)
				{
					if (idparameter == 1)
						return -0.248287512;
					else if (idparameter == 2)
						return -0.342153068;
					else if (idparameter == 3)
						return -0.056580978;
				}
				else if (PatientAge >= 87.25 && PatientAge < 87.5)
				{
					if (idparameter == 1)
						return -0.249739008;
					else if (idparameter == 2)
						return -0.344174543;
					else if (idparameter == 3)
						return -0.056812539;
				}
				else if (PatientAge >= 87.5 && PatientAge < 87.75)
				{
					// Band 338. Parameter 1 is 0.001447452 lower than in band 337.
					if (idparameter == 1)
						return -0.25118646;
					else if (idparameter == 2)
						return -0.346190371;
					else if (idparameter == 3)
						return -0.057043414;
				}
				else if (PatientAge >= 87.75 && PatientAge < 88)
				{
					if (idparameter == 1)
						return -0.252629889;
					else if (idparameter == 2)
						return -0.348200582;
					else if (idparameter == 3)
						return -0.05727361;
				}
				else if (PatientAge >= 88 && PatientAge < 88.25)
				{
					if (idparameter == 1)
						return -0.254069314;
					else if (idparameter == 2)
						return -0.350205204;
					else if (idparameter == 3)
						return -0.057503132;
				}
				else if (PatientAge >= 88.25 && PatientAge < 88.5)
				{
					if (idparameter == 1)
						return -0.255504755;
					else if (idparameter == 2)
						return -0.352204265;
					else if (idparameter == 3)
						return -0.057731987;
				}
				else if (PatientAge >= 88.5 && PatientAge < 88.75)
				{
					if (idparameter == 1)
						return -0.256936233;
					else if (idparameter == 2)
						return -0.354197793;
					else if (idparameter == 3)
						return -0.05796018;
				}
				else if (PatientAge >= 88.75 && PatientAge < 89)
				{
					if (idparameter == 1)
						return -0.258363767;
					else if (idparameter == 2)
						return -0.356185815;
					else if (idparameter == 3)
						return -0.058187715;
				}
				else if (PatientAge >= 89 && PatientAge < 89.25)
				{
					if (idparameter == 1)
						return -0.259787376;
					else if (idparameter == 2)
						return -0.358168358;
					else if (idparameter == 3)
						return -0.058414597;
				}
				else if (PatientAge >= 89.25 && PatientAge < 89.5)
				{
					if (idparameter == 1)
						return -0.26120708;
					else if (idparameter == 2)
						return -0.360145451;
					else if (idparameter == 3)
						return -0.058640832;
				}
				else if (PatientAge >= 89.5 && PatientAge < 89.75)
				{
					if (idparameter == 1)
						return -0.262622898;
					else if (idparameter == 2)
						return -0.36211712;
					else if (idparameter == 3)
						return -0.058866424;
				}
				else if (PatientAge >= 89.75 && PatientAge < 90)
				{
					if (idparameter == 1)
						return -0.264034849;
					else if (idparameter == 2)
						return -0.364083391;
					else if (idparameter == 3)
						return -0.059091376;
				}
				else if (PatientAge >= 90 && PatientAge < 90.25)
				{
					// Band 348. Age 90 with idparameter 2 returns -0.366044293 once bands 0 to 347
					// have failed their tests.
					if (idparameter == 1)
						return -0.265442953;
					else if (idparameter == 2)
						return -0.366044293;
					else if (idparameter == 3)
						return -0.059315692;
				}
				else if (PatientAge >= 90.25 && PatientAge < 90.5)
				{
					if (idparameter == 1)
						return -0.266847228;
					else if (idparameter == 2)
						return -0.367999852;
					else if (idparameter == 3)
						return -0.059539377;
				}
				else if (PatientAge >= 90.5 && PatientAge < 90.75)
				{
					if (idparameter == 1)
						return -0.268247693;
					else if (idparameter == 2)
						return -0.369950093;
					else if (idparameter == 3)
						return -0.059762435;
				}
				else if (PatientAge >= 90.75 && PatientAge < 91)
				{
					if (idparameter == 1)
						return -0.269644366;
					else if (idparameter == 2)
						return -0.371895041;
					else if (idparameter == 3)
						return -0.059984869;
				}
				else if (PatientAge >= 91 && PatientAge < 91.25)
				{
					if (idparameter == 1)
						return -0.271037262;
					else if (idparameter == 2)
						return -0.373834721;
					else if (idparameter == 3)
						return -0.060206685;
				}
				else if (PatientAge >= 91.25 && PatientAge < 91.5)
				{
					if (idparameter == 1)
						return -0.272426401;
					else if (idparameter == 2)
						return -0.375769158;
					else if (idparameter == 3)
						return -0.060427885;
				}
				else if (PatientAge >= 91.5 && PatientAge < 91.75)
				{
					if (idparameter == 1)
						return -0.273811803;
					else if (idparameter == 2)
						return -0.377698381;
					else if (idparameter == 3)
						return -0.060648475;
				}
				else if (PatientAge >= 91.75 && PatientAge < 92)
				{
					if (idparameter == 1)
						return -0.275193491;
					else if (idparameter == 2)
						return -0.37962242;
					else if (idparameter == 3)
						return -0.060868457;
				}
				else if (PatientAge >= 92 && PatientAge < 92.25)
				{
					if (idparameter == 1)
						return -0.276571486;
					else if (idparameter == 2)
						return -0.381541304;
					else if (idparameter == 3)
						return -0.061087838;
				}
				else if (PatientAge >= 92.25 && PatientAge < 92.5)
				{
					if (idparameter == 1)
						return -0.277945809;
					else if (idparameter == 2)
						return -0.38345506;
					else if (idparameter == 3)
						return -0.061306619;
				}
				else if (PatientAge >= 92.5 && PatientAge < 92.75)
				{
					// Band 358; nine further gender 0 bands follow.
					if (idparameter == 1)
						return -0.279316473;
					else if (idparameter == 2)
						return -0.385363712;
					else if (idparameter == 3)
						return -0.061524806;
				}
				else if (PatientAge >= 92.75 && PatientAge < 93)
				{
					if (idparameter == 1)
						return -0.280683494;
					else if (idparameter == 2)
						return -0.387267278;
					else if (idparameter == 3)
						return -0.061742401;
				}
				else if (PatientAge >= 93 && PatientAge < 93.25)
				{
					if (idparameter == 1)
						return -0.282046886;
					else if (idparameter == 2)
						return -0.389165781;
					else if (idparameter == 3)
						return -0.061959409;
				}
				else if (PatientAge >= 93.25 && PatientAge < 93.5)
				{
					if (idparameter == 1)
						return -0.283406661;
					else if (idparameter == 2)
						return -0.39105924;
					else if (idparameter == 3)
						return -0.062175831;
				}
				else if (PatientAge >= 93.5 && PatientAge < 93.75)
				{
					if (idparameter == 1)
						return -0.284762834;
					else if (idparameter == 2)
						return -0.392947675;
					else if (idparameter == 3)
						return -0.062391673;
				}
				else if (PatientAge >= 93.75 && PatientAge < 94)
				{
					if (idparameter == 1)
						return -0.286115419;
					else if (idparameter == 2)
						return -0.394831107;
					else if (idparameter == 3)
						return -0.062606937;
				}
				else if (PatientAge >= 94 && PatientAge < 94.25)
				{
					if (idparameter == 1)
						return -0.287464428;
					else if (idparameter == 2)
						return -0.396709555;
					else if (idparameter == 3)
						return -0.062821626;
				}
				else if (PatientAge >= 94.25 && PatientAge < 94.5)
				{
					if (idparameter == 1)
						return -0.288809876;
					else if (idparameter == 2)
						return -0.39858304;
					else if (idparameter == 3)
						return -0.063035744;
				}
				else if (PatientAge >= 94.5 && PatientAge < 94.75)
				{
					if (idparameter == 1)
						return -0.290151776;
					else if (idparameter == 2)
						return -0.400451581;
					else if (idparameter == 3)
						return -0.063249294;
				}
				else if (PatientAge >= 94.75 && PatientAge < 95)
				{
					// Band 367, the last for gender 0. Age 94.99 is served here, while 95 fails
					// this upper bound and falls through to return 0.
					if (idparameter == 1)
						return -0.291490141;
					else if (idparameter == 2)
						return -0.402315198;
					else if (idparameter == 3)
						return -0.063462279;
				}
			}
			else if (gender == 1)
				if (PatientAge >= 3 && PatientAge < 3.25)
				{
					// Gender 1 block, band 0; the else-if on gender 1 has no braces, so its body
					// is this whole age chain. Its starting values lie further below zero than
					// gender 0's: -0.1363555 against -0.056942565 for parameter 1.
					if (idparameter == 1)
						return -0.1363555;
					else if (idparameter == 2)
						return -0.209550778;
					else if (idparameter == 3)
						return -0.061331402;
				}
				else if (PatientAge >= 3.25 && PatientAge < 3.5)
				{
					if (idparameter == 1)
						return -0.130340375;
					else if (idparameter == 2)
						return -0.200666434;
					else if (idparameter == 3)
						return -0.0586948;
				}
				else if (PatientAge >= 3.5 && PatientAge < 3.75)
				{
					if (idparameter == 1)
						return -0.124785631;
					else if (idparameter == 2)
						return -0.19246748;
					else if (idparameter == 3)
						return -0.05629471;
				}
				else if (PatientAge >= 3.75 && PatientAge < 4)
				{
					if (idparameter == 1)
						return -0.119643489;
					else if (idparameter == 2)
						return -0.184888212;
					else if (idparameter == 3)
						return -0.054136353;
				}
				else if (PatientAge >= 4 && PatientAge < 4.25)
				{
					// Band 4. Parameter 1 has risen by 0.021459773 since band 0.
					if (idparameter == 1)
						return -0.114895727;
					else if (idparameter == 2)
						return -0.177913213;
					else if (idparameter == 3)
						return -0.052238231;
				}
				else if (PatientAge >= 4.25 && PatientAge < 4.5)
				{
					if (idparameter == 1)
						return -0.110526126;
					else if (idparameter == 2)
						return -0.171527454;
					else if (idparameter == 3)
						return -0.050617499;
				}
				else if (PatientAge >= 4.5 && PatientAge < 4.75)
				{
					if (idparameter == 1)
						return -0.106513199;
					else if (idparameter == 2)
						return -0.165697533;
					else if (idparameter == 3)
						return -0.049282672;
				}
				else if (PatientAge >= 4.75 && PatientAge < 5)
				{
					if (idparameter == 1)
						return -0.102829502;
					else if (idparameter == 2)
						return -0.160365599;
					else if (idparameter == 3)
						return -0.048219205;
				}
				else if (PatientAge >= 5 && PatientAge < 5.25)
				{
					// Band 8. Unlike gender 0, all three parameters rise from band 0 with no early
					// dip, and parameter 1 keeps rising until its peak at age 30.25.
					if (idparameter == 1)
						return -0.099449108;
					else if (idparameter == 2)
						return -0.155478634;
					else if (idparameter == 3)
						return -0.047377481;
				}
				else if (PatientAge >= 5.25 && PatientAge < 5.5)
				{
					if (idparameter == 1)
						return -0.096345693;
					else if (idparameter == 2)
						return -0.150984713;
					else if (idparameter == 3)
						return -0.046688189;
				}
				else if (PatientAge >= 5.5 && PatientAge < 5.75)
				{
					if (idparameter == 1)
						return -0.093472868;
					else if (idparameter == 2)
						return -0.146786643;
					else if (idparameter == 3)
						return -0.04607661;
				}
				else if (PatientAge >= 5.75 && PatientAge < 6)
				{
					if (idparameter == 1)
						return -0.0907817;
					else if (idparameter == 2)
						return -0.142781891;
					else if (idparameter == 3)
						return -0.045465508;
				}
				else if (PatientAge >= 6 && PatientAge < 6.25)
				{
					// Band 12. Parameter 2 is -0.138890127, 0.062260444 lower than gender 0's
					// -0.076629683.
					if (idparameter == 1)
						return -0.088232796;
					else if (idparameter == 2)
						return -0.138890127;
					else if (idparameter == 3)
						return -0.044784354;
				}
				else if (PatientAge >= 6.25 && PatientAge < 6.5)
				{
					if (idparameter == 1)
						return -0.085793991;
					else if (idparameter == 2)
						return -0.13504849;
					else if (idparameter == 3)
						return -0.043971271;
				}
				else if (PatientAge >= 6.5 && PatientAge < 6.75)
				{
					if (idparameter == 1)
						return -0.083434478;
					else if (idparameter == 2)
						return -0.131208076;
					else if (idparameter == 3)
						return -0.042985884;
				}
				else if (PatientAge >= 6.75 && PatientAge < 7)
				{
					if (idparameter == 1)
						return -0.081126101;
					else if (idparameter == 2)
						return -0.127330865;
					else if (idparameter == 3)
						return -0.041814784;
				}
				else if (PatientAge >= 7 && PatientAge < 7.25)
				{
					// Band 16. Parameter 3 is -0.040463834, a gain of 0.020867568 since band 0.
					if (idparameter == 1)
						return -0.078846087;
					else if (idparameter == 2)
						return -0.123387223;
					else if (idparameter == 3)
						return -0.040463834;
				}
				else if (PatientAge >= 7.25 && PatientAge < 7.5)
				{
					if (idparameter == 1)
						return -0.076576069;
					else if (idparameter == 2)
						return -0.119354182;
					else if (idparameter == 3)
						return -0.038949462;
				}
				else if (PatientAge >= 7.5 && PatientAge < 7.75)
				{
					if (idparameter == 1)
						return -0.074300659;
					else if (idparameter == 2)
						return -0.115213076;
					else if (idparameter == 3)
						return -0.037295078;
				}
				else if (PatientAge >= 7.75 && PatientAge < 8)
				{
					if (idparameter == 1)
						return -0.072000631;
					else if (idparameter == 2)
						return -0.110937746;
					else if (idparameter == 3)
						return -0.035524481;
				}
				else if (PatientAge >= 8 && PatientAge < 8.25)
				{
					if (idparameter == 1)
						return -0.069656094;
					else if (idparameter == 2)
						return -0.106500168;
					else if (idparameter == 3)
						return -0.03366171;
				}
				else if (PatientAge >= 8.25 && PatientAge < 8.5)
				{
					if (idparameter == 1)
						return -0.067250948;
					else if (idparameter == 2)
						return -0.101878325;
					else if (idparameter == 3)
						return -0.031724711;
				}
				else if (PatientAge >= 8.5 && PatientAge < 8.75)
				{
					if (idparameter == 1)
						return -0.064772293;
					else if (idparameter == 2)
						return -0.097055246;
					else if (idparameter == 3)
						return -0.029729011;
				}
				else if (PatientAge >= 8.75 && PatientAge < 9)
				{
					if (idparameter == 1)
						return -0.062209869;
					else if (idparameter == 2)
						return -0.092018086;
					else if (idparameter == 3)
						return -0.027687148;
				}
				else if (PatientAge >= 9 && PatientAge < 9.25)
				{
					// Band 24. Parameter 2 gains 0.005259586 from band 23.
					if (idparameter == 1)
						return -0.059555991;
					else if (idparameter == 2)
						return -0.0867585;
					else if (idparameter == 3)
						return -0.025586344;
				}
				else if (PatientAge >= 9.25 && PatientAge < 9.5)
				{
					if (idparameter == 1)
						return -0.056809052;
					else if (idparameter == 2)
						return -0.081283162;
					else if (idparameter == 3)
						return -0.023406558;
				}
				else if (PatientAge >= 9.5 && PatientAge < 9.75)
				{
					if (idparameter == 1)
						return -0.053970895;
					else if (idparameter == 2)
						return -0.075606601;
					else if (idparameter == 3)
						return -0.02113614;
				}
				else if (PatientAge >= 9.75 && PatientAge < 10)
				{
					if (idparameter == 1)
						return -0.051043609;
					else if (idparameter == 2)
						return -0.06974235;
					else if (idparameter == 3)
						return -0.018767629;
				}
				else if (PatientAge >= 10 && PatientAge < 10.25)
				{
					// Band 28. Age 10 with idparameter 2 returns -0.063702899, which is
					// 0.008834906 above gender 0's -0.072537805.
					if (idparameter == 1)
						return -0.048029429;
					else if (idparameter == 2)
						return -0.063702899;
					else if (idparameter == 3)
						return -0.01629574;
				}
				else if (PatientAge >= 10.25 && PatientAge < 10.5)
				{
					if (idparameter == 1)
						return -0.044930688;
					else if (idparameter == 2)
						return -0.057499801;
					else if (idparameter == 3)
						return -0.013722736;
				}
				else if (PatientAge >= 10.5 && PatientAge < 10.75)
				{
					if (idparameter == 1)
						return -0.041749781;
					else if (idparameter == 2)
						return -0.05114375;
					else if (idparameter == 3)
						return -0.011059755;
				}
				else if (PatientAge >= 10.75 && PatientAge < 11)
				{
					if (idparameter == 1)
						return -0.038489347;
					else if (idparameter == 2)
						return -0.044645293;
					else if (idparameter == 3)
						return -0.008322245;
				}
				else if (PatientAge >= 11 && PatientAge < 11.25)
				{
					if (idparameter == 1)
						return -0.035157502;
					else if (idparameter == 2)
						return -0.038030844;
					else if (idparameter == 3)
						return -0.005527463;
				}
				else if (PatientAge >= 11.25 && PatientAge < 11.5)
				{
					if (idparameter == 1)
						return -0.031767429;
					else if (idparameter == 2)
						return -0.031341549;
					else if (idparameter == 3)
						return -0.002695117;
				}
				else if (PatientAge >= 11.5 && PatientAge < 11.75)
				{
					// Band 34: parameter 3 turns positive (0.000152507), three bands earlier than
					// in the gender 0 block.
					if (idparameter == 1)
						return -0.028331151;
					else if (idparameter == 2)
						return -0.024614507;
					else if (idparameter == 3)
						return 0.000152507;
				}
				else if (PatientAge >= 11.75 && PatientAge < 12)
				{
					if (idparameter == 1)
						return -0.024859376;
					else if (idparameter == 2)
						return -0.017882376;
					else if (idparameter == 3)
						return 0.002993425;
				}
				else if (PatientAge >= 12 && PatientAge < 12.25)
				{
					if (idparameter == 1)
						return -0.021361643;
					else if (idparameter == 2)
						return -0.011173899;
					else if (idparameter == 3)
						return 0.00580655;
				}
				else if (PatientAge >= 12.25 && PatientAge < 12.5)
				{
					if (idparameter == 1)
						return -0.017846457;
					else if (idparameter == 2)
						return -0.004514363;
					else if (idparameter == 3)
						return 0.008571826;
				}
				else if (PatientAge >= 12.5 && PatientAge < 12.75)
				{
					// Band 38: parameter 2 turns positive (0.002074002), four bands ahead of
					// gender 0.
					if (idparameter == 1)
						return -0.014321405;
					else if (idparameter == 2)
						return 0.002074002;
					else if (idparameter == 3)
						return 0.01126992;
				}
				else if (PatientAge >= 12.75 && PatientAge < 13)
				{
					if (idparameter == 1)
						return -0.010793251;
					else if (idparameter == 2)
						return 0.008571669;
					else if (idparameter == 3)
						return 0.013883133;
				}
				else if (PatientAge >= 13 && PatientAge < 13.25)
				{
					if (idparameter == 1)
						return -0.007268505;
					else if (idparameter == 2)
						return 0.014961115;
					else if (idparameter == 3)
						return 0.016396842;
				}
				else if (PatientAge >= 13.25 && PatientAge < 13.5)
				{
					if (idparameter == 1)
						return -0.003756437;
					else if (idparameter == 2)
						return 0.021224088;
					else if (idparameter == 3)
						return 0.018799062;
				}
				else if (PatientAge >= 13.5 && PatientAge < 13.75)
				{
					// Band 42 is the last where parameter 1 is negative, -0.000266838.
					if (idparameter == 1)
						return -0.000266838;
					else if (idparameter == 2)
						return 0.027343303;
					else if (idparameter == 3)
						return 0.021079955;
				}
				else if (PatientAge >= 13.75 && PatientAge < 14)
				{
					// Band 43: parameter 1 becomes positive, so bands 43 to 154 have all three
					// gender 1 parameters above zero.
					if (idparameter == 1)
						return 0.003191571;
					else if (idparameter == 2)
						return 0.033303622;
					else if (idparameter == 3)
						return 0.023232615;
				}
				else if (PatientAge >= 14 && PatientAge < 14.25)
				{
					if (idparameter == 1)
						return 0.00661104;
					else if (idparameter == 2)
						return 0.039091821;
					else if (idparameter == 3)
						return 0.025252761;
				}
				else if (PatientAge >= 14.25 && PatientAge < 14.5)
				{
					if (idparameter == 1)
						return 0.009984681;
					else if (idparameter == 2)
						return 0.044696388;
					else if (idparameter == 3)
						return 0.027138565;
				}
				else if (PatientAge >= 14.5 && PatientAge < 14.75)
				{
					if (idparameter == 1)
						return 0.013306389;
					else if (idparameter == 2)
						return 0.050107341;
					else if (idparameter == 3)
						return 0.028889452;
				}
				else if (PatientAge >= 14.75 && PatientAge < 15)
				{
					if (idparameter == 1)
						return 0.016570757;
					else if (idparameter == 2)
						return 0.055316062;
					else if (idparameter == 3)
						return 0.030506261;
				}
				else if (PatientAge >= 15 && PatientAge < 15.25)
				{
					if (idparameter == 1)
						return 0.019773006;
					else if (idparameter == 2)
						return 0.060315153;
					else if (idparameter == 3)
						return 0.031991009;
				}
				else if (PatientAge >= 15.25 && PatientAge < 15.5)
				{
					if (idparameter == 1)
						return 0.022908924;
					else if (idparameter == 2)
						return 0.065098312;
					else if (idparameter == 3)
						return 0.033346812;
				}
				else if (PatientAge >= 15.5 && PatientAge < 15.75)
				{
					if (idparameter == 1)
						return 0.025974817;
					else if (idparameter == 2)
						return 0.069660283;
					else if (idparameter == 3)
						return 0.034577516;
				}
				else if (PatientAge >= 15.75 && PatientAge < 16)
				{
					if (idparameter == 1)
						return 0.02896791;
					else if (idparameter == 2)
						return 0.074000208;
					else if (idparameter == 3)
						return 0.035687564;
				}
				else if (PatientAge >= 16 && PatientAge < 16.25)
				{
					// Band 52. Parameter 3 here, 0.036681939, is 0.002027773 above gender 0's.
					if (idparameter == 1)
						return 0.031886451;
					else if (idparameter == 2)
						return 0.078122708;
					else if (idparameter == 3)
						return 0.036681939;
				}
				else if (PatientAge >= 16.25 && PatientAge < 16.5)
				{
					if (idparameter == 1)
						return 0.034729011;
					else if (idparameter == 2)
						return 0.082032722;
					else if (idparameter == 3)
						return 0.037566018;
				}
				else if (PatientAge >= 16.5 && PatientAge < 16.75)
				{
					if (idparameter == 1)
						return 0.037494406;
					else if (idparameter == 2)
						return 0.085735078;
					else if (idparameter == 3)
						return 0.038345273;
				}
				else if (PatientAge >= 16.75 && PatientAge < 17)
				{
					if (idparameter == 1)
						return 0.040181666;
					else if (idparameter == 2)
						return 0.089234496;
					else if (idparameter == 3)
						return 0.039025155;
				}
				else if (PatientAge >= 17 && PatientAge < 17.25)
				{
					if (idparameter == 1)
						return 0.042790016;
					else if (idparameter == 2)
						return 0.092535584;
					else if (idparameter == 3)
						return 0.039611046;
				}
				else if (PatientAge >= 17.25 && PatientAge < 17.5)
				{
					if (idparameter == 1)
						return 0.045318858;
					else if (idparameter == 2)
						return 0.09564284;
					else if (idparameter == 3)
						return 0.040108339;
				}
				else if (PatientAge >= 17.5 && PatientAge < 17.75)
				{
					// Band 58. Parameter 1 is 0.047767752, 0.008795116 below gender 0 in this
					// band.
					if (idparameter == 1)
						return 0.047767752;
					else if (idparameter == 2)
						return 0.098560654;
					else if (idparameter == 3)
						return 0.040522416;
				}
				else if (PatientAge >= 17.75 && PatientAge < 18)
				{
					if (idparameter == 1)
						return 0.0501364;
					else if (idparameter == 2)
						return 0.101293308;
					else if (idparameter == 3)
						return 0.040858451;
				}
				else if (PatientAge >= 18 && PatientAge < 18.25)
				{
					if (idparameter == 1)
						return 0.05242463;
					else if (idparameter == 2)
						return 0.103844979;
					else if (idparameter == 3)
						return 0.041121214;
				}
				else if (PatientAge >= 18.25 && PatientAge < 18.5)
				{
					if (idparameter == 1)
						return 0.054632386;
					else if (idparameter == 2)
						return 0.106219737;
					else if (idparameter == 3)
						return 0.041315187;
				}
				else if (PatientAge >= 18.5 && PatientAge < 18.75)
				{
					if (idparameter == 1)
						return 0.056759717;
					else if (idparameter == 2)
						return 0.108421553;
					else if (idparameter == 3)
						return 0.041444392;
				}
				else if (PatientAge >= 18.75 && PatientAge < 19)
				{
					if (idparameter == 1)
						return 0.058806964;
					else if (idparameter == 2)
						return 0.11045482;
					else if (idparameter == 3)
						return 0.041512563;
				}
				else if (PatientAge >= 19 && PatientAge < 19.25)
				{
					// Band 64 is the peak of parameter 3 for gender 1, 0.041523375, two bands
					// before gender 0's peak and 0.001589993 lower.
					if (idparameter == 1)
						return 0.060776064;
					else if (idparameter == 2)
						return 0.112327738;
					else if (idparameter == 3)
						return 0.041523375;
				}
				else if (PatientAge >= 19.25 && PatientAge < 19.5)
				{
					if (idparameter == 1)
						return 0.062669582;
					else if (idparameter == 2)
						return 0.114049843;
					else if (idparameter == 3)
						return 0.041480594;
				}
				else if (PatientAge >= 19.5 && PatientAge < 19.75)
				{
					if (idparameter == 1)
						return 0.064489976;
					else if (idparameter == 2)
						return 0.115630128;
					else if (idparameter == 3)
						return 0.041388018;
				}
				else if (PatientAge >= 19.75 && PatientAge < 20)
				{
					if (idparameter == 1)
						return 0.066239598;
					else if (idparameter == 2)
						return 0.11707707;
					else if (idparameter == 3)
						return 0.041249279;
				}
				else if (PatientAge >= 20 && PatientAge < 20.25)
				{
					// Band 68. From age 16 parameter 2 rose by 0.040275954 to 0.118398662.
					if (idparameter == 1)
						return 0.067920702;
					else if (idparameter == 2)
						return 0.118398662;
					else if (idparameter == 3)
						return 0.041067832;
				}
				else if (PatientAge >= 20.25 && PatientAge < 20.5)
				{
					if (idparameter == 1)
						return 0.069535447;
					else if (idparameter == 2)
						return 0.119602445;
					else if (idparameter == 3)
						return 0.040846973;
				}
				else if (PatientAge >= 20.5 && PatientAge < 20.75)
				{
					if (idparameter == 1)
						return 0.071085903;
					else if (idparameter == 2)
						return 0.120695538;
					else if (idparameter == 3)
						return 0.040589982;
				}
				else if (PatientAge >= 20.75 && PatientAge < 21)
				{
					if (idparameter == 1)
						return 0.072574055;
					else if (idparameter == 2)
						return 0.121684663;
					else if (idparameter == 3)
						return 0.04029999;
				}
				else if (PatientAge >= 21 && PatientAge < 21.25)
				{
					if (idparameter == 1)
						return 0.074001808;
					else if (idparameter == 2)
						return 0.122576169;
					else if (idparameter == 3)
						return 0.039979943;
				}
				else if (PatientAge >= 21.25 && PatientAge < 21.5)
				{
					if (idparameter == 1)
						return 0.075370992;
					else if (idparameter == 2)
						return 0.123376059;
					else if (idparameter == 3)
						return 0.039632607;
				}
				else if (PatientAge >= 21.5 && PatientAge < 21.75)
				{
					if (idparameter == 1)
						return 0.076683362;
					else if (idparameter == 2)
						return 0.124090005;
					else if (idparameter == 3)
						return 0.039260496;
				}
				else if (PatientAge >= 21.75 && PatientAge < 22)
				{
					if (idparameter == 1)
						return 0.077940607;
					else if (idparameter == 2)
						return 0.124723373;
					else if (idparameter == 3)
						return 0.038866043;
				}
				else if (PatientAge >= 22 && PatientAge < 22.25)
				{
					if (idparameter == 1)
						return 0.07914435;
					else if (idparameter == 2)
						return 0.125281242;
					else if (idparameter == 3)
						return 0.038451661;
				}
				else if (PatientAge >= 22.25 && PatientAge < 22.5)
				{
					if (idparameter == 1)
						return 0.080296151;
					else if (idparameter == 2)
						return 0.125768417;
					else if (idparameter == 3)
						return 0.038019647;
				}
				else if (PatientAge >= 22.5 && PatientAge < 22.75)
				{
					// Band 78. Parameter 1 is still rising here, by 0.001101364 over band 77.
					if (idparameter == 1)
						return 0.081397515;
					else if (idparameter == 2)
						return 0.12618943;
					else if (idparameter == 3)
						return 0.03757198;
				}
				else if (PatientAge >= 22.75 && PatientAge < 23)
				{
					if (idparameter == 1)
						return 0.082449915;
					else if (idparameter == 2)
						return 0.126548393;
					else if (idparameter == 3)
						return 0.037110507;
				}
				else if (PatientAge >= 23 && PatientAge < 23.25)
				{
					if (idparameter == 1)
						return 0.083454792;
					else if (idparameter == 2)
						return 0.126849083;
					else if (idparameter == 3)
						return 0.036636994;
				}
				else if (PatientAge >= 23.25 && PatientAge < 23.5)
				{
					if (idparameter == 1)
						return 0.084413528;
					else if (idparameter == 2)
						return 0.127095082;
					else if (idparameter == 3)
						return 0.036153054;
				}
				else if (PatientAge >= 23.5 && PatientAge < 23.75)
				{
					if (idparameter == 1)
						return 0.085327456;
					else if (idparameter == 2)
						return 0.12728979;
					else if (idparameter == 3)
						return 0.035659967;
				}
				else if (PatientAge >= 23.75 && PatientAge < 24)
				{
					if (idparameter == 1)
						return 0.08619786;
					else if (idparameter == 2)
						return 0.127436434;
					else if (idparameter == 3)
						return 0.035158884;
				}
				else if (PatientAge >= 24 && PatientAge < 24.25)
				{
					if (idparameter == 1)
						return 0.087025974;
					else if (idparameter == 2)
						return 0.127538078;
					else if (idparameter == 3)
						return 0.034650922;
				}
				else if (PatientAge >= 24.25 && PatientAge < 24.5)
				{
					if (idparameter == 1)
						return 0.087812991;
					else if (idparameter == 2)
						return 0.127597631;
					else if (idparameter == 3)
						return 0.034137106;
				}
				else if (PatientAge >= 24.5 && PatientAge < 24.75)
				{
					// Band 86 holds the gender 1 maximum of parameter 2, 0.12761786, which is
					// 0.0260784 below the gender 0 peak.
					if (idparameter == 1)
						return 0.08856006;
					else if (idparameter == 2)
						return 0.12761786;
					else if (idparameter == 3)
						return 0.033618194;
				}
				else if (PatientAge >= 24.75 && PatientAge < 25)
				{
					if (idparameter == 1)
						return 0.089268287;
					else if (idparameter == 2)
						return 0.12760139;
					else if (idparameter == 3)
						return 0.033094916;
				}
				else if (PatientAge >= 25 && PatientAge < 25.25)
				{
					// Band 88. Age 25 with idparameter 1 returns 0.089938741, 0.01475356 below
					// gender 0.
					if (idparameter == 1)
						return 0.089938741;
					else if (idparameter == 2)
						return 0.12755072;
					else if (idparameter == 3)
						return 0.032567993;
				}
				else if (PatientAge >= 25.25 && PatientAge < 25.5)
				{
					if (idparameter == 1)
						return 0.090572454;
					else if (idparameter == 2)
						return 0.127468223;
					else if (idparameter == 3)
						return 0.032038124;
				}
				else if (PatientAge >= 25.5 && PatientAge < 25.75)
				{
					if (idparameter == 1)
						return 0.09117042;
					else if (idparameter == 2)
						return 0.127356157;
					else if (idparameter == 3)
						return 0.03150591;
				}
				else if (PatientAge >= 25.75 && PatientAge < 26)
				{
					if (idparameter == 1)
						return 0.091733602;
					else if (idparameter == 2)
						return 0.127216669;
					else if (idparameter == 3)
						return 0.03097194;
				}
				else if (PatientAge >= 26 && PatientAge < 26.25)
				{
					if (idparameter == 1)
						return 0.092262928;
					else if (idparameter == 2)
						return 0.127051801;
					else if (idparameter == 3)
						return 0.030436775;
				}
				else if (PatientAge >= 26.25 && PatientAge < 26.5)
				{
					if (idparameter == 1)
						return 0.092759294;
					else if (idparameter == 2)
						return 0.126863497;
					else if (idparameter == 3)
						return 0.029900922;
				}
				else if (PatientAge >= 26.5 && PatientAge < 26.75)
				{
					if (idparameter == 1)
						return 0.093223569;
					else if (idparameter == 2)
						return 0.126653605;
					else if (idparameter == 3)
						return 0.029364778;
				}
				else if (PatientAge >= 26.75 && PatientAge < 27)
				{
					if (idparameter == 1)
						return 0.093656591;
					else if (idparameter == 2)
						return 0.126423886;
					else if (idparameter == 3)
						return 0.028828721;
				}
				else if (PatientAge >= 27 && PatientAge < 27.25)
				{
					if (idparameter == 1)
						return 0.094059159;
					else if (idparameter == 2)
						return 0.126175989;
					else if (idparameter == 3)
						return 0.028293127;
				}
				else if (PatientAge >= 27.25 && PatientAge < 27.5)
				{
					if (idparameter == 1)
						return 0.094431748;
					else if (idparameter == 2)
						return 0.125910729;
					else if (idparameter == 3)
						return 0.02775831;
				}
				else if (PatientAge >= 27.5 && PatientAge < 27.75)
				{
					// Band 98. Parameter 1 rises only 0.00034274 over band 97 as it nears its
					// peak.
					if (idparameter == 1)
						return 0.094774488;
					else if (idparameter == 2)
						return 0.125628046;
					else if (idparameter == 3)
						return 0.027224383;
				}
				else if (PatientAge >= 27.75 && PatientAge < 28)
				{
					if (idparameter == 1)
						return 0.095087501;
					else if (idparameter == 2)
						return 0.125327849;
					else if (idparameter == 3)
						return 0.026691425;
				}
				else if (PatientAge >= 28 && PatientAge < 28.25)
				{
					if (idparameter == 1)
						return 0.095370919;
					else if (idparameter == 2)
						return 0.125010063;
					else if (idparameter == 3)
						return 0.026159498;
				}
				else if (PatientAge >= 28.25 && PatientAge < 28.5)
				{
					if (idparameter == 1)
						return 0.095624883;
					else if (idparameter == 2)
						return 0.124674625;
					else if (idparameter == 3)
						return 0.025628669;
				}
				else if (PatientAge >= 28.5 && PatientAge < 28.75)
				{
					if (idparameter == 1)
						return 0.095849543;
					else if (idparameter == 2)
						return 0.124321487;
					else if (idparameter == 3)
						return 0.025098954;
				}
				else if (PatientAge >= 28.75 && PatientAge < 29)
				{
					if (idparameter == 1)
						return 0.096045056;
					else if (idparameter == 2)
						return 0.123950611;
					else if (idparameter == 3)
						return 0.024570364;
				}
				else if (PatientAge >= 29 && PatientAge < 29.25)
				{
					if (idparameter == 1)
						return 0.096211588;
					else if (idparameter == 2)
						return 0.123561972;
					else if (idparameter == 3)
						return 0.024042924;
				}
				else if (PatientAge >= 29.25 && PatientAge < 29.5)
				{
					if (idparameter == 1)
						return 0.096349308;
					else if (idparameter == 2)
						return 0.123155555;
					else if (idparameter == 3)
						return 0.023516679;
				}
				else if (PatientAge >= 29.5 && PatientAge < 29.75)
				{
					if (idparameter == 1)
						return 0.096458395;
					else if (idparameter == 2)
						return 0.122731356;
					else if (idparameter == 3)
						return 0.022991634;
				}
				else if (PatientAge >= 29.75 && PatientAge < 30)
				{
					if (idparameter == 1)
						return 0.09653903;
					else if (idparameter == 2)
						return 0.12228938;
					else if (idparameter == 3)
						return 0.022467786;
				}
				else if (PatientAge >= 30 && PatientAge < 30.25)
				{
					if (idparameter == 1)
						return 0.0965914;
					else if (idparameter == 2)
						return 0.121829639;
					else if (idparameter == 3)
						return 0.021945143;
				}
				else if (PatientAge >= 30.25 && PatientAge < 30.5)
				{
					// Band 109 is the gender 1 peak of parameter 1, 0.096615698; the bands on
					// either side differ from it by less than 0.00003.
					if (idparameter == 1)
						return 0.096615698;
					else if (idparameter == 2)
						return 0.121352156;
					else if (idparameter == 3)
						return 0.021423732;
				}
				else if (PatientAge >= 30.5 && PatientAge < 30.75)
				{
					if (idparameter == 1)
						return 0.096612118;
					else if (idparameter == 2)
						return 0.120856959;
					else if (idparameter == 3)
						return 0.020903543;
				}
				else if (PatientAge >= 30.75 && PatientAge < 31)
				{
					if (idparameter == 1)
						return 0.096580859;
					else if (idparameter == 2)
						return 0.120344086;
					else if (idparameter == 3)
						return 0.020384574;
				}
				else if (PatientAge >= 31 && PatientAge < 31.25)
				{
					if (idparameter == 1)
						return 0.096522124;
					else if (idparameter == 2)
						return 0.119813578;
					else if (idparameter == 3)
						return 0.019866836;
				}
				else if (PatientAge >= 31.25 && PatientAge < 31.5)
				{
					if (idparameter == 1)
						return 0.096436118;
					else if (idparameter == 2)
						return 0.119265485;
					else if (idparameter == 3)
						return 0.019350344;
				}
				else if (PatientAge >= 31.5 && PatientAge < 31.75)
				{
					if (idparameter == 1)
						return 0.096323047;
					else if (idparameter == 2)
						return 0.118699862;
					else if (idparameter == 3)
						return 0.018835079;
				}
				else if (PatientAge >= 31.75 && PatientAge < 32)
				{
					if (idparameter == 1)
						return 0.096183123;
					else if (idparameter == 2)
						return 0.118116769;
					else if (idparameter == 3)
						return 0.01832102;
				}
				else if (PatientAge >= 32 && PatientAge < 32.25)
				{
					if (idparameter == 1)
						return 0.096016555;
					else if (idparameter == 2)
						return 0.117516272;
					else if (idparameter == 3)
						return 0.017808159;
				}
				else if (PatientAge >= 32.25 && PatientAge < 32.5)
				{
					if (idparameter == 1)
						return 0.095823558;
					else if (idparameter == 2)
						return 0.11689844;
					else if (idparameter == 3)
						return 0.017296508;
				}
				else if (PatientAge >= 32.5 && PatientAge < 32.75)
				{
					// Band 118. Parameter 3 is 0.016786103, 0.000605097 below gender 0 in this
					// band.
					if (idparameter == 1)
						return 0.09560434;
					else if (idparameter == 2)
						return 0.116263337;
					else if (idparameter == 3)
						return 0.016786103;
				}
				else if (PatientAge >= 32.75 && PatientAge < 33)
				{
					if (idparameter == 1)
						return 0.095358993;
					else if (idparameter == 2)
						return 0.115610789;
					else if (idparameter == 3)
						return 0.016276995;
				}
				else if (PatientAge >= 33 && PatientAge < 33.25)
				{
					if (idparameter == 1)
						return 0.095087507;
					else if (idparameter == 2)
						return 0.114940426;
					else if (idparameter == 3)
						return 0.015769248;
				}
				else if (PatientAge >= 33.25 && PatientAge < 33.5)
				{
					if (idparameter == 1)
						return 0.094789882;
					else if (idparameter == 2)
						return 0.11425189;
					else if (idparameter == 3)
						return 0.015262907;
				}
				else if (PatientAge >= 33.5 && PatientAge < 33.75)
				{
					if (idparameter == 1)
						return 0.094466124;
					else if (idparameter == 2)
						return 0.113544848;
					else if (idparameter == 3)
						return 0.014757941;
				}
				else if (PatientAge >= 33.75 && PatientAge < 34)
				{
					if (idparameter == 1)
						return 0.094116253;
					else if (idparameter == 2)
						return 0.112818987;
					else if (idparameter == 3)
						return 0.01425432;
				}
				else if (PatientAge >= 34 && PatientAge < 34.25)
				{
					if (idparameter == 1)
						return 0.093740296;
					else if (idparameter == 2)
						return 0.112074018;
					else if (idparameter == 3)
						return 0.01375205;
				}
				else if (PatientAge >= 34.25 && PatientAge < 34.5)
				{
					if (idparameter == 1)
						return 0.09333829;
					else if (idparameter == 2)
						return 0.111309671;
					else if (idparameter == 3)
						return 0.013251166;
				}
				else if (PatientAge >= 34.5 && PatientAge < 34.75)
				{
					if (idparameter == 1)
						return 0.092910278;
					else if (idparameter == 2)
						return 0.110525694;
					else if (idparameter == 3)
						return 0.012751779;
				}
				else if (PatientAge >= 34.75 && PatientAge < 35)
				{
					if (idparameter == 1)
						return 0.092456314;
					else if (idparameter == 2)
						return 0.109721855;
					else if (idparameter == 3)
						return 0.012254028;
				}
				else if (PatientAge >= 35 && PatientAge < 35.25)
				{
					// Band 128. Parameter 1 is 0.091976457 here, above gender 0's 0.076969355,
					// whereas at age 28 gender 0 was the higher.
					if (idparameter == 1)
						return 0.091976457;
					else if (idparameter == 2)
						return 0.108897938;
					else if (idparameter == 3)
						return 0.01175805;
				}
				else if (PatientAge >= 35.25 && PatientAge < 35.5)
				{
					if (idparameter == 1)
						return 0.091470772;
					else if (idparameter == 2)
						return 0.108053744;
					else if (idparameter == 3)
						return 0.01126399;
				}
				else if (PatientAge >= 35.5 && PatientAge < 35.75)
				{
					if (idparameter == 1)
						return 0.090939334;
					else if (idparameter == 2)
						return 0.10718909;
					else if (idparameter == 3)
						return 0.010772024;
				}
				else if (PatientAge >= 35.75 && PatientAge < 36)
				{
					if (idparameter == 1)
						return 0.09038222;
					else if (idparameter == 2)
						return 0.106303807;
					else if (idparameter == 3)
						return 0.010282322;
				}
				else if (PatientAge >= 36 && PatientAge < 36.25)
				{
					if (idparameter == 1)
						return 0.089799516;
					else if (idparameter == 2)
						return 0.105397742;
					else if (idparameter == 3)
						return 0.009795055;
				}
				else if (PatientAge >= 36.25 && PatientAge < 36.5)
				{
					if (idparameter == 1)
						return 0.089191311;
					else if (idparameter == 2)
						return 0.104470754;
					else if (idparameter == 3)
						return 0.009310404;
				}
				else if (PatientAge >= 36.5 && PatientAge < 36.75)
				{
					if (idparameter == 1)
						return 0.0885577;
					else if (idparameter == 2)
						return 0.103522716;
					else if (idparameter == 3)
						return 0.008828527;
				}
				else if (PatientAge >= 36.75 && PatientAge < 37)
				{
					if (idparameter == 1)
						return 0.087898782;
					else if (idparameter == 2)
						return 0.102553512;
					else if (idparameter == 3)
						return 0.008349571;
				}
				else if (PatientAge >= 37 && PatientAge < 37.25)
				{
					if (idparameter == 1)
						return 0.087214661;
					else if (idparameter == 2)
						return 0.10156304;
					else if (idparameter == 3)
						return 0.007873685;
				}
				else if (PatientAge >= 37.25 && PatientAge < 37.5)
				{
					if (idparameter == 1)
						return 0.086505445;
					else if (idparameter == 2)
						return 0.100551206;
					else if (idparameter == 3)
						return 0.007401022;
				}
				else if (PatientAge >= 37.5 && PatientAge < 37.75)
				{
					// Band 138. Parameter 2 is 0.09951793, 0.019240691 above gender 0's
					// 0.080277239.
					if (idparameter == 1)
						return 0.085771246;
					else if (idparameter == 2)
						return 0.09951793;
					else if (idparameter == 3)
						return 0.006931769;
				}
				else if (PatientAge >= 37.75 && PatientAge < 38)
				{
					if (idparameter == 1)
						return 0.085012178;
					else if (idparameter == 2)
						return 0.09846314;
					else if (idparameter == 3)
						return 0.006466103;
				}
				else if (PatientAge >= 38 && PatientAge < 38.25)
				{
					if (idparameter == 1)
						return 0.084228359;
					else if (idparameter == 2)
						return 0.097386774;
					else if (idparameter == 3)
						return 0.006004177;
				}
				else if (PatientAge >= 38.25 && PatientAge < 38.5)
				{
					if (idparameter == 1)
						return 0.083419913;
					else if (idparameter == 2)
						return 0.096288781;
					else if (idparameter == 3)
						return 0.005546138;
				}
				else if (PatientAge >= 38.5 && PatientAge < 38.75)
				{
					if (idparameter == 1)
						return 0.082586962;
					else if (idparameter == 2)
						return 0.095169115;
					else if (idparameter == 3)
						return 0.005092181;
				}
				else if (PatientAge >= 38.75 && PatientAge < 39)
				{
					if (idparameter == 1)
						return 0.081729634;
					else if (idparameter == 2)
						return 0.094027742;
					else if (idparameter == 3)
						return 0.004642508;
				}
				else if (PatientAge >= 39 && PatientAge < 39.25)
				{
					if (idparameter == 1)
						return 0.080848058;
					else if (idparameter == 2)
						return 0.092864634;
					else if (idparameter == 3)
						return 0.004197303;
				}
				else if (PatientAge >= 39.25 && PatientAge < 39.5)
				{
					if (idparameter == 1)
						return 0.079942413;
					else if (idparameter == 2)
						return 0.091679801;
					else if (idparameter == 3)
						return 0.003756737;
				}
				else if (PatientAge >= 39.5 && PatientAge < 39.75)
				{
					if (idparameter == 1)
						return 0.079013007;
					else if (idparameter == 2)
						return 0.090473337;
					else if (idparameter == 3)
						return 0.003320988;
				}
				else if (PatientAge >= 39.75 && PatientAge < 40)
				{
					if (idparameter == 1)
						return 0.078060162;
					else if (idparameter == 2)
						return 0.08924535;
					else if (idparameter == 3)
						return 0.002890241;
				}
				else if (PatientAge >= 40 && PatientAge < 40.25)
				{
					// Band 148. Parameter 3 is 0.002464665 here, 0.001126786 below gender 0 in the
					// same band.
					if (idparameter == 1)
						return 0.077084193;
					else if (idparameter == 2)
						return 0.087995951;
					else if (idparameter == 3)
						return 0.002464665;
				}
				else if (PatientAge >= 40.25 && PatientAge < 40.5)
				{
					if (idparameter == 1)
						return 0.076085413;
					else if (idparameter == 2)
						return 0.086725254;
					else if (idparameter == 3)
						return 0.002044417;
				}
				else if (PatientAge >= 40.5 && PatientAge < 40.75)
				{
					if (idparameter == 1)
						return 0.075064129;
					else if (idparameter == 2)
						return 0.085433373;
					else if (idparameter == 3)
						return 0.001629632;
				}
				else if (PatientAge >= 40.75 && PatientAge < 41)
				{
					if (idparameter == 1)
						return 0.074020641;
					else if (idparameter == 2)
						return 0.084120424;
					else if (idparameter == 3)
						return 0.001220432;
				}
				else if (PatientAge >= 41 && PatientAge < 41.25)
				{
					if (idparameter == 1)
						return 0.072955247;
					else if (idparameter == 2)
						return 0.082786527;
					else if (idparameter == 3)
						return 0.000816928;
				}
				else if (PatientAge >= 41.25 && PatientAge < 41.5)
				{
					if (idparameter == 1)
						return 0.071868237;
					else if (idparameter == 2)
						return 0.0814318;
					else if (idparameter == 3)
						return 0.00041921;
				}
				else if (PatientAge >= 41.5 && PatientAge < 41.75)
				{
					// Band 154, the last with parameter 3 positive, 2.73E-05.
					if (idparameter == 1)
						return 0.0707599;
					else if (idparameter == 2)
						return 0.080056364;
					else if (idparameter == 3)
						return 2.73E-05;
				}
				else if (PatientAge >= 41.75 && PatientAge < 42)
				{
					// Band 155: parameter 3 becomes negative (-0.000358627), two bands before it
					// does for gender 0.
					if (idparameter == 1)
						return 0.069630518;
					else if (idparameter == 2)
						return 0.078660343;
					else if (idparameter == 3)
						return -0.000358627;
				}
				else if (PatientAge >= 42 && PatientAge < 42.25)
				{
					if (idparameter == 1)
						return 0.068480368;
					else if (idparameter == 2)
						return 0.077243858;
					else if (idparameter == 3)
						return -0.000738675;
				}
				else if (PatientAge >= 42.25 && PatientAge < 42.5)
				{
					if (idparameter == 1)
						return 0.067309723;
					else if (idparameter == 2)
						return 0.075807035;
					else if (idparameter == 3)
						return -0.001112787;
				}
				else if (PatientAge >= 42.5 && PatientAge < 42.75)
				{
					if (idparameter == 1)
						return 0.066118854;
					else if (idparameter == 2)
						return 0.074349998;
					else if (idparameter == 3)
						return -0.001480951;
				}
				else if (PatientAge >= 42.75 && PatientAge < 43)
				{
					if (idparameter == 1)
						return 0.064908025;
					else if (idparameter == 2)
						return 0.072872874;
					else if (idparameter == 3)
						return -0.001843151;
				}
				else if (PatientAge >= 43 && PatientAge < 43.25)
				{
					if (idparameter == 1)
						return 0.063677496;
					else if (idparameter == 2)
						return 0.071375788;
					else if (idparameter == 3)
						return -0.002199378;
				}
				else if (PatientAge >= 43.25 && PatientAge < 43.5)
				{
					if (idparameter == 1)
						return 0.062427524;
					else if (idparameter == 2)
						return 0.069858869;
					else if (idparameter == 3)
						return -0.002549641;
				}
				else if (PatientAge >= 43.5 && PatientAge < 43.75)
				{
					if (idparameter == 1)
						return 0.061158361;
					else if (idparameter == 2)
						return 0.068322244;
					else if (idparameter == 3)
						return -0.002893988;
				}
				else if (PatientAge >= 43.75 && PatientAge < 44)
				{
					if (idparameter == 1)
						return 0.059870257;
					else if (idparameter == 2)
						return 0.066766041;
					else if (idparameter == 3)
						return -0.003232475;
				}
				else if (PatientAge >= 44 && PatientAge < 44.25)
				{
					if (idparameter == 1)
						return 0.058563454;
					else if (idparameter == 2)
						return 0.065190389;
					else if (idparameter == 3)
						return -0.00356516;
				}
				else if (PatientAge >= 44.25 && PatientAge < 44.5)
				{
					if (idparameter == 1)
						return 0.057238196;
					else if (idparameter == 2)
						return 0.063595417;
					else if (idparameter == 3)
						return -0.0038921;
				}
				else if (PatientAge >= 44.5 && PatientAge < 44.75)
				{
					if (idparameter == 1)
						return 0.055894717;
					else if (idparameter == 2)
						return 0.061981254;
					else if (idparameter == 3)
						return -0.004213344;
				}
				else if (PatientAge >= 44.75 && PatientAge < 45)
				{
					if (idparameter == 1)
						return 0.054533253;
					else if (idparameter == 2)
						return 0.06034803;
					else if (idparameter == 3)
						return -0.004528952;
				}
				else if (PatientAge >= 45 && PatientAge < 45.25)
				{
					// Band 168. Since age 40 parameter 2 has dropped by 0.029300076 to
					// 0.058695875.
					if (idparameter == 1)
						return 0.053154032;
					else if (idparameter == 2)
						return 0.058695875;
					else if (idparameter == 3)
						return -0.004838988;
				}
				else if (PatientAge >= 45.25 && PatientAge < 45.5)
				{
					if (idparameter == 1)
						return 0.051757281;
					else if (idparameter == 2)
						return 0.057024917;
					else if (idparameter == 3)
						return -0.005143522;
				}
				else if (PatientAge >= 45.5 && PatientAge < 45.75)
				{
					if (idparameter == 1)
						return 0.050343224;
					else if (idparameter == 2)
						return 0.055335286;
					else if (idparameter == 3)
						return -0.005442638;
				}
				else if (PatientAge >= 45.75 && PatientAge < 46)
				{
					if (idparameter == 1)
						return 0.048912078;
					else if (idparameter == 2)
						return 0.053627113;
					else if (idparameter == 3)
						return -0.00573643;
				}
				else if (PatientAge >= 46 && PatientAge < 46.25)
				{
					if (idparameter == 1)
						return 0.047464061;
					else if (idparameter == 2)
						return 0.051900526;
					else if (idparameter == 3)
						return -0.006024997;
				}
				else if (PatientAge >= 46.25 && PatientAge < 46.5)
				{
					if (idparameter == 1)
						return 0.045999385;
					else if (idparameter == 2)
						return 0.050155656;
					else if (idparameter == 3)
						return -0.006308443;
				}
				else if (PatientAge >= 46.5 && PatientAge < 46.75)
				{
					if (idparameter == 1)
						return 0.044518261;
					else if (idparameter == 2)
						return 0.048392631;
					else if (idparameter == 3)
						return -0.006586866;
				}
				else if (PatientAge >= 46.75 && PatientAge < 47)
				{
					if (idparameter == 1)
						return 0.043020893;
					else if (idparameter == 2)
						return 0.046611581;
					else if (idparameter == 3)
						return -0.006860371;
				}
				else if (PatientAge >= 47 && PatientAge < 47.25)
				{
					if (idparameter == 1)
						return 0.041507489;
					else if (idparameter == 2)
						return 0.044812637;
					else if (idparameter == 3)
						return -0.007129056;
				}
				else if (PatientAge >= 47.25 && PatientAge < 47.5)
				{
					if (idparameter == 1)
						return 0.039978359;
					else if (idparameter == 2)
						return 0.04299605;
					else if (idparameter == 3)
						return -0.007393018;
				}
				else if (PatientAge >= 47.5 && PatientAge < 47.75)
				{
					// Band 178. Parameter 2 is still above parameter 1 here; from band 188
					// parameter 1 is the larger.
					if (idparameter == 1)
						return 0.038433958;
					else if (idparameter == 2)
						return 0.041162239;
					else if (idparameter == 3)
						return -0.00765236;
				}
				else if (PatientAge >= 47.75 && PatientAge < 48)
				{
					if (idparameter == 1)
						return 0.036874743;
					else if (idparameter == 2)
						return 0.039311623;
					else if (idparameter == 3)
						return -0.007907195;
				}
				else if (PatientAge >= 48 && PatientAge < 48.25)
				{
					if (idparameter == 1)
						return 0.035301158;
					else if (idparameter == 2)
						return 0.037444612;
					else if (idparameter == 3)
						return -0.008157648;
				}
				else if (PatientAge >= 48.25 && PatientAge < 48.5)
				{
					if (idparameter == 1)
						return 0.033713638;
					else if (idparameter == 2)
						return 0.035561607;
					else if (idparameter == 3)
						return -0.008403846;
				}
				else if (PatientAge >= 48.5 && PatientAge < 48.75)
				{
					if (idparameter == 1)
						return 0.032112605;
					else if (idparameter == 2)
						return 0.033663002;
					else if (idparameter == 3)
						return -0.008645925;
				}
				else if (PatientAge >= 48.75 && PatientAge < 49)
				{
					if (idparameter == 1)
						return 0.030498473;
					else if (idparameter == 2)
						return 0.031749179;
					else if (idparameter == 3)
						return -0.00888402;
				}
				else if (PatientAge >= 49 && PatientAge < 49.25)
				{
					if (idparameter == 1)
						return 0.028871645;
					else if (idparameter == 2)
						return 0.029820512;
					else if (idparameter == 3)
						return -0.00911827;
				}
				else if (PatientAge >= 49.25 && PatientAge < 49.5)
				{
					if (idparameter == 1)
						return 0.027232515;
					else if (idparameter == 2)
						return 0.027877369;
					else if (idparameter == 3)
						return -0.009348818;
				}
				else if (PatientAge >= 49.5 && PatientAge < 49.75)
				{
					if (idparameter == 1)
						return 0.025581467;
					else if (idparameter == 2)
						return 0.025920107;
					else if (idparameter == 3)
						return -0.00957581;
				}
				else if (PatientAge >= 49.75 && PatientAge < 50)
				{
					if (idparameter == 1)
						return 0.023918876;
					else if (idparameter == 2)
						return 0.023949075;
					else if (idparameter == 3)
						return -0.009799396;
				}
				else if (PatientAge >= 50 && PatientAge < 50.25)
				{
					// Band 188. Parameters 1 and 2 are still positive here, 0.022245107 and
					// 0.021964617, while in the same gender 0 band parameter 2 is already
					// negative.
					if (idparameter == 1)
						return 0.022245107;
					else if (idparameter == 2)
						return 0.021964617;
					else if (idparameter == 3)
						return -0.010019727;
				}
				else if (PatientAge >= 50.25 && PatientAge < 50.5)
				{
					if (idparameter == 1)
						return 0.020560519;
					else if (idparameter == 2)
						return 0.019967067;
					else if (idparameter == 3)
						return -0.010236954;
				}
				else if (PatientAge >= 50.5 && PatientAge < 50.75)
				{
					if (idparameter == 1)
						return 0.018865459;
					else if (idparameter == 2)
						return 0.017956753;
					else if (idparameter == 3)
						return -0.010451222;
				}
				else if (PatientAge >= 50.75 && PatientAge < 51)
				{
					if (idparameter == 1)
						return 0.017160268;
					else if (idparameter == 2)
						return 0.015933993;
					else if (idparameter == 3)
						return -0.010662676;
				}
				else if (PatientAge >= 51 && PatientAge < 51.25)
				{
					if (idparameter == 1)
						return 0.015445279;
					else if (idparameter == 2)
						return 0.013899103;
					else if (idparameter == 3)
						return -0.01087146;
				}
				else if (PatientAge >= 51.25 && PatientAge < 51.5)
				{
					if (idparameter == 1)
						return 0.013720817;
					else if (idparameter == 2)
						return 0.011852387;
					else if (idparameter == 3)
						return -0.011077715;
				}
				else if (PatientAge >= 51.5 && PatientAge < 51.75)
				{
					if (idparameter == 1)
						return 0.011987197;
					else if (idparameter == 2)
						return 0.009794146;
					else if (idparameter == 3)
						return -0.011281555;
				}
				else if (PatientAge >= 51.75 && PatientAge < 52)
				{
					if (idparameter == 1)
						return 0.010244731;
					else if (idparameter == 2)
						return 0.007724671;
					else if (idparameter == 3)
						return -0.011483091;
				}
				else if (PatientAge >= 52 && PatientAge < 52.25)
				{
					if (idparameter == 1)
						return 0.008493719;
					else if (idparameter == 2)
						return 0.005644251;
					else if (idparameter == 3)
						return -0.011682432;
				}
				else if (PatientAge >= 52.25 && PatientAge < 52.5)
				{
					if (idparameter == 1)
						return 0.006734458;
					else if (idparameter == 2)
						return 0.003553166;
					else if (idparameter == 3)
						return -0.01187968;
				}
				else if (PatientAge >= 52.5 && PatientAge < 52.75)
				{
					// Band 198 is the last with parameter 2 positive, 0.001451689.
					if (idparameter == 1)
						return 0.004967235;
					else if (idparameter == 2)
						return 0.001451689;
					else if (idparameter == 3)
						return -0.012074924;
				}
				else if (PatientAge >= 52.75 && PatientAge < 53)
				{
					// Band 199: parameter 2 turns negative (-0.00065991), eleven bands after
					// gender 0.
					if (idparameter == 1)
						return 0.003192332;
					else if (idparameter == 2)
						return -0.00065991;
					else if (idparameter == 3)
						return -0.012268251;
				}
				else if (PatientAge >= 53 && PatientAge < 53.25)
				{
					if (idparameter == 1)
						return 0.001410025;
					else if (idparameter == 2)
						return -0.002781368;
					else if (idparameter == 3)
						return -0.012459748;
				}
				else if (PatientAge >= 53.25 && PatientAge < 53.5)
				{
					// Band 201: parameter 1 turns negative (-0.000379418), so from here to band
					// 367 all three gender 1 values are below zero.
					if (idparameter == 1)
						return -0.000379418;
					else if (idparameter == 2)
						return -0.00491243;
					else if (idparameter == 3)
						return -0.012649491;
				}
				else if (PatientAge >= 53.5 && PatientAge < 53.75)
				{
					if (idparameter == 1)
						return -0.002175735;
					else if (idparameter == 2)
						return -0.007052842;
					else if (idparameter == 3)
						return -0.012837537;
				}
				else if (PatientAge >= 53.75 && PatientAge < 54)
				{
					if (idparameter == 1)
						return -0.003978669;
					else if (idparameter == 2)
						return -0.009202358;
					else if (idparameter == 3)
						return -0.01302394;
				}
				else if (PatientAge >= 54 && PatientAge < 54.25)
				{
					if (idparameter == 1)
						return -0.00578797;
					else if (idparameter == 2)
						return -0.011360738;
					else if (idparameter == 3)
						return -0.013208761;
				}
				else if (PatientAge >= 54.25 && PatientAge < 54.5)
				{
					if (idparameter == 1)
						return -0.007603392;
					else if (idparameter == 2)
						return -0.013527746;
					else if (idparameter == 3)
						return -0.013392062;
				}
				else if (PatientAge >= 54.5 && PatientAge < 54.75)
				{
					if (idparameter == 1)
						return -0.009424698;
					else if (idparameter == 2)
						return -0.015703149;
					else if (idparameter == 3)
						return -0.013573893;
				}
				else if (PatientAge >= 54.75 && PatientAge < 55)
				{
					if (idparameter == 1)
						return -0.011251653;
					else if (idparameter == 2)
						return -0.017886723;
					else if (idparameter == 3)
						return -0.013754304;
				}
				else if (PatientAge >= 55 && PatientAge < 55.25)
				{
					// Band 208. Parameter 3 is -0.01393335, 0.005661246 above gender 0.
					if (idparameter == 1)
						return -0.013084028;
					else if (idparameter == 2)
						return -0.020078246;
					else if (idparameter == 3)
						return -0.01393335;
				}
				else if (PatientAge >= 55.25 && PatientAge < 55.5)
				{
					if (idparameter == 1)
						return -0.014921602;
					else if (idparameter == 2)
						return -0.0222775;
					else if (idparameter == 3)
						return -0.014111084;
				}
				else if (PatientAge >= 55.5 && PatientAge < 55.75)
				{
					if (idparameter == 1)
						return -0.016764155;
					else if (idparameter == 2)
						return -0.024484274;
					else if (idparameter == 3)
						return -0.014287556;
				}
				else if (PatientAge >= 55.75 && PatientAge < 56)
				{
					if (idparameter == 1)
						return -0.018611475;
					else if (idparameter == 2)
						return -0.02669836;
					else if (idparameter == 3)
						return -0.014462815;
				}
				else if (PatientAge >= 56 && PatientAge < 56.25)
				{
					if (idparameter == 1)
						return -0.020463354;
					else if (idparameter == 2)
						return -0.028919554;
					else if (idparameter == 3)
						return -0.014636918;
				}
				else if (PatientAge >= 56.25 && PatientAge < 56.5)
				{
					if (idparameter == 1)
						return -0.022319588;
					else if (idparameter == 2)
						return -0.031147657;
					else if (idparameter == 3)
						return -0.014809924;
				}
				else if (PatientAge >= 56.5 && PatientAge < 56.75)
				{
					if (idparameter == 1)
						return -0.024179978;
					else if (idparameter == 2)
						return -0.033382474;
					else if (idparameter == 3)
						return -0.014981895;
				}
				else if (PatientAge >= 56.75 && PatientAge < 57)
				{
					if (idparameter == 1)
						return -0.026044315;
					else if (idparameter == 2)
						return -0.035623785;
					else if (idparameter == 3)
						return -0.015152899;
				}
				else if (PatientAge >= 57 && PatientAge < 57.25)
				{
					if (idparameter == 1)
						return -0.02791235;
					else if (idparameter == 2)
						return -0.037871298;
					else if (idparameter == 3)
						return -0.01532301;
				}
				else if (PatientAge >= 57.25 && PatientAge < 57.5)
				{
					if (idparameter == 1)
						return -0.029783834;
					else if (idparameter == 2)
						return -0.040124714;
					else if (idparameter == 3)
						return -0.015492302;
				}
				else if (PatientAge >= 57.5 && PatientAge < 57.75)
				{
					// Band 218. Parameter 2 is 0.002259026 lower than in band 217.
					if (idparameter == 1)
						return -0.031658522;
					else if (idparameter == 2)
						return -0.04238374;
					else if (idparameter == 3)
						return -0.015660839;
				}
				else if (PatientAge >= 57.75 && PatientAge < 58)
				{
					if (idparameter == 1)
						return -0.033536175;
					else if (idparameter == 2)
						return -0.04464809;
					else if (idparameter == 3)
						return -0.015828683;
				}
				else if (PatientAge >= 58 && PatientAge < 58.25)
				{
					if (idparameter == 1)
						return -0.035416563;
					else if (idparameter == 2)
						return -0.046917484;
					else if (idparameter == 3)
						return -0.015995898;
				}
				else if (PatientAge >= 58.25 && PatientAge < 58.5)
				{
					if (idparameter == 1)
						return -0.037299456;
					else if (idparameter == 2)
						return -0.04919165;
					else if (idparameter == 3)
						return -0.016162545;
				}
				else if (PatientAge >= 58.5 && PatientAge < 58.75)
				{
					if (idparameter == 1)
						return -0.039184634;
					else if (idparameter == 2)
						return -0.051470322;
					else if (idparameter == 3)
						return -0.016328682;
				}
				else if (PatientAge >= 58.75 && PatientAge < 59)
				{
					if (idparameter == 1)
						return -0.04107188;
					else if (idparameter == 2)
						return -0.053753237;
					else if (idparameter == 3)
						return -0.016494366;
				}
				else if (PatientAge >= 59 && PatientAge < 59.25)
				{
					if (idparameter == 1)
						return -0.042960981;
					else if (idparameter == 2)
						return -0.056040141;
					else if (idparameter == 3)
						return -0.016659657;
				}
				else if (PatientAge >= 59.25 && PatientAge < 59.5)
				{
					if (idparameter == 1)
						return -0.044851733;
					else if (idparameter == 2)
						return -0.058330785;
					else if (idparameter == 3)
						return -0.01682462;
				}
				else if (PatientAge >= 59.5 && PatientAge < 59.75)
				{
					if (idparameter == 1)
						return -0.046743931;
					else if (idparameter == 2)
						return -0.060624925;
					else if (idparameter == 3)
						return -0.01698932;
				}
				else if (PatientAge >= 59.75 && PatientAge < 60)
				{
					if (idparameter == 1)
						return -0.048637381;
					else if (idparameter == 2)
						return -0.062922323;
					else if (idparameter == 3)
						return -0.017153831;
				}
				else if (PatientAge >= 60 && PatientAge < 60.25)
				{
					// Band 228. The next band lowers parameter 1 by 0.001895378, to -0.052427266.
					if (idparameter == 1)
						return -0.050531888;
					else if (idparameter == 2)
						return -0.065222747;
					else if (idparameter == 3)
						return -0.01731823;
				}
				else if (PatientAge >= 60.25 && PatientAge < 60.5)
				{
					if (idparameter == 1)
						return -0.052427266;
					else if (idparameter == 2)
						return -0.067525969;
					else if (idparameter == 3)
						return -0.017482588;
				}
				else if (PatientAge >= 60.5 && PatientAge < 60.75)
				{
					if (idparameter == 1)
						return -0.05432333;
					else if (idparameter == 2)
						return -0.069831766;
					else if (idparameter == 3)
						return -0.017646951;
				}
				else if (PatientAge >= 60.75 && PatientAge < 61)
				{
					if (idparameter == 1)
						return -0.056219901;
					else if (idparameter == 2)
						return -0.072139921;
					else if (idparameter == 3)
						return -0.01781136;
				}
				else if (PatientAge >= 61 && PatientAge < 61.25)
				{
					if (idparameter == 1)
						return -0.058116805;
					else if (idparameter == 2)
						return -0.074450222;
					else if (idparameter == 3)
						return -0.017975858;
				}
				else if (PatientAge >= 61.25 && PatientAge < 61.5)
				{
					if (idparameter == 1)
						return -0.060013871;
					else if (idparameter == 2)
						return -0.076762461;
					else if (idparameter == 3)
						return -0.018140484;
				}
				else if (PatientAge >= 61.5 && PatientAge < 61.75)
				{
					if (idparameter == 1)
						return -0.06191093;
					else if (idparameter == 2)
						return -0.079076435;
					else if (idparameter == 3)
						return -0.018305268;
				}
				else if (PatientAge >= 61.75 && PatientAge < 62)
				{
					if (idparameter == 1)
						return -0.063807822;
					else if (idparameter == 2)
						return -0.081391945;
					else if (idparameter == 3)
						return -0.018470239;
				}
				else if (PatientAge >= 62 && PatientAge < 62.25)
				{
					if (idparameter == 1)
						return -0.065704385;
					else if (idparameter == 2)
						return -0.083708798;
					else if (idparameter == 3)
						return -0.018635432;
				}
				else if (PatientAge >= 62.25 && PatientAge < 62.5)
				{
					if (idparameter == 1)
						return -0.067600465;
					else if (idparameter == 2)
						return -0.086026803;
					else if (idparameter == 3)
						return -0.018800877;
				}
				else if (PatientAge >= 62.5 && PatientAge < 62.75)
				{
					// Band 238. Parameter 3 is 0.000165701 lower than in band 237.
					if (idparameter == 1)
						return -0.06949591;
					else if (idparameter == 2)
						return -0.088345775;
					else if (idparameter == 3)
						return -0.018966578;
				}
				else if (PatientAge >= 62.75 && PatientAge < 63)
				{
					if (idparameter == 1)
						return -0.071390571;
					else if (idparameter == 2)
						return -0.090665534;
					else if (idparameter == 3)
						return -0.019132535;
				}
				else if (PatientAge >= 63 && PatientAge < 63.25)
				{
					if (idparameter == 1)
						return -0.073284305;
					else if (idparameter == 2)
						return -0.0929859;
					else if (idparameter == 3)
						return -0.019298747;
				}
				else if (PatientAge >= 63.25 && PatientAge < 63.5)
				{
					if (idparameter == 1)
						return -0.075176968;
					else if (idparameter == 2)
						return -0.095306703;
					else if (idparameter == 3)
						return -0.019465208;
				}
				else if (PatientAge >= 63.5 && PatientAge < 63.75)
				{
					if (idparameter == 1)
						return -0.077068425;
					else if (idparameter == 2)
						return -0.097627771;
					else if (idparameter == 3)
						return -0.019631899;
				}
				else if (PatientAge >= 63.75 && PatientAge < 64)
				{
					if (idparameter == 1)
						return -0.078958538;
					else if (idparameter == 2)
						return -0.09994894;
					else if (idparameter == 3)
						return -0.019798795;
				}
				else if (PatientAge >= 64 && PatientAge < 64.25)
				{
					if (idparameter == 1)
						return -0.080847178;
					else if (idparameter == 2)
						return -0.102270048;
					else if (idparameter == 3)
						return -0.019965877;
				}
				else if (PatientAge >= 64.25 && PatientAge < 64.5)
				{
					if (idparameter == 1)
						return -0.082734215;
					else if (idparameter == 2)
						return -0.104590936;
					else if (idparameter == 3)
						return -0.020133126;
				}
				else if (PatientAge >= 64.5 && PatientAge < 64.75)
				{
					if (idparameter == 1)
						return -0.084619524;
					else if (idparameter == 2)
						return -0.10691145;
					else if (idparameter == 3)
						return -0.020300525;
				}
				else if (PatientAge >= 64.75 && PatientAge < 65)
				{
					if (idparameter == 1)
						return -0.086502983;
					else if (idparameter == 2)
						return -0.109231439;
					else if (idparameter == 3)
						return -0.02046806;
				}
				else if (PatientAge >= 65 && PatientAge < 65.25)
				{
					// Band 248. Over ages 60 to 65 parameter 2 drops by 0.046328007, against
					// 0.049417676 for gender 0.
					if (idparameter == 1)
						return -0.088384471;
					else if (idparameter == 2)
						return -0.111550754;
					else if (idparameter == 3)
						return -0.020635719;
				}
				else if (PatientAge >= 65.25 && PatientAge < 65.5)
				{
					if (idparameter == 1)
						return -0.090263873;
					else if (idparameter == 2)
						return -0.113869252;
					else if (idparameter == 3)
						return -0.02080349;
				}
				else if (PatientAge >= 65.5 && PatientAge < 65.75)
				{
					if (idparameter == 1)
						return -0.092141073;
					else if (idparameter == 2)
						return -0.116186791;
					else if (idparameter == 3)
						return -0.020971356;
				}
				else if (PatientAge >= 65.75 && PatientAge < 66)
				{
					if (idparameter == 1)
						return -0.094015961;
					else if (idparameter == 2)
						return -0.118503233;
					else if (idparameter == 3)
						return -0.021139302;
				}
				else if (PatientAge >= 66 && PatientAge < 66.25)
				{
					if (idparameter == 1)
						return -0.095888429;
					else if (idparameter == 2)
						return -0.120818444;
					else if (idparameter == 3)
						return -0.021307311;
				}
				else if (PatientAge >= 66.25 && PatientAge < 66.5)
				{
					if (idparameter == 1)
						return -0.097758369;
					else if (idparameter == 2)
						return -0.12313229;
					else if (idparameter == 3)
						return -0.021475369;
				}
				else if (PatientAge >= 66.5 && PatientAge < 66.75)
				{
					if (idparameter == 1)
						return -0.099625679;
					else if (idparameter == 2)
						return -0.125444644;
					else if (idparameter == 3)
						return -0.021643451;
				}
				else if (PatientAge >= 66.75 && PatientAge < 67)
				{
					if (idparameter == 1)
						return -0.101490257;
					else if (idparameter == 2)
						return -0.127755379;
					else if (idparameter == 3)
						return -0.021811533;
				}
				else if (PatientAge >= 67 && PatientAge < 67.25)
				{
					if (idparameter == 1)
						return -0.103352005;
					else if (idparameter == 2)
						return -0.130064373;
					else if (idparameter == 3)
						return -0.021979595;
				}
				else if (PatientAge >= 67.25 && PatientAge < 67.5)
				{
					if (idparameter == 1)
						return -0.105210826;
					else if (idparameter == 2)
						return -0.132371504;
					else if (idparameter == 3)
						return -0.022147612;
				}
				else if (PatientAge >= 67.5 && PatientAge < 67.75)
				{
					// Band 258. Parameter 1 is -0.107066628, 0.014747647 above gender 0 in this
					// band.
					if (idparameter == 1)
						return -0.107066628;
					else if (idparameter == 2)
						return -0.134676656;
					else if (idparameter == 3)
						return -0.022315553;
				}
				else if (PatientAge >= 67.75 && PatientAge < 68)
				{
					if (idparameter == 1)
						return -0.108919317;
					else if (idparameter == 2)
						return -0.136979712;
					else if (idparameter == 3)
						return -0.022483386;
				}
				else if (PatientAge >= 68 && PatientAge < 68.25)
				{
					if (idparameter == 1)
						return -0.110768804;
					else if (idparameter == 2)
						return -0.139280562;
					else if (idparameter == 3)
						return -0.022651077;
				}
				else if (PatientAge >= 68.25 && PatientAge < 68.5)
				{
					if (idparameter == 1)
						return -0.112615011;
					else if (idparameter == 2)
						return -0.141579095;
					else if (idparameter == 3)
						return -0.022818598;
				}
				else if (PatientAge >= 68.5 && PatientAge < 68.75)
				{
					if (idparameter == 1)
						return -0.114457883;
					else if (idparameter == 2)
						return -0.143875203;
					else if (idparameter == 3)
						return -0.022985915;
				}
				else if (PatientAge >= 68.75 && PatientAge < 69)
				{
					if (idparameter == 1)
						return -0.116297374;
					else if (idparameter == 2)
						return -0.146168784;
					else if (idparameter == 3)
						return -0.023153002;
				}
				else if (PatientAge >= 69 && PatientAge < 69.25)
				{
					if (idparameter == 1)
						return -0.118133438;
					else if (idparameter == 2)
						return -0.148459734;
					else if (idparameter == 3)
						return -0.023319829;
				}
				else if (PatientAge >= 69.25 && PatientAge < 69.5)
				{
					if (idparameter == 1)
						return -0.119966031;
					else if (idparameter == 2)
						return -0.150747953;
					else if (idparameter == 3)
						return -0.023486374;
				}
				else if (PatientAge >= 69.5 && PatientAge < 69.75)
				{
					if (idparameter == 1)
						return -0.121795108;
					else if (idparameter == 2)
						return -0.153033345;
					else if (idparameter == 3)
						return -0.023652621;
				}
				else if (PatientAge >= 69.75 && PatientAge < 70)
				{
					if (idparameter == 1)
						return -0.123620628;
					else if (idparameter == 2)
						return -0.155315815;
					else if (idparameter == 3)
						return -0.023818555;
				}
				else if (PatientAge >= 70 && PatientAge < 70.25)
				{
					// Band 268. From age 65 parameter 3 fell by 0.003348443.
					if (idparameter == 1)
						return -0.125442549;
					else if (idparameter == 2)
						return -0.157595268;
					else if (idparameter == 3)
						return -0.023984162;
				}
				else if (PatientAge >= 70.25 && PatientAge < 70.5)
				{
					if (idparameter == 1)
						return -0.127260832;
					else if (idparameter == 2)
						return -0.159871614;
					else if (idparameter == 3)
						return -0.024149428;
				}
				else if (PatientAge >= 70.5 && PatientAge < 70.75)
				{
					if (idparameter == 1)
						return -0.129075438;
					else if (idparameter == 2)
						return -0.162144764;
					else if (idparameter == 3)
						return -0.024314338;
				}
				else if (PatientAge >= 70.75 && PatientAge < 71)
				{
					if (idparameter == 1)
						return -0.130886328;
					else if (idparameter == 2)
						return -0.164414632;
					else if (idparameter == 3)
						return -0.024478877;
				}
				else if (PatientAge >= 71 && PatientAge < 71.25)
				{
					if (idparameter == 1)
						return -0.132693467;
					else if (idparameter == 2)
						return -0.166681133;
					else if (idparameter == 3)
						return -0.024643034;
				}
				else if (PatientAge >= 71.25 && PatientAge < 71.5)
				{
					if (idparameter == 1)
						return -0.134496818;
					else if (idparameter == 2)
						return -0.168944184;
					else if (idparameter == 3)
						return -0.024806795;
				}
				else if (PatientAge >= 71.5 && PatientAge < 71.75)
				{
					if (idparameter == 1)
						return -0.136296347;
					else if (idparameter == 2)
						return -0.171203704;
					else if (idparameter == 3)
						return -0.024970152;
				}
				else if (PatientAge >= 71.75 && PatientAge < 72)
				{
					if (idparameter == 1)
						return -0.138092019;
					else if (idparameter == 2)
						return -0.173459615;
					else if (idparameter == 3)
						return -0.025133096;
				}
				else if (PatientAge >= 72 && PatientAge < 72.25)
				{
					if (idparameter == 1)
						return -0.139883802;
					else if (idparameter == 2)
						return -0.175711838;
					else if (idparameter == 3)
						return -0.025295621;
				}
				else if (PatientAge >= 72.25 && PatientAge < 72.5)
				{
					if (idparameter == 1)
						return -0.141671663;
					else if (idparameter == 2)
						return -0.1779603;
					else if (idparameter == 3)
						return -0.02545772;
				}
				else if (PatientAge >= 72.5 && PatientAge < 72.75)
				{
					// Band 278. Parameter 2 is 0.002244625 lower than in band 277.
					if (idparameter == 1)
						return -0.143455573;
					else if (idparameter == 2)
						return -0.180204925;
					else if (idparameter == 3)
						return -0.025619382;
				}
				else if (PatientAge >= 72.75 && PatientAge < 73)
				{
					if (idparameter == 1)
						return -0.145235501;
					else if (idparameter == 2)
						return -0.182445644;
					else if (idparameter == 3)
						return -0.025780598;
				}
				else if (PatientAge >= 73 && PatientAge < 73.25)
				{
					if (idparameter == 1)
						return -0.147011417;
					else if (idparameter == 2)
						return -0.184682384;
					else if (idparameter == 3)
						return -0.025941356;
				}
				else if (PatientAge >= 73.25 && PatientAge < 73.5)
				{
					if (idparameter == 1)
						return -0.148783293;
					else if (idparameter == 2)
						return -0.186915079;
					else if (idparameter == 3)
						return -0.026101648;
				}
				else if (PatientAge >= 73.5 && PatientAge < 73.75)
				{
					if (idparameter == 1)
						return -0.150551101;
					else if (idparameter == 2)
						return -0.189143661;
					else if (idparameter == 3)
						return -0.026261463;
				}
				else if (PatientAge >= 73.75 && PatientAge < 74)
				{
					if (idparameter == 1)
						return -0.152314816;
					else if (idparameter == 2)
						return -0.191368065;
					else if (idparameter == 3)
						return -0.026420794;
				}
				else if (PatientAge >= 74 && PatientAge < 74.25)
				{
					if (idparameter == 1)
						return -0.15407441;
					else if (idparameter == 2)
						return -0.193588228;
					else if (idparameter == 3)
						return -0.026579634;
				}
				else if (PatientAge >= 74.25 && PatientAge < 74.5)
				{
					if (idparameter == 1)
						return -0.155829859;
					else if (idparameter == 2)
						return -0.195804087;
					else if (idparameter == 3)
						return -0.026737975;
				}
				else if (PatientAge >= 74.5 && PatientAge < 74.75)
				{
					if (idparameter == 1)
						return -0.157581138;
					else if (idparameter == 2)
						return -0.198015582;
					else if (idparameter == 3)
						return -0.026895807;
				}
				else if (PatientAge >= 74.75 && PatientAge < 75)
				{
					if (idparameter == 1)
						return -0.159328224;
					else if (idparameter == 2)
						return -0.200222654;
					else if (idparameter == 3)
						return -0.027053119;
				}
				else if (PatientAge >= 75 && PatientAge < 75.25)
				{
					// Band 288. Parameter 1 fell by 0.035628545 since age 70.
					if (idparameter == 1)
						return -0.161071094;
					else if (idparameter == 2)
						return -0.202425244;
					else if (idparameter == 3)
						return -0.027209901;
				}
				else if (PatientAge >= 75.25 && PatientAge < 75.5)
				{
					if (idparameter == 1)
						return -0.162809725;
					else if (idparameter == 2)
						return -0.204623297;
					else if (idparameter == 3)
						return -0.027366145;
				}
				else if (PatientAge >= 75.5 && PatientAge < 75.75)
				{
					if (idparameter == 1)
						return -0.164544097;
					else if (idparameter == 2)
						return -0.206816759;
					else if (idparameter == 3)
						return -0.027521847;
				}
				else if (PatientAge >= 75.75 && PatientAge < 76)
				{
					if (idparameter == 1)
						return -0.166274187;
					else if (idparameter == 2)
						return -0.209005574;
					else if (idparameter == 3)
						return -0.027677003;
				}
				else if (PatientAge >= 76 && PatientAge < 76.25)
				{
					if (idparameter == 1)
						return -0.167999977;
					else if (idparameter == 2)
						return -0.211189692;
					else if (idparameter == 3)
						return -0.02783161;
				}
				else if (PatientAge >= 76.25 && PatientAge < 76.5)
				{
					if (idparameter == 1)
						return -0.169721446;
					else if (idparameter == 2)
						return -0.213369061;
					else if (idparameter == 3)
						return -0.027985665;
				}
				else if (PatientAge >= 76.5 && PatientAge < 76.75)
				{
					if (idparameter == 1)
						return -0.171438576;
					else if (idparameter == 2)
						return -0.215543631;
					else if (idparameter == 3)
						return -0.028139166;
				}
				else if (PatientAge >= 76.75 && PatientAge < 77)
				{
					if (idparameter == 1)
						return -0.173151349;
					else if (idparameter == 2)
						return -0.217713355;
					else if (idparameter == 3)
						return -0.028292108;
				}
				else if (PatientAge >= 77 && PatientAge < 77.25)
				{
					if (idparameter == 1)
						return -0.174859746;
					else if (idparameter == 2)
						return -0.219878185;
					else if (idparameter == 3)
						return -0.028444489;
				}
				else if (PatientAge >= 77.25 && PatientAge < 77.5)
				{
					if (idparameter == 1)
						return -0.176563752;
					else if (idparameter == 2)
						return -0.222038075;
					else if (idparameter == 3)
						return -0.028596309;
				}
				else if (PatientAge >= 77.5 && PatientAge < 77.75)
				{
					// Band 298. Parameter 3 is -0.02874757, 0.018450229 above gender 0 in this
					// band.
					if (idparameter == 1)
						return -0.178263349;
					else if (idparameter == 2)
						return -0.22419298;
					else if (idparameter == 3)
						return -0.02874757;
				}
				else if (PatientAge >= 77.75 && PatientAge < 78)
				{
					if (idparameter == 1)
						return -0.179958522;
					else if (idparameter == 2)
						return -0.226342857;
					else if (idparameter == 3)
						return -0.028898276;
				}
				else if (PatientAge >= 78 && PatientAge < 78.25)
				{
					if (idparameter == 1)
						return -0.181649256;
					else if (idparameter == 2)
						return -0.228487664;
					else if (idparameter == 3)
						return -0.02904843;
				}
				else if (PatientAge >= 78.25 && PatientAge < 78.5)
				{
					if (idparameter == 1)
						return -0.183335535;
					else if (idparameter == 2)
						return -0.230627358;
					else if (idparameter == 3)
						return -0.029198036;
				}
				else if (PatientAge >= 78.5 && PatientAge < 78.75)
				{
					if (idparameter == 1)
						return -0.185017346;
					else if (idparameter == 2)
						return -0.232761899;
					else if (idparameter == 3)
						return -0.029347098;
				}
				else if (PatientAge >= 78.75 && PatientAge < 79)
				{
					if (idparameter == 1)
						return -0.186694676;
					else if (idparameter == 2)
						return -0.234891249;
					else if (idparameter == 3)
						return -0.029495622;
				}
				else if (PatientAge >= 79 && PatientAge < 79.25)
				{
					if (idparameter == 1)
						return -0.18836751;
					else if (idparameter == 2)
						return -0.237015369;
					else if (idparameter == 3)
						return -0.029643611;
				}
				else if (PatientAge >= 79.25 && PatientAge < 79.5)
				{
					if (idparameter == 1)
						return -0.190035837;
					else if (idparameter == 2)
						return -0.239134222;
					else if (idparameter == 3)
						return -0.029791072;
				}
				else if (PatientAge >= 79.5 && PatientAge < 79.75)
				{
					if (idparameter == 1)
						return -0.191699644;
					else if (idparameter == 2)
						return -0.241247772;
					else if (idparameter == 3)
						return -0.02993801;
				}
				else if (PatientAge >= 79.75 && PatientAge < 80)
				{
					if (idparameter == 1)
						return -0.19335892;
					else if (idparameter == 2)
						return -0.243355983;
					else if (idparameter == 3)
						return -0.030084434;
				}
				else if (PatientAge >= 80 && PatientAge < 80.25)
				{
					// Band 308. Parameter 2 here is -0.245458821, 0.037682867 above gender 0.
					if (idparameter == 1)
						return -0.195013653;
					else if (idparameter == 2)
						return -0.245458821;
					else if (idparameter == 3)
						return -0.030230349;
				}
				else if (PatientAge >= 80.25 && PatientAge < 80.5)
				{
					if (idparameter == 1)
						return -0.196663833;
					else if (idparameter == 2)
						return -0.247556253;
					else if (idparameter == 3)
						return -0.030375763;
				}
				else if (PatientAge >= 80.5 && PatientAge < 80.75)
				{
					if (idparameter == 1)
						return -0.19830945;
					else if (idparameter == 2)
						return -0.249648246;
					else if (idparameter == 3)
						return -0.030520683;
				}
				else if (PatientAge >= 80.75 && PatientAge < 81)
				{
					if (idparameter == 1)
						return -0.199950494;
					else if (idparameter == 2)
						return -0.25173477;
					else if (idparameter == 3)
						return -0.030665117;
				}
				else if (PatientAge >= 81 && PatientAge < 81.25)
				{
					if (idparameter == 1)
						return -0.201586955;
					else if (idparameter == 2)
						return -0.253815793;
					else if (idparameter == 3)
						return -0.030809071;
				}
				else if (PatientAge >= 81.25 && PatientAge < 81.5)
				{
					if (idparameter == 1)
						return -0.203218825;
					else if (idparameter == 2)
						return -0.255891285;
					else if (idparameter == 3)
						return -0.030952553;
				}
				else if (PatientAge >= 81.5 && PatientAge < 81.75)
				{
					if (idparameter == 1)
						return -0.204846094;
					else if (idparameter == 2)
						return -0.257961216;
					else if (idparameter == 3)
						return -0.031095568;
				}
				else if (PatientAge >= 81.75 && PatientAge < 82)
				{
					if (idparameter == 1)
						return -0.206468755;
					else if (idparameter == 2)
						return -0.260025561;
					else if (idparameter == 3)
						return -0.031238121;
				}
				else if (PatientAge >= 82 && PatientAge < 82.25)
				{
					if (idparameter == 1)
						return -0.208086806;
					else if (idparameter == 2)
						return -0.262084298;
					else if (idparameter == 3)
						return -0.031380217;
				}
				else if (PatientAge >= 82.25 && PatientAge < 82.5)
				{
					if (idparameter == 1)
						return -0.20970025;
					else if (idparameter == 2)
						return -0.264137422;
					else if (idparameter == 3)
						return -0.03152186;
				}
				else if (PatientAge >= 82.5 && PatientAge < 82.75)
				{
					// Band 318. Parameter 1 is 0.001608863 lower than in band 317.
					if (idparameter == 1)
						return -0.211309113;
					else if (idparameter == 2)
						return -0.266184957;
					else if (idparameter == 3)
						return -0.031663056;
				}
				else if (PatientAge >= 82.75 && PatientAge < 83)
				{
					if (idparameter == 1)
						return -0.212913414;
					else if (idparameter == 2)
						return -0.268226925;
					else if (idparameter == 3)
						return -0.031803809;
				}
				else if (PatientAge >= 83 && PatientAge < 83.25)
				{
					if (idparameter == 1)
						return -0.214513177;
					else if (idparameter == 2)
						return -0.270263347;
					else if (idparameter == 3)
						return -0.031944124;
				}
				else if (PatientAge >= 83.25 && PatientAge < 83.5)
				{
					if (idparameter == 1)
						return -0.216108421;
					else if (idparameter == 2)
						return -0.272294244;
					else if (idparameter == 3)
						return -0.032084005;
				}
				else if (PatientAge >= 83.5 && PatientAge < 83.75)
				{
					if (idparameter == 1)
						return -0.217699169;
					else if (idparameter == 2)
						return -0.274319637;
					else if (idparameter == 3)
						return -0.032223458;
				}
				else if (PatientAge >= 83.75 && PatientAge < 84)
				{
					if (idparameter == 1)
						return -0.219285441;
					else if (idparameter == 2)
						return -0.276339547;
					else if (idparameter == 3)
						return -0.032362486;
				}
				else if (PatientAge >= 84 && PatientAge < 84.25)
				{
					if (idparameter == 1)
						return -0.220867259;
					else if (idparameter == 2)
						return -0.278353995;
					else if (idparameter == 3)
						return -0.032501094;
				}
				else if (PatientAge >= 84.25 && PatientAge < 84.5)
				{
					if (idparameter == 1)
						return -0.222444642;
					else if (idparameter == 2)
						return -0.280363001;
					else if (idparameter == 3)
						return -0.032639284;
				}
				else if (PatientAge >= 84.5 && PatientAge < 84.75)
				{
					if (idparameter == 1)
						return -0.224017612;
					else if (idparameter == 2)
						return -0.282366587;
					else if (idparameter == 3)
						return -0.032777061;
				}
				else if (PatientAge >= 84.75 && PatientAge < 85)
				{
					if (idparameter == 1)
						return -0.225586189;
					else if (idparameter == 2)
						return -0.284364773;
					else if (idparameter == 3)
						return -0.03291443;
				}
				else if (PatientAge >= 85 && PatientAge < 85.25)
				{
					// Band 328. From age 80 parameter 1 dropped by 0.03213674.
					if (idparameter == 1)
						return -0.227150393;
					else if (idparameter == 2)
						return -0.286357579;
					else if (idparameter == 3)
						return -0.033051396;
				}
				else if (PatientAge >= 85.25 && PatientAge < 85.5)
				{
					if (idparameter == 1)
						return -0.228710245;
					else if (idparameter == 2)
						return -0.288345026;
					else if (idparameter == 3)
						return -0.033187962;
				}
				else if (PatientAge >= 85.5 && PatientAge < 85.75)
				{
					if (idparameter == 1)
						return -0.230265765;
					else if (idparameter == 2)
						return -0.290327134;
					else if (idparameter == 3)
						return -0.033324132;
				}
				else if (PatientAge >= 85.75 && PatientAge < 86)
				{
					if (idparameter == 1)
						return -0.231816972;
					else if (idparameter == 2)
						return -0.292303924;
					else if (idparameter == 3)
						return -0.033459907;
				}
				else if (PatientAge >= 86 && PatientAge < 86.25)
				{
					if (idparameter == 1)
						return -0.233363887;
					else if (idparameter == 2)
						return -0.294275416;
					else if (idparameter == 3)
						return -0.033595289;
				}
				else if (PatientAge >= 86.25 && PatientAge < 86.5)
				{
					if (idparameter == 1)
						return -0.234906529;
					else if (idparameter == 2)
						return -0.29624163;
					else if (idparameter == 3)
						return -0.033730282;
				}
				else if (PatientAge >= 86.5 && PatientAge < 86.75)
				{
					if (idparameter == 1)
						return -0.236444917;
					else if (idparameter == 2)
						return -0.298202585;
					else if (idparameter == 3)
						return -0.033864887;
				}
				else if (PatientAge >= 86.75 && PatientAge < 87)
				{
					if (idparameter == 1)
						return -0.237979072;
					else if (idparameter == 2)
						return -0.300158303;
					else if (idparameter == 3)
						return -0.033999107;
				}
				else if (PatientAge >= 87 && PatientAge < 87.25)
				{
					if (idparameter == 1)
						return -0.239509012;
					else if (idparameter == 2)
						return -0.302108801;
					else if (idparameter == 3)
						return -0.034132946;
				}
				else if (PatientAge >= 87.25 && PatientAge < 87.5)
				{
					if (idparameter == 1)
						return -0.241034757;
					else if (idparameter == 2)
						return -0.304054102;
					else if (idparameter == 3)
						return -0.034266406;
				}
				else if (PatientAge >= 87.5 && PatientAge < 87.75)
				{
					// Band 338. Parameter 2 is -0.305994223, 0.040196148 above gender 0 in this
					// band.
					if (idparameter == 1)
						return -0.242556325;
					else if (idparameter == 2)
						return -0.305994223;
					else if (idparameter == 3)
						return -0.03439949;
				}
				else if (PatientAge >= 87.75 && PatientAge < 88)
				{
					if (idparameter == 1)
						return -0.244073737;
					else if (idparameter == 2)
						return -0.307929185;
					else if (idparameter == 3)
						return -0.034532202;
				}
				else if (PatientAge >= 88 && PatientAge < 88.25)
				{
					if (idparameter == 1)
						return -0.245587009;
					else if (idparameter == 2)
						return -0.309859007;
					else if (idparameter == 3)
						return -0.034664545;
				}
				else if (PatientAge >= 88.25 && PatientAge < 88.5)
				{
					if (idparameter == 1)
						return -0.247096162;
					else if (idparameter == 2)
						return -0.311783708;
					else if (idparameter == 3)
						return -0.034796522;
				}
				else if (PatientAge >= 88.5 && PatientAge < 88.75)
				{
					if (idparameter == 1)
						return -0.248601214;
					else if (idparameter == 2)
						return -0.313703308;
					else if (idparameter == 3)
						return -0.034928135;
				}
				else if (PatientAge >= 88.75 && PatientAge < 89)
				{
					if (idparameter == 1)
						return -0.250102182;
					else if (idparameter == 2)
						return -0.315617827;
					else if (idparameter == 3)
						return -0.035059386;
				}
				else if (PatientAge >= 89 && PatientAge < 89.25)
				{
					if (idparameter == 1)
						return -0.251599087;
					else if (idparameter == 2)
						return -0.317527283;
					else if (idparameter == 3)
						return -0.035190276;
				}
				else if (PatientAge >= 89.25 && PatientAge < 89.5)
				{
					if (idparameter == 1)
						return -0.253091945;
					else if (idparameter == 2)
						return -0.319431695;
					else if (idparameter == 3)
						return -0.035320808;
				}
				else if (PatientAge >= 89.5 && PatientAge < 89.75)
				{
					if (idparameter == 1)
						return -0.254580775;
					else if (idparameter == 2)
						return -0.321331082;
					else if (idparameter == 3)
						return -0.035450981;
				}
				else if (PatientAge >= 89.75 && PatientAge < 90)
				{
					if (idparameter == 1)
						return -0.256065595;
					else if (idparameter == 2)
						return -0.323225463;
					else if (idparameter == 3)
						return -0.035580799;
				}
				else if (PatientAge >= 90 && PatientAge < 90.25)
				{
					// Band 348. The next band lowers parameter 3 by 0.000129111, to -0.035839373.
					if (idparameter == 1)
						return -0.257546423;
					else if (idparameter == 2)
						return -0.325114858;
					else if (idparameter == 3)
						return -0.035710262;
				}
				else if (PatientAge >= 90.25 && PatientAge < 90.5)
				{
					if (idparameter == 1)
						return -0.259023276;
					else if (idparameter == 2)
						return -0.326999284;
					else if (idparameter == 3)
						return -0.035839373;
				}
				else if (PatientAge >= 90.5 && PatientAge < 90.75)
				{
					if (idparameter == 1)
						return -0.260496172;
					else if (idparameter == 2)
						return -0.328878761;
					else if (idparameter == 3)
						return -0.035968132;
				}
				else if (PatientAge >= 90.75 && PatientAge < 91)
				{
					if (idparameter == 1)
						return -0.26196513;
					else if (idparameter == 2)
						return -0.330753307;
					else if (idparameter == 3)
						return -0.03609654;
				}
				else if (PatientAge >= 91 && PatientAge < 91.25)
				{
					if (idparameter == 1)
						return -0.263430165;
					else if (idparameter == 2)
						return -0.33262294;
					else if (idparameter == 3)
						return -0.0362246;
				}
				else if (PatientAge >= 91.25 && PatientAge < 91.5)
				{
					if (idparameter == 1)
						return -0.264891295;
					else if (idparameter == 2)
						return -0.334487678;
					else if (idparameter == 3)
						return -0.036352313;
				}
				else if (PatientAge >= 91.5 && PatientAge < 91.75)
				{
					if (idparameter == 1)
						return -0.266348538;
					else if (idparameter == 2)
						return -0.33634754;
					else if (idparameter == 3)
						return -0.03647968;
				}
				else if (PatientAge >= 91.75 && PatientAge < 92)
				{
					if (idparameter == 1)
						return -0.267801912;
					else if (idparameter == 2)
						return -0.338202546;
					else if (idparameter == 3)
						return -0.036606703;
				}
				else if (PatientAge >= 92 && PatientAge < 92.25)
				{
					if (idparameter == 1)
						return -0.269251433;
					else if (idparameter == 2)
						return -0.340052714;
					else if (idparameter == 3)
						return -0.036733383;
				}
				else if (PatientAge >= 92.25 && PatientAge < 92.5)
				{
					if (idparameter == 1)
						return -0.270697118;
					else if (idparameter == 2)
						return -0.341898062;
					else if (idparameter == 3)
						return -0.036859721;
				}
				else if (PatientAge >= 92.5 && PatientAge < 92.75)
				{
					// Band 358; nine further gender 1 bands follow.
					if (idparameter == 1)
						return -0.272138984;
					else if (idparameter == 2)
						return -0.343738606;
					else if (idparameter == 3)
						return -0.03698572;
				}
				else if (PatientAge >= 92.75 && PatientAge < 93)
				{
					if (idparameter == 1)
						return -0.273577046;
					else if (idparameter == 2)
						return -0.345574362;
					else if (idparameter == 3)
						return -0.037111381;
				}
				else if (PatientAge >= 93 && PatientAge < 93.25)
				{
					if (idparameter == 1)
						return -0.275011318;
					else if (idparameter == 2)
						return -0.347405345;
					else if (idparameter == 3)
						return -0.037236705;
				}
				else if (PatientAge >= 93.25 && PatientAge < 93.5)
				{
					if (idparameter == 1)
						return -0.276441819;
					else if (idparameter == 2)
						return -0.349231572;
					else if (idparameter == 3)
						return -0.037361694;
				}
				else if (PatientAge >= 93.5 && PatientAge < 93.75)
				{
					if (idparameter == 1)
						return -0.277868567;
					else if (idparameter == 2)
						return -0.351053069;
					else if (idparameter == 3)
						return -0.03748635;
				}
				else if (PatientAge >= 93.75 && PatientAge < 94)
				{
					if (idparameter == 1)
						return -0.279291582;
					else if (idparameter == 2)
						return -0.352869862;
					else if (idparameter == 3)
						return -0.037610673;
				}
				else if (PatientAge >= 94 && PatientAge < 94.25)
				{
					if (idparameter == 1)
						return -0.280710886;
					else if (idparameter == 2)
						return -0.354681976;
					else if (idparameter == 3)
						return -0.037734667;
				}
				else if (PatientAge >= 94.25 && PatientAge < 94.5)
				{
					if (idparameter == 1)
						return -0.282126496;
					else if (idparameter == 2)
						return -0.356489432;
					else if (idparameter == 3)
						return -0.037858332;
				}
				else if (PatientAge >= 94.5 && PatientAge < 94.75)
				{
					if (idparameter == 1)
						return -0.283538414;
					else if (idparameter == 2)
						return -0.35829222;
					else if (idparameter == 3)
						return -0.037981669;
				}
				else if (PatientAge >= 94.75 && PatientAge < 95)
				{
					// Band 367, the final gender 1 band; each of its three values lies above the
					// matching gender 0 value, parameter 2 by 0.042224873.
					if (idparameter == 1)
						return -0.28494664;
					else if (idparameter == 2)
						return -0.360090325;
					else if (idparameter == 3)
						return -0.038104681;
				}
			// Shared fallback for every path that matched no constant; 0 also lies inside the
			// table's own range, e.g. between band 187's 0.00012739 and band 188's -0.001883729
			// for gender 0 parameter 2.
			return 0;
		}
	}
}
