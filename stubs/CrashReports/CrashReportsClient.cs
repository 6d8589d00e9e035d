/*
 * Stand-in for the maker's crash-report client, whose library and reporting service can't be had
 * here. Instead of sending reports, it writes each unhandled exception to standard error with the
 * app ID and the support address.
 */
using System;

namespace IXDEFEN.CrashReports
{
  /// <summary>
  /// Reports the app's unhandled exceptions.
  /// </summary>
  public static class CrashReportsClient
  {
    /// <summary>
    /// Starts reporting unhandled exceptions for the given app.
    /// </summary>
    public static void Configure(string appId, string supportUrl, string supportText)
    {
      AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
        Console.Error.WriteLine(
          "Crash report for app {0} (support: {1}, {2}):{3}{4}",
          appId, supportText, supportUrl, Environment.NewLine, e.ExceptionObject);
    }
  }
}
