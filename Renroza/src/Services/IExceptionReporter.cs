namespace Renroza.Services;

/// <summary>
/// Sends an exception to the crash report service.
/// </summary>
public interface IExceptionReporter
{
    void Report(Exception e);

    Task ReportAsync(Exception e);
}
