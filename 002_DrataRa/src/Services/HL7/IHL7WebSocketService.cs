// The HL7 web-socket service the HL7 web-socket patient list is given (it serves the socket itself).
namespace DrataRa.Services.HL7
{
    public interface IHL7WebSocketService
    {
    }
}
