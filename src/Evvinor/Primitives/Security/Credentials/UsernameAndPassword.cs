namespace Evvinor.Primitives.Security.Credentials
{
    /// <summary>
    /// A user's name and password, posted as JSON to sign the user in.
    /// </summary>
    public class UsernameAndPassword
    {
        /// <summary>
        /// Name of the user.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password of the user.
        /// </summary>
        public string Password { get; set; }
    }
}
