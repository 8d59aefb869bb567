/*
 * Keeps one authenticated scope per application id in a static dictionary, so that building a
 * scope for an id that already has a live, unexpired token reuses that token instead of
 * authenticating again. The constructor runs under a lock on the dictionary: it drops a cached
 * entry that is disposed or expired, otherwise authenticates synchronously and registers itself.
 * Dispose, Complete and the finalizer all remove the entry under the scope's app id, so the next
 * construction authenticates afresh.
 */
using System;
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using Evvinor.AuthServer.Authentication;
using Evvinor.AuthServer.Authentication.Models;
using Evvinor.Primitives.Security.Credentials;
using Evvinor.Threading;

namespace Evvinor.AuthServer.Security.Scope
{
    /// <summary>
    /// Context scope dispose class
    /// </summary>
    public sealed class AuthenticatedScope : IDisposable
    {
        /// <summary>
        /// Keyed by AppId and shared by every instance on every thread.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AuthenticatedScope> contexts
            = new ConcurrentDictionary<string, AuthenticatedScope>();

        private AuthenticationToken authenticationToken;

        /// <summary>
        /// Dispose in final of use using
        /// </summary>
        ~AuthenticatedScope()
        {
            Dispose(false);
        }

        private static long GetTokenExpirationTime(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(token);

            // The JWT "exp" claim holds seconds since the Unix epoch; First throws if the claim is
            // absent and long.Parse throws if it is not numeric.
            var tokenExp = jwtSecurityToken.Claims.First(claim => claim.Type.Equals("exp")).Value;

            return long.Parse(tokenExp);
        }

        private static bool ValidateExpiration(string token)
        {
            // A null or blank token counts as expired, so the constructor authenticates again.
            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }

            var expirationSeconds = GetTokenExpirationTime(token);
            var tokenDate = DateTimeOffset.FromUnixTimeSeconds(expirationSeconds).UtcDateTime;
            var now = DateTime.Now.ToUniversalTime();

            // Both sides are UTC, and a token stays valid up to and including its exp second.
            return tokenDate >= now;
        }

        private async Task<AuthenticationResponse> Authenticate()
        {
            var authSvc = new AuthenticationService();
            return await authSvc.AuthenticateAsync(authenticationToken);
        }

        private void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            // Set before removal so repeated calls return early and the constructor's cache check
            // treats this scope as dead.
            Disposed = true;

            try
            {
                // Removes whatever entry sits under this app id, even when this scope only reused
                // it; a null token or AppId throws here, and the catch keeps Dispose and the
                // finalizer from failing.
                contexts.TryRemove(this.authenticationToken.AppId, out _);
            }
            catch (Exception)
            {
                // ignore any failure
            }
        }

        /// <summary>
        /// Sign if was disposed
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Token authentication
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// Authentication type
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="authenticationToken"></param>
        public AuthenticatedScope(AuthenticationToken authenticationToken)
        {
            // use lock to be thread-safe
            lock (contexts)
            {
                if (contexts.ContainsKey(authenticationToken.AppId))
                {
                    if (contexts.TryGetValue(authenticationToken.AppId, out var context) &&
                        context != null &&
                        !context.Disposed &&
                        ValidateExpiration(context.Token))
                    {
                        Type = context.Type;
                        Token = context.Token;
                        // Shares the cached token object, so disposing this scope also evicts the
                        // cached one.
                        this.authenticationToken = context.authenticationToken;
                        return;
                    }
                    else
                    {
                        // Clears the stale entry so the AddOrUpdate below takes the add path.
                        contexts.TryRemove(authenticationToken.AppId, out _);
                    }
                }

                this.authenticationToken = authenticationToken;

                // Blocks the constructor, with the lock held, until authentication finishes.
                var response = AsyncHelper.RunSync(Authenticate);

                Type = response.Type;
                Token = response.Token;

                //Guarda este objeto no repositório
                contexts.AddOrUpdate(authenticationToken.AppId, this, (key, value) =>
                {
                    // Fires only if another entry for this id was added without taking this lock.
                    throw new InvalidOperationException("Scope already defined.");
                });
            }
        }

        /// <summary>
        /// Force dispose to close connections
        /// </summary>
        public void Complete()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose from connection context
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
