using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Evvinor.AuthServer.Contract.Services;
using Evvinor.AuthServer.Security.Scope;
using Evvinor.Primitives.Security.Credentials;

namespace Evvinor.AuthServer.Services
{
    /// <summary>
    /// Serviço de autenticação
    /// </summary>
    public sealed class AuthenticationService : IAuthenticationService
    {
        #region Constructors

        /// <summary>
        /// Construtor padrão
        /// </summary>
        public AuthenticationService() { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Autentica uma aplicação com base no seu identificador e chave secreta.
        /// </summary>
        /// <param name="appId">Identificador único da aplicação.</param>
        /// <param name="secret">Chave secreta da aplicação.</param>
        /// <returns>O escopo autenticado retornado pela autenticação.</returns>
        public AuthenticatedScope Authenticate(string appId, string secret) => new AuthenticatedScope(new AuthenticationToken
        {
            AppId = appId,
            Secret = secret
        });

        /// <inheritdoc cref="Authenticate(string, string)" />
        [ComVisible(false)]
        public async Task<AuthenticatedScope> AuthenticateAsync(AuthenticationToken credentials)
        {
            // Awaiting a task that has already completed finishes synchronously, so the scope is
            // built on the caller's thread. This only gives Authenticate an awaitable form that
            // takes a ready token.
            await Task.CompletedTask;
            return new AuthenticatedScope(credentials);
        }

        #endregion Methods
    }
}
