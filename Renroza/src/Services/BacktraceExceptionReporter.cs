/*
 * Sends exceptions to the Backtrace address read from configuration, tagging each with layer
 * "Client". Both constructors build the client through Init. Report starts the send without
 * awaiting it, while ReportAsync awaits it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Backtrace;
using Renroza;
using Renroza.Services;
using Backtrace.Interfaces;
using Microsoft.Extensions.Configuration;

namespace Renroza.Services;

public class BacktraceExceptionReporter : IExceptionReporter
{
  private Backtrace.BacktraceClient? _client;
  /// <summary>
  /// This stays null when the configuration-only constructor is used.
  /// </summary>
  private readonly ApplicationSettings? _appSettings;

  // The submission address is "ErrorReportAddress" in appsettings.json.
  private void Init(IConfiguration configuration)
  {
    var credentials =
        new Backtrace.Model.BacktraceCredentials(
            configuration["ErrorReportAddress"]!);
    _client = new Backtrace.BacktraceClient(credentials, (Dictionary<string, object>)null!, (IBacktraceDatabase)null!, 3u);
    // Caps how many reports this client sends a minute.
    _client.SetClientReportLimit(30);
  }

  public BacktraceExceptionReporter(ApplicationSettings appSettings, IConfiguration configuration)
  {
    _appSettings = appSettings;
    Init(configuration);
  }

  public BacktraceExceptionReporter(IConfiguration configuration)
  {
    Init(configuration);
  }

  public void Report(Exception e)
  {
    // Any OperationCanceledException, including subclasses, returns before the setting lookup or
    // the send.
    if (e is OperationCanceledException) return;

    try
    {
      // With no settings object the expression falls back to true, so reports go out. Only an
      // explicit false stops them.
      if (!(_appSettings?.Get<bool>(s => s.SendAutomaticErrorReport) ?? true)) return;

      // The returned task is discarded, so a failure inside it after this call returns never
      // reaches the catch below.
      _ = _client!.Send(e, new Dictionary<string, object> { { "layer", "Client" } }, null);
    }
    catch
    {
      // safely ignore any error on telemetry reporting
    }
  }

  public async Task ReportAsync(Exception e)
  {
    if (e is OperationCanceledException) return;

    try
    {
      if (!(_appSettings?.Get<bool>(s => s.SendAutomaticErrorReport) ?? true)) return;

      var backtraceResult = await _client!.SendAsync(e, new Dictionary<string, object> { { "layer", "Client" } }, null).ConfigureAwait(false);
      var state = backtraceResult.Status;
    }
    catch
    {
      // safely ignore any error on telemetry reporting
    }
  }
}
