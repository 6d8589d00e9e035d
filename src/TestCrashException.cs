/*
 * The exception that RocketApplication throws on startup when the command line asks for a test
 * crash with /crash.
 */
using System;

namespace RocketApp
{
  /// <summary>
  /// A deliberate crash, thrown to test crash handling.
  /// </summary>
  public class TestCrashException : Exception
  {
  }
}
