/*
 * Answers calls from a hosted web page by gathering device, app, screenshot, print and
 * download-task data and returning each result through CallJs as a JSON string sent to the
 * callback name the page passed in. Most device work reads JtSywty72t and its CurMobileInfo on
 * thread-pool threads, so the page's call returns before the reply arrives. Task operations parse
 * a JSON array of ids and forward each id to AwoyvJV1gs. The screenshot methods share KodyobGfH3:
 * PlayMobilePicture stores a callback name, RefreshMobilePicture reaches Timer_Tick only while the
 * name it gets matches that stored value, and StopPlayMobilePicture clears it. Several methods
 * return without any reply when IsUsingNewConn is set on Program or FmUtils.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

using WelraLix;
using Tools;
using Logger;

using Newtonsoft.Json;
using System.Windows.Forms;
using VELRINIX.UI;
using System.Runtime.CompilerServices;
using MobileUtil2;
using ClientUtils;
using SilentUtils;
using FileManager;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics.Eventing.Reader;
using SilentTaskUtils;
using SolidTaskUtils;
using MusicBeeIPod;
using ReceiptPrinter;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 电脑助手业务处理逻辑类
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="playMobilePictureCallbackStr"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Timer_Tick(string playMobilePictureCallbackStr)
        {
            // With IsUsingNewConn set, the method returns before building anything, so the page
            // gets no callback for this refresh.
            if (Program.GetInstance().IsUsingNewConn)
            {
                return;
            }
            // CurMobileInfo is read once into a local, so every field below comes from the same
            // object reference even if the property later returns another object.
            VelrinixMobileInfo mobileInfo = JtSywty72t.CurMobileInfo;
            String jsonString = String.Empty;
            Dictionary<String, String> para = new Dictionary<String, String>();
            // Real values are sent only for a normal connection status. Any other status takes the
            // else branch, which sends a smaller set of keys, all with empty strings.
            if (mobileInfo.Connectstatu == VelrinixMobileInfo.ConnectStatus.CONNECT_STATUS_NORMAL)
            {
                // Concatenating with "" turns OsType into text before the hyphen and OsVersion are
                // appended.
                para.Add("os", "" + mobileInfo.OsType + "-" + mobileInfo.OsVersion);

                // Each size is concatenated with "" to make the string that formatSize receives.
                // "memory" is the formatted available size, a slash, then the formatted total.
                String tmpAva = Tools.CommonHelper.formatSize(mobileInfo.MemoryAvailableSize + "");
                String tmpTat = Tools.CommonHelper.formatSize(mobileInfo.MemoryTotalSize + "");
                para.Add("memory", tmpAva + "/" + tmpTat);

                // "phoneMemory" is built from the Sd sizes, not from the Memory sizes used just
                // above.
                tmpAva = Tools.CommonHelper.formatSize(mobileInfo.SdAvailableSize + "");
                tmpTat = Tools.CommonHelper.formatSize(mobileInfo.SdTotalSize + "");
                para.Add("phoneMemory", tmpAva + "/" + tmpTat);
                // Dictionary.Add throws ArgumentException on a repeated key, so each key may be
                // added only once per path. The iOS and Android branches each add "battery" once,
                // and any other OsType adds no "battery" key.
                if (mobileInfo.OsType == VelrinixMobileInfo.OsTypes.IOS)
                {
                    para.Add("activationState", mobileInfo.ActivationState);
                    para.Add("color", mobileInfo.Color);
                    para.Add("systemTotalCapacity", Tools.CommonHelper.formatSize(mobileInfo.SystemTotalCapacity + ""));
                    para.Add("systemAvailableCapacity", Tools.CommonHelper.formatSize(mobileInfo.SystemAvailableCapacity + ""));
                    para.Add("device_name", mobileInfo.DeviceName);
                    para.Add("firmware_version", mobileInfo.FirmwareVersion);
                    para.Add("model_type", mobileInfo.ModelType);
                    para.Add("uuid", mobileInfo.UUID);
                    para.Add("serial_number", mobileInfo.SerialNumber);
                    para.Add("is_jailbreak", mobileInfo.IsJailbreak);
                    para.Add("ios_version", mobileInfo.OsVersion);

                    para.Add("storage", mobileInfo.Storage);
                    // A null IphoneBattery sends an empty battery string. Otherwise Level gets a
                    // percent sign, so a Level of 80 becomes "80%".
                    if (mobileInfo.IphoneBattery != null)
                    {
                        para.Add("battery", mobileInfo.IphoneBattery.Level + "%");
                    }
                    else
                    {
                        para.Add("battery", "");
                    }
                }
                else if (mobileInfo.OsType == VelrinixMobileInfo.OsTypes.ANDROID)
                {
                    // Android reads BatteryInfo instead of IphoneBattery and follows the same null
                    // rule.
                    if (mobileInfo.BatteryInfo != null)
                    {
                        para.Add("battery", mobileInfo.BatteryInfo.Level + "%");
                    }
                    else
                    {
                        para.Add("battery", "");
                    }
                }
                // ToLower is applied to the text form, so a bool's "True" is sent as "true".
                para.Add("isXiaomi", mobileInfo.IsXiaomi.ToString().ToLower());
                para.Add("phoneModel", mobileInfo.ModelName);

                // The _show keys carry formatted sizes, while the keys added after them carry the
                // raw numbers as text. The page therefore gets both a display form and a numeric
                // form.
                para.Add("memory_free_show", CommonHelper.formatSize(mobileInfo.MemoryAvailableSize + ""));
                para.Add("memory_total_show", CommonHelper.formatSize(mobileInfo.MemoryTotalSize + ""));

                para.Add("phone_memory_free_show", CommonHelper.formatSize(mobileInfo.SdAvailableSize + ""));
                para.Add("phone_memory_total_show", CommonHelper.formatSize(mobileInfo.SdTotalSize + ""));

                para.Add("memory_free", mobileInfo.MemoryAvailableSize + "");
                para.Add("memory_total", mobileInfo.MemoryTotalSize + "");
                para.Add("phone_memory_free", mobileInfo.SdAvailableSize + "");
                para.Add("phone_memory_total", mobileInfo.SdTotalSize + "");
                // These keys are always empty strings on the connected path.
                para.Add("sim_card", "");   //卡类型
                para.Add("gprs", "");   //移动网络
                para.Add("free_time", "");  //闲置时间
                para.Add("shebei_id", "");
                para.Add("customer_id", ""); //客户ID
                // Imei and Imsi are each sent under two keys, with and without the _one suffix.
                para.Add("imei_one", mobileInfo.Imei);
                para.Add("imsi_one", mobileInfo.Imsi);
                para.Add("imei", mobileInfo.Imei);
                para.Add("imsi", mobileInfo.Imsi);
                para.Add("phone_number", "");    //手机号码
            }
            else
            {
                // These keys are the ones sent while disconnected. Keys such as isXiaomi,
                // memory_free and imei_one are absent here, not empty.
                para.Add("os", "");
                para.Add("memory", "");
                para.Add("phoneMemory", "");
                para.Add("battery", "");
                para.Add("phoneModel", "");
                para.Add("memory_free_show", ""); //剩余内存
                para.Add("memory_total_show", ""); //总内存
                para.Add("phone_memory_free_show", ""); //剩余手机内存
                para.Add("phone_memory_total_show", ""); //总手机内存
                para.Add("sim_card", "");   //卡类型
                para.Add("gprs", "");   //移动网络
                para.Add("free_time", "");  //闲置时间
                para.Add("shebei_id", "");
                para.Add("customer_id", ""); //客户ID
                para.Add("imei", ""); //国际移动客身份码
                para.Add("imsi", ""); //国际移动客身份码
                para.Add("phone_number", "");    //手机号码
            }
            // The map is serialized once, written to the debug log, and then passed as the single
            // argument of the named callback.
            jsonString = CommonHelper.getJsonStrForObL(true, para);
            Logger.Logger.GetLogger(this).Debug(jsonString);
            CallJs(playMobilePictureCallbackStr, new Object[] { jsonString });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenResPath(String type, String callbackStr)
        {
            // The reply is built on a thread-pool thread, and the JSON from ReadIcons(false) goes
            // to the callback unchanged.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o => {

                String jsonStr = string.Empty;
                jsonStr = FmUtils.GetInstance().ReadIcons(false);
                CallJs(callbackStr, new Object[] { jsonStr });
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ListMobileApps(String type, String callbackStr)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                String jsonStr = String.Empty;
                // Only "all", "user" and "system" pick a string from CurMobileInfo. Any other type
                // leaves jsonStr empty, and the page still gets a callback carrying that empty
                // string.
                switch (type)
                {
                    case "all":
                        jsonStr = JtSywty72t.CurMobileInfo.AllAppInfoJsonStr;
                        break;
                    case "user":
                        jsonStr = JtSywty72t.CurMobileInfo.UserAppInfoJsonStr;
                        break;
                    case "system":
                        jsonStr = JtSywty72t.CurMobileInfo.SystemAppInfoJsonStr;
                        break;
                }
                CallJs(callbackStr, new Object[] { jsonStr });
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetUpgradableAppList(String callbackStr)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(o => {
                String app_data = string.Empty;
                // The page gets the upgradable apps, or the error message, as JSON.
                JtSywty72t.GetUpgradableAppList((isSuccessful, data) =>
                {
                // The callback is made inside the delegate given to GetUpgradableAppList, so when
                // it runs and on which thread both depend on that call. The data object is
                // serialized as it arrives.
                app_data = JsonConvert.SerializeObject(data);

                String jsonStr = app_data;

                CallJs(callbackStr, new Object[] { jsonStr });
                });
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UninstallMobileApps(String packageName, String callbackStr)
        {
            // The page always receives exactly one callback: result "-1" if Uninstall throws,
            // "1" otherwise.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                try
                {
                    JtSywty72t.Uninstall(packageName, out string errMsg);
                }
                catch (Exception e)
                {
                    // The exception is logged at Info level. The return skips the success reply
                    // below, so only one of the two CallJs calls runs.
                    Logger.Logger.GetLogger(this).Info(e);
                    CallJs(callbackStr, new Object[] { CommonHelper.getJsonStrForOb(new {
                        result = "-1"
                    }) });
                    return;
                }
                CallJs(callbackStr, new Object[] { CommonHelper.getJsonStrForOb(new {
                    result = "1"
                }) });
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BatUninstallMobileApps(String packageNames)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(o => {
                // packageNames must be a JSON array of strings such as ["a","b"]. The packages are
                // uninstalled one after another on the same worker thread, and errMsg is dropped.
                // Nothing is sent back to the page.
                List<String> pkgs = JsonConvert.DeserializeObject<List<String>>(packageNames);

                foreach (String pkg in pkgs)
                {
                    JtSywty72t.Uninstall(pkg, out string errMsg);
                }
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MoveAppTo(String packageName, String to, String callbackStr)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(o => {
                // The reply works as in UninstallMobileApps: result "-1" when MoveAppTo throws and
                // "1" otherwise, whatever lands in errMsg. The target value is passed through
                // unchanged.
                try
                {
                    JtSywty72t.MoveAppTo(packageName, to, out string errMsg);
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Info(e);
                    CallJs(callbackStr, new Object[] { CommonHelper.getJsonStrForOb(new
                    {
                        result = "-1"
                    }) });
                    return;
                }
                CallJs(callbackStr, new Object[] { CommonHelper.getJsonStrForOb(new
                {
                    result = "1"
                }) });
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillProcess(String pid, String callbackStr)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(o => {
                JtSywty72t.KillProcess(pid, out string errMsg);
                // There is a 300 ms pause between the kill and the read of RunningProcessJsonStr.
                // The page receives that process-list JSON, not a success flag.
                Thread.Sleep(300);
                String jsonStr = JtSywty72t.CurMobileInfo.RunningProcessJsonStr;
                CallJs(callbackStr, new Object[] { jsonStr });
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetMobilePicture(String callbackStr)
        {
            // This goes through RefreshMobilePicture, so a reply comes only when callbackStr
            // equals the name stored by PlayMobilePicture.
            this.RefreshMobilePicture(callbackStr);
        }

        /// <summary>
        /// 保存移动设备图片
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveMobilePicture()
        {
            if (Program.GetInstance().IsUsingNewConn)
            {
                return;
            }
            // ShowDialog runs on the calling thread, not a worker, so this call blocks until the
            // user closes the dialog. Cancelling does nothing further.
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "png文件(*.png)|*.png|jpg文件(*.jpg)|*.jpg|bmp文件(*.bmp)|*.bmp|gif文件(*.gif)|*.gif";
            if (fd.ShowDialog() == DialogResult.OK)
            {
                // The image path is fetched only after the user confirms. An empty or null path is
                // logged as an error, and no file is written.
                String path = GetLastImage();
                if (String.IsNullOrEmpty(path) == false)
                {
                    try
                    {
                        Image img = Image.FromFile(path);
                        if (img != null)
                        {
                            // The format follows the chosen file's lower-cased extension. For
                            // example, "shot.JPG" gives ".jpg" and is saved as JPEG. An unlisted
                            // extension such as ".tiff" still gets PNG data under that name.
                            var fileExtension = Path.GetExtension(fd.FileName).ToLower();
                            switch (fileExtension)
                            {
                                case ".png":
                                    img.Save(fd.FileName, ImageFormat.Png);
                                    break;
                                case ".jpg":
                                    img.Save(fd.FileName, ImageFormat.Jpeg);
                                    break;
                                case ".bmp":
                                    img.Save(fd.FileName, ImageFormat.Bmp);
                                    break;
                                case ".gif":
                                    img.Save(fd.FileName, ImageFormat.Gif);
                                    break;
                                default:
                                    img.Save(fd.FileName, ImageFormat.Png);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any load or save exception is logged with an empty message, and the user
                        // gets no notice.
                        Logger.Logger.GetLogger(this).Error("", ex);
                    }
                }
                else
                {
                    Logger.Logger.GetLogger(this).Error("电脑本地获取手机截图失败");
                }
            }
        }

        /// <summary>
        /// 刷新移动设备图片
        /// </summary>
        /// <param name="playMobilePictureCallbackStr"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshMobilePicture(String playMobilePictureCallbackStr)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(o=>{
                // The comparison runs on the worker thread. After StopPlayMobilePicture sets
                // KodyobGfH3 to empty, a non-empty callback name no longer matches, and the
                // refresh does nothing.
                if (playMobilePictureCallbackStr.Equals(KodyobGfH3))
                {
                    this.Timer_Tick(playMobilePictureCallbackStr);
                }
            }));
        }

        /// <summary>
        /// 播放移动设备图片
        /// </summary>
        /// <param name="callbackStr"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayMobilePicture(String callbackStr)
        {
            // Storing the name in KodyobGfH3 is what lets RefreshMobilePicture calls with this
            // same callback name go on to Timer_Tick.
            this.KodyobGfH3 = callbackStr;
            this.Tocyp8axfF.Start();
        }

        /// <summary>
        /// 暂停播放移动设备图片
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopPlayMobilePicture()
        {
            // Clearing KodyobGfH3 makes later refreshes under the old callback name do nothing.
            this.KodyobGfH3 = String.Empty;
            this.Tocyp8axfF.Stop();
        }

        /// <summary>
        /// 全屏播放移动设备图片
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FullScreenMobilePicture()
        {
            // The window receives the GetLastImage method itself as a delegate, not a path taken
            // now.
            Screen_Shot_FullSreen screen_Shot_FullSreen = new Screen_Shot_FullSreen(GetLastImage);
            screen_Shot_FullSreen.Show();
        }

        /// <summary>
        /// 打开本地路径选择对话框，并把选择的路径返回页面
        /// </summary>
        /// <param name="callbackStr"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PopupPathDialog(String callbackStr)
        {
            FmUtils fm_inst = FmUtils.GetInstance();
            // This guard reads IsUsingNewConn from FmUtils, not from Program as the other guarded
            // methods do.
            if (fm_inst.IsUsingNewConn)
            {
                return;
            }

            FolderBrowserDialog fd = new FolderBrowserDialog();

            if (fd.ShowDialog() == DialogResult.OK)
            {
                String path = fd.SelectedPath;

                // The refusal needs both enum names, "System" and "Windows", to appear in the
                // path; the test is case-sensitive. "C:\Windows\System32" contains both and is
                // refused, while "C:\Windows\Temp" contains only "Windows" and is accepted.
                if (path.Contains(Environment.SpecialFolder.System.ToString()) && path.Contains(Environment.SpecialFolder.Windows.ToString()))
                {
                    MessageBox.Show("您选择的是敏感目录，不允许写入数据！", "提示:");
                    return;
                }

                String jsonStr = String.Empty;
                Dictionary<String, Object> para = new Dictionary<String, Object>();
                // The chosen folder is sent under "resPath". Cancelling the dialog or a refused
                // path produces no callback.
                para.Add("resPath", path);
                jsonStr = CommonHelper.getJsonStrForObL(true, para);
                Object[] objs = new Object[] { jsonStr };
                CallJs(callbackStr, objs);
            }
        }

        /// <summary>
        /// 获取手机已安装的应用的包名列表
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetPackageName(String callback)
        {
            // Timestamps to microsecond resolution go to the console before the request and when
            // the reply arrives.
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.ffffff") + "   获取包名方法头");

            JtSywty72t.GetPackageNameJson(delegate(String jsonargs)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.ffffff") + "  返回包名 ：" + jsonargs);
                List<Dictionary<string, string>> list_json = new List<Dictionary<string, string>>();
                // A null or empty reply becomes an empty list, so the page still gets {result:
                // []}. The reply is {"list":[{"packageName":"..."},...]}.
                if (!string.IsNullOrEmpty(jsonargs))
                {
                    // Only the "list" entry is kept. A reply without a "list" key makes this
                    // indexer throw KeyNotFoundException inside the delegate.
                    list_json = JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, string>>>>(jsonargs)["list"];
                }

                // An empty callback name still parses the reply but sends nothing.
                if (!string.IsNullOrEmpty(callback))
                {
                    CallJs(callback, new Object[] { CommonHelper.getJsonStrForObL(true, new { result = list_json }) });
                }
                return;
            });
        }

        /// <summary>
        /// 打开插件网站
        /// </summary>
        /// <param name="webPortal"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenPortal(String webPortal)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(o => {

                String url = webPortal == null ? "" : webPortal;
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(uri.AbsoluteUri);
                }
            }));
        }

        /// <summary>
        /// 获取打印需求信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetProtocolInfo(String callbackStr)
        {
            if (Program.GetInstance().IsUsingNewConn)
            {
                return;
            }

            String jsonString = String.Empty;
            Dictionary<String, Object> para = new Dictionary<string, Object>();
            // The fields are filled only when OxXyB8Hkyw, its UserInfo and CurMobileInfo are all
            // non-null. Otherwise the page gets the empty map, serialized the same way.
            if (OxXyB8Hkyw != null && OxXyB8Hkyw.UserInfo != null
                && JtSywty72t.CurMobileInfo != null)
            {
                // userName, phoneNumber and costNumber are always sent empty.
                para.Add("userName", "");   //用户名
                para.Add("phoneNumber", "");   //手机号码
                para.Add("costNumber", "");   //手机费用
                para.Add("phoneType", JtSywty72t.CurMobileInfo.PhoneType);   //手机品牌
                para.Add("phoneModel", JtSywty72t.CurMobileInfo.ModelName);   //手机型号
                para.Add("imei", JtSywty72t.CurMobileInfo.Imei);   //国际移动客身份码
                para.Add("accesscode", OxXyB8Hkyw.UserInfo.username);   //用户账号
                para.Add("staffcode", OxXyB8Hkyw.UserInfo.staffcode); //员工号
            }
            jsonString = CommonHelper.getJsonStrForObL(true, para);
            Object[] objs = new Object[] { jsonString };
            CallJs(callbackStr, objs);
        }

        /// <summary>
        /// 打印小票
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callbackStr"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrintProtocolInfo(String json, String callbackStr)
        {
            if (Program.GetInstance().IsUsingNewConn)
            {
                return;
            }

            // json is expected to be an array of string maps. Only an array with exactly one
            // element can supply phoneNumber, so zero or several elements leave mCPhoneNum unset.
            List<Dictionary<String, String>> list = JsonConvert.DeserializeObject<List<Dictionary<String, String>>>(json);

            BusinessInfo info = new BusinessInfo();
            VelrinixMobileInfo mobileInfo = JtSywty72t.CurMobileInfo;
            if (list.Count == 1)
            {
                Dictionary<String, String> map = list[0];
                if (map.ContainsKey("phoneNumber"))
                {
                    info.mCPhoneNum = map["phoneNumber"];
                }
            }
            // Cost, cost style, id and pay style are fixed values, not taken from the page's
            // input.
            info.mCost = "-1";
            info.mCostStyle = "套";
            info.mId = "";
            string mgrName = string.Empty;
            // The manager name comes from operuserid and stays empty when there is no user info.
            if (OxXyB8Hkyw != null && OxXyB8Hkyw.UserInfo != null)
            {
                mgrName = OxXyB8Hkyw.UserInfo.operuserid;
            }
            info.mManagerName = mgrName;
            info.mPayStyle = "现金";
            info.mPhoneBrand = mobileInfo.PhoneType;
            info.mPhoneIMEI = mobileInfo.Imei;
            info.mPhoneModel = mobileInfo.ModelName;
            info.mPhoneSystem = mobileInfo.OsType + "";

            // Printing runs on the calling thread, and nothing is sent back to the page.
            BusinessPrint bPrint = new BusinessPrint(info);
            bPrint.Print();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Destroy()
        {
            // Teardown goes in this order: JtSywty72t if it is present, then SystemUtils, then
            // MusicBeeIPodFmUtils, then the installer close call. Only the first step is
            // null-guarded.
            if (JtSywty72t != null)
            {
                JtSywty72t.Destroy();
            }
            SystemUtils.GetInstance().Stop();

            MusicBeeIPodFmUtils.instance.Stop();
            CloseApkIpaInstaller_send();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResumeTasks(String ids)
        {
            // ids is a JSON array of task id strings. For example, ["t1","t2"] calls
            // ResumeTask("t1") and then ResumeTask("t2").
            List<String> list = JsonConvert.DeserializeObject<List<String>>(ids);
            foreach (var id in list)
            {
                AwoyvJV1gs.ResumeTask(id);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestartTasks(String ids)
        {
            // RestartTask is applied once per id in the parsed array, in array order.
            List<String> list = JsonConvert.DeserializeObject<List<String>>(ids);
            foreach (var id in list)
            {
                AwoyvJV1gs.RestartTask(id);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PauseTasks(String ids)
        {
            // A null or empty ids string returns before parsing, so no task is paused.
            if (String.IsNullOrEmpty(ids))
            {
                return;
            }
            List<String> list = JsonConvert.DeserializeObject<List<String>>(ids);
            foreach (var id in list)
            {
                AwoyvJV1gs.PauseTask(id);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteTasks(String ids, bool isDeleteFileFlag)
        {
            if (String.IsNullOrEmpty(ids))
            {
                return;
            }
            List<String> list = JsonConvert.DeserializeObject<List<String>>(ids);
            foreach (var id in list)
            {
                // Each id is removed from the download manager, the unfinished tasks and the
                // install tasks, in that order. The downloaded-task record is removed only when
                // files are also deleted, so a false flag keeps it.
                AwoyvJV1gs.RemoveTaskByDownloadManager(id, isDeleteFileFlag);
                AwoyvJV1gs.RemoveUnfinisedTask(id, isDeleteFileFlag);
                AwoyvJV1gs.RemoveInstallTask(id);
                if (isDeleteFileFlag)
                {
                    AwoyvJV1gs.RemoveDownloadedTask(id, isDeleteFileFlag);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteDownloadedTasks(String ids, bool isDeleteFileFlag)
        {
            if (String.IsNullOrEmpty(ids))
            {
                return;
            }
            List<String> list = JsonConvert.DeserializeObject<List<String>>(ids);
            foreach (var id in list)
            {
                // The downloaded record is always removed here, and the install task only when
                // files are deleted. This is the reverse of the rule in DeleteTasks.
                AwoyvJV1gs.RemoveDownloadedTask(id, isDeleteFileFlag);
                if (isDeleteFileFlag)
                {
                    AwoyvJV1gs.RemoveInstallTask(id);
                }
            }
        }

        #region 下载APP相关操作

        /// <summary>
        /// 开始显示下载APP列表信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartShowDownloadingAppListInfo()
        {

        }

        /// <summary>
        /// 结束显示下载APP列表信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopShowDownloadingAppListInfo()
        {
            
        }

        #endregion

        #region 获取手机联系人

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetContacts(String callbackStr)
        {
            Object data;
            // The relative file name is resolved against the process's current working directory.
            String path = "ContactData.txt";
            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    String line = sr.ReadToEnd();
                    // The whole file is parsed as untyped JSON, so any valid JSON structure passes
                    // through unchanged.
                    data = JsonConvert.DeserializeObject(line);
                }
            }
            else
            {
                // Without the file, a fixed object with a code, messages and an OpenUI value is
                // sent in the same way as file data.
                data = new
                {
                    Code = "51002",
                    Name = "接口将在选单掌握后再选掉",
                    ErrorInfo = "接口将在选单掌握后再选掉",
                    OpenUI = "WP.MainApp.Root.ContactInfo"
                };
            }
            // Both cases go through the same serializer, and the reply is sent synchronously on
            // the calling thread.
            String para = CommonHelper.getJsonStrForObL(true, data);
            Object[] objs = new Object[] { para };
            CallJs(callbackStr, objs);
        }

        #endregion
    }
}
