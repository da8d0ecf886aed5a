using Adb;

namespace NewAdbDeviceWatcher
{
    /// <summary>
    /// Told by the watcher, on the thread that makes the change, of its state changes and of each
    /// device it adds or removes.
    /// </summary>
    public interface NewAdbDeviceWatcherListener
    {
        void onStateChanged(NewAdbDeviceWatcherState state);

        void onDeviceAdd(AdbDevice device);

        void onDeviceRemove(AdbDevice device);
    }
}
