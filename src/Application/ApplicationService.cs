using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Evvinor.AuthServer.Application.Models;
using Evvinor.AuthServer.Exceptions;
using Evvinor.AuthServer.Net;
using Evvinor.Primitives.Security.Credentials;

namespace Evvinor.AuthServer.Application
{
    /// <summary>
    /// Service for providing application functionality, such as adding, deleting, updating, and retrieving applications, based on the specified credentials.
    /// </summary>
    public sealed class ApplicationService
    {
        /// <summary>
        /// One client per service instance; it keeps the session cookies set by the login call.
        /// </summary>
        private readonly CookieHttpClient client = new CookieHttpClient();

        private readonly string url = "";
        private readonly string urlBase = "";

        /// <summary>
        /// Gets the username and password credentials used for application operations.
        /// </summary>
        public UsernameAndPassword Credentials { get; private set; }

        /// <summary>
        /// Constructs and initializes a new instance of the ApplicationService class with the specified credentials.
        /// </summary>
        /// <param name="credentials"></param>
        public ApplicationService(UsernameAndPassword credentials)
        {
            urlBase = Authentication.AuthenticationService.UrlBase;
            url = urlBase + "Cadastro/Aplicacao/Aplicacao";
            Credentials = credentials;
        }

        /// <summary>
        /// Login the user and store the session cookies in the CookieHttpClient instance.
        /// </summary>
        /// <returns></returns>
        private async Task<ApplicationApiResponse> LoginAsync()
        {
            // Credentials are posted as JSON; the cookies from this response authorize the
            // following request.
            var response = await client.PostAsync(urlBase + "auth/login",
                new StringContent(JsonConvert.SerializeObject(Credentials), Encoding.UTF8, "application/json"));

            // A login answer with Success false throws here, so no request is sent with a failed
            // session.
            return await ProcessResponseAsync<ApplicationApiResponse>(response);
        }

        private async Task<HttpResponseMessage> ProcessRequestAsync(HttpMethod method, string body = null, string queryString = null)
        {
            // Signs in again before every call, so each operation costs two round trips.
            await LoginAsync();

            HttpResponseMessage response;

            if (method == HttpMethod.Get)
            {
                // With no query string the URL still ends in "/?", which lists every application.
                response = await client.GetAsync(url + "/?" + queryString);
            }
            else if (method == HttpMethod.Put)
            {
                // Put and Post need a body; only the entity URL is used, with no query string.
                response = await client.PutAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
            }
            else if (method == HttpMethod.Post)
            {
                response = await client.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
            }
            else if (method == HttpMethod.Delete)
            {
                response = await client.DeleteAsync(url + "/?" + queryString);
            }
            else
            {
                // Only GET, PUT, POST and DELETE are mapped.
                throw new NotImplementedException($"Method '{method}' not implemented.");
            }

            return response;
        }

        private async Task<TResult> ProcessResponseAsync<TResult>(HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();

            // A 204 returns default for any TResult without checking Success, so class results
            // come back null.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return default;
            }

            // Every other body is read as the envelope, whatever the HTTP status. Success false
            // throws with the server's message.
            var apiResponse = JsonConvert.DeserializeObject<ApplicationApiResponse>(content);

            if (!apiResponse.Success)
            {
                throw new ApplicationServiceException(apiResponse.Message);
            }

            if (typeof(TResult) == typeof(ApplicationApiResponse))
            {
                return (TResult)(object)apiResponse;
            }

            // Data is turned back into JSON text and parsed into TResult. A missing or blank Data
            // gives default.
            content = apiResponse.Data?.ToString();

            if (string.IsNullOrWhiteSpace(content))
            {
                return default;
            }

            return JsonConvert.DeserializeObject<TResult>(content);
        }

        /// <summary>
        /// Asynchronously adds the specified application object that "Name" property must be unique in the system and return null if the object already exists.
        /// </summary>
        /// <param name="applicationObject">
        /// The application object to be added. "Name" property must be unique in the system and "Parent" property is the app ID that contains this app.
        /// </param>
        public async Task<ApplicationObject> AddAsync(ApplicationObject applicationObject)
        {
            var response = await ProcessRequestAsync(HttpMethod.Post, body: JsonConvert.SerializeObject(applicationObject));
            return await ProcessResponseAsync<ApplicationObject>(response);
        }

        /// <summary>
        /// Deletes the appllication object based on the applicationId and returns a boolean indicating the success of the deletion.
        /// </summary>
        /// <param name="applicationId">The appllication ID of the object to be deleted.</param>
        public async Task<bool> DeleteAsync(long applicationId)
        {
            var response = await ProcessRequestAsync(HttpMethod.Delete, queryString: $"id={applicationId}");

            var apiResponse = await ProcessResponseAsync<ApplicationApiResponse>(response);

            // A 204 carries no envelope and means the delete succeeded; any envelope that reaches
            // this line already has Success true, because false throws above.
            return response.StatusCode == HttpStatusCode.NoContent || apiResponse.Success;
        }

        /// <summary>
        /// Asynchronously returns a single application object by its ID.
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public async Task<ApplicationObject> GetAsync(long applicationId)
        {
            var response = await ProcessRequestAsync(HttpMethod.Get, queryString: $"id={applicationId}");
            var applications = await ProcessResponseAsync<List<ApplicationObject>>(response);
            // Lookup by id returns a list; an empty or missing list gives null.
            return applications?.FirstOrDefault();
        }

        /// <summary>
        /// Asynchronously retrieves a list of all application objects.
        /// </summary>
        /// <returns></returns>
        public async Task<List<ApplicationObject>> GetAsync()
        {
            var response = await ProcessRequestAsync(HttpMethod.Get);
            return await ProcessResponseAsync<List<ApplicationObject>>(response);
        }

        /// <summary>
        /// Asynchronously updates an existing application object. The ID property of the application object must not be zero.
        /// </summary>
        /// <param name="applicationObject">
        /// The application object to be updated. "Name" property must be unique in the system and "Parent" property is the app ID that contains this app.
        /// </param>
        public async Task<ApplicationObject> UpdateAsync(ApplicationObject applicationObject)
        {
            // Zero is rejected before any login or request is made.
            if (applicationObject.ID == 0)
            {
                throw new ArgumentOutOfRangeException("The 'ID' is not valid for update the application.", innerException: null);
            }

            var response = await ProcessRequestAsync(HttpMethod.Put, body: JsonConvert.SerializeObject(applicationObject));
            return await ProcessResponseAsync<ApplicationObject>(response);
        }
    }
}
