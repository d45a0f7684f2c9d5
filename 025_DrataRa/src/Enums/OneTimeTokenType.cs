namespace DrataRa.Enums;

public enum OneTimeTokenType
{
	HOME,
	CREATE_TICKET,
	SUBSCRIBE_ARTIQ_SERVICE,

	// further values the code names
	GenericAssistance,

	// other names of the values above
	Create_Patient_Ticket = CREATE_TICKET,
	OpenMyVALNEVIA = HOME,
	Subscribe_ArtiQ = SUBSCRIBE_ARTIQ_SERVICE
}
