using System.Diagnostics;

[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources {
    private static System.Resources.ResourceManager resourceMan;
    private static System.Globalization.CultureInfo resourceCulture;

    internal ImageResources() {
    }

    private static System.Resources.ResourceManager ResourceManager() {
        if (resourceMan == null) {
            resourceMan = new System.Resources.ResourceManager("ImageResources", typeof(ImageResources).Assembly);
        }
        return resourceMan;
    }

    private static System.Drawing.Bitmap GetImage(string name) {
        return (System.Drawing.Bitmap)ResourceManager().GetObject(name, resourceCulture);
    }

    internal static System.Drawing.Bitmap ButtonTop() { return GetImage("ButtonTop"); }
    internal static System.Drawing.Bitmap ButtonTopActive() { return GetImage("ButtonTopActive"); }
    internal static System.Drawing.Bitmap Logo() { return GetImage("Logo"); }
    internal static System.Drawing.Bitmap LogBackground() { return GetImage("LogBackground"); }
    internal static System.Drawing.Bitmap BurnButton() { return GetImage("BurnButton"); }
    internal static System.Drawing.Bitmap BurnButtonHover() { return GetImage("BurnButtonHover"); }
    internal static System.Drawing.Bitmap DownloadButton() { return GetImage("DownloadButton"); }
    internal static System.Drawing.Bitmap DownloadButtonHover() { return GetImage("DownloadButtonHover"); }
}
