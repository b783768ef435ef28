/*
 * Generic envelope for API replies: a success flag, an HTTP status code, a message and a typed
 * result.
 */
using System.Net;

namespace SELMELIN.POCOs.Api
{
    public class ApiResponse<T>
    {
        public bool success { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public T Result { get; set; }
    }
}
