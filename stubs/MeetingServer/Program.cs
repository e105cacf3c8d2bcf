// Stand-in for the meeting service that the client talks to (see README). In memory, no database.
// Each file under Routes/ holds one area's routes in a static class with `public static void Map(WebApplication app)`;
// they are all found and mapped here.
// Started with: dotnet run --project stubs/MeetingServer -- --urls http://127.0.0.1:5080 [--app-version 1.0.0]
using System.Reflection;

var builder = WebApplication.CreateBuilder(args);
// Keeps the console readable: SMS codes and QR sessions are printed there.
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
// The version GET /api/app/version/new reports; the client's own by default, so no update is forced.
MeetingServer.Store.AppVersion = app.Configuration["app-version"] ?? "1.0.0";
app.UseWebSockets();
foreach (var type in typeof(MeetingServer.Api).Assembly.GetTypes())
{
    if (type.Namespace == "MeetingServer.Routes")
        type.GetMethod("Map", BindingFlags.Public | BindingFlags.Static, new[] { typeof(WebApplication) })?.Invoke(null, new object[] { app });
}
app.Run();
