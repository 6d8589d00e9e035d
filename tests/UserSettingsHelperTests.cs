/*
 * Tests the repair of corrupt user settings. xunit.runner.json turns off test AppDomains, so the
 * test and the helper see the same user config file under Mono.
 */
using System.Configuration;
using System.IO;
using Xunit;

namespace RocketApp.Tests
{
  public class UserSettingsHelperTests
  {
    class Settings : ApplicationSettingsBase
    {
    }

    [Fact]
    public void FixCorruptUserSettingsDeletesOnlyTheFileThatFailsToLoad()
    {
      var roaming = ConfigurationManager.OpenExeConfiguration(
        ConfigurationUserLevel.PerUserRoaming).FilePath;
      var local = ConfigurationManager.OpenExeConfiguration(
        ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
      // Writing a file fails if its folder is missing, so both user config folders are created
      // first.
      Directory.CreateDirectory(Path.GetDirectoryName(roaming));
      Directory.CreateDirectory(Path.GetDirectoryName(local));
      try
      {
        // The truncated XML makes the roaming file fail to load; opening it again afterwards must
        // not throw.
        File.WriteAllText(roaming, "<configuration><userSettings");
        UserSettingsHelper.FixCorruptUserSettings(new Settings());
        ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);

        const string intact = "<configuration />";
        File.WriteAllText(roaming, intact);
        // Only the local file is corrupt now, so the intact roaming file must come through
        // unchanged.
        File.WriteAllText(local, "<configuration><userSettings");
        UserSettingsHelper.FixCorruptUserSettings(new Settings());
        Assert.Equal(intact, File.ReadAllText(roaming));
        ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

        // With both files intact, nothing may be deleted.
        File.WriteAllText(local, intact);
        UserSettingsHelper.FixCorruptUserSettings(new Settings());
        Assert.Equal(intact, File.ReadAllText(local));
      }
      finally
      {
        // Both files are removed even when an assertion fails, so later runs start without them.
        File.Delete(roaming);
        File.Delete(local);
      }
    }
  }
}
