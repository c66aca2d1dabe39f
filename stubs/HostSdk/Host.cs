// Stand-in for the host SDK's runtime, settings and analytics: this machine's identity, the UI
// culture, and the host's settings store kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Rhino.Runtime
{
  public static class HostUtils
  {
    public static Guid DeviceId => StableGuid("device:" + Environment.MachineName);
    public static string DeviceName => Environment.MachineName;
    public static bool RunningOnOSX => OperatingSystem.IsMacOS();

    internal static Guid StableGuid(string seed) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(seed)));
  }
}

namespace Rhino.UI
{
  public static class Analytics
  {
    public static Guid UserId => Runtime.HostUtils.StableGuid("user:" + Environment.UserName + "@" + Environment.MachineName);
  }
}

namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    public static int LanguageIdentifier => CultureInfo.CurrentUICulture.LCID;
  }
}

namespace Rhino
{
  public class PersistentSettings
  {
    public static PersistentSettings RhinoAppSettings { get; } = new PersistentSettings();

    /// <summary>
    /// Values live only in this dictionary and are lost when the process ends, unlike the host's
    /// settings, which are kept between sessions.
    /// </summary>
    readonly Dictionary<string, string> values = new Dictionary<string, string>();

    public string GetString(string name, string defaultValue) =>
      values.TryGetValue(name, out var value) ? value : defaultValue;

    public int GetInteger(string name, int defaultValue) =>
      values.TryGetValue(name, out var value) && int.TryParse(value, out var number) ? number : defaultValue;

    public void SetString(string name, string value) => values[name] = value;
  }
}
