using System.Drawing;

/// <summary>
/// The server program's icons: Config mode's and Server mode's. Their art is not part of this
/// source, so both are the blank placeholder (art\blank.ico).
/// </summary>
static class IconResources
{
    public static readonly Icon SERVER_ICON = new Icon(typeof(IconResources).Assembly.GetManifestResourceStream("blank.ico"));
    public static readonly Icon WORK_ICON = new Icon(typeof(IconResources).Assembly.GetManifestResourceStream("blank.ico"));
}
