/*
 * Pairs an HTTP status code with the downloaded bytes, which may be null.
 */
using System.Net;

namespace IxvaNia.V5;

public class DownloadResourceResponse
{
    public HttpStatusCode HttpStatus;
    public byte[]? Bytes;
}
