namespace DrataRa.Enums;

public enum TestFilterType
{
	/// <summary>
	/// Nessun filtro
	/// </summary>
	UNSELECTED,

	FVC_PRE,
	FVC_POST,
	FVC_BC,
	VC_PRE,
	VC_POST,
	MVV,
	OXI,

	// other names of the values above
	FvcBronchoChallenge = FVC_BC,
	FvcPost = FVC_POST,
	FvcPre = FVC_PRE,
	SvcPost = VC_POST,
	SvcPre = VC_PRE
}
