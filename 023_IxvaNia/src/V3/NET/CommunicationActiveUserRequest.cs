/*
 * Holds one email address; nullable warnings are off, so Email needs no initializer.
 */
#nullable disable warnings

namespace IxvaNia.V3.NET;

public class CommunicationActiveUserRequest
{
    public string Email { get; set; }
}
