namespace DrataRa.Enums;

public enum SessionRecalculationRequest
{
	None,
	Opened_Only,
	All_Sessions,

	// further values the code names
	HistorySessionsGeneration
}
