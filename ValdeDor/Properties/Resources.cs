using System.Drawing;
using System.Reflection;

namespace ValdeDor.Properties
{
  /// <summary>
  /// The pictures embedded in the updater: blank placeholders for the art.
  /// </summary>
  internal static class Resources
  {
    public static Image Background
    {
      get { return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ValdeDor.Properties.Background.png")); }
    }

    public static Icon UpdateTrackerIcon
    {
      get { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("ValdeDor.Properties.UpdateTrackerIcon.ico")); }
    }
  }
}
