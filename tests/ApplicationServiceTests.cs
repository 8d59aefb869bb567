/*
 * Checks ApplicationService's add, get, list, update and delete calls against the server that
 * StandIn starts. Each test adds its own application under a fresh Guid Nome, so no test depends
 * on another's data. The constructor points the library at the shared server before each test,
 * because xUnit builds a new instance for every test.
 */
using System;
using System.Threading.Tasks;
using Evvinor.AuthServer.Application.Models;
using Evvinor.AuthServer.Enums.Application;
using Evvinor.AuthServer.Exceptions;
using Xunit;

namespace Evvinor.AuthServer.Tests
{
    public class ApplicationServiceTests
    {
        public ApplicationServiceTests() => StandIn.UseShared();

        [Fact]
        public async Task AddAssignsIdsAndRefusesATakenNome()
        {
            var added = await StandIn.AddAsync();

            Assert.True(added.ID > 0);
            Assert.False(string.IsNullOrEmpty(added.AppId));
            Assert.False(string.IsNullOrEmpty(added.Secret));
            // The server answers a taken Nome with 204 and no body, and AddAsync is expected to
            // turn that into null.
            Assert.Null(await StandIn.Applications().AddAsync(new ApplicationObject { Nome = added.Nome }));
        }

        [Fact]
        public async Task GetReturnsTheStoredApplicationOrNull()
        {
            var added = await StandIn.AddAsync();

            var found = await StandIn.Applications().GetAsync(added.ID);

            Assert.Equal((added.Nome, added.AppId, added.Secret), (found.Nome, found.AppId, found.Secret));
            // The server's ID counter starts at 0 and rises by one per add, so long.MaxValue
            // matches nothing and null is expected.
            Assert.Null(await StandIn.Applications().GetAsync(long.MaxValue));
        }

        [Fact]
        public async Task ListHoldsWhatWasAdded()
        {
            var added = await StandIn.AddAsync();

            Assert.Contains(await StandIn.Applications().GetAsync(), application => application.ID == added.ID && application.Nome == added.Nome);
        }

        [Fact]
        public async Task UpdateChangesNomeAndServicesAndRefusesIdZero()
        {
            var application = await StandIn.AddAsync();
            application.Nome += " renamed";
            application.Servicos = AllowedServices.Billet | AllowedServices.DanfeView;

            var updated = await StandIn.Applications().UpdateAsync(application);

            Assert.Equal((application.Nome, AllowedServices.Billet | AllowedServices.DanfeView), (updated.Nome, updated.Servicos));
            // With no ID set, the update is expected to throw ArgumentOutOfRangeException.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => StandIn.Applications().UpdateAsync(new ApplicationObject { Nome = "x" }));
        }

        [Fact]
        public async Task DeleteRemovesAndThrowsForAnUnknownId()
        {
            var added = await StandIn.AddAsync();
            var service = StandIn.Applications();

            Assert.True(await service.DeleteAsync(added.ID));
            Assert.Null(await service.GetAsync(added.ID));
            // The second delete of the same ID finds nothing, and the server's reply carries
            // StatusCode 404. The service is expected to throw ApplicationServiceException.
            await Assert.ThrowsAsync<ApplicationServiceException>(() => service.DeleteAsync(added.ID));
        }

        [Fact]
        public async Task AWrongPasswordThrowsTheServersMessage()
        {
            // The server's login rejects any password but its configured one (admin by default).
            // Its message is expected as the exception's Message.
            var error = await Assert.ThrowsAsync<ApplicationServiceException>(() => StandIn.Applications("wrong").GetAsync());

            Assert.Equal("Invalid username or password.", error.Message);
        }
    }
}
