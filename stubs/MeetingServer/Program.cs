// Stand-in for the meeting service that the client talks to (see README). In memory, no database.
// Each file under Routes/ holds one area's routes in a static class with `public static void Map(WebApplication app)`;
// they are all found and mapped here.
using System.Reflection;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
app.UseWebSockets();
foreach (var type in typeof(MeetingServer.Api).Assembly.GetTypes())
{
    if (type.Namespace == "MeetingServer.Routes")
        type.GetMethod("Map", BindingFlags.Public | BindingFlags.Static, new[] { typeof(WebApplication) })?.Invoke(null, new object[] { app });
}
app.Run();
