/*
 * Turns add and remove notifications from the shared ADB device watcher into the base class's
 * mobile add and remove events. Start opens ADB batch mode and subscribes to the watcher, and Stop
 * unsubscribes and then closes batch mode, so the two are meant to be called as a pair. Each added
 * device is wrapped in an AdbConnector, built from the stored APK path, start command and target,
 * and then in an AndroidMobile keyed by serial number. A removal looks up that map to find which
 * mobile to report. Both handlers share the map under one lock.
 */
using System.Collections.Generic;
using MobileConnector;
using MobileUtil2;
using Adb;
using NewAdbDeviceWatcher;
using Logger;

namespace MobileSentry
{
    public class AdbSentry : MobileSentry
    {
        /// <summary>
        /// Together with _startCmd and _target, this is stored only to be passed to every
        /// AdbConnector; all three stay null when the parameterless constructor is used.
        /// </summary>
        private string _apkPath;
        private string _startCmd;
        private string _target;

        /// <summary>
        /// Holds mobiles by serial number, and only serials found here produce a remove event.
        /// </summary>
        private Dictionary<string, AndroidMobile> _mobiles = new Dictionary<string, AndroidMobile>();

        /// <summary>
        /// Guards _mobiles so that add and remove handling never interleave.
        /// </summary>
        private object _eleLocker = new object();

        public AdbSentry()
        {
        }

        public AdbSentry(string apkPath, string startCmd, string target)
        {
            _apkPath = apkPath;
            _startCmd = startCmd;
            _target = target;
        }

        public override void Start()
        {
            // Calling Start twice subscribes the handlers twice, so each device would then be
            // announced twice.
            AdbClient.BeginBatchMode();

            var watcher = NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance();
            watcher.DeviceAddEvent += new AdbDeviceEventHandler(Watcher_DeviceAddEvent);
            watcher.DeviceRemoveEvent += new AdbDeviceEventHandler(Watcher_DeviceRemoveEvent);
        }

        public override void Stop()
        {
            var watcher = NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance();
            // Removing a freshly built delegate works because delegates compare equal by target
            // and method.
            watcher.DeviceAddEvent -= new AdbDeviceEventHandler(Watcher_DeviceAddEvent);
            watcher.DeviceRemoveEvent -= new AdbDeviceEventHandler(Watcher_DeviceRemoveEvent);

            AdbClient.EndBatchMode();
        }

        private void Watcher_DeviceAddEvent(AdbDevice e)
        {
            lock (_eleLocker)
            {
                Logger.Logger.GetLogger(this).InfoFormat("Watcher_DeviceAddEvent### serial={0}, state={1}", e.SerialNumber, e.State);

                AdbConnector connector = new AdbConnector(_apkPath, e, _startCmd, _target);
                AndroidMobile mobile = new AndroidMobile(connector);

                mobile.Id = e.SerialNumber;
                // The indexer is used instead of Add, so a serial seen again replaces its earlier
                // mobile rather than throwing.
                _mobiles[e.SerialNumber] = mobile;
                // The event is raised while the lock is held, so a removal for the same device
                // waits until subscribers return.
                onMobileAdd(this, mobile);
            }
        }

        private void Watcher_DeviceRemoveEvent(AdbDevice e)
        {
            // In debug builds removals are ignored: the mobile stays in the map and no remove
            // event is raised.
            if (Util.DebugVersion)
            {
                return;
            }

            lock (_eleLocker)
            {
                Logger.Logger.GetLogger(this).InfoFormat("Watcher_DeviceRemoveEvent### serial={0}, state={1}", e.SerialNumber, e.State);

                // A serial never added, such as one connected before Start, is only logged.
                if (_mobiles.ContainsKey(e.SerialNumber))
                {
                    var mobile = _mobiles[e.SerialNumber];
                    _mobiles.Remove(e.SerialNumber);
                    onMobileRemove(this, mobile);
                }

                Logger.Logger.GetLogger(this).InfoFormat("Watcher_DeviceRemoveEvent### after, serial={0}, state={1}", e.SerialNumber, e.State);
            }
        }
    }
}
