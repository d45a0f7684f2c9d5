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
	OXI
}
