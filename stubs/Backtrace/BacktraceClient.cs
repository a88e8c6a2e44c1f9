// Stand-in for Backtrace.BacktraceClient of the Backtrace client library: builds a report from an
// exception (type, message, stack trace, the client's and the call's attributes) and posts it as
// JSON to the submission address of the credentials, at most reportPerMin reports a minute
// (0: no limit).

using System.Diagnostics;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text.Json;
using Backtrace.Interfaces;
using Backtrace.Model;
using Backtrace.Types;

namespace Backtrace;

public class BacktraceClient
{
    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(15) };

    private readonly BacktraceCredentials _credentials;
    private readonly Dictionary<string, object> _attributes;
    private readonly object _lock = new();
    private readonly Queue<DateTime> _sentTimes = new();
    private uint _reportPerMin;

    /// <summary>
    /// The database argument is ignored in this stub, so no unsent report is kept; in the Backtrace
    /// library a database stores reports for later sending.
    /// </summary>
    public BacktraceClient(BacktraceCredentials backtraceCredentials, Dictionary<string, object>? attributes = null,
        IBacktraceDatabase? database = null, uint reportPerMin = 3)
    {
        _credentials = backtraceCredentials;
        _attributes = attributes ?? new Dictionary<string, object>();
        _reportPerMin = reportPerMin;
    }

    public void SetClientReportLimit(uint reportPerMin)
    {
        lock (_lock)
            _reportPerMin = reportPerMin;
    }

    /// <summary>
    /// attachmentPaths is ignored in this stub, so no file goes with the report, unlike the
    /// Backtrace library, which attaches the listed files.
    /// </summary>
    public BacktraceResult Send(Exception exception, Dictionary<string, object>? attributes = null, List<string>? attachmentPaths = null)
    {
        var (report, uuid) = BuildReport(exception, attributes);
        if (!TakeSlot())
            return new BacktraceResult { Status = BacktraceResultStatus.LimitReached, Uuid = uuid };

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, _credentials.SubmitUrl) { Content = JsonContent.Create(report) };
            using var response = _http.Send(request);
            using var reader = new StreamReader(response.Content.ReadAsStream());
            return ToResult(response, reader.ReadToEnd(), uuid);
        }
        catch (Exception e)
        {
            return new BacktraceResult { Status = BacktraceResultStatus.ServerError, Message = e.Message, Uuid = uuid };
        }
    }

    /// <summary>
    /// attachmentPaths is ignored here too, so no file goes with the report, unlike the Backtrace
    /// library.
    /// </summary>
    public async Task<BacktraceResult> SendAsync(Exception exception, Dictionary<string, object>? attributes = null, List<string>? attachmentPaths = null)
    {
        var (report, uuid) = BuildReport(exception, attributes);
        if (!TakeSlot())
            return new BacktraceResult { Status = BacktraceResultStatus.LimitReached, Uuid = uuid };

        try
        {
            using var response = await _http.PostAsJsonAsync(_credentials.SubmitUrl, report).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return ToResult(response, body, uuid);
        }
        catch (Exception e)
        {
            return new BacktraceResult { Status = BacktraceResultStatus.ServerError, Message = e.Message, Uuid = uuid };
        }
    }

    private static BacktraceResult ToResult(HttpResponseMessage response, string body, string uuid)
    {
        return new BacktraceResult
        {
            Status = response.IsSuccessStatusCode ? BacktraceResultStatus.Ok : BacktraceResultStatus.ServerError,
            Message = body,
            Uuid = uuid,
        };
    }

    /// <summary>
    /// True when one more report fits in the last minute's limit (and counts it).
    /// </summary>
    private bool TakeSlot()
    {
        lock (_lock)
        {
            if (_reportPerMin == 0)
                return true;

            var now = DateTime.UtcNow;
            while (_sentTimes.Count > 0 && now - _sentTimes.Peek() >= TimeSpan.FromMinutes(1))
                _sentTimes.Dequeue();

            if (_sentTimes.Count >= _reportPerMin)
                return false;

            _sentTimes.Enqueue(now);
            return true;
        }
    }

    private (Dictionary<string, object?> Report, string Uuid) BuildReport(Exception exception, Dictionary<string, object>? attributes)
    {
        var uuid = Guid.NewGuid().ToString();

        // The client's attributes, then the call's, then what the report itself knows.
        var allAttributes = new Dictionary<string, string?>();
        foreach (var (key, value) in _attributes)
            allAttributes[key] = value?.ToString();
        if (attributes != null)
            foreach (var (key, value) in attributes)
                allAttributes[key] = value?.ToString();
        allAttributes["error.type"] = "Exception";
        allAttributes["error.message"] = exception.Message;
        allAttributes["application"] = Process.GetCurrentProcess().ProcessName;
        allAttributes["uname.sysname"] = RuntimeInformation.OSDescription;
        allAttributes["hostname"] = Environment.MachineName;

        var report = new Dictionary<string, object?>
        {
            ["uuid"] = uuid,
            ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ["lang"] = "csharp",
            ["langVersion"] = RuntimeInformation.FrameworkDescription,
            ["agent"] = "backtrace-csharp",
            ["classifiers"] = new[] { exception.GetType().FullName },
            ["attributes"] = allAttributes,
            ["exception"] = new Dictionary<string, string?>
            {
                ["type"] = exception.GetType().FullName,
                ["message"] = exception.Message,
                ["stackTrace"] = exception.ToString(),
            },
        };
        return (report, uuid);
    }
}
