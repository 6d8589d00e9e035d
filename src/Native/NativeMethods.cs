/*
 * Declares the user32.dll calls that bring another instance's main window to the front.
 */
using System;
using System.Runtime.InteropServices;

namespace RocketApp.Native
{
  /// <summary>
  /// How ShowWindow shows a window.
  /// </summary>
  public enum WindowShowStyle
  {
    /// <summary>Activates and displays a minimized or maximized window at its
    /// original size and position (SW_RESTORE).</summary>
    Restore = 9
  }

  internal static class NativeMethods
  {
    /// <summary>
    /// Brings the given window to the foreground and activates it.
    /// </summary>
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Sets how the given window is shown.
    /// </summary>
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);
  }
}
