/*
 * Adapts a connected iPhone device handle to the shared Mobile interface. It turns connector
 * events into connect and disconnect notifications and exposes device details, battery state, the
 * app list, install and uninstall. The constructor subscribes to the connector's success and
 * failure events, and connect starts the connector. On success the handler stores the handle in
 * mIphone and builds a description through GetDeviceInfo, which refines it from a local SQLite
 * file through getIPhoneInfo and readPhoneType, then raises the connected notification. Most
 * members read mIphone, so they need a successful connection first, and disconnect removes the
 * handlers before stopping the connector.
 */
using MobileBaseLib;
using MobileConnector;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Logger;
using System.Xml.Serialization;

using CountlySDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Data.SQLite;
using System.Data;
using IphoneMobileCore;
using Adb;
using Tools;

namespace MobileUtil2
{
    public class IphoneMobile : Mobile, ProgressCallBack
    {
        /// <summary>
        /// Model name passed to the local data provider when looking up phone info in
        /// ProcessConnectSucceed.
        /// </summary>
        public const string IPHONE_MODELNAME = "iPhone";

        /// <summary>
        /// Device handle, null until ProcessConnectSucceed assigns it from the event arguments;
        /// GetDeviceInfo, GetBatteryInfo, install, uninstall and ListApps dereference it directly.
        /// </summary>
        public iPhone mIphone;
        /// <summary>
        /// Same object as mConnector, kept typed so the constructor and disconnect can attach and
        /// detach the device-specific events; stays null when the connector is of another type.
        /// </summary>
        IphoneMobileConnector mIphoneMobileConnector;

        protected override string getType()
        {
            return "iPhone";
        }

