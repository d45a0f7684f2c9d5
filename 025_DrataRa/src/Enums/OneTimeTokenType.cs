namespace DrataRa.Enums;

public enum OneTimeTokenType
{
	HOME,
	CREATE_TICKET,
	SUBSCRIBE_ARTIQ_SERVICE,
}
