
/*
 * Implements IHL7WebSocketService with only an empty parameterless constructor and no other
 * members.
 */
namespace DrataRa.Services.HL7
{
    public class HL7WebSocketService : IHL7WebSocketService
    {
        public HL7WebSocketService()
        {
        }
    }

}
