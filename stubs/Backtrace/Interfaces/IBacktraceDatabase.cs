// Stand-in for Backtrace.Interfaces.IBacktraceDatabase of the Backtrace client library: the
// offline store of unsent reports. The app passes none, so no member is needed.

namespace Backtrace.Interfaces;

public interface IBacktraceDatabase
{
}
