namespace Evvinor.Primitives.Security.Credentials
{
    /// <summary>
    /// An application's identifier and secret, posted as JSON to sign the application in.
    /// </summary>
    public class AuthenticationToken
    {
        /// <summary>
        /// Unique identifier of the application.
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// Secret key of the application.
        /// </summary>
        public string Secret { get; set; }
    }
}
