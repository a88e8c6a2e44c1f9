// Stand-in for the crash report service (Backtrace) that the app's BacktraceExceptionReporter
// submits to ("ErrorReportAddress" in the app's appsettings.json: POST reports). It keeps each
// report (the JSON the client sends) in memory and answers as the service does, with the id it
// took it under; GET reports lists them, newest last.

using System.Text.Json;

namespace Renroza.ApiServer;

public static class ReportRoutes
{
    public static void MapReports(this WebApplication app)
    {
        var reports = new List<JsonElement>();

        app.MapPost("reports", async (HttpRequest request) =>
        {
            JsonElement report;
            try
            {
                using var document = await JsonDocument.ParseAsync(request.Body);
                report = document.RootElement.Clone();
            }
            catch (JsonException)
            {
                return Results.BadRequest();
            }

            var id = report.TryGetProperty("uuid", out var uuid) ? uuid.GetString() : null;
            lock (reports)
                reports.Add(report);

            return Results.Ok(new { response = "ok", _rxid = id ?? Guid.NewGuid().ToString() });
        });

        app.MapGet("reports", () =>
        {
            lock (reports)
                return Results.Ok(reports.ToList());
        });
    }
}
