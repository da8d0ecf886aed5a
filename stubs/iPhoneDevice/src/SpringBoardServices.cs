// Stand-in for Apple's device library (iTunesMobileDevice.dll) and an iPhone: the springboardservices
// service. Every app of apps.txt has an icon on the home screen; its picture is icons/<bundle id>.png
// of the iPhone's folder, else a plain one.
using System;
using System.Collections.Generic;

namespace iPhoneDevice
{
    /// <summary>
    /// A connection to the springboardservices service.
    /// </summary>
    public class SpringBoardServices
    {
        private readonly AMService mService;

        public SpringBoardServices(AMService service)
        {
            if (service == null || service.Name != AMDevice.SPRINGBOARD_SERVICE)
            {
                throw new ArgumentException("not the springboardservices service");
            }
            mService = service;
        }

        /// <summary>
        /// getIconState: the home screen's icons, each with displayIdentifier and displayName.
        /// </summary>
        public int GetIconState(out List<Dictionary<string, string>> icons)
        {
            icons = new List<Dictionary<string, string>>();
            int error = mService.Device.Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            foreach (AppLine app in mService.Device.Folder.ReadApps())
            {
                icons.Add(new Dictionary<string, string> { { "displayIdentifier", app.Id }, { "displayName", app.Name } });
            }
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// getIconPNGData: an app's icon as PNG.
        /// </summary>
        public int GetIconPNGData(string bundleId, out byte[] png)
        {
            png = null;
            int error = mService.Device.Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            if (!mService.Device.Folder.ReadApps().Exists(a => a.Id == bundleId))
            {
                return AMDError.kAMDNotFoundError;
            }
            png = mService.Device.Folder.IconPng(bundleId);
            return AMDError.kAMDSuccess;
        }
    }
}
