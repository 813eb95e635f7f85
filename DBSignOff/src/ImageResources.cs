using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class ImageResources
{
	private static ResourceManager resourceManager;
	private static CultureInfo resourceCulture;

	internal ImageResources()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (object.ReferenceEquals(resourceManager, null))
		{
			resourceManager = new ResourceManager(StringResources.GetString(-1782767859), typeof(ImageResources).Assembly);
		}
		return resourceManager;
	}

	internal static CultureInfo GetResourceCulture()
	{
		return resourceCulture;
	}

	internal static void SetResourceCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static Icon GetCancelledIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782767932), resourceCulture);
	}

	internal static Bitmap GetBitmap02()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782767914), resourceCulture);
	}

	internal static Icon GetNoSelectionIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782767893), resourceCulture);
	}

	internal static Icon GetIcon04()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768000), resourceCulture);
	}

	internal static Bitmap GetCloseConnectionBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782767976), resourceCulture);
	}

	internal static Bitmap GetMoveDownBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782767949), resourceCulture);
	}

	internal static Bitmap GetAboutIconBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768060), resourceCulture);
	}

	internal static Bitmap GetBitmap08()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768044), resourceCulture);
	}

	internal static Icon GetIcon09()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768027), resourceCulture);
	}

	internal static Icon GetIcon10()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768007), resourceCulture);
	}

	internal static Icon GetIcon11()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768121), resourceCulture);
	}

	internal static Icon GetWarningsIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768101), resourceCulture);
	}

	internal static Bitmap GetBitmap13()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768085), resourceCulture);
	}

	internal static Icon GetNothingToRunIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768069), resourceCulture);
	}

	internal static Icon GetSuccessIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768180), resourceCulture);
	}

	internal static Icon GetIcon16()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768154), resourceCulture);
	}

	internal static Icon GetFolderIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768256), resourceCulture);
	}

	internal static Bitmap GetLoadFileBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768237), resourceCulture);
	}

	internal static Icon GetReadyIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768217), resourceCulture);
	}

	internal static Bitmap GetRunningBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768204), resourceCulture);
	}

	internal static Bitmap GetLogoBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768313), resourceCulture);
	}

	internal static Bitmap GetBitmap22()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768299), resourceCulture);
	}

	internal static Bitmap GetEditBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768283), resourceCulture);
	}

	internal static Icon GetProjectIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768269), resourceCulture);
	}

	internal static Icon GetProjectVersionIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768379), resourceCulture);
	}

	internal static Icon GetIcon26()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768356), resourceCulture);
	}

	internal static Bitmap GetRefreshBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782773915), resourceCulture);
	}

	internal static Icon GetIcon28()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768335), resourceCulture);
	}

	internal static Icon GetIcon29()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768445), resourceCulture);
	}

	internal static Bitmap GetBitmap30()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768424), resourceCulture);
	}

	internal static Icon GetScriptIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768408), resourceCulture);
	}

	internal static Icon GetScriptVersionIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768389), resourceCulture);
	}

	internal static Icon GetServerIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768493), resourceCulture);
	}

	internal static Icon GetIcon34()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768478), resourceCulture);
	}

	internal static Bitmap GetBitmap35()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768462), resourceCulture);
	}

	internal static Icon GetIcon36()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768569), resourceCulture);
	}

	internal static Icon GetIcon37()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768549), resourceCulture);
	}

	internal static Bitmap GetBitmap38()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768529), resourceCulture);
	}

	internal static Icon GetIcon39()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768514), resourceCulture);
	}

	internal static Bitmap GetMoveUpBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringResources.GetString(-1782768619), resourceCulture);
	}

	internal static Icon GetUserIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768604), resourceCulture);
	}

	internal static Icon GetIcon42()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768587), resourceCulture);
	}

	internal static Icon GetErrorIcon()
	{
		return (Icon)GetResourceManager().GetObject(StringResources.GetString(-1782768697), resourceCulture);
	}
}
