// Stand-in for Backtrace.Model.BacktraceCredentials of the Backtrace client library: the address
// reports are submitted to.

namespace Backtrace.Model;

public class BacktraceCredentials
{
    public Uri SubmitUrl { get; }

    public BacktraceCredentials(string backtraceSubmitUrl)
    {
        SubmitUrl = new Uri(backtraceSubmitUrl);
    }
}
