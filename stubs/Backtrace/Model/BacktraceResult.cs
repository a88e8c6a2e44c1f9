// Stand-in for Backtrace.Model.BacktraceResult of the Backtrace client library: what became of one
// report.

using Backtrace.Types;

namespace Backtrace.Model;

public class BacktraceResult
{
    public BacktraceResultStatus Status { get; set; }

    /// <summary>
    /// The server's answer (Ok) or the error (ServerError).
    /// </summary>
    public string? Message { get; set; }

    /// <summary>
    /// The id the report was sent with.
    /// </summary>
    public string? Uuid { get; set; }
}
