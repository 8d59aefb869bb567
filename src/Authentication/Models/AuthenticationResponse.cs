/*
 * Holds a token string, its type and a numeric expiration value.
 */
namespace Evvinor.AuthServer.Authentication.Models
{
    public class AuthenticationResponse
    {
        public long Expiration { get; set; }

        public string Token { get; set; }

        public string Type { get; set; }
    }
}
