/*
 * Wraps the outcome of a remote call: a value, an optional HTTP status and an optional error text,
 * all fixed at construction.
 */
using System.Net;

namespace GaltaTia.Models
{
    public class InteroperabilityResult<T>
    {
        /// <summary>
        /// A bare value always means OK.
        /// </summary>
        public InteroperabilityResult(T result)
        {
            Result = result;
            HttpStatus = HttpStatusCode.OK;
        }

        /// <summary>
        /// The status-only and error constructors leave Result at default(T), which is null for
        /// classes and 0 for int. Only the status-and-text constructor sets ErrorDescription.
        /// </summary>
        public InteroperabilityResult(HttpStatusCode? httpStatus)
        {
            HttpStatus = httpStatus;
        }

        public InteroperabilityResult(T result, HttpStatusCode? httpStatus)
        {
            Result = result;
            HttpStatus = httpStatus;
        }
        
        public InteroperabilityResult(HttpStatusCode? httpStatus, string errorDescription)
        {
            HttpStatus = httpStatus;
            ErrorDescription = errorDescription;
        }

        public T Result { get; }
        public HttpStatusCode? HttpStatus { get; }
        public string ErrorDescription { get; }
    }
}
