/*
 * Wraps a single error message string in an object.
 */
namespace Evvinor.AuthServer.Authentication.Models
{
    public class Error
    {
        public string Message { get; set; }
    }
}
