/*
 * Provides a WPF application base that, on startup, sets a test UI culture, throws a test crash
 * when asked, repairs user settings that fail to load and, when given an ID, lets only one
 * instance run. The constructor stores the settings and singleton ID, and OnStartup uses them in a
 * fixed order: culture, crash check, settings repair, then the instance check. A named mutex
 * created in OnStartup is held until OnExit disposes it. A second instance brings the other window
 * to the front and shuts itself down before the base startup runs.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using IXDEFEN.CrashReports;
using RocketApp.Native;
using RocketHelpers;

namespace RocketApp
{
  /// <summary>
  /// An expanded WPF <see cref="Application"/> that supports a sensible
  /// structure for IXDEFEN WPF apps.
  /// </summary>
  /// <remarks>This app specifically makes the following improvements to WPF
  /// applications:
  /// <ul>
  /// <li>Prevents multiple instances from running at the same time
  /// (optional).</li>
  /// <li>Restores the first instance window to the foreground when you try to
  /// start a second one.</li>
  /// <li>Fixes a common user settings corruption</li>
  /// <li>Crashes when the command line includes /CRASH.</li>
  /// </ul>
  /// </remarks>
  public class RocketApplication : Application
  {
    /// <summary>
    /// Creates a rocket application.
    /// </summary>
    /// <param name="settings">(Optional) The user settings to manage.</param>
    /// <param name="singletonID">(Optional) An app instance ID that, if
    /// specified, will prevent multiple instances of this app from running at
    /// the same time.</param>
    /// <param name="hockeyAppID">An optional HockeyApp ID. Crash reporting is
    /// only configured when it is passed in.
    /// </param>
    protected RocketApplication(
      ApplicationSettingsBase settings = null, string singletonID = null, string hockeyAppID = null)
    {
      _settings = settings;
      _singletonID = singletonID;

      // Crash reporting is set up only when an ID is passed; otherwise the client is never
      // configured.
      if (hockeyAppID != null)
        ConfigureCrashHelper(hockeyAppID);
    }

    private void ConfigureCrashHelper(string hockeyAppID)
    {
      CrashReportsClient.Configure(
        hockeyAppID, "http://go.vendor.example/support", "vendor.example/support"
      );
    }

    /// <summary>
    /// Initializes the rocket application and handles the propagation of
    /// command-line arguments on Windows.
    /// </summary>
    /// <remarks><para>
    /// This method was added to allow RocketApp to add command-line arguments,
    /// and support singleton operation.
    /// </para></remarks>
    protected override void OnStartup(StartupEventArgs e)
    {
      // The culture is applied first, so every later step and all UI created afterwards use it.
      SetCulture(e);
      // Each argument is lower-cased and must equal "/crash" exactly, so "/CRASH" and "/Crash"
      // match but "-crash" or "/crash:1" do not.
      if (e.Args.Select(arg => arg.ToLower()).Contains("/crash"))
        throw new TestCrashException();
      
      if (_settings != null)
        UserSettingsHelper.FixCorruptUserSettings(_settings);

      if (_singletonID != null)
      {
        // Passing true makes the process that creates the named mutex its owner; a later process
        // opening the same name does not get ownership.
        _backgroundSingletonMutex = new Mutex(true, _singletonID);

        // A zero timeout tests ownership without blocking: the owning thread gets true again,
        // while a process whose mutex is held by another instance gets false at once.
        if (!_backgroundSingletonMutex.WaitOne(0))
        {
          RestoreFirstInstanceWindow();
          // Returning here skips base.OnStartup, so the Startup event never fires for the second
          // instance.
          Shutdown();
          return;
        }
      }

      base.OnStartup(e);
    }
    
    // adding the ability to specify a culture as a startup parameter so that we are able to test
    // in different cultures and be able to catch localization issues before release
    private void SetCulture(StartupEventArgs e)
    {
      var cultureName = GetTestCultureNameFromRegistry();

      // The command-line value is read only when the registry gave null, so a registry setting
      // overrides "TestCulture" on the command line.
      cultureName = cultureName ?? new CommandLineArgs(e.Args).Parameter("TestCulture", null);

      if (cultureName != null)
      {
        // An unknown culture name makes the constructor throw CultureNotFoundException out of
        // startup; only the UI culture changes, so number and date formatting stay as they were.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);
      }
    }

    private string GetTestCultureNameFromRegistry()
    {
      // The current user's hive is searched before the machine's, so a per-user value wins.
      RegistryKey[] hives = { Registry.CurrentUser, Registry.LocalMachine };
      foreach (var hive in hives)
      {
        using (var key = hive.OpenSubKey(@"SOFTWARE\IXDEFEN"))
        {
          if (key != null)
          {
            // The "as string" cast treats a value of another registry type, such as a DWORD, the
            // same as a missing one.
            string ret = key.GetValue("TestCulture") as string;
            if (ret != null)
              return ret;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Called when the application is exiting (for any reason.)
    /// </summary>
    /// <remarks>This virtual implementation will release sub-objects allocated in
    /// the base class's <see cref="OnStartup"/>. If you override, you should
    /// call <c>base.OnExit(e);</c> before performing your own shutdown.
    /// </remarks>
    protected override void OnExit(ExitEventArgs e)
    {
      base.OnExit(e);     

      // The null-conditional call covers apps started without a singleton ID, and clearing the
      // field stops a second dispose.
      _backgroundSingletonMutex?.Dispose();
      _backgroundSingletonMutex = null;
    }

    /// <summary>
    /// Finds and restores the main window of the first other instance of this
    /// app currently running.
    /// </summary>
    void RestoreFirstInstanceWindow()
    {
      var currentProcess = Process.GetCurrentProcess();

      // Instances are matched only by process name, and the loop stops at the first one that is
      // not this process.
      foreach (var p in Process.GetProcessesByName(currentProcess.ProcessName))
      {
        if (p.Id != currentProcess.Id)
        {
          NativeMethods.SetForegroundWindow(p.MainWindowHandle);
          NativeMethods.ShowWindow(p.MainWindowHandle, WindowShowStyle.Restore);
          break;
        }
      }
    }

    readonly ApplicationSettingsBase _settings;
    readonly string _singletonID;
    Mutex _backgroundSingletonMutex;
  }
}
