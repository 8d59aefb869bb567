/*
 * Runs the library's calls once each, in a fixed order, against the server that
 * EVVINOR_AUTHSERVER_URL names, and prints each result as JSON. Adding comes first because every
 * later call uses the ID, AppId and Secret the server gave the added application. Deleting comes
 * last, after signing in with those credentials.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Evvinor.AuthServer.Application;
using Evvinor.AuthServer.Application.Models;
using Evvinor.AuthServer.Enums.Application;
using Evvinor.AuthServer.Services;
using Evvinor.Primitives.Security.Credentials;

namespace Evvinor.AuthServer.Example
{
    /// <summary>
    /// Makes every public call of the library against the API that EVVINOR_AUTHSERVER_URL names.
    /// </summary>
    internal static class Program
    {
        private static async Task Main()
        {
            var service = new ApplicationService(new UsernameAndPassword { Username = "admin", Password = "admin" });

            // A new name on each run, so the example runs again against the same server.
            var name = "Example " + DateTime.Now.Ticks;

            var added = await service.AddAsync(new ApplicationObject { Nome = name, Servicos = AllowedServices.Billet });
            Console.WriteLine("Add: " + JsonConvert.SerializeObject(added));
            // The tests expect AddAsync to give null for a Nome already taken, which prints as
            // null.
            Console.WriteLine("Add the same Nome again: " + JsonConvert.SerializeObject(await service.AddAsync(new ApplicationObject { Nome = name })));
            Console.WriteLine("Get by ID: " + JsonConvert.SerializeObject(await service.GetAsync(added.ID)));
            Console.WriteLine("List: " + JsonConvert.SerializeObject(await service.GetAsync()));

            added.Nome = name + " renamed";
            // The two AllowedServices values are OR-ed into one Servicos value, so this update
            // changes both Nome and services.
            added.Servicos = AllowedServices.Billet | AllowedServices.DanfeView;
            Console.WriteLine("Update: " + JsonConvert.SerializeObject(await service.UpdateAsync(added)));

            // AppId and Secret were filled in from the server's reply to AddAsync.
            var scope = new AuthenticationService().Authenticate(added.AppId, added.Secret);
            Console.WriteLine($"Sign in: {scope.Type} {scope.Token}");
            scope.Dispose();
            Console.WriteLine("Scope disposed: " + scope.Disposed);

            // Prints True when the application was removed. The tests expect
            // ApplicationServiceException instead for an ID already deleted.
            Console.WriteLine("Delete: " + await service.DeleteAsync(added.ID));
        }
    }
}
