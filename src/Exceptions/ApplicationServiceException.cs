using System;

namespace Evvinor.AuthServer.Exceptions
{
    /// <summary>
    /// Application service exception.
    /// </summary>
    public sealed class ApplicationServiceException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public ApplicationServiceException(string message) : base(message) { }
    }
}
