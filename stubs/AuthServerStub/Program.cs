// Stand-in for the ERP and authentication API that the library calls: a small in-memory server
// under /erp/api/v1.0/ with only what the library sends and reads. Not the real server.
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
builder.Services.AddProblemDetails();
var app = builder.Build();

var user = app.Configuration["User"] ?? "admin";
var password = app.Configuration["Password"] ?? "admin";
var tokenSeconds = app.Configuration.GetValue("TokenSeconds", 3600);
var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32)), SecurityAlgorithms.HmacSha256);
var sessions = new ConcurrentDictionary<string, bool>();
var applications = new List<StoredApplication>();
var nextId = 0L;

var api = app.MapGroup("/erp/api/v1.0");

api.MapPost("/auth/login", (HttpContext context, Login login) =>
{
    if (login.Username != user || login.Password != password)
    {
        return Results.Json(Envelope(false, 401, "Invalid username or password."), statusCode: 401);
    }

    var session = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    sessions[session] = true;
    context.Response.Cookies.Append("session", session);
    return Results.Json(Envelope(true, 200, "Signed in."));
});

var entity = api.MapGroup("/Cadastro/Aplicacao/Aplicacao").AddEndpointFilter(async (context, next) =>
    context.HttpContext.Request.Cookies.TryGetValue("session", out var session) && sessions.ContainsKey(session)
        ? await next(context)
        : Results.Json(Envelope(false, 401, "Not signed in."), statusCode: 401));

entity.MapGet("/", (long? id) =>
{
    lock (applications)
    {
        return Results.Json(Envelope(true, 200, null, applications.Where(a => id == null || a.ID == id).ToList()));
    }
});

entity.MapPost("/", (StoredApplication application) =>
{
    if (string.IsNullOrWhiteSpace(application.Nome))
    {
        return Results.Json(Envelope(false, 400, "Nome is required."));
    }

    lock (applications)
    {
        if (applications.Any(a => a.Nome == application.Nome))
        {
            return Results.NoContent();
        }

        application.ID = ++nextId;
        application.AppId = Guid.NewGuid().ToString("N");
        application.Secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        application.Timestamp = DateTime.Now;
        applications.Add(application);
        return Results.Json(Envelope(true, 200, "Application added.", application));
    }
});

entity.MapPut("/", (StoredApplication application) =>
{
    lock (applications)
    {
        var stored = applications.FirstOrDefault(a => a.ID == application.ID);

        if (stored == null)
        {
            return Results.Json(Envelope(false, 404, $"Application {application.ID} not found."));
        }

        if (applications.Any(a => a.ID != application.ID && a.Nome == application.Nome))
        {
            return Results.Json(Envelope(false, 409, $"Nome '{application.Nome}' is already in use."));
        }

        stored.Nome = application.Nome;
        stored.Servicos = application.Servicos;
        return Results.Json(Envelope(true, 200, "Application updated.", stored));
    }
});

entity.MapDelete("/", (long id) =>
{
    lock (applications)
    {
        return applications.RemoveAll(a => a.ID == id) > 0
            ? Results.NoContent()
            : Results.Json(Envelope(false, 404, $"Application {id} not found."));
    }
});

api.MapPost("/auth/token", (TokenRequest request) =>
{
    var errors = new Dictionary<string, string[]>();

    if (string.IsNullOrEmpty(request.AppId))
    {
        errors["AppId"] = ["The AppId field is required."];
    }

    if (string.IsNullOrEmpty(request.Secret))
    {
        errors["Secret"] = ["The Secret field is required."];
    }

    if (errors.Count > 0)
    {
        return Results.ValidationProblem(errors);
    }

    StoredApplication application;

    lock (applications)
    {
        application = applications.FirstOrDefault(a => a.AppId == request.AppId);
    }

    if (application == null || application.Secret != request.Secret)
    {
        return Results.Json(new { Message = "Invalid AppId or Secret." }, statusCode: 401);
    }

    var expires = DateTimeOffset.UtcNow.AddSeconds(tokenSeconds);
    var token = new JwtSecurityToken(
        claims: [new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())],
        expires: expires.UtcDateTime,
        signingCredentials: signingCredentials);

    return Results.Json(new { Token = new JwtSecurityTokenHandler().WriteToken(token), Type = "Bearer", Expiration = expires.ToUnixTimeSeconds() });
});

app.Run();

static object Envelope(bool success, int statusCode, string message, object data = null) =>
    new { Success = success, StatusCode = statusCode, Message = message, Data = data };

record Login(string Username, string Password);

record TokenRequest(string AppId, string Secret);

class StoredApplication
{
    public long ID { get; set; }

    public string Nome { get; set; }

    public string AppId { get; set; }

    public string Secret { get; set; }

    public short Servicos { get; set; }

    public DateTime Timestamp { get; set; }
}
