using System;
using System.Net;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Tealium
{
    /// <summary>
    /// A failed request (or a validation error) as screens show it and analytics records it.
    /// </summary>
    public class NetworkError
    {
        /// <summary>
        /// The server's own error code from the response body (for example "E0007"), when it sent one.
        /// </summary>
        public string ErrorCode { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The code analytics records: the server's error code, else the HTTP status, else the error's name.
        /// </summary>
        public string TealiumErrorCode { get; set; }

        public HttpStatusCode statusCode { get; set; }

        /// <summary>
        /// The HTTP status as received; None when no response came (no connection, certificate error).
        /// </summary>
        public HttpStatusCodeType HttpStatusCode { get; set; }

        public DateTime RequestDateTime { get; set; } = DateTime.Now;

        public AnonTokenType anonTokenType { get; set; }
    }
}
