using System;
using System.Net;
using System.Net.Http;

namespace Evvinor.AuthServer.Net
{
    /// <summary>
    /// Implementação customizada do <see cref="HttpClient"/> customizado para permitir o armazenamento global de cookies para manutenção da sessão com a API
    /// de autenticação.
    /// </summary>
    internal class CookieHttpClient : HttpClient
    {
        /// <summary>
        /// Static, so every instance shares these cookies: a session cookie set by one request is
        /// sent by all later ones.
        /// </summary>
        private static readonly CookieContainer cookieContainer = new CookieContainer();

        /// <summary>
        /// Redirect replies come back as they are instead of being followed.
        /// </summary>
        private static readonly HttpClientHandler handler = new HttpClientHandler()
        {
            CookieContainer = cookieContainer,
            AllowAutoRedirect = false
        };

        public CookieHttpClient() : base(handler, disposeHandler: false)
        {
            // Raised from the HttpClient default of 100 seconds.
            Timeout = TimeSpan.FromHours(1);
        }
    }
}
