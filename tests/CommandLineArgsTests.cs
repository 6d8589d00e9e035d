/*
 * Tests how SetCulture reads the test culture from the command line.
 */
using RocketHelpers;
using Xunit;

namespace RocketApp.Tests
{
  public class CommandLineArgsTests
  {
    [Fact]
    public void ParameterGivesTheTestCultureOrTheDefault()
    {
      var args = new CommandLineArgs(new[] { "/crash", "/testculture:fr-FR", "/Other:x" });
      Assert.Equal("fr-FR", args.Parameter("TestCulture", null));
      Assert.Equal("en-US", new CommandLineArgs(new[] { "/crash", "/Other:x" })
        .Parameter("TestCulture", "en-US"));
    }
  }
}
