using System;

namespace ValidationClient
{
  static class Util
  {
    /// <summary>
    /// Writes a timestamped line to standard error, away from the wizard's screen.
    /// </summary>
    public static void Log(string format, params object[] args)
    {
      var message = args.Length == 0 ? format : string.Format(format, args);
      Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} {message}");
    }
  }
}
