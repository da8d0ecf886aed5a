namespace UiResource
{
    /// <summary>
    /// Downloader of a UI or theme resource package, held by <see cref="ResourcePackage"/>.
    /// </summary>
    public class ResourcePackageDownloader
    {
    }
}
