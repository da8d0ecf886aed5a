namespace IphoneMobileCore
{
    /// <summary>
    /// Marks an object that follows an iPhone install; InstallApplication takes one, or null.
    /// </summary>
    public interface ProgressCallBack
    {
    }
}
