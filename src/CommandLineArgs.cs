/*
 * Reads named parameters, written /Name:value, from an app's command-line arguments. Names are
 * matched ignoring case; the first argument with the name gives the value.
 */
using System;
using System.Linq;

namespace RocketHelpers
{
  /// <summary>
  /// The command-line arguments of an app.
  /// </summary>
  public class CommandLineArgs
  {
    /// <summary>
    /// Wraps the given command-line arguments.
    /// </summary>
    public CommandLineArgs(string[] args)
    {
      _args = args;
    }

    /// <summary>
    /// Returns the value of the argument written <c>/name:value</c>, or
    /// <paramref name="defaultValue"/> when there is none.
    /// </summary>
    public string Parameter(string name, string defaultValue)
    {
      var prefix = "/" + name + ":";
      var arg = _args.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
      return arg != null ? arg.Substring(prefix.Length) : defaultValue;
    }

    readonly string[] _args;
  }
}
