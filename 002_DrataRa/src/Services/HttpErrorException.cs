// An interoperability server answered a request with an error message.
namespace DrataRa.Services
{
    public class HttpErrorException : Exception
    {
        public HttpErrorException(string message) : base(message)
        {
        }
    }
}
