// Stand-in for the online service the app talks to (ServerAddress in the app's appsettings.json):
// an ASP.NET Core minimal API bound to 127.0.0.1, with the routes the client calls and its state
// in memory. Each area maps its routes from its own file (AuthRoutes.cs, BlobRoutes.cs,
// NotificationRoutes.cs, ...) through one app.MapXxx() line below.
//
//   dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
//
// Reply rules the client relies on: an endpoint with nothing to return answers 204, a string is
// returned as a JSON string, a 400 carries BadRequestPayload (or the route's own error type), 401
// means the access token was refused (the client refreshes once), 402 names "tabLibrary" or
// "personalTab" when a premium plan is needed. Every reply carries X-Server-Time.

namespace Renroza.ApiServer;

public class Program
{
    public static async Task Main(string[] args)
    {
        var app = Build(args);
        await app.RunAsync();
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        // Requests are not logged one by one; the start address and the printed codes remain.
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

        // The state every area can reach: accounts and sessions, notifications, the blob store.
        builder.Services.AddSingleton<Accounts>();
        builder.Services.AddSingleton<NotificationCenter>();
        builder.Services.AddSingleton<BlobStore>();

        var app = builder.Build();

        // The client keeps the last server time as its trusted clock.
        app.Use(async (context, next) =>
        {
            context.Response.OnStarting(() =>
            {
                context.Response.Headers["X-Server-Time"] = DateTimeOffset.UtcNow.ToString("O");
                return Task.CompletedTask;
            });
            await next();
        });

        // The client's connectivity probe (ConnectivityCheckAddress).
        app.MapGet("generate_204", () => Results.NoContent());

        app.MapAuth();
        app.MapBlobs();
        app.MapNotifications();
        app.MapLibrary();
        app.MapHandpans();
        app.MapSync();
        app.MapReports();
        app.MapCourses();
        app.MapAccount();

        return app;
    }

    /// <summary>
    /// Starts the server in this process on a free loopback port, for tests. Stop it with
    /// StopAsync (or DisposeAsync) on the returned app.
    /// </summary>
    public static async Task<(WebApplication App, string Address)> StartAsync()
    {
        var app = Build(["--urls", "http://127.0.0.1:0"]);
        await app.StartAsync();
        return (app, app.Urls.First());
    }
}
