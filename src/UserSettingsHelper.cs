/*
 * Detects user settings that fail to load and replaces them with defaults. It opens both the
 * roaming and the roaming-plus-local user configuration. A configuration error from either one
 * deletes the settings file that the error names and saves reset values. When the error names no
 * file, the path is taken from whichever level opens first, and when no file exists at that path,
 * the local and roaming folder prefixes are swapped.
 */
using System;
using System.Configuration;
using System.IO;

namespace RocketApp
{
  internal static class UserSettingsHelper
  {
    /// <summary>
    /// Attempts to detect common corruption in user settings and fix it.
    /// </summary>
    public static void FixCorruptUserSettings(ApplicationSettingsBase settings)
    {
      // We expect that one of these attempts will throw a configuration exception.
      // If not, settings are good... otherwise we'll delete the file.
      try
      {
        // Both levels are opened only to see whether they throw; an error from either one leads to
        // the repair.
        ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);
        ConfigurationManager.OpenExeConfiguration(
          ConfigurationUserLevel.PerUserRoamingAndLocal);
      }
      catch (ConfigurationErrorsException ex)
      {
        // When this happens we should delete the file and write new settings if
        // possible (if it doesn't throw again ^_^)

        var userSettingsFilePath = ex.Filename ?? GetUserSettingsFilePath();
        // Only an existing file is deleted; Reset and Save then write the default values.
        if (File.Exists(userSettingsFilePath))
          File.Delete(userSettingsFilePath);
        settings.Reset();
        settings.Save();
      }
    }

    static string GetUserSettingsFilePath()
    {
      var ret = GetAnyUserSettingsFilePath();

      // If there is a problem finding the file, then replace the application data
      // folder with the local application data folder; or vice versa

      if (File.Exists(ret))
        return ret;

      var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      // Trimming separators and adding one back leaves exactly one trailing separator, so the
      // prefix test below ends at a folder boundary.
      local = local.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      var appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      appdata = appdata.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

      if (ret.StartsWith(local))
        ret = appdata + ret.Substring(local.Length);
      else if (ret.StartsWith(appdata))
        ret = local + ret.Substring(appdata.Length);

      return ret;
    }

    /// <summary>
    /// Get one valid user settings path
    /// </summary>
    /// <returns>Valid user settings path</returns>
    static string GetAnyUserSettingsFilePath()
    {
      try
      {
        return ConfigurationManager.OpenExeConfiguration(
          ConfigurationUserLevel.PerUserRoaming).FilePath;
      }
      catch (ConfigurationErrorsException)
      {
        // If this call also throws, the exception leaves this method and, coming from a catch
        // block, also leaves FixCorruptUserSettings.
        return ConfigurationManager.OpenExeConfiguration(
          ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
      }
    }
  }
}
