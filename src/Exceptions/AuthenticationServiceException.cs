using System;

namespace Evvinor.AuthServer.Exceptions
{
    /// <summary>
    /// AuthenticationService exception.
    /// </summary>
    public sealed class AuthenticationServiceException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public AuthenticationServiceException(string message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public AuthenticationServiceException(string message)
            : this(message, null) { }
    }
}
