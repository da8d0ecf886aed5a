using System;
using System.Collections.Generic;
using System.IO;
using Adb;
using ClientUtils;
using NewAndroidConnectionGui;
using Tests.Adb;
using Tests.MobileSentry;
using Tools;
using USB;
using WelraLix;
using WindowsDevices;
using Xunit.Sdk;

namespace Tests.WelraLix
{
    /// <summary>
    /// Runs a test of the client in an application domain of its own. The client stands on
    /// process-wide singletons (the phone manager, the task, silent and install managers) that the
    /// tests of those parts make for themselves, and Destroy stops them; here each test has fresh
    /// ones. The test gets the web server stand-in's base URL and data folder.
    /// </summary>
    internal sealed class ClientDomain : MarshalByRefObject
    {
        public static void Run(Action<string, string> test, string serverUrl, string serverDataDir)
        {
            AppDomain domain = AppDomain.CreateDomain("WelraLix client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                ClientDomain runner = (ClientDomain)domain.CreateInstanceAndUnwrap(typeof(ClientDomain).Assembly.FullName, typeof(ClientDomain).FullName);
                string failure = runner.RunHere(test, serverUrl, serverDataDir);
                if (failure != null)
                {
                    throw new XunitException(failure);
                }
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// The client as the program makes it (GetInstance, then the task and silent managers'
        /// Init), its phone manager watching the adb stand-in of the phone, not plugged yet.
        /// </summary>
        public static VelrinixClient MakeClient(TestPhone phone, string taskDbPath)
        {
            SearchClient.Detector();
            global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.RedefineAdbPort(phone.Port);
            AdbClient.AdbPort = phone.Port;
            PluggedPhones.Dirs = new List<string>();
            USBClient.GetInstance().update();
            HtmlConnectionWizard.GetInstance().CallJSMethedHandler = (method, data) => { };
            VersionInfo version = new VersionInfo { ClientTypeMode = ClientTypeMode.SEARCH };
            VelrinixClient client = VelrinixClient.GetInstance(null, version, true);
            client.GetTaskManager().Init(ClientTypeMode.SEARCH, taskDbPath);
            client.GetSilentManager().Init(ClientTypeMode.SEARCH);
            return client;
        }

        public string RunHere(Action<string, string> test, string serverUrl, string serverDataDir)
        {
            try
            {
                test(serverUrl, serverDataDir);
                return null;
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }
    }
}
