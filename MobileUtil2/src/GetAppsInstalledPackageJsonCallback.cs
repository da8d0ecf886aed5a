namespace MobileUtil2
{
    /// <summary>
    /// Receives the installed apps' package names as JSON (IphoneMobile.GetPackagesName).
    /// </summary>
    public delegate void GetAppsInstalledPackageJsonCallback(string json);
}
