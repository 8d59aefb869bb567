using System.Threading.Tasks;
using Evvinor.AuthServer.Security.Scope;
using Evvinor.Primitives.Security.Credentials;

namespace Evvinor.AuthServer.Contract.Services
{
    /// <summary>
    /// Interface para o serviço de autenticação
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Método para autenticação assíncrona.
        /// </summary>
        /// <param name="credentials">Credentials to authentication</param>
        /// <returns>Authentication response</returns>
        Task<AuthenticatedScope> AuthenticateAsync(AuthenticationToken credentials);
    }
}
