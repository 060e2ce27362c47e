using System;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// Thrown by services when the server answers 401; the message is the response text.
    /// </summary>
    public class UnauthorisedException : Exception
    {
        public UnauthorisedException(string responseContent) : base(responseContent)
        {
        }
    }
}
