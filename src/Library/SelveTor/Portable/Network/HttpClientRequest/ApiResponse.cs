namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The outcome of a service call: the parsed body on success, else the error the server (or
    /// the connection) gave.
    /// </summary>
    public class ApiResponse<T>
    {
        public bool IsSuccess { get; set; }

        public T ResponseBody { get; set; }

        /// <summary>
        /// The raw response text, kept for callers that look for codes in it.
        /// </summary>
        public string ResponseContent { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorCode { get; set; }

        public int HttpStatusCodeInt { get; set; }

        public ApiResponse<T> SetFailResult(string errorMessage, string errorCode = null, int httpStatusCode = 0)
        {
            IsSuccess = false;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
            HttpStatusCodeInt = httpStatusCode;
            return this;
        }
    }
}
