/*
 * Development exception reporter that ignores cancellations and otherwise breaks into an attached
 * debugger; also declares an exception type that carries only a message.
 */
using Avalonia.Platform.Storage;
using System.Diagnostics;

namespace Renroza.Services;

internal class DevelopmentExceptionReporter : IExceptionReporter
{
    public void Report(Exception e)
    {
        // Cancellations are routine, so they never break into the debugger.
        if (e is OperationCanceledException) return;

        var type = e.GetType();

        if (Debugger.IsAttached)
            Debugger.Break();
    }

    public Task ReportAsync(Exception e)
    {
        if (e is OperationCanceledException) return Task.CompletedTask;

        var type = e.GetType();
        
        if (Debugger.IsAttached)
            Debugger.Break();

        return Task.CompletedTask;
    }

}

public class AlreadyLoggedException(string message) : Exception(message) { }
