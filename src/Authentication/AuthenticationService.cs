using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Evvinor.AuthServer.Authentication.Models;
using Evvinor.AuthServer.Exceptions;
using Evvinor.AuthServer.Net;
using Evvinor.Primitives.Security.Credentials;

namespace Evvinor.AuthServer.Authentication
{
    /// <summary>
    /// Client of the authentication API: signs an application in with its AppId and Secret.
    /// </summary>
    internal class AuthenticationService
    {
        /// <summary>
        /// One client per service instance, never disposed: its handler is static and shared.
        /// </summary>
        private readonly CookieHttpClient client = new CookieHttpClient();

        /// <summary>
        /// Base address of the API: the environment variable EVVINOR_AUTHSERVER_URL when it is set.
        /// </summary>
        internal static string UrlBase => Environment.GetEnvironmentVariable("EVVINOR_AUTHSERVER_URL") ?? "https://erp-host.example/erp/api/v1.0/";

        /// <summary>
        /// Posts the token to the authentication API and returns its reply; a failure status throws
        /// <see cref="AuthenticationServiceException"/> with the server's message.
        /// </summary>
        public async Task<AuthenticationResponse> AuthenticateAsync(AuthenticationToken authenticationToken)
        {
            var response = await client.PostAsync(UrlBase + "auth/token",
                new StringContent(JsonConvert.SerializeObject(authenticationToken), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                var result = new ObjectResponseResult<AuthenticationResponse>(JsonConvert.DeserializeObject<AuthenticationResponse>(text), text);
                return result.Object;
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new AuthenticationServiceException(JsonConvert.DeserializeObject<Error>(text).Message);
            }

            throw new AuthenticationServiceException(ExceptionObject.FromJson(text).Message);
        }
    }
}
