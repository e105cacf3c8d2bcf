using System.Reflection;
using MeetingServer;

// Started with: dotnet run --project stubs/MeetingServer -- --urls http://127.0.0.1:5080 [--app-version 1.0.0]
var builder = WebApplication.CreateBuilder(args);
// Keeps the console readable: SMS codes and QR sessions are printed there.
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

// The version that GET /api/app/version/new reports; the client's own by default, so no update is forced.
Store.AppVersion = app.Configuration["app-version"] ?? "1.0.0";

// Every static class in MeetingServer.Routes with "public static void Map(WebApplication app)" adds its routes.
foreach (var type in typeof(Api).Assembly.GetTypes()
    .Where(t => t.Namespace == "MeetingServer.Routes" && t.IsAbstract && t.IsSealed)
    .OrderBy(t => t.Name))
{
    type.GetMethod("Map", BindingFlags.Public | BindingFlags.Static, new[] { typeof(WebApplication) })
        ?.Invoke(null, new object[] { app });
}

app.Run();
