// Stand-in for Backtrace.Types.BacktraceResultStatus of the Backtrace client library.

namespace Backtrace.Types;

public enum BacktraceResultStatus
{
    /// <summary>The server did not take the report (unreachable or an error status).</summary>
    ServerError,
    /// <summary>The client's limit of reports per minute was reached; the report was not sent.</summary>
    LimitReached,
    /// <summary>There was nothing to send.</summary>
    Empty,
    /// <summary>The server took the report.</summary>
    Ok,
}
