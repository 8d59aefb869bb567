/*
 * Checks that an application signs in with its AppId and Secret against the server that StandIn
 * starts. It tests the token's type and expiry, and that a signed-in scope is reused until it is
 * disposed, completed or expired. It also checks the server's error messages for a wrong or empty
 * Secret. Each test first adds its own application through StandIn.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Evvinor.AuthServer.Exceptions;
using Evvinor.AuthServer.Services;
using Evvinor.Primitives.Security.Credentials;
using Xunit;

namespace Evvinor.AuthServer.Tests
{
    public class AuthenticationServiceTests
    {
        public AuthenticationServiceTests() => StandIn.UseShared();

        private static async Task<AuthenticationToken> AddApplicationAsync()
        {
            var application = await StandIn.AddAsync();
            return new AuthenticationToken { AppId = application.AppId, Secret = application.Secret };
        }

        [Fact]
        public async Task SignInGivesABearerJwtThatHasNotExpired()
        {
            var token = await AddApplicationAsync();

            using var scope = new AuthenticationService().Authenticate(token.AppId, token.Secret);

            Assert.Equal("Bearer", scope.Type);
            // The server sets the exp claim TokenSeconds ahead (3600 by default), so a freshly
            // issued token's ValidTo lies in the future.
            Assert.True(new JwtSecurityTokenHandler().ReadJwtToken(scope.Token).ValidTo > DateTime.UtcNow);
        }

        [Fact]
        public async Task AScopeIsReusedUntilItIsDisposedOrCompleted()
        {
            var token = await AddApplicationAsync();
            var service = new AuthenticationService();

            var first = await service.AuthenticateAsync(token);
            var second = await service.AuthenticateAsync(token);
            // The server puts a new Guid Jti in every token, so a second sign-in would give a
            // different token. Equal tokens show the second call returned the scope already held.
            Assert.Equal(first.Token, second.Token);

            second.Dispose();
            var afterDispose = await service.AuthenticateAsync(token);
            Assert.NotEqual(first.Token, afterDispose.Token);

            afterDispose.Complete();
            using var afterComplete = await service.AuthenticateAsync(token);
            Assert.NotEqual(afterDispose.Token, afterComplete.Token);
        }

        [Fact]
        public async Task AWrongSecretThrowsTheServersMessage()
        {
            var token = await AddApplicationAsync();
            // Appending a char keeps the AppId valid but the Secret no longer matches, so the
            // server answers 401 with its Message.
            token.Secret += "x";

            var error = await Assert.ThrowsAsync<AuthenticationServiceException>(() => new AuthenticationService().AuthenticateAsync(token));

            Assert.Equal("Invalid AppId or Secret.", error.Message);
        }

        [Fact]
        public async Task AnEmptySecretThrowsTheFieldsError()
        {
            var token = await AddApplicationAsync();
            // An empty Secret fails the server's required-field check, which answers with a
            // validation problem listing the field's error. Contains allows other text around that
            // error.
            token.Secret = "";

            var error = await Assert.ThrowsAsync<AuthenticationServiceException>(() => new AuthenticationService().AuthenticateAsync(token));

            Assert.Contains("The Secret field is required.", error.Message);
        }

        [Fact]
        public async Task AnExpiredTokenIsNotReused()
        {
            // Starts a separate server whose tokens last 1 second and points the library at it.
            // The next test's constructor points it back at the shared server.
            Environment.SetEnvironmentVariable("EVVINOR_AUTHSERVER_URL", StandIn.Start("--TokenSeconds", "1"));
            var token = await AddApplicationAsync();
            var service = new AuthenticationService();

            var first = await service.AuthenticateAsync(token);
            // 2.5 seconds outlasts the 1-second token with margin, since exp is written in whole
            // Unix seconds.
            await Task.Delay(2500);
            using var second = await service.AuthenticateAsync(token);

            Assert.NotEqual(first.Token, second.Token);
        }
    }
}
