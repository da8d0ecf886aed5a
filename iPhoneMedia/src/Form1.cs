using System;
using System.Collections.Generic;
using iPhoneDevice;
using MusicBeeIPod.IPodDevice.FileSystems;

namespace iPhoneMedia
{
    /// <summary>
    /// The device form: the first iPhone the device library finds, connected with a session open
    /// when the form is made; its services, its lockdown values and its file tool.
    /// </summary>
    public class Form1 : Mobole
    {
        private readonly AMDevice mDevice;

        private IphoneMobileFileTool mFileTool;

        /// <summary>
        /// Connects to the first attached iPhone; IsConnected tells whether that worked.
        /// </summary>
        public Form1()
        {
            Tool = new PhoneTool();
            List<AMDevice> devices = MobileDevice.AMDCopyArrayOfDevices();
            if (devices.Count == 0)
            {
                Logger.Logger.GetLogger(this).Info("no iPhone attached");
                return;
            }
            AMDevice device = devices[0];
            int error = device.AMDeviceConnect();
            if (error == AMDError.kAMDSuccess)
            {
                error = device.AMDeviceStartSession();
            }
            if (error != AMDError.kAMDSuccess)
            {
                Logger.Logger.GetLogger(this).Info("iPhone connect failed: " + error);
                device.AMDeviceDisconnect();
                return;
            }
            mDevice = device;
            IphonePrt = PhoneApi.AddBlockHandle(device);
            IsConnected = true;
            CommPath = new iPhonePath(VersionNumber, false, (Value("DeviceClass") ?? "") == "iPad");
            ATCClient = new ATCClient();
            filesytme = new DeviceFileSystem(path => FileTool.DeleteFile(path), (local, path) => FileTool.CopyToPhone(local, path, null),
                (path, local) => FileTool.DownFromPhone(path, local), path => FileTool.CreateDirectory(path));
        }

        /// <summary>
        /// Loads Apple's device library before a form is made: 0 (kAMDSuccess) when Apple Mobile
        /// Device Support is installed and running, else the library's error number.
        /// </summary>
        public static int PreLoadSomething()
        {
            SupportState support = MobileDevice.GetSupportState();
            Logger.Logger.GetLogger(typeof(Form1)).Info("Apple Mobile Device Support: " + support);
            return support == SupportState.Installed ? AMDError.kAMDSuccess : AMDError.kAMDNotConnectedError;
        }

        /// <summary>
        /// Opens the iPhone's music and video database (MediaData); the form's load handler.
        /// </summary>
        public void MediaInit(object sender, EventArgs e)
        {
            MediaData = new MediaData(this);
            Logger.Logger.GetLogger(this).Info("iPod database opened: " + MediaData.IPodCmmand.Tracks.Count + " tracks");
        }

        /// <summary>
        /// The iPhone's music and videos, set by MediaInit.
        /// </summary>
        public MediaData MediaData { get; private set; }

        /// <summary>
        /// Whether the form holds a connected iPhone.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// The device handle (AMDeviceRef).
        /// </summary>
        public IntPtr IphonePrt { get; private set; }

        /// <summary>
        /// The iPhone's UDID.
        /// </summary>
        public override string Identifier
        {
            get { return mDevice == null ? null : mDevice.Identifier; }
        }

        /// <summary>
        /// The AFC file tool, opened on first use.
        /// </summary>
        public override IphoneMobileFileTool FileTool
        {
            get
            {
                if (mFileTool == null && IsConnected)
                {
                    mFileTool = new IphoneMobileFileTool(IphonePrt, Tool, this);
                }
                return mFileTool;
            }
        }

        /// <summary>
        /// The phone's paths.
        /// </summary>
        public iPhonePath CommPath { get; private set; }

        /// <summary>
        /// The AirTraffic sync client.
        /// </summary>
        public ATCClient ATCClient { get; private set; }

        /// <summary>
        /// The device's file system for syncs (a DeviceFileSystem).
        /// </summary>
        public object filesytme { get; private set; }

        /// <summary>
        /// The model number, e.g. "MKQN2" (lockdown ModelNumber).
        /// </summary>
        public string ModelName
        {
            get { return Value("ModelNumber"); }
        }

        /// <summary>
        /// The model, e.g. "iPhone6,2" (lockdown ProductType).
        /// </summary>
        public string ProductType
        {
            get { return Value("ProductType"); }
        }

        /// <summary>
        /// The iOS version as a number: "8.1.2" gives 812, "7.0" gives 700.
        /// </summary>
        public int VersionNumber
        {
            get
            {
                string[] parts = (Value("ProductVersion") ?? "0").Split('.');
                int number = 0;
                for (int i = 0; i < 3; i++)
                {
                    int part = 0;
                    if (i < parts.Length)
                    {
                        int.TryParse(parts[i], out part);
                    }
                    number = number * 10 + part;
                }
                return number;
            }
        }

        /// <summary>
        /// Starts a service on the iPhone; the socket is its handle for the device library's calls.
        /// </summary>
        public override bool StartService(string SeviceName, ref int SocketInt)
        {
            SocketInt = 0;
            AMService service;
            if (mDevice == null || mDevice.AMDeviceStartService(SeviceName, out service) != AMDError.kAMDSuccess)
            {
                return false;
            }
            SocketInt = PhoneApi.AddHandle(service);
            return true;
        }

        /// <summary>
        /// A lockdown value of the iPhone, null when it has none.
        /// </summary>
        internal string Value(string key)
        {
            return mDevice == null ? null : mDevice.AMDeviceCopyValue(null, key);
        }
    }
}