        #region IPhone API
        /// <summary>
        /// Stores the connector for Start and Stop, and only when it is an IphoneMobileConnector
        /// wires its success and failure events to the handlers below; with any other connector
        /// type no connect events are ever handled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IphoneMobile(MobileConnector.MobileConnector connector)
        {
            mConnector = connector;
            if (connector is IphoneMobileConnector)
            {
                mIphoneMobileConnector = connector as IphoneMobileConnector;
                if (null != mIphoneMobileConnector)
                {
                    mIphoneMobileConnector.IphoneConnectSucceed += ProcessConnectSucceed;
                    mIphoneMobileConnector.IphoneConnectFailed += ProcessConnectFailed;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessConnectFailed(object sender, IphoneConnectingDoneArgs args)
        {
            Logger.Logger.GetLogger(this).Info("ProcessConnectFailed");
            // Clears the connected flag before notifying, so listeners reacting to the disconnect
            // see the phone as not connected.
            mIsPhoneConnected = false;
            OnPhoneDisconnected(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessConnectSucceed(object sender, IphoneConnectingDoneArgs args)
        {
            {
                string jsonStr = JsonConvert.SerializeObject("iPhone DeviceId: " + args.Iphone.DeviceId);
                Logger.Logger.GetLogger(this).Info("IphoneInfo: " + jsonStr);
                // Must be set before GetDeviceInfo, which reads every field from this handle.
                this.mIphone = args.Iphone;

                PhoneDes = GetDeviceInfo();

                // A null description means FillDeviceInfo hit a lockdown failure or a field failed
                // to parse; the failure is reported as an analytics event and the handler returns
                // without marking the phone connected or raising any notification.
                if (PhoneDes == null)
                {
                    CountlySDK.Segmentation segmentation = new CountlySDK.Segmentation();
                    segmentation.Add("PhoneType", PhoneTypeEnum.Iphone.ToString());
                    segmentation.Add("reasonType", USB_ID);
                    segmentation.Add("reason", "PhoneDes = GetDeviceInfo() 获取失败!!!");
                    Countly.RecordEvent(CountlyEventEnum.MOBILE_PHONE_TYPE.ToString(), segmentation);
                    return;
                }
                else
                {
                    PhoneDes.VendorName = "Apple";
                }

                var provider = AssistantDataProvider.LocalDataProvider.getInstance();
                // Looks up stored phone info by the fixed model name, with null as the first
                // argument, rather than by the connected device's own identifiers.
                var phoneInfo = provider.getPhoneInfo(null, IPHONE_MODELNAME);

                //Mantis #3766: 网络受限状态下，苹果手机无法提示激活
                if (phoneInfo.mobileInfo == null)
                {
                    // When no stored mobile info comes back, a fixed placeholder description is
                    // filled in so that the connection still completes and the connected
                    // notification is raised.
                    phoneInfo.mobileInfo = new WebDataType.MobilePhone()
                    {
                        MODEL_ID = "MUA92ZP/A",
                        MODEL_NAME = "iPhone 6s",
                        VENDOR_NAME = "Apple",
                        HID = "0",
                        USB_ID = "05A9"
                    };
                }

                if (phoneInfo != null)
                {
                    // Both the property and the backing field are set to true, and only then is
                    // OnPhoneConnected raised, so listeners already see the connected state and
                    // the loaded description.
                    IsPhoneConnected = true;
                    LoadPhoneDescription(phoneInfo);
                    mIsPhoneConnected = true;
                    OnPhoneConnected();
                }
            }
        }

        /// <summary>
        /// Starts the connector without a message; the connected state arrives later through
        /// ProcessConnectSucceed, while mIsStarted only records that start was requested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void connect()
        {
            this.mConnector.Start();
            this.mIsStarted = true;
        }

        /// <summary>
        /// Same as connect(), but forwards a message string to the connector's Start overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void connect(string msg)
        {
            this.mConnector.Start(msg);
            this.mIsStarted = true;
        }

        /// <summary>
        /// Detaches the handlers first so a late success or failure event cannot re-mark the phone
        /// as connected during shutdown; any exception from Stop is logged and swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void disconnect()
        {
            try
            {
                Logger.Logger.GetLogger(this).Debug("Iphone->disConnect");
                if (null != mIphoneMobileConnector)
                {
                    mIphoneMobileConnector.IphoneConnectSucceed -= ProcessConnectSucceed;
                    mIphoneMobileConnector.IphoneConnectFailed -= ProcessConnectFailed;
                }
                this.mConnector.Stop();
                Logger.Logger.GetLogger(this).Debug("iphone disconnect...");
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("iphone disconnect error", ex);
            }
        }

        /// <summary>
        /// FillDeviceInfo must run before the fields are read; a LockdownFailedException there
        /// yields null, and any later exception, for example from long.Parse on the capacity
        /// strings, also yields null instead of being thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PhoneDescription GetDeviceInfo()
        {
            try
            {
                this.mIphone.FillDeviceInfo();
            }
            catch (LockdownFailedException)
            {
                return null;
            }
            IphoneDescription phoneDescription;
            try
            {
                phoneDescription = new IphoneDescription
                {
                    ModelName = this.mIphone.DeviceType,
                    ModelType = this.mIphone.ProductType,
                    Storage = this.mIphone.DiskCapacity,
                    ActivationState = this.mIphone.ActivationState == "Activated",
                    IsJailbreak = this.mIphone.IsJailbreak,
                    SerialNumber = this.mIphone.SerialNumber,
                    OsVersion = this.mIphone.DeviceVersion,
                    InternalAvailableSize = long.Parse(mIphone.DataAvailable),
                    InternalTotalSize = long.Parse(mIphone.DataCapacity),
                    Imei = mIphone.Imei,
                    Imsi = mIphone.Imsi,
                    ModelNumber = mIphone.ModelNumber,
                    Color = mIphone.DeviceColor,
                };

                // This one product code gets a readable name here; the database lookup in
                // getIPhoneInfo may still overwrite ModelType afterwards.
                if (phoneDescription.ModelType == "iPod7,1")
                {
                    phoneDescription.ModelType = "iPod touch 6th generation";
                }

                //1.01 --- 替换为宣传的存储容量方式：
                //以1024为一个级别， 
                //1024为1G，1024X1024为1T
                double g = long.Parse(phoneDescription.Storage) / (1.0 * 1024 * 1024 * 1024);
                // Storage arrives as a byte count and is replaced by a marketed size; for example
                // 64,000,000,000 bytes / 1,073,741,824 is about 59.6, which falls in the 32 to 64
                // band and becomes "64G".
                phoneDescription.Storage = EstimatePhoneStorage(g);

                //Mantis 0003714: 在数据库中添加iphone的规格颜色容量信息
                this.getIPhoneInfo(phoneDescription, phoneDescription.ModelNumber, phoneDescription.ModelType, phoneDescription.Color);

                return phoneDescription;
            }
            catch (System.Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// 根据ModelNumber
        /// Mantis 0003714: 在数据库中添加iphone的规格颜色容量信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getIPhoneInfo(IphoneDescription phoneDes, string modelNumber, string product_type, string color)
        {
            {
                // Relative data source, so the database file is resolved against the process
                // working directory.
                string connectionstring = "Data Source=" + "AssistantDataProvider/Data/IPhoneInfo.db";
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(connectionstring))
                    {
                        connection.Open();
                        using (SQLiteCommand cmd = connection.CreateCommand())
                        {
                            // Finds rows for the exact model number; the value is bound as a
                            // parameter rather than concatenated into the SQL.
                            cmd.CommandText = @"SELECT [ModelName],[ModelNumber],[Colour],[Capacity],[ProductType] 
                                                        FROM [PhoneInfo] Where [ModelNumber] = @modelNumber;";
                            SQLiteParameter param = new SQLiteParameter("@modelNumber", modelNumber);
                            cmd.Parameters.Add(param);

                            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                            {
                                DataTable data = new DataTable();
                                adapter.Fill(data);

                                if (data.Rows.Count > 0)
                                {
                                    // Every matching row overwrites the same three fields, so with
                                    // several rows the last one wins; Capacity has its "G"
                                    // removed, so "128G" is stored as "128", unlike
                                    // EstimatePhoneStorage, which keeps the suffix.
                                    foreach (DataRow row in data.Rows)
                                    {
                                        string storage = row["Capacity"].ToString();
                                        storage = storage.Replace("G", "").Trim();
                                        phoneDes.Storage = storage;
                                        phoneDes.ModelType = row["ProductType"].ToString();
                                        phoneDes.Color = row["Colour"].ToString();
                                    }
                                }
                                else
                                {
                                    // With no model-number match, only ModelType is looked up
                                    // again by product code in the Product table; Storage and
                                    // Color keep their earlier values.
                                    readPhoneType(phoneDes, product_type, connectionstring);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // A failed query is only logged; the colour fallback below still runs.
                    Logger.Logger.GetLogger(this).Error("Select from ProductType IPhoneInfo.db error : ", ex);
                }

                // Runs whenever the lookup left Color empty, whether no row matched, the query
                // failed or the row's Colour was blank. It then takes the device's own colour and
                // recomputes Storage from InternalTotalSize (the data partition size), which
                // replaces the earlier estimate made from DiskCapacity.
                if (string.IsNullOrEmpty(phoneDes.Color))
                {
                    phoneDes.Color = color;
                    //Mantis #1272 添加存储信息规格
                    double g = phoneDes.InternalTotalSize / (1.0 * 1024 * 1024 * 1024);
                    phoneDes.Storage = EstimatePhoneStorage(g);
                }
            }
        }

        /// <summary>
        /// Overwrites ModelType with the ProductType of the first Product row whose sProdCode
        /// equals the given product type; an empty code skips the query, and errors are logged and
        /// swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readPhoneType(IphoneDescription phoneDes, string productType, string connectionString)
        {
            {
                string prodCode = productType;
                try
                {
                    if (!string.IsNullOrEmpty(prodCode))
                    {
                        using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                        {
                            connection.Open();
                            using (SQLiteCommand cmd = connection.CreateCommand())
                            {
                                cmd.CommandText = @"SELECT [ProductType],[sName] from Product WHERE [sProdCode]=@prodCode";
                                cmd.Parameters.Add(new SQLiteParameter("@prodCode", prodCode));
                                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                                {
                                    DataTable data = new DataTable();
                                    adapter.Fill(data);
                                    if (data.Rows.Count > 0)
                                    {
                                        foreach (DataRow row in data.Rows)
                                        {
                                            phoneDes.ModelType = row["ProductType"].ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Logger.GetLogger(this).Error("Select from ProductType IPhoneInfo.db error : ", ex);
                }
            }
        }

        /// <summary>
        /// Maps a size in GiB to the next power-of-two marketing size: for example 14.9 gives "16G"
        /// and 7.5 gives "8G". The bounds are strict less-than, so exactly 32.0 yields "64G", and
        /// any value of 256 or more returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string EstimatePhoneStorage(double storageInGByte)
        {
            string s = null;
            if (storageInGByte < TWO_PWOER_3)
            {
                s = "8G";
            }
            else if (storageInGByte < TWO_PWOER_4)
            {
                s = "16G";
            }
            else if (storageInGByte < TWO_PWOER_5)
            {
                s = "32G";
            }
            else if (storageInGByte < TWO_PWOER_6)
            {
                s = "64G";
            }
            else if (storageInGByte < TWO_PWOER_7)
            {
                s = "128G";
            }
            else if (storageInGByte < TWO_PWOER_8)
            {
                s = "256G";
            }
            return s;
        }

        /// <summary>
        /// 1 << 3
        /// </summary>
        public readonly static double TWO_PWOER_3 = Math.Pow(2, 3);

        /// <summary>
        /// 1 << 4
        /// </summary>
        public readonly static double TWO_PWOER_4 = Math.Pow(2, 4);

        /// <summary>
        /// 1 << 5
        /// </summary>
        public readonly static double TWO_PWOER_5 = Math.Pow(2, 5);

        /// <summary>
        /// 1 << 6
        /// </summary>
        public readonly static double TWO_PWOER_6 = Math.Pow(2, 6);

        /// <summary>
        /// 1 << 7
        /// </summary>
        public readonly static double TWO_PWOER_7 = Math.Pow(2, 7);

        /// <summary>
        /// 1 << 8
        /// </summary>
        public readonly static double TWO_PWOER_8 = Math.Pow(2, 8);

        /// <summary>
        /// Equals 2^30, that is 1,073,741,824 bytes, the same divisor written inline in
        /// GetDeviceInfo and getIPhoneInfo.
        /// </summary>
        private readonly static double BYTES_PER_GBYTE = 1024.0 * 1024 * 1024;



        //判断手机是否已越狱
        public bool IsJailbreak
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns false when no device handle has been set, instead of throwing.
                return mIphone != null && mIphone.IsJailbreak;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BatteryInformation GetBatteryInfo()
        {
            // The three values are raw strings from the device; empty ones are replaced before
            // parsing.
            string curCapacityOutput = this.mIphone.BatteryCurrentCapacity;
            string batteryChargingOutput = mIphone.BatteryIsCharging;
            string fullyChargedOutput = mIphone.FullyCharged;

            if (string.IsNullOrEmpty(curCapacityOutput))
            {
                // A missing capacity becomes a Level of -1; a non-empty value that is not an
                // integer makes int.Parse throw out of this method.
                curCapacityOutput = "-1";
            }
            if (string.IsNullOrEmpty(batteryChargingOutput))
            {
                batteryChargingOutput = "";
            }

            if (string.IsNullOrEmpty(fullyChargedOutput))
            {
                fullyChargedOutput = "";
            }

            return new BatteryInformation
            {
                Level = int.Parse(curCapacityOutput),
                Status = batteryChargingOutput,
                Health = fullyChargedOutput,
            };
        }

        /// <summary>
        /// Copies the package into the temp folder under its own file name, transfers it to the
        /// device, then installs it by that file name. The result is an object: the permission,
        /// transfer or install error string on failure, or AdbErrno.OK on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object install(string apkPath, ApkInstallLocationMode apkInstallLocation, bool alwaysReinstll)
        {
            string name = Path.GetFileName(apkPath);
            string strDir = Path.GetTempPath();
            string strPath = Path.Combine(strDir, name);

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                // Overwrites any earlier temp copy with the same name; a failed copy returns
                // before anything is sent to the device.
                File.Copy(apkPath, strPath, true);
            }
            catch (Exception)
            {
                Logger.Logger.GetLogger(this).ErrorFormat("iPhone call install_app() <appFile> = {0}.\r\ncall CopyFile() fail, not enough permissions.", apkPath);

                return StringConstants.TempFilePermissionsError;
            }
            int rlt1 = this.mIphone.TransferApplication(strPath);
            // The temp copy is deleted after the transfer whether or not the transfer succeeded.
            if (File.Exists(strPath))
            {
                File.Delete(strPath);
            }

            if (rlt1 != 0)
            {
                // The non-zero return code is cast to kAMDError for a readable name and also
                // printed as its raw number.
                Logger.Logger.GetLogger(this).ErrorFormat("iPhone call transfer_application() <strPath> = {0}.\r\n<iRet> = {1}, errno = {2}", strPath, (kAMDError)rlt1, rlt1);

                return string.Format(StringConstants.TransferFileFailed,
                    (kAMDError)rlt1, rlt1);
            }

            // Installs by bare file name, not by the full temp path, so it depends on the
            // preceding transfer having placed the file on the device.
            int rlt2 = this.mIphone.InstallApplication(name, null);
            if (rlt2 != 0)
            {
                Logger.Logger.GetLogger(this).ErrorFormat("iPhone call install_application() <name> = {0}.\r\n", name);
            }
            if (rlt2 != 0)
            {
                return string.Format(StringConstants.AppInstallFailed,
                    (kAMDError)rlt2, rlt2);
            }
            return AdbErrno.OK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool uninstall(string packageName)
        {
            // A return code of 0 counts as success; every other value returns false after being
            // logged.
            int rlt = this.mIphone.UninstallApplication(packageName);
            Logger.Logger.GetLogger(this).Info("iPhone call UninstallApplication() <packageName> = " + packageName + ",<iRet> = " + rlt);
            return rlt == 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isInstallToSdcardPossible()
        {
            // Installing to external storage is never offered for this device type.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetInstalledAppPackage()
        {
            //IPhone应用包暂不读取
            return null;
        }

        /// <summary>
        /// Builds a JSON object of the form {"list":[{"packageName":"a"},{"packageName":"b"}]} from
        /// the user apps and passes it to the callback. An empty list gives {"list":[]} and a
        /// failed listing gives an empty string. The callback runs synchronously, because ListApps
        /// invokes onDone before returning.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetPackagesName(GetAppsInstalledPackageJsonCallback callback)
        {
            string result = string.Empty;
            StringBuilder sb = new StringBuilder();
            ListApps(SpecialPackageName.USER_APP, (bool isSuccess, object data) =>
            {
                if (isSuccess)
                {
                    List<MobileBaseLib.VelrinixAppInfo> list = data as List<MobileBaseLib.VelrinixAppInfo>;
                    sb.Append("{\"list\":[");
                    if (list.Count > 0)
                    {
                        int index = 0;
                        for (int i = 0; i < list.Count; i++)
                        {
                            VelrinixAppInfo app = list[i];
                            // Every entry but the last ends with a comma, and the last one closes
                            // the array, so for two apps "a" and "b" the builder holds
                            // {"list":[{"packageName":"a"}, then {"packageName":"b"}] and the
                            // final brace comes after the loop.
                            if (index != list.Count - 1)
                            {
                                // Package names are concatenated without JSON escaping.
                                sb.Append("{\"packageName\":\"" + app.packageName + "\"},");
                            }
                            else
                            {
                                sb.Append("{\"packageName\":\"" + app.packageName + "\"}]");
                            }
                            index += 1;
                        }
                        sb.Append("}");
                        result = sb.ToString();
                        Logger.Logger.GetLogger(this).Debug("GetPackage App Installed List:" + result);
                        callback.Invoke(result);
                    }
                    else
                    {
                        callback.Invoke("{\"list\":[]}");
                    }
                }
                else
                {
                    result = "";
                    callback.Invoke(result);
                }

            });
        }

        /// <summary>
        /// 获取列表并拉取手机上的app图标
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ListApps(string type, Action<bool, object> onDone)
        {
            try
            {
                List<iPhone.BundleLite> bundlelist;
                // User and system types select their own app list; any other type string fetches
                // all apps.
                if (type == SpecialPackageName.USER_APP)
                {
                    bundlelist = this.mIphone.GetAppList(iPhone.AppType.User);
                }
                else if (type == SpecialPackageName.SYSTEM_APP)
                {
                    bundlelist = this.mIphone.GetAppList(iPhone.AppType.System);
                }
                else
                {
                    //采用全应用以与fbsd一致
                    bundlelist = this.mIphone.GetAppList(iPhone.AppType.None);
                }
                //获取所有应用位置
                var states = this.mIphone.GetIconStates();


                // Inner join of icon states to bundles on DisplayId equal to Id, so apps with no
                // icon state are left out; the display name comes from the icon state and the
                // version and sizes come from the bundle.
                var joinal = states.Join(bundlelist, o => o.DisplayId, i => i.Id, (o, i) =>
                {
                    return new iPhone.BundleLite()
                    {
                        DisplayName = o.DisplayName,
                        Id = i.Id,
                        Version = i.Version,
                        IsSystemApp = i.IsSystemApp,
                        StaticDiskUsage = i.StaticDiskUsage,
                        DynamicDiskUsage = i.DynamicDiskUsage
                    };
                });

                var destList = joinal.ToList();

                // Icons are cached in the screenshot picture folder, which is created on first
                // use.
                string tempDir = ScreenShootApi.PicturePath;
                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }

                //拉取所有应用的图标
                foreach (var item in destList)
                {
                    // One bundle id, compared as an exact literal string, is skipped for icon
                    // download but still stays in the returned list.
                    if (item.Id == "Pfhgl/AealFUlidtzKOba8SJ729fRSRM3qgrIhJUEb0=")
                        continue;

                    // The path is built by appending the id and ".png" straight onto PicturePath,
                    // so it only lands inside the folder if PicturePath ends with a separator;
                    // icons already present are not downloaded again.
                    string iconlocation = tempDir + item.Id + ".png";

                    if (!File.Exists(iconlocation))
                    {
                        this.mIphone.DownloadIcon(item, tempDir);
                    }
                }

                // iconPath holds only the file name "<id>.png", not the full path; a missing
                // StaticDiskUsage becomes a size of 0.
                var appInfoList = destList.Select(r => new VelrinixAppInfo
                {
                    name = r.DisplayName,
                    packageName = r.Id,
                    versionName = r.Version,
                    iconPath = string.Format("{0}.png", r.Id),
                    isSysApp = r.IsSystemApp,
                    size = r.StaticDiskUsage ?? 0L,
                }).ToList();

                // On success onDone receives a List of VelrinixAppInfo; on any exception it
                // receives the failure message string instead, so callers must check the flag
                // before casting the data.
                onDone(true, appInfoList);

                return true;
            }
            catch (Exception)
            {
                onDone(false, StringConstants.AppsGetListFailed);

                return false;
            }
        }







        /// <summary>
        /// 恢复iphone
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RepairFlashback()
        {
            // Returns true as long as neither the constructor, given an empty string, nor Rdata
            // throws; any exception is logged and turned into false.
            try
            {
                var ds = new Flashbacktorepair.IphoneMoble(string.Empty);
                ds.Rdata();
                return true;
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).ErrorFormat("RepairFlashback:{0}", e);
                return false;
            }
        }

        #endregion
    }
}
