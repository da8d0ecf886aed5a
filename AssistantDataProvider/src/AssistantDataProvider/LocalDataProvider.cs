/*
 * Answers phone-model lookups from a local mobile database and keeps that database current from a
 * web dataset in the background. getInstance points the database at a MobileData folder under the
 * working directory, builds the single instance and resolves a generic Android fallback. init then
 * queues a check that compares the local dataset MD5 with the server's and, when they differ,
 * downloads, verifies and imports the new package. Lookups go through two caches guarded by the
 * sync lock and return null while an import runs. A completed import clears both caches, so cached
 * hits and misses are queried again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using Tools;
using System.ComponentModel;
using System.IO;
using WebDataType;

namespace AssistantDataProvider
{

    public class LocalDataProvider
    {

        // singleton
        static LocalDataProvider instance_;

        /// <summary>
        /// Guards both caches and the import, so no lookup sees a cache being cleared during an
        /// import.
        /// </summary>
        object sync;

        // 尝试下载的次数计数器
        int trycount;

        /// <summary>
        /// Set by destroy and checked by the retry loop, the download callback and the timer, so
        /// pending work stops after shutdown.
        /// </summary>
        bool bDestroy;

        /// <summary>
        /// Created only after downloads run out of retries; it fires once to start another update
        /// check.
        /// </summary>
        Timer webUpdateTimer_;

        /// <summary>
        /// Volatile so lookups can read it without the lock. While it is true they return null at
        /// once instead of blocking on the lock that the import holds.
        /// </summary>
        volatile bool bImporting_;

        /// <summary>
        /// Keyed by usb id and model name joined with "#;". A null value records a miss.
        /// </summary>
        Dictionary<string, LocalMobileModelRsp> miscache_;

        /// <summary>
        /// Keyed by the vague model name alone, so its keys never collide with the other cache.
        /// </summary>
        Dictionary<string, LocalMobileModelRsp> miscacheVague_;

        public PhoneInfo CommonAndroidInfo { get; set; }

        /// <summary>
        /// Sets the database path before the first lookup. If the MBA lookup returns the
        /// not-supported marker, the fallback is built from fixed Spreadtrum MBA values instead.
        /// </summary>
        public static LocalDataProvider getInstance()
        {
            if (instance_ == null)
            {
                MobileDatabase.getInstance().setPath(Path.Combine(Environment.CurrentDirectory, "MobileData"));
                instance_ = new LocalDataProvider();
                instance_.CommonAndroidInfo = instance_.getCommonAndroidPhoneInfo();
                // A reference comparison against the shared not-supported instance.
                if (instance_.CommonAndroidInfo == PhoneInfo.NOT_SUPPORTED_PHONEINFO)
                {
                    instance_.CommonAndroidInfo = new PhoneInfo();
                    instance_.CommonAndroidInfo.mobileInfo = new MobilePhone()
                        { MODEL_NAME = "MBA", VENDOR_NAME = "Spreadtrum", MODEL_ID = "SDAndroid_V0001" };
                }
            }
            return instance_;
        }

        public LocalDataProvider()
        {
            sync = new object();
            trycount = 5;
            miscache_ = new Dictionary<string, LocalMobileModelRsp>();
            miscacheVague_ = new Dictionary<string, LocalMobileModelRsp>();
        }

        /// <summary>
        /// Call this after getInstance. The version check runs on a thread pool thread, so init
        /// returns immediately.
        /// </summary>
        public void init()
        {
            bDestroy = false;
            InfMap.Prepare();

            // 查询在网站上是否有需要更新的文件
            ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
            {
                updateIfNewer();
            }));
        }

        public void destroy()
        {
            // Stops the timer with Change(-1, -1), which means infinite, but does not dispose it.
            // A download already in flight is not cancelled; its callback checks this flag
            // instead.
            bDestroy = true;
            if (webUpdateTimer_ != null)
                webUpdateTimer_.Change(-1, -1);
        }


        // 查询在网站上是否有需要更新的文件
        private void updateIfNewer()
        {
            try
            {
                // The MD5 of the installed dataset, compared with the server's value below.
                string md5 = getVersion();

                // 尝试从网站下载
                int retry = 10;
                // Only a null response is retried, up to ten times. Any non-null response ends the
                // loop after at most one download.
                while (retry-- > 0 && !bDestroy)
                {
                    BaseRsp bsp = WebDataProvider.GetInstance().getMobileSyncData();
                    if (bsp != null)
                    {
                        // A non-200 status or an unexpected response type ends the check without
                        // downloading.
                        if (!(bsp.ERROR_ID.CompareTo("200") == 0 && bsp is GetMobileDatasetRsp))
                            break;
                        GetMobileDatasetRsp grp = (GetMobileDatasetRsp)bsp;

                        // No dataset, or a case-sensitive MD5 match, means the local data is
                        // current.
                        if (grp.MOBILE_DATASET == null || md5.CompareTo(grp.MOBILE_DATASET.MD5) == 0)
                            break;
                        // Starts an asynchronous download and returns at once. The verification
                        // and import happen in its completion handler.
                        downloadMobilePackageFromWebAndUpdate(grp.MOBILE_DATASET.MD5, grp.MOBILE_DATASET.PATH);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures from the version read or the response handling are logged, and the
                // check ends with no retry scheduled.
                Logger.Logger.GetLogger(this).Error("Install Android package Failed", e);
            }
        }

        /// <summary>
        /// Returns the value resolved once in getInstance, with no database query.
        /// </summary>
        public PhoneInfo GetCommonAndroidPhoneInfo()
        {
            return CommonAndroidInfo;
        }

        /// <summary>
        /// Queries through the cache on every call. Its result is not-supported when MBA is missing
        /// or an import is running.
        /// </summary>
        public PhoneInfo getCommonAndroidPhoneInfo()
        {
            return getPhoneInfo(null, "MBA");
        }

        public PhoneInfo find_phone_info_by_hid(string hid)
        {
            return null;
        }

        public PhoneInfo getMatchedPhoneInfoOrCommonAndroidInfo(string modelName)
        {
            // With a null usbId, the lookup goes by model name only.
            PhoneInfo phoneinfo = getPhoneInfo(null, modelName);
            // 如果发布时候的版本，与我们的驱动文件不能匹配
            // 这时候我们需要给一个通用的信息：Spreadtrum MBA设备来使用
            if (phoneinfo == null || phoneinfo == PhoneInfo.NOT_SUPPORTED_PHONEINFO)
            {
                phoneinfo = GetCommonAndroidPhoneInfo();
            }
            return phoneinfo;
        }

        /// <summary>
        /// 此处有三种情况
        /// 1. 第一执手机插入pc，无名称，但是有hid,等到安装完驱动，hid最终确定。
        /// 2. 此手机之前插入过pc，但是没有安装驱动，仍然无名称，但是有hid
        /// 3. 此手机插入pc，之前已经安装驱动，有名称,这个情况不管hid,因此hid传null
        /// 所以传入时候sn或者hwid,二者据其一。
        /// </summary>
        public PhoneInfo getPhoneInfo(string usbId, string modelName)
        {
            // Returns the not-supported marker rather than null when nothing matches, including
            // while an import is running.
            PhoneInfo pi = null;
            WebDataType.GetMobileModelRsp ms = this.getMobileModelRsp(usbId, modelName);
            // 如果ms != null,肯定会存在一个
            if (ms != null && ms.MOBILE_PHONE_LIST != null && ms.MOBILE_PHONE_LIST.Length > 0)
            {
                Logger.Logger.GetLogger(this).InfoFormat("[ASSIST] usbid:{0}, modelName:{1},  {2}", usbId, modelName, ms.ToString());
                pi = PhoneInfo.createPhoneInfo(ms);
            }
            else
            {
                Logger.Logger.GetLogger(this).InfoFormat("[ASSIST] usbid:{0}, modelName:{1} not support!", usbId, modelName);
                pi = PhoneInfo.NOT_SUPPORTED_PHONEINFO;
            }
            return pi;
        }

        public PhoneInfo getPhoneInfoVague(string vagueModelName)
        {
            PhoneInfo pi = null;
            WebDataType.GetMobileModelRsp ms = this.getMobileModelRsp(vagueModelName);
            if (ms != null && ms.MOBILE_PHONE_LIST != null && ms.MOBILE_PHONE_LIST.Length > 0)
            {
                Logger.Logger.GetLogger(this).InfoFormat("[ASSIST] vagueModelName:{0},  {1}", vagueModelName, ms.ToString());
                pi = PhoneInfo.createPhoneInfo(ms);
            }
            else
            {
                Logger.Logger.GetLogger(this).InfoFormat("[ASSIST] vagueModelName:{0} not support!", vagueModelName);
                pi = PhoneInfo.NOT_SUPPORTED_PHONEINFO;
            }
            return pi;
        }

        public WebDataType.GetMobileModelRsp getMobileModelRsp(string usbId, string modelName)
        {
            // Returns null without caching it, so the same query is tried again once the import
            // ends.
            if (bImporting_)
            {
                Logger.Logger.GetLogger(this).Debug("getMobileModelRsp bImporting_ returnNull");
                return null;
            }
            string key;
            lock (sync)
            {
                // A null part becomes empty in the concatenation. For example, usbId null and
                // modelName "MBA" give the key "#;MBA".
                key = usbId + "#;" + modelName;
                if (miscache_.ContainsKey(key))
                {
                    return miscache_[key];
                }
                LocalMobileModelRsp rtn = null;
                WebDataType.MobilePhone[] mbs = null;
                // When both values are given, the usb id decides the query; the model name still
                // forms part of the cache key.
                if (usbId != null)
                {
                    mbs = MobileDatabase.getInstance().queryByUsbId(usbId);
                }
                else
                {
                    mbs = MobileDatabase.getInstance().queryByModelName(modelName);
                }
                if (mbs != null && mbs.Length > 0)
                {
                    rtn = new LocalMobileModelRsp();
                    rtn.MOBILE_PHONE_LIST = mbs;
                }
                // Misses are cached as null too, so a model that is not found is not queried
                // again until a newer dataset is imported.
                miscache_[key] = rtn;
                return rtn;
            }
        }

        public WebDataType.GetMobileModelRsp getMobileModelRsp(string modelName)
        {
            if (bImporting_)
            {
                Logger.Logger.GetLogger(this).Debug("getMobileModelRsp bImporting_ returnNull");
                return null;
            }
            string key;
            lock (sync)
            {
                key = modelName;//if use vague-modelname no other param
                if (miscacheVague_.ContainsKey(key))
                {
                    return miscacheVague_[key];
                }
                LocalMobileModelRsp rtn = null;
                WebDataType.MobilePhone[] mbs = null;
                mbs = MobileDatabase.getInstance().queryByVagueModelName(modelName);
                if (mbs != null && mbs.Length > 0)
                {
                    rtn = new LocalMobileModelRsp();
                    rtn.MOBILE_PHONE_LIST = mbs;
                }
                miscacheVague_[key] = rtn;
                return rtn;
            }
        }

        /// <summary>
        /// Reads the MD5 recorded for the installed dataset.
        /// </summary>
        string getVersion()
        {
            return MobileDatabase.getInstance().getVersion();
        }

        /// <summary>
        /// The file takes a timestamp name with no folder, so it lands in the process's working
        /// directory.
        /// </summary>
        void downloadMobilePackageFromWebAndUpdate(string md5, string webDatasetPath)
        {
            string localMd5 = "";
            // Reset on each download, which allows the first attempt plus five retries: six
            // downloads in all.
            trycount = 5;
            WebClient client = new WebClient();
            string name = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            AsyncCompletedEventHandler d = null;
            // One handler and one client serve the first attempt and every retry.
            d = delegate(object o, AsyncCompletedEventArgs e)
            {
                if (e.Error == null && !bDestroy)
                {
                    localMd5 = Tools.MD5Helper.GetMd5OfFile(name);
                    // Compares the hex digests case-insensitively. A mismatch falls through to the
                    // retry below, the same as a download error.
                    if (localMd5.ToUpper().CompareTo(md5.ToUpper()) == 0)
                    {
                        // Imports under the lock and clears both caches afterwards, so no lookup
                        // can cache data from the old dataset after the import.
                        lock (sync)
                        {
                            bImporting_ = true;
                            importMobilePackage(md5, name);
                            miscache_.Clear();
                            miscacheVague_.Clear();
                            bImporting_ = false;
                        }
                        // Success returns without scheduling another check.
                        return;
                    }
                }
                if (trycount-- > 0 && !bDestroy)
                {
                    client.DownloadFileAsync(new Uri(webDatasetPath), name);
                    return;
                }
                // Reached when the retries are spent or after destroy. The one-shot timer fires
                // after 3,000,000 ms, which is 50 minutes, and its callback checks bDestroy again.
                webUpdateTimer_ = new Timer((a) =>
                {
                    if (!bDestroy)
                        updateIfNewer();
                }, null, 3000000, -1);
            };

            client.DownloadFileCompleted += d;
            client.DownloadFileAsync(new Uri(webDatasetPath), name);
        }

        /// <summary>
        /// Deletes the downloaded file after the import. A failed delete is ignored and leaves the
        /// file in place.
        /// </summary>
        void importMobilePackage(string md5, string path)
        {
            MobileDatabase.getInstance().import(md5, path);
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
