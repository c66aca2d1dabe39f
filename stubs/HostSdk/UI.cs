// Stand-in for the host SDK's UI helpers: localization (English only), the heading font and the
// icon library, which holds no art here, so every icon is a blank bitmap of the asked size.
using Eto.Drawing;

namespace Rhino.UI
{
  public static class Localization
  {
    public static string LocalizeString(string text, int id) => text;
  }

  public static class Fonts
  {
    public static HostFont HeadingFont => new HostFont(14);
  }

  public class HostFont
  {
    readonly float size;

    public HostFont(float size)
    {
      this.size = size;
    }

    public Font ToEto() => new Font(SystemFont.Bold, size);
  }
}

namespace Rhino.Resources
{
  public static class Icons
  {
    public static Image TryGet(string id, Size? size = null)
    {
      var asked = size ?? new Size(32, 32);
      return new Bitmap(asked.Width, asked.Height, PixelFormat.Format32bppRgba);
    }
  }
}

namespace Rhino.Resources.Assets
{
  public static class ResourceIds
  {
    public const string LicenseDiscovery_searchingPng = "LicenseDiscovery/searching.png";
    public const string LicenseDiscovery_wrongEmailPng = "LicenseDiscovery/wrongEmail.png";
    public const string LicenseDiscovery_emailPng = "LicenseDiscovery/email.png";
    public const string LicenseDiscovery_sendemailPng = "LicenseDiscovery/sendemail.png";
  }
}
