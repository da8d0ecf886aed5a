/*
 * Bridges calls from a JavaScript page to phone and iPhone-media operations, and sends results
 * back to named JS callbacks through CallJs, usually as a status built by ConvertStatus. Contact
 * backup, contact restore, device-info reads and the generic __AsyncInvoke dispatcher run on
 * thread-pool work items and read the current device from JtSywty72t.CurMobileInfo. Their work is
 * bracketed by ForwardToPageHelper Pull and Push, keyed by device number and operation type.
 * Contact writing runs inside fork with m_CancelFork, stops early when BackUpIsFinish or
 * RestoreIsFinish becomes true, and is capped at 500. The music members need iPhoneMediaInit to
 * have set mForm first, and folder imports keep their position in SilentInstallState so
 * ImportMusicFolderRetry can resume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using ClientUtils;
using UserLogin;
using Tools;
using MobileUtil2;
using IphoneComponent;
using System.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using iPhoneMedia;
using System.Linq;
using NewAndroidConnectionGui;
using NewAndroidConnection;
using Logger;
using MusicBeeIPod.Parsers.iTunesDB;
namespace VELRINIX.BLL
{
    public abstract partial class VelrinixMainBLL
    {
        #region public method

        /// <summary>
        /// Attaches the driver manager's download and install events to this object's handlers,
        /// then starts the manager only for the NEW_MOBILE_DRIVER platform name.
        /// </summary>
        public void StartDownloadInstallPlatformComponent(String json)
        {
            // The JSON is read as an array of objects with string values, such as
            // [{"name":"..."}]. Only the first element's name entry is used.
            List<Dictionary<string, string>> platforms = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
            // An empty array, or a first element without a name key, skips both the subscription
            // and the start, and nothing is reported to the page.
            if (platforms.Count > 0 && platforms[0].ContainsKey("name"))
            {
                // The five handlers are attached before the name is checked, so they are attached
                // even when the name does not match and no download starts. Each qualifying call
                // adds another subscription on the shared singleton.
                IphoneComponent.IphoneDriverManager.GetInstance().DownloadIphoneComponentStart += new EventHandler<DownloadIphoneComponentArgs>(package_DownloadIphoneComponentArgsDelegate);
                IphoneComponent.IphoneDriverManager.GetInstance().DownloadIphoneComponentProgress += new EventHandler<DownloadIphoneComponentArgs>(package_ComponentProgressChangedDelegate);
                IphoneComponent.IphoneDriverManager.GetInstance().DownloadIphoneComponentFinished += new EventHandler<DownloadIphoneComponentArgs>(package_DownloadIphoneDriverDelegate);
                IphoneComponent.IphoneDriverManager.GetInstance().BeginInstallingIphoneDriver += new EventHandler<InstallingIphoneDriverArgs>(package_InstallingIphoneDriverDelegate);
                IphoneComponent.IphoneDriverManager.GetInstance().EndInstallingIphoneDriver += new EventHandler<InstallingIphoneDriverArgs>(package_ReinstallingIphoneDriverDelegate);
                // Only NEW_MOBILE_DRIVER starts the manager. Any other name leaves the handlers
                // attached but idle.
                switch (platforms[0]["name"])
                {
                    case NEW_MOBILE_DRIVER:
                        IphoneComponent.IphoneDriverManager.GetInstance().Start();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Detaches the five handlers, stops the driver manager and always answers the callback
        /// with success.
        /// </summary>
        public void StopDownloadInstallPlatformComponent(String json, String callbackStr)
        {
            // Removing with a fresh delegate instance works because delegate equality compares
            // target and method. Each call removes one subscription per handler.
            IphoneComponent.IphoneDriverManager.GetInstance().DownloadIphoneComponentStart -= new EventHandler<DownloadIphoneComponentArgs>(package_DownloadIphoneComponentArgsDelegate);
            IphoneComponent.IphoneDriverManager.GetInstance().DownloadIphoneComponentProgress -= new EventHandler<DownloadIphoneComponentArgs>(package_ComponentProgressChangedDelegate);
            IphoneComponent.IphoneDriverManager.GetInstance().DownloadIphoneComponentFinished -= new EventHandler<DownloadIphoneComponentArgs>(package_DownloadIphoneDriverDelegate);
            IphoneComponent.IphoneDriverManager.GetInstance().BeginInstallingIphoneDriver -= new EventHandler<InstallingIphoneDriverArgs>(package_InstallingIphoneDriverDelegate);
            IphoneComponent.IphoneDriverManager.GetInstance().EndInstallingIphoneDriver -= new EventHandler<InstallingIphoneDriverArgs>(package_ReinstallingIphoneDriverDelegate);
            // The handlers are detached before Stop, so events raised while stopping no longer
            // reach them. The callback then reports success whatever Stop did.
            IphoneComponent.IphoneDriverManager.GetInstance().Stop();
            CallJs(callbackStr, ConvertStatus(true));
        }

        public void InstallPlatform(Boolean isInstall)
        {
            // The flag is forwarded unchanged to the driver manager singleton, and nothing is
            // reported back to the page.
            IphoneComponent.IphoneDriverManager.GetInstance().InstallPlatform(isInstall);
        }

        /// <summary>
        /// Answers the callback with a single status entry telling whether the current device is
        /// online.
        /// </summary>
        public void GetMobileStatus(String callbackStr)
        {
            string resultStr = string.Empty;

            // Online is reported only when a current device exists and its Connectstatu is Mobile.
            // No device and every other state both map to offline.
            Dictionary<string, Object> data = new Dictionary<string, Object>();
            if (JtSywty72t.CurMobileInfo != null)
            {
                if (JtSywty72t.CurMobileInfo.Connectstatu == VelrinixMobileInfo.ConnectStatus.Mobile)
                {
                    data.Add(status_KEY, status_VALUE_ONLINE);
                }
                else
                {
                    data.Add(status_KEY, status_VALUE_OFFLINE);
                }
            }
            else
            {
                data.Add(status_KEY, status_VALUE_OFFLINE);
            }
            // The overall status is always true, so the page must read the outcome from the status
            // entry rather than from the success flag.
            resultStr = ConvertStatus(true, data);

            CallJs(callbackStr, resultStr);
        }

        /// <summary>
        /// Sends the version details to the page, or a failed result when no version info has been
        /// loaded.
        /// </summary>
        public void GetConfigInfo(String callbackStr)
        {
            string resultStr = string.Empty;

            VersionInfo versionInfo = mVersionInfo;
            if (mVersionInfo != null)
            {
                Dictionary<string, Object> data = new Dictionary<string, Object>();
                // The version code, version, mode, client type and name are always sent together.
                // The page gets all five keys or none.
                data.Add(versionCode_KEY, versionInfo.VersionCode);
                data.Add(version_KEY, versionInfo.Version);
                // ClientTypeMode is an enum, sent as its numeric value in string form. For
                // example, a member whose value is 2 is sent as "2".
                string clientTypeModeStr = ((int)versionInfo.ClientTypeMode).ToString();
                data.Add(clientTypeMode_KEY, clientTypeModeStr);
                data.Add(clientType_KEY, versionInfo.ClientType);
                data.Add(name_KEY, versionInfo.Name);
                resultStr = ConvertStatus(true, data);

                CallJs(callbackStr, resultStr);
            }
            else
            {
                // Without version info, the page receives a false status carrying result_FAILED,
                // so it is answered in both cases.
                Dictionary<string, Object> data = new Dictionary<string, Object>();
                data.Add(result_KEY, result_FAILED);
                resultStr = ConvertStatus(false, data);
                CallJs(callbackStr, resultStr);
            }
        }

        /// <summary>
        /// Launches the updater executable found in the parent of the program directory, passing
        /// the logged-in user's identifiers when available.
        /// </summary>
        public void Upgrade()
        {
            //记录当前程序目录的上一级目录
            string path1 = Path.Combine(mDirinfo.Parent.FullName, "升级长风助手.exe");
            // GetProcessesByName takes the process name without the .exe extension, which is why
            // the name here differs from the file path.
            Process[] processes = Process.GetProcessesByName("升级长风助手");
            string urlCertificate = GetCommonNetUrlCertificate(path1);
            // Running updater instances are killed only when the certificate read from the updater
            // file equals APP_CERTIFICATE_Mobile2. Otherwise they are left running.
            if (urlCertificate == VelrinixWindowHandle.urlCertificate.APP_CERTIFICATE_Mobile2)
            {
                foreach (Process process in processes)
                {
                    process.Kill();
                }
            }
            //设置启动进程参数
            ProcessStartInfo processInfo = new ProcessStartInfo(path1);
            // When the updater file is absent, nothing is started and nothing is reported.
            if (File.Exists(processInfo.FileName))
            {
                LoginInfo loginInfo = UserLogin.LoginManager.GetInstance().GetLoginInfo();
                UserInfo userInfo = loginInfo.UserInfo;
                if (userInfo != null)
                {
                    string clientId = string.Empty;
                    clientId = ClientTypeTool.ClientTypeToClientTypeId(VersionInfo.GetCurrentVersionInfo().ClientType);
                    // Arguments are separated by spaces in a fixed order: operator user id,
                    // channel id, region id, client type id. For example, ids 7, 3 and 11 with
                    // client id 2 give "7 3 11 2".
                    processInfo.Arguments = userInfo.operuserid + " " + userInfo.channelid + " " + userInfo.regionid + " " + clientId;

                    processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    //启动升级进程
                    Process.Start(processInfo);
                }
                else
                {
                    // Without a logged-in user, only the client type id is passed, and the window
                    // style stays at its default rather than hidden.
                    string clientId = string.Empty;
                    clientId = ClientTypeTool.ClientTypeToClientTypeId(VersionInfo.GetCurrentVersionInfo().ClientType);
                    processInfo.Arguments = clientId;
                    Process.Start(processInfo);
                }
            }
        }

        /// <summary>
        /// Reports the current device's details to the page once a device record exists.
        /// </summary>
        public void GetMobileInfo(String callbackStr)
        {
            // The work runs on a pool thread because it can block. It polls CurMobileInfo every
            // 200 ms with no time limit, so the callback fires only after a device record appears.
            ThreadPool.QueueUserWorkItem(delegate
            {
                var status = JtSywty72t.CurMobileInfo;
                string resultStr = string.Empty;
                Dictionary<string, Object> data = new Dictionary<string, Object>();
                while (status == null)
                {
                    Thread.Sleep(200);
                    status = JtSywty72t.CurMobileInfo;
                }
                // Connection status, device name, detail status and OS type are always present.
                // The CPU, CPU type, CPU code, device id and area entries are added only when
                // non-empty, so the page must treat them as optional.
                data.Add(statu_lable_mobile_status, status.Connectstatu.ToString());
                if (!string.IsNullOrEmpty(status.Cpu))
                {
                    data.Add(statu_lable_mobile_cpu, status.Cpu);
                }
                if (!string.IsNullOrEmpty(status.CpuTypeStr))
                {
                    data.Add(statu_label_mobile_cpuType, status.CpuTypeStr);
                }
                if (!string.IsNullOrEmpty(status.CpuTypeCode))
                {
                    data.Add(statu_lable_mobile_cpucode, status.CpuTypeCode);
                }
                if (!string.IsNullOrEmpty(status.DeviceNumber))
                {
                    data.Add(statu_label_mobile_deviceId, status.DeviceNumber);
                }
                data.Add(statu_lable_mobile_deviceName, status.PhoneName);
                if (!string.IsNullOrEmpty(status.SystemArea))
                {
                    data.Add(statu_label_mobile_area, status.SystemArea);
                }
                // The SDK and version keys appear only when Androidversioninfo is set.
                if (status.Androidversioninfo != null)
                {
                    data.Add(statu_lable_mobile_sdk, status.Androidversioninfo.Sdk.ToString());
                    // A null Release is sent as an empty string, so the version key is present
                    // whenever Androidversioninfo exists.
                    data.Add(statu_label_mobile_version, status.Androidversioninfo.Release == null ? string.Empty : status.Androidversioninfo.Release);
                }
                // Detail status joins ConnectStatusV2 and HaveRoot with a dash. For example, a V2
                // status printing as Connected with HaveRoot true gives "Connected-True".
                data.Add(statu_label_mobile_detailstatus, string.Format("{0}-{1}", status.ConnectStatusV2, status.HaveRoot.ToString()));
                data.Add(statu_label_mobile_mobiletype, status.OsType.ToString());
                resultStr = ConvertStatus(true, data);
                CallJs(callbackStr, resultStr);
            });
        }

        #region BackupContacts
        /// <summary>
        /// Reads the phone's contacts and passes each one to AddSimpleContactToPhone, sending
        /// progress to the callback and honouring the backup stop flag.
        /// </summary>
        public void BackupContacts(String callback)
        {
            // All work runs on a pool thread. Failures reach the callback as a false status, and a
            // normal run reports through BackupContactsProgress messages on the same callback.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    //获取联系人
                    List<ContactItem> contacts = JtSywty72t.GetContact();
                    // Contacts are read before the CutPasterType test, so a read failure goes to
                    // the general catch. Values 1 and 2 both abort with a false status and an
                    // OnFaild report, differing only in the log text.
                    if (CutPasterType == 1)
                    {
                        LogHelper.DebugLog("拔手机1" + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.backUpContact, "拔手机1");
                        return;
                    }
                    else if (CutPasterType == 2)
                    {
                        LogHelper.DebugLog("拔手机2" + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.backUpContact, "拔手机2");
                        return;
                    }
                    // Pull opens the forwarding record for this device and the backup type. The
                    // matching Push happens only on the paths after fork, not on the CutPasterType
                    // exits or in the catch blocks.
                    ForwardToPageHelper.Instance.Pull(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Backup_Contact);
                    // The start message carries Progress 0 and the count read from the phone. For
                    // example, 120 contacts give 0 of 120.
                    BackupContactsProgress(callback, new ContactsProgress { Status = Progress_Status_Start, Progress = 0, Total = contacts.Count });
                    EventReport_StartRetoreInvitationCode();

                    //循环备份联系人
                    int count = 0;
                    // The loop runs inside fork with m_CancelFork. The count variable is captured
                    // by the delegate and updated there, and the log lines after fork read it.
                    fork((voidBlock)delegate
                    {
                        foreach (ContactItem contactItem in contacts)
                        {
                            #region  限制500检查
                            // One contact with more than 500 phone numbers aborts the whole run.
                            // Queued work is stopped, the status dialog removed, a false status
                            // sent and the iPod database refreshed. Contacts already written stay
                            // written.
                            if (contactItem.PhoneItems.Count > 500)
                            {
                                EventReport_CrashRestoreContact();
                                LogHelper.DebugLog("ContactsUploader.PhoneItems.Count > 500 EventReport_CrashRestoreContact \n");
                                StopQueueFork();
                                RemoveBackUpStatesBaseDialog();
                                CallJs(callback, ConvertStatus(false));
                                //中断备份操作.. 并且刷新联系人库
                                JtSywty72t.RefreshIPodDatabase();
                                break;
                            }
                            #endregion
                            // BackUpIsFinish is checked before each contact. Once it is set, the
                            // loop refreshes the database at the next contact and stops instead of
                            // writing more.
                            if (BackUpIsFinish == false)
                            {
                                JtSywty72t.AddSimpleContactToPhone(contactItem);
                                count = count + 1;
                                // Each written contact reports Finish status with the running
                                // count. For example, the third of 120 sends 3 of 120.
                                BackupContactsProgress(callback, new ContactsProgress { Status = Progress_Status_Finish, Progress = count, Total = contacts.Count });
                            }
                            else
                            {
                                JtSywty72t.RefreshDatabase();
                                break;
                            }
                        }
                        //完成备份
                        if (BackUpIsFinish == false)
                        {
                            // The closing message repeats Finish with Progress equal to Total.
                            // With an empty list, this 0 of 0 message is the only one after the
                            // start message.
                            BackupContactsProgress(callback, new ContactsProgress { Status = Progress_Status_Finish, Progress = contacts.Count, Total = contacts.Count });
                            EventReport_FinishRetoreInvitationCode();
                        }
                    }, m_CancelFork);
                    LogHelper.DebugLog("备份联系人说明-count " + count + "\n");
                    LogHelper.DebugLog("备份联系人说明-BackUpIsFinish " + BackUpIsFinish + "\n");
                    // When the run was stopped through the flag, Push is called directly without
                    // trying the toggle lock.
                    if (BackUpIsFinish == true)
                    {
                        ForwardToPageHelper.Instance.Push(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Backup_Contact);
                        return;
                    }
                    // After a normal finish, Push happens only if TryEnter succeeds. A false
                    // result leaves the forwarding record without a Push.
                    if (LockObjForToggleOperation.TryEnter())
                    {
                        ForwardToPageHelper.Instance.Push(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Backup_Contact);
                    }
                }
                catch (UserCancelException cancel)
                {
                    // A user cancel only reports false to the page. Unlike the other catches, it
                    // does not call OnFaild.
                    LogHelper.DebugLog("BackupContacts:" + cancel.Message + "\n");
                    string callResult = ConvertStatus(false);
                    CallJs(callback, callResult);
                }
                catch (ToggleOperationBusyException tx)
                {
                    // The busy case logs the toggle key code and the current stack trace, and
                    // passes the same text to OnFaild.
                    EventReport_StartFindWay();
                    LogHelper.DebugLog(tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace + "\n");
                    string callResult = ConvertStatus(false);
                    CallJs(callback, callResult);
                    OnFaild(ForwardToPageCode.backUpContact, tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace);
                }
                catch (Exception ex)
                {
                    // Any other exception is logged with its message, while OnFaild receives a
                    // fixed generic text.
                    LogHelper.DebugLog("BackupContacts:" + ex.Message + "\n");
                    string callResult = ConvertStatus(false);
                    CallJs(callback, callResult);
                    OnFaild(ForwardToPageCode.backUpContact, "出现异常");
                }
            });
        }
        #endregion

        #region RestoreContacts
        /// <param name="json">json</param>
        /// <param name="callback">函数的回调</param>
        public void RestoreContacts(String json, String callback)
        {
            // Pull happens before the JSON is parsed, so a parse failure lands in the general
            // catch after the record has been opened.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    ForwardToPageHelper.Instance.Pull(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Restore_Contact);
                    // Restored contacts are deserialized with ContactItemConverter. The phone's
                    // current contacts are read once, just after, so they can be merged and
                    // compared.
                    List<ContactItem> contacts = JsonConvert.DeserializeObject<List<ContactItem>>(json, new ContactItemConverter());
                    IList<ContactItem> phoneContact = JtSywty72t.GetContact();
                    #region V121
                    //分类联系人：拆分有多个电话号码的联系人
                    List<ContactItem> _Have_Multi_Telephone_contact_Item = new List<ContactItem>();
                    // A contact with several numbers is split into one contact per number. Names,
                    // company, title, note and all e-mail items are copied into each. For example,
                    // one contact with three numbers becomes three entries that differ only in
                    // their single phone item. Contacts with zero or one number pass through as
                    // they are.
                    foreach (var item in contacts)
                    {
                        if (item.PhoneItems.Count > 1)
                        {
                            foreach (var item_var in item.PhoneItems)
                            {
                                ContactItem newContact = new ContactItem();
                                newContact.DisplayName = item.DisplayName;
                                newContact.Enterprise = item.Enterprise;
                                newContact.GivenName = item.GivenName;
                                newContact.Title = item.Title;
                                newContact.EmailItems.AddRange(item.EmailItems);
                                newContact.FamilyName = item.FamilyName;
                                newContact.MiddleName = item.MiddleName;
                                newContact.Nickname = item.Nickname;
                                newContact.Note = item.Note;
                                newContact.PhoneItems.Add(item_var);
                                _Have_Multi_Telephone_contact_Item.Add(newContact);
                            }
                        }
                        else
                        {
                            _Have_Multi_Telephone_contact_Item.Add(item);
                        }
                    }
                    #endregion
                    //限制500检查
                    #region 
                    if (_Have_Multi_Telephone_contact_Item.Count > 500)
                    {
                        // More than 500 entries after splitting aborts before anything is written,
                        // so the phone book stays unchanged. For example, 200 contacts with three
                        // numbers each give 600 entries and stop here.
                        EventReport_CrashBackUpContact();
                        LogHelper.DebugLog("CopyContcats.D3() EventReport_CrashBackUpContact \n");
                        StopQueueFork();
                        RemoveBackUpStatesBaseDialog();
                        CallJs(callback, ConvertStatus(false));
                        // 中断恢复操作，通讯录不动
                        return;
                    }
                    #endregion

                    // The merged list puts the phone's contacts first and the restored ones after.
                    // Because the dedupe below keeps the first of two matching entries, the
                    // phone's entry is the one kept.
                    IList<ContactItem> allContact = new List<ContactItem>();
                    foreach (var item in phoneContact)
                    {
                        allContact.Add(item);
                    }
                    foreach (var item in _Have_Multi_Telephone_contact_Item)
                    {
                        allContact.Add(item);
                    }
                    // allContact was just built as a non-null list, so this holds only when both
                    // the phone and the input were empty. The page then gets success plus a
                    // finished 0 of 0 message.
                    if ((allContact == null || allContact.Count == 0) && _Have_Multi_Telephone_contact_Item.Count == 0)
                    {
                        string callResult = ConvertStatus(true);
                        CallJs(callback, callResult);
                        RestoreContactsProgress(callback, new ContactsProgress { Status = Progress_Status_Finish, Progress = 0, Total = 0 });
                        //完成恢复
                        EventReport_FinishRetoreInvitationCode();
                        return;
                    }
                    #region 去重
                    // GrapContacts receives the merged list before the duplicate scan below reads
                    // it.
                    GrapContacts(allContact);
                    #endregion
                    List<ContactItem> allContact_temp = new List<ContactItem>();
                    // The dedupe keeps the first occurrence. Each entry is compared with IsExist
                    // against the entries already accepted, so cost grows with the square of the
                    // count; 400 distinct entries need 79,800 comparisons. A non-matching
                    // comparison sends Start progress, and each accepted entry sends
                    // SecondInitial, both as index i of the merged total.
                    for (int i = 0; i < allContact.Count; i++)
                    {
                        bool isExist = false;
                        foreach (ContactItem item in allContact_temp)
                        {
                            if (IsExist(allContact[i], item))
                            {
                                isExist = true;
                                break;
                            }
                            RestoreContactsProgress(callback, new ContactsProgress { Status = Progress_Status_Start, Progress = i, Total = allContact.Count });
                        }
                        if (isExist)
                            continue;
                        allContact_temp.Add(allContact[i]);
                        RestoreContactsProgress(callback, new ContactsProgress { Status = Progress_Status_SecondInitial, Progress = i, Total = allContact.Count });
                    }
                    //限制500检查
                    #region 限制500检查
                    if (allContact_temp.Count > 500)
                    {
                        // The second 500 check uses the deduplicated count. Unlike the first
                        // check, it also refreshes the iPod database before returning.
                        EventReport_CrashBackUpContact();
                        LogHelper.DebugLog("CopyContcats.D3() EventReport_CrashBackUpContact \n");
                        StopQueueFork();
                        RemoveBackUpStatesBaseDialog();
                        CallJs(callback, ConvertStatus(false));
                        JtSywty72t.RefreshIPodDatabase();
                        return;
                    }
                    #endregion

                    //进行恢复联系人
                    IList<ContactItem> allContact_add = new List<ContactItem>();
                    // allContact_add copies the deduplicated list, so it holds the phone's own
                    // contacts from the merge as well as the restored ones. Every entry is written
                    // below.
                    foreach (var item in allContact_temp)
                    {
                        allContact_add.Add(item);
                    }
                    // Progress 1 with the final total marks the switch from comparing to writing.
                    RestoreContactsProgress(callback, new ContactsProgress { Status = Progress_Status_SecondInitial, Progress = 1, Total = allContact_add.Count });
                    // Here the CutPasterType checks come after the dedupe, so the comparison work
                    // is already done when a value of 1 or 2 aborts the restore.
                    if (CutPasterType == 1)
                    {
                        LogHelper.DebugLog("拔手机1" + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.restoreContact, "拔手机1");
                        return;
                    }
                    else if (CutPasterType == 2)
                    {
                        LogHelper.DebugLog("拔手机2" + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.restoreContact, "拔手机2");
                        return;
                    }
                    // Pull is called a second time for the same device and type just before
                    // writing begins.
                    ForwardToPageHelper.Instance.Pull(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Restore_Contact);
                    EventReport_StartRetoreInvitationCode();
                    int _count = 0;
                    fork((voidBlock)delegate
                    {
                        foreach (ContactItem contactItem in allContact_add)
                        {
                            // RestoreIsFinish is read before each write. Once it is true, the
                            // database is refreshed and the rest of the list is skipped.
                            if (RestoreIsFinish == false)
                            {
                                JtSywty72t.AddSimpleContactToPhone(contactItem);
                                _count = _count + 1;
                                RestoreContactsProgress(callback, new ContactsProgress { Status = Progress_Status_Finish, Progress = _count, Total = allContact_add.Count });
                            }
                            else
                            {
                                JtSywty72t.RefreshDatabase();
                                break;
                            }
                        }
                        // The final Finish message and the completion event are sent only when the
                        // stop flag stayed false for the whole loop.
                        if (RestoreIsFinish == false)
                        {
                            RestoreContactsProgress(callback, new ContactsProgress { Status = Progress_Status_Finish, Progress = allContact_add.Count, Total = allContact_add.Count });
                            EventReport_FinishRetoreInvitationCode();
                        }
                    }, m_CancelFork);
                    // When the run was stopped through the flag, Push happens without trying the
                    // toggle lock. Otherwise Push depends on TryEnter succeeding.
                    if (RestoreIsFinish == true)
                    {
                        ForwardToPageHelper.Instance.Push(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Restore_Contact);
                        return;
                    }
                    if (LockObjForToggleOperation.TryEnter())
                    {
                        ForwardToPageHelper.Instance.Push(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Restore_Contact);
                    }
                }
                catch (ToggleOperationBusyException tx)
                {
                    EventReport_StartFindWay();
                    LogHelper.DebugLog(tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace + "\n");
                    string callResult = ConvertStatus(false);
                    CallJs(callback, callResult);
                    OnFaild(ForwardToPageCode.restoreContact, tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace);
                }
                catch (Exception ex)
                {
                    // General failures log the message, answer false, and send OnFaild a fixed
                    // generic text under the restore code.
                    LogHelper.DebugLog("RestoreContacts:" + ex.Message + "\n");
                    string callResult = ConvertStatus(false);
                    CallJs(callback, callResult);
                    OnFaild(ForwardToPageCode.restoreContact, "出现异常");
                }
            });
        }
        #endregion

        /// <summary>
        /// Fixes the target to "VelrinixClient" and passes the function name and arguments on
        /// unchanged.
        /// </summary>
        public void DoApply(string function, params object[] args)
        {
            DoWhoseApply("VelrinixClient", function, args);
        }


        /// <summary>
        /// The base implementation does nothing. Calls routed here, such as those in PrintEnv, have
        /// an effect only in a subclass that overrides it.
        /// </summary>
        public virtual void DoWhoseApply(string who, string function, params object[] args)
        {
        }



        /// <summary>
        /// No callback is involved. Only the fixed text is handed to EvaluateJs, and because the
        /// method is virtual, a subclass may replace it.
        /// </summary>
        public virtual void extend_function_async()
        {
            string r = "@@return";
            EvaluateJs(r);
        }


        /// <summary>
        /// JS调用Net的异步方法
        /// </summary>
        /// <param name="method">远方函数名</param>
        /// <param name="args_json">参数信息</param>
        /// <param name="callback">操作完成的回调</param>
        public void __AsyncInvoke(string method, string args_json, string callback)
        {
            // Json.NET reads JSON integers in an object array as Int64, so each is narrowed to
            // Int32 before dispatch; [5,"a"] becomes an Int32 5 and "a". Values outside the Int32
            // range wrap in the unchecked cast, so 4294967297 becomes 1. This step runs on the
            // caller's thread, so malformed JSON throws to the caller.
            object[] args = JsonConvert.DeserializeObject<object[]>(args_json);
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] is long)
                {
                    Int64 v = (Int64)args[i];
                    args[i] = (Int32)v;
                }
            }
            // Everything after argument conversion runs on a pool thread. Three login method names
            // have their own branches, each returning after its closing log line. Every other name
            // goes through the generic branch at the end.
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
                bool stateARGS = true;
                string resultStr = string.Empty;
                //actually call method
                if (method == "VELRINIX_Mobile_Open_NewAddAccount")
                {
                    // The new-account flow opens its forwarding record under
                    // Type_Regiter_And_Forget before entering the try block.
                    ForwardToPageHelper.Instance.Pull(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Regiter_And_Forget);
                    try
                    {
                        LogHelper.DebugLog("VELRINIX_Mobile_Open_NewAddAccount开始 ....\n");
                        // CallThisFunction must return a dictionary whose "result" entry is a
                        // boxed bool. A missing key throws KeyNotFoundException, and another type
                        // throws InvalidCastException; both reach the general catch below.
                        Dictionary<string, Object> result1 = CallThisFunction(method, args);

                        stateARGS = (bool)result1["result"];
                        if (stateARGS)
                        {
                            // Only after the device-side call succeeds is the account read from
                            // the phone helper and passed to NewLoginMobile.
                            var accountInfo = JtSywty72t.CurMobileInfo.PhoneHelper.GetAccountInfo();
                            LoginResult loginResult = asyncMthod.NewLoginMobile(JtSywty72t.CurMobileInfo.PhoneHelper, accountInfo);
                            LogHelper.DebugLog("VELRINIX_Mobile_Open_NewAddAccount new MD5循环");
                            if (loginResult == LoginResult.VELRINIX_RESULT_OK)
                            {
                                // On login success the page is answered first. The 15-day check,
                                // daily count, open-mobile log and collect action follow, and the
                                // database refresh runs last.
                                CallJs(callback, ConvertStatus(true));

                                //判断是否第15-15天并且是否限制登录
                                asyncMthod.EventHandlerFor15DaysNoLogin(JtSywty72t.CurMobileInfo.DeviceNumber);

                                asyncMthod.EventReport_PhoneCountForDay();

                                ////收集输入查询日志
                                asyncMthod.EventHandlerFor_OpenMobile("VELRINIX_Mobile_Open", false, true, JtSywty72t.CurMobileInfo);
                                asyncMthod.WriteThisCollectAction(Type_Regiter_And_Forget, JtSywty72t.CurMobileInfo);

                                JtSywty72t.RefreshDatabase();
                            }
                            else if (loginResult == LoginResult.VELRINIX_Login_User_Not_Allowed)
                            {
                                //不能登录 (记录登录日志)
                                JtSywty72t.CurMobileInfo.LoginUserBlock = true;
                                // A blocked user is flagged on the device record, and a login
                                // report with result id "0003" is written before the page is told.
                                Tools.ReportObject reportObject = new Tools.ReportObject(typeof(Tools.EventSiteTool).Namespace, Tools.EventSiteTool.VELRINIX_START_LOGIN_INFORMATION, JtSywty72t.CurMobileInfo);
                                reportObject.ResultTime = DateTime.Now;
                                reportObject.ResultId = "0003";
                                Tools.ReportTool.getInstance().WriteReportObject(reportObject);
                                asyncMthod.WriteThisCollectAction(Type_Regiter_And_Forget, JtSywty72t.CurMobileInfo);

                                Dictionary<string, Object> gui_dictioonary = new Dictionary<string, object>();
                                bool channelIsForbiddenLogin = false;
                                // channelIsForbiddenLogin defaults to false when CallThisFunction
                                // did not supply it, and is sent to the page inside a false
                                // status.
                                if (result1.ContainsKey("channelIsForbiddenLogin"))
                                {
                                    channelIsForbiddenLogin = (bool)result1["channelIsForbiddenLogin"];
                                }
                                gui_dictioonary.Add("channelIsForbiddenLogin", channelIsForbiddenLogin);
                                resultStr = ConvertStatus(false, gui_dictioonary);
                                string messge = asyncMthod.GetLinkType(model, os, NetWorkSet);
                                LogHelper.DebugLog("网络连接 - " + messge);
                                // When SettingUtils.BlueStackOpenState is set, the connection
                                // description gets an extra suffix before it is reported.
                                if (SettingUtils.BlueStackOpenState)
                                {
                                    messge = messge + "三方软件环境！";
                                }
                                Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Conn_Info", messge);
                                //弹出禁止登录
                                CallJs(callback, resultStr);
                                // OnFaild runs after the page has been answered, under the
                                // getMobileRecords code.
                                OnFaild(ForwardToPageCode.getMobileRecords, "channelIsForbiddenLogin");
                            }
                            else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_INTERFACE_ERROR || loginResult == LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION || loginResult == LoginResult.VELRINIX_Login_Account_Error_MD5)
                            {
                                CallJs(callback, ConvertStatus(false));
                                OnFaild(ForwardToPageCode.getMobileRecords, "VELRINIX_LOGIN_RESULT_INTERFACE_ERROR");
                                // newLogin holds a single fault value, so at most one of the
                                // locked, 10-day, 100-times and 5-day branches acts. The locked
                                // case shows its own popup, waits 2 seconds and then starts the
                                // find-way report. Every other value shows the network popup
                                // instead.
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.Maybe_it_has_been_locked)
                                {
                                    //可能已经锁定了，请联系客服
                                    popUpWindow("velrinix_login_feast_account_error_forbidden", ErrorCode.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION);
                                    Thread.Sleep(2000);
                                    EventReport_StartFindWay("因手机本身原因导致网络不通");
                                }
                                else
                                {
                                    //登录失败，请查看是否联网。
                                    popUpWindow("velrinix_login_feast_network_exception_forbidden_season2_cgj", ErrorCode.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION);
                                }
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.UserPhone_noMoreThan10Days)
                                {
                                    LogHelper.DebugLog("网络连接 - 手机设备登录服务器尝试次数过多 \n");
                                    EventReport_StartFindWay("手机设备登录服务器尝试次数过多");
                                    Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo10DaysDevice");
                                }
                                // The 5-day check is reached only when newLogin is not
                                // InfoPhone_noMoreThan100Times and the login result was a network
                                // exception.
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.InfoPhone_noMoreThan100Times)
                                {
                                    LogHelper.DebugLog("网络连接 - 手机设备尝试登录服务器IP物理地址个数过多 \n");
                                    EventReport_StartFindWay("当前手机设备尝试登录服务器IP物理地址个数过多");
                                    Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo100Times");
                                }
                                else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION)
                                {
                                    if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.UserDevice_noMoreThan5Days)
                                    {
                                        LogHelper.DebugLog("网络连接 - 最近5天内已有5台手机登录了 \n");
                                        EventReport_StartFindWay("最近5天内已有5台手机登录");
                                        Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo5Days one Mobile Login");
                                    }
                                }
                            }
                            else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_TEST_SERVER_ERROR)
                            {
                                // A test-server error shows a popup and calls OnFaild but sends
                                // nothing to the callback.
                                popUpWindow("app_log_error", loginResult);
                                OnFaild(ForwardToPageCode.getMobileRecords, "VELRINIX_LOGIN_RESULT_TEST_SERVER_ERROR");
                            }
                            else
                            {
                                // Any other login result is handled like the test-server error,
                                // but with a generic OnFaild text.
                                popUpWindow("app_log_error", loginResult);
                                OnFaild(ForwardToPageCode.getMobileRecords, "未知消息框错误");
                            }
                        }
                        else
                        {
                            // A false "result" from CallThisFunction skips login entirely and
                            // reports the failure directly.
                            CallJs(callback, ConvertStatus(false));
                            OnFaild(ForwardToPageCode.getMobileRecords, "CallThisFunction");
                        }
                    }
                    catch (ToggleOperationBusyException tx)
                    {
                        EventReport_StartFindWay();
                        LogHelper.DebugLog(tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.getMobileRecords, tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace);
                    }catch (Exception ex2)
                    {
                        LogHelper.DebugLog("VELRINIX_Mobile_Open_NewAddAccount出错捕获 ....\n");
                        LogHelper.DebugLog("VELRINIX_Mobile_Open_NewAddAccount:" + ex2.Message + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.getMobileRecords, "出现异常");
                    }
                    // The closing log line and return run after either catch as well, so this
                    // branch never falls through to the generic dispatch.
                    LogHelper.DebugLog("VELRINIX_Mobile_Open_NewAddAccount结束 ....\n");
                    return;
                }
                else if (method == "VELRINIX_Mobile_Add_Account")//加帐号
                {
                    // Follows the same shape as the new-account flow, with three differences: it
                    // uses Type_Import_Account and LoginMobile, and its success path has no 15-day
                    // check, open-mobile log or database refresh.
                    ForwardToPageHelper.Instance.Pull(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Import_Account);
                    try
                    {
                        LogHelper.DebugLog("VELRINIX_Mobile_Add_Account开始 ....\n");
                        Dictionary<string, Object> result1 = CallThisFunction(method, args);
                        stateARGS = (bool)result1["result"];
                        if (stateARGS)
                        {
                            var accountInfo = JtSywty72t.CurMobileInfo.PhoneHelper.GetAccountInfo();
                            LoginResult loginResult = asyncMthod.LoginMobile(JtSywty72t.CurMobileInfo.PhoneHelper, accountInfo);
                            if (loginResult == LoginResult.VELRINIX_RESULT_OK)
                            {
                                CallJs(callback, ConvertStatus(true));

                                asyncMthod.EventReport_PhoneCountForDay();

                                ////收集输入查询日志
                                asyncMthod.WriteThisCollectAction(Type_Import_Account, JtSywty72t.CurMobileInfo);
                            }
                            else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_INTERFACE_ERROR || loginResult == LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION || loginResult == LoginResult.VELRINIX_Login_Account_Error_MD5)
                            {
                                CallJs(callback, ConvertStatus(false));
                                OnFaild(ForwardToPageCode.getMobileRecords, "VELRINIX_LOGIN_RESULT_INTERFACE_ERROR");
                                // Here every interface, network or MD5 error shows the generic
                                // error popup. The locked case only starts the find-way report,
                                // without its own popup or wait.
                                popUpWindow("app_log_error", loginResult);
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.Maybe_it_has_been_locked)
                                {
                                    EventReport_StartFindWay("因手机本身原因导致网络不通");
                                }
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.UserPhone_noMoreThan10Days)
                                {
                                    LogHelper.DebugLog("网络连接 - 手机设备登录服务器尝试次数过多 \n");
                                    EventReport_StartFindWay("手机设备登录服务器尝试次数过多");
                                    Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo10DaysDevice");
                                }
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.InfoPhone_noMoreThan100Times)
                                {
                                    LogHelper.DebugLog("网络连接 - 手机设备尝试登录服务器IP物理地址个数过多 \n");
                                    EventReport_StartFindWay("当前手机设备尝试登录服务器IP物理地址个数过多");
                                    Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo100Times");
                                }
                                else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION)
                                {
                                    if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.UserDevice_noMoreThan5Days)
                                    {
                                        LogHelper.DebugLog("网络连接 - 最近5天内已有5台手机登录了 \n");
                                        EventReport_StartFindWay("最近5天内已有5台手机登录");
                                        Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo5Days one Mobile Login");
                                    }
                                    else
                                    {
                                        // For a network exception without the 5-day fault, the
                                        // link description built from model, os and NetWorkSet is
                                        // reported.
                                        string messge = asyncMthod.GetLinkType(model, os, NetWorkSet);
                                        InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNetWork", messge);
                                    }
                                }
                            }
                            else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_TEST_SERVER_ERROR)
                            {
                                popUpWindow("app_log_error", loginResult);
                                OnFaild(ForwardToPageCode.getMobileRecords, "VELRINIX_LOGIN_RESULT_TEST_SERVER_ERROR");
                            }
                        }
                        else
                        {
                            CallJs(callback, ConvertStatus(false));
                            OnFaild(ForwardToPageCode.getMobileRecords, "CallThisFunction");
                        }
                    }
                    catch (ToggleOperationBusyException tx)
                    {
                        EventReport_StartFindWay();
                        LogHelper.DebugLog(tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.getMobileRecords, tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace);
                    }catch (Exception ex2)
                    {
                        LogHelper.DebugLog("VELRINIX_Mobile_Add_Account出错捕获 ....\n");
                        LogHelper.DebugLog("VELRINIX_Mobile_Add_Account:" + ex2.Message + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.getMobileRecords, "出现异常");
                    }
                    LogHelper.DebugLog("VELRINIX_Mobile_Add_Account结束 ....\n");
                    return;
                }
                else if (method == "VELRINIX_Mobile_Open")
                {
                    // Uses Type_Login_Count and LoginMobile. Success, blocked and error handling
                    // match the new-account flow, except that the error path first writes a
                    // network-information report.
                    ForwardToPageHelper.Instance.Pull(JtSywty72t.CurMobileInfo.DeviceNumber, Type_Login_Count);
                    try
                    {
                        LogHelper.DebugLog("VELRINIX_Mobile_Open开始 ....\n");
                        Dictionary<string, Object> result1 = CallThisFunction(method, args);

                        stateARGS = (bool)result1["result"];
                        if (stateARGS)
                        {
                            var accountInfo = JtSywty72t.CurMobileInfo.PhoneHelper.GetAccountInfo();
                            LoginResult loginResult = asyncMthod.LoginMobile(JtSywty72t.CurMobileInfo.PhoneHelper, accountInfo);
                            if (loginResult == LoginResult.VELRINIX_RESULT_OK)
                            {
                                LogHelper.DebugLog("VELRINIX_Mobile_Open MD5 成功 准备调用JS弹窗1.. \n");
                                //成功情况下统计和上传信息
                                CallJs(callback, ConvertStatus(true));

                                //判断是否第15-15天并且是否限制登录
                                asyncMthod.EventHandlerFor15DaysNoLogin(JtSywty72t.CurMobileInfo.DeviceNumber);

                                asyncMthod.EventReport_PhoneCountForDay();

                                ////收集输入查询日志
                                asyncMthod.EventHandlerFor_OpenMobile("VELRINIX_Mobile_Open", false, true, JtSywty72t.CurMobileInfo);
                                asyncMthod.WriteThisCollectAction(Type_Login_Count, JtSywty72t.CurMobileInfo);

                                JtSywty72t.RefreshDatabase();

                            }
                            else if (loginResult == LoginResult.VELRINIX_Login_User_Not_Allowed)
                            {
                                //不能登录 (记录登录日志)
                                JtSywty72t.CurMobileInfo.LoginUserBlock = true;
                                Tools.ReportObject reportObject = new Tools.ReportObject(typeof(Tools.EventSiteTool).Namespace, Tools.EventSiteTool.VELRINIX_START_LOGIN_INFORMATION, JtSywty72t.CurMobileInfo);
                                reportObject.ResultTime = DateTime.Now;
                                reportObject.ResultId = "0003";
                                Tools.ReportTool.getInstance().WriteReportObject(reportObject);
                                asyncMthod.WriteThisCollectAction(Type_Login_Count, JtSywty72t.CurMobileInfo);

                                Dictionary<string, Object> gui_dictioonary = new Dictionary<string, object>();
                                bool channelIsForbiddenLogin = false;
                                if (result1.ContainsKey("channelIsForbiddenLogin"))
                                {
                                    channelIsForbiddenLogin = (bool)result1["channelIsForbiddenLogin"];
                                }
                                gui_dictioonary.Add("channelIsForbiddenLogin", channelIsForbiddenLogin);
                                resultStr = ConvertStatus(false, gui_dictioonary);
                                string messge = asyncMthod.GetLinkType(model, os, NetWorkSet);
                                LogHelper.DebugLog("网络连接 - " + messge);
                                if (SettingUtils.BlueStackOpenState)
                                {
                                    messge = messge + "三方软件环境！";
                                }
                                Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Conn_Info", messge);
                                //弹出禁止登录
                                CallJs(callback, resultStr);
                                OnFaild(ForwardToPageCode.getMobileRecords, "channelIsForbiddenLogin");
                            }
                            else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_INTERFACE_ERROR || loginResult == LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION || loginResult == LoginResult.VELRINIX_Login_Account_Error_MD5)
                            {
                                // The network report uses result id "0003" and carries the current
                                // stack trace as its detail text.
                                Tools.ReportObject reportObject = new Tools.ReportObject(typeof(Tools.EventSiteTool).Namespace, Tools.EventSiteTool.VELRINIX_START_CONNECTION_NETWORK_INFORMATION, JtSywty72t.CurMobileInfo);
                                reportObject.ResultTime = DateTime.Now;
                                reportObject.ResultId = "0003";
                                reportObject.ResultInfo = System.Environment.StackTrace;
                                Tools.ReportTool.getInstance().WriteReportObject(reportObject);


                                LogHelper.DebugLog("VELRINIX_Mobile_Open loginMobile 网络连接有误 准备弹窗 \n");
                                CallJs(callback, ConvertStatus(false));
                                OnFaild(ForwardToPageCode.getMobileRecords, "VELRINIX_LOGIN_RESULT_INTERFACE_ERROR");
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.Maybe_it_has_been_locked)
                                {
                                    //可能已经锁定了，请联系客服
                                    popUpWindow("velrinix_login_feast_account_error_forbidden", ErrorCode.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION);
                                    Thread.Sleep(2000);
                                    EventReport_StartFindWay("因手机本身原因导致网络不通");
                                }
                                else
                                {
                                    //登录失败，请查看是否联网。
                                    popUpWindow("velrinix_login_feast_network_exception_forbidden_season2_cgj", ErrorCode.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION);
                                    LogHelper.DebugLog("VELRINIX_Mobile_Open弹窗2... \\n");
                                }
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.UserPhone_noMoreThan10Days)
                                {
                                    LogHelper.DebugLog("网络连接 - 手机设备登录服务器尝试次数过多 \n");
                                    EventReport_StartFindWay("手机设备登录服务器尝试次数过多");
                                    Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo10DaysDevice");
                                }
                                if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.InfoPhone_noMoreThan100Times)
                                {
                                    LogHelper.DebugLog("网络连接 - 手机设备尝试登录服务器IP物理地址个数过多 \n");
                                    EventReport_StartFindWay("当前手机设备尝试登录服务器IP物理地址个数过多");
                                    Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo100Times");
                                }
                                else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION)
                                {
                                    if (JtSywty72t.CurMobileInfo.newLogin == NewLoginFault.UserDevice_noMoreThan5Days)
                                    {
                                        LogHelper.DebugLog("网络连接 - 最近5天内已有5台手机登录了 \n");
                                        EventReport_StartFindWay("最近5天内已有5台手机登录");
                                        Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Err_HaveNo5Days one Mobile Login");
                                    }
                                }
                            }
                            else if (loginResult == LoginResult.VELRINIX_LOGIN_RESULT_TEST_SERVER_ERROR)
                            {
                                popUpWindow("app_log_error", loginResult);
                                OnFaild(ForwardToPageCode.getMobileRecords, "VELRINIX_LOGIN_RESULT_TEST_SERVER_ERROR");
                            }
                            else
                            {
                                popUpWindow("app_log_error", loginResult);
                                OnFaild(ForwardToPageCode.getMobileRecords, "未知消息框错误");
                            }
                        }
                        else
                        {
                            // Here a false device-side result is reported with its own OnFaild
                            // text and an extra log line.
                            CallJs(callback, ConvertStatus(false));
                            OnFaild(ForwardToPageCode.getMobileRecords, "result == false");
                            LogHelper.DebugLog("VELRINIX_Mobile_Open :CallThisFunction false! !!!\n");
                        }
                    }
                    catch (ToggleOperationBusyException tx)
                    {
                        EventReport_StartFindWay();
                        LogHelper.DebugLog(tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.getMobileRecords, tx.GetType().ToString() + ":" + tx.Message + "！keyCodeForToggleOperation：" + CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation + " Environment.StackTrace：" + Environment.StackTrace);
                    }catch (Exception ex2)
                    {
                        LogHelper.DebugLog("VELRINIX_Mobile_Open出错捕获 ....\n");
                        LogHelper.DebugLog("VELRINIX_Mobile_Open CallJs :" + ex2.Message + "\n");
                        string callResult = ConvertStatus(false);
                        CallJs(callback, callResult);
                        OnFaild(ForwardToPageCode.getMobileRecords, "出现异常");
                    }
                    LogHelper.DebugLog("VELRINIX_Mobile_Open结束 ....\n");
                    return;
                }
                else
                {
                    // For binary_Start, the device object is handed to CopyAssist.OnDoNotDispose
                    // before the call. The failure path below replaces it with null.
                    if (method == binary_Start)
                    {
                        CopyAssist.OnDoNotDispose(JtSywty72t);
                    }
                    // Any method name not handled above is passed straight to CallThisFunction
                    // with the converted arguments.
                    Dictionary<string, Object> result1 = CallThisFunction(method, args);
                    stateARGS = (bool)result1["result"];
                    if (stateARGS)
                    {
                        // stateARGS is already true here. The added check guards the push to the
                        // phone against a missing current device.
                        if (stateARGS == true && this.JtSywty72t.CurMobileInfo != null)
                        {
                            var tempMoble = this.JtSywty72t.CurMobileInfo;
                            Tools.LogHelper.DebugLog("MobileMobile");
                            EventHandlerFormPushMessageToPhone(tempMoble);
                        }
                        // An MC install that succeeded at call level can still carry an error
                        // code. The malware, reinstall and CPU-support codes each send false, and
                        // the malware code also shows a popup. Any other code sends false and
                        // reports an uploadMobile failure.
                        if (method == "installMCWithProgress" && result1.ContainsKey(mc_errorCode_Key))
                        {
                            // The code entry is unboxed directly to int, so it must have been
                            // stored as an Int32.
                            int mc_code = (int)result1[mc_errorCode_Key];
                            if (mc_code == NewAndroidConnectApi.malWare_Code)
                            {
                                LogHelper.DebugLog("installMCWithProgress 弹出恶意软件安装提示.. \n");

                                resultStr = ConvertStatus(false);
                                CallJs(callback, resultStr);
                                popUpWindowForMalWare("package_not_installed_by_malware");
                            }
                            else if (mc_code == NewAndroidConnectApi.reInstallMC_Code)
                            {
                                LogHelper.DebugLog("installMCWithProgress 恢复安装MC之前可能会出重新出现的问题. \n");

                                resultStr = ConvertStatus(false);
                                CallJs(callback, resultStr);
                            }
                            else if (mc_code == NewAndroidConnectApi.cpu_support_code)
                            {
                                LogHelper.DebugLog("installMCWithProgress cpu not support \n");
                                resultStr = ConvertStatus(false);
                                CallJs(callback, resultStr);
                            }
                            else
                            {
                                resultStr = ConvertStatus(false);
                                CallJs(callback, resultStr);
                                OnFaild(ForwardToPageCode.uploadMobile, "InstallMCFailed");
                            }
                        }
                        else
                        {
                            // Without an MC error code, the page receives a true status.
                            resultStr = ConvertStatus(stateARGS);
                            CallJs(callback, resultStr);
                        }
                        try
                        {
                            // After a successful call, the phone state is read once. If it reads
                            // disconnected, the FormClose handler is detached, then the popup is
                            // shown and closed at once. Exceptions here are swallowed, so the
                            // callback already sent stands.
                            int state = NewAndroidConnectApi.NewAndroidGetPhoneState();
                            if (state == Constans.MOBILE_DISCONNECTED)
                            {
                                try
                                {
                                    stateCloseWindow.FormClose -= StateCloseWindow_FormClose;
                                    popUpWindow("MobileDisconnected");
                                    ClosePopupwindowRightnow("MobileDisconnected");
                                }
                                catch (Exception)
                                {
                                    LogHelper.DebugLog("BLL ... 弹窗1");
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        stateARGS = false;
                        if (method == binary_Start)
                        {
                            // A failed binary_Start clears the OnDoNotDispose registration and
                            // sends false. OnFaild then depends on the keys CallThisFunction set:
                            // a true uninstallMCForInstallError or a malware key gives
                            // InstallMCFailed, an InstallMCFailed key gives ToInstallMCFailed, and
                            // none of these gives no OnFaild call.
                            CopyAssist.OnDoNotDispose(null);
                            CallJs(callback, ConvertStatus(false));
                            if (result1.ContainsKey("uninstallMCForInstallError") && (bool)result1["uninstallMCForInstallError"])
                            {
                                OnFaild(ForwardToPageCode.uploadMobile, "InstallMCFailed");
                            }
                            else if (result1.ContainsKey("malware"))
                            {
                                OnFaild(ForwardToPageCode.uploadMobile, "InstallMCFailed");
                            }
                            else if (result1.ContainsKey("InstallMCFailed"))
                            {
                                OnFaild(ForwardToPageCode.uploadMobile, "ToInstallMCFailed");
                            }
                        }
                        else if (result1.ContainsKey(datas_Key))
                        {
                            // datas_Key must hold a List<Object>. Elements are converted with as
                            // String, so a non-string element becomes null in the array sent to
                            // the page.
                            var datas = (List<Object>)result1[datas_Key];
                            var dataList = new List<String>();
                            foreach (Object data in datas)
                            {
                                dataList.Add(data as String);
                            }
                            var dataArray = dataList.ToArray();

                            var dataArgString = new KeyValuePair<string, string[]>(datas_Key, dataArray);
                            resultStr = ConvertStatus(false, dataArgString);
                            CallJs(callback, resultStr);
                            OnFaild(ForwardToPageCode.getMobileRecords, "datas_Key");
                            LogHelper.DebugLog("resultStr = false\n");
                        }
                        else if (result1.ContainsKey(datas_Key_String))
                        {
                            // datas_Key_String uses ToString instead, so a number such as 42
                            // arrives as "42", and a null element throws.
                            var datas = (List<Object>)result1[datas_Key_String];
                            var dataList = new List<String>();
                            foreach (Object data in datas)
                            {
                                dataList.Add(data.ToString());
                            }
                            var dataArray = dataList.ToArray();

                            var dataArgString = new KeyValuePair<string, string[]>(datas_Key_String, dataArray);
                            resultStr = ConvertStatus(false, dataArgString);
                            CallJs(callback, resultStr);
                            OnFaild(ForwardToPageCode.getMobileRecords, "datas_Key_String");
                            LogHelper.DebugLog("resultStr = false\n");
                        }
                        else
                        {
                            // Without data lists, a plain false is sent. Only defult_Function and
                            // get_mobile_list also add an OnFaild report.
                            resultStr = ConvertStatus(false);
                            CallJs(callback, resultStr);
                            if (method == defult_Function)
                            {
                                OnFaild(ForwardToPageCode.setMobileAndroid, "resultStr = false");
                            }
                            if (method == "get_mobile_list")
                            {
                                OnFaild(ForwardToPageCode.getMobileRecords, "resultStr = false");
                            }
                            LogHelper.DebugLog("resultStr = false ... 1\n");
                        }
                    }
                    // getSpaceInfos is checked after either outcome, using the resultStr built
                    // above. An empty string, or one containing the EXCEPTION error marker,
                    // triggers the space warning. Otherwise FreeSpace is parsed and compared with
                    // warning_space: 300 against a threshold of 500 warns, while equal values do
                    // not.
                    if (method == "getSpaceInfos")
                    {
                        LogHelper.DebugLog("jsonGetSpaceInfos = " + resultStr + "\n");
                        //手机空间不足一级警告方式
                        if (resultStr == "" || resultStr.Contains("\"error\":\"EXCEPTION\""))
                        {
                            msm.SpaceInfoAssert();
                        }
                        else
                        {
                            double freeSpace = ConvertHelper.FromJSONString<SpaceInfos>(resultStr).FreeSpace;
                            if (freeSpace < VelrinixApidll.VelrinixClient.warning_space)
                            {
                                msm.SpaceInfoAssert();
                            }
                        }
                    }
                    //延迟0.2秒
                    else if (method == "uploadMobile")
                    {
                        // For uploadMobile, the pool thread waits 200 ms after the callback has
                        // already been sent.
                        Thread.Sleep(200);
                    }
                }
            });
        }

        /// <summary>
        /// 扩展接口测试函数
        /// </summary>
        public string IntAddString2(Int32 a, String b)
        {
            // Sleeps 3 seconds on the calling thread, then joins the number and text; (5, "x")
            // returns "5x".
            Thread.Sleep(3000);
            return a.ToString() + b;
        }

        /// <summary>
        /// 测试环境变量
        /// </summary>
        public String Test()
        {
            // Returns the fixed prefix only; the variable's value is not appended.
            return "ENV_VERSION = ";
        }

        public void Method1()
        {
            // Always throws NotImplementedException.
            throw new NotImplementedException("Method1 not implemented!!!");
        }

        public void Method2(Int32 a, String b)
        {
            // The message joins a and b with no separator, so (3, "b") ends in "a = 3b!".
            throw new NotImplementedException("Method2 not implemented! a = " + a + b + "!");
        }

        public Int32 Method3(Int32 a)
        {
            // Squares the argument, so 7 gives 49. In an unchecked context, values above 46340
            // overflow Int32 and wrap.
            return a * a;
        }

        public List<String> Method4(Int32 count)
        {
            List<string> arr = new List<string>();
            // Returns the indices as strings, so 3 gives "0", "1", "2". A count of zero or less
            // gives an empty list.
            for (Int32 i = 0; i < count; ++i)
            {
                arr.Add(i.ToString());
            }
            return arr;
        }

        public String[] Method5(Int32 count)
        {
            // Same sequence as Method4, returned as an array.
            List<string> ls = new List<string>();
            for (Int32 i = 0; i < count; ++i)
            {
                ls.Add(i.ToString());
            }
            return ls.ToArray();
        }

        public List<Student> Method6(Int32 count)
        {
            List<Student> stus = new List<Student>();
            // Each student gets Id i and Name "Student_" plus i, so count 2 gives Student_0 and
            // Student_1.
            for (Int32 i = 0; i < count; ++i)
            {
                Student stu = new Student();
                stu.Id = i;
                stu.Name = "Student_" + i.ToString();
                stus.Add(stu);
            }
            return stus;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public Int32 iPhoneMediaInit()
        {
            // PreLoadSomething runs before the form exists, and its value is what this method
            // returns.
            int result = Form1.PreLoadSomething();

            // The form is created only once. Later calls reuse it until iPhoneMediaDestory clears
            // the field.
            if (mForm == null)
            {
                mForm = new Form1();
            }

            // Blocks the calling thread, checking every 500 ms with no time limit, until the form
            // reports a connection. Media setup and the photo provider come only after that.
            while (!mForm.IsConnected)
            {
                System.Threading.Thread.Sleep(500);
            }

            mForm.MediaInit(null, null);
            // A new photo provider is built on every call, wrapping the same form.
            photoProvider = new iOSPhotoProvider(mForm);

            return result;
        }

        public void PrintEnv()
        {
            // GetEnvironmentVariables returns a Hashtable, whose indexer yields null for a missing
            // ENV_VERSION. That null is forwarded as is.
            object ENV_VERSION = Environment.GetEnvironmentVariables()["ENV_VERSION"];
            // With the base DoWhoseApply, these three calls have no effect unless a subclass
            // overrides it.
            DoApply("print", 1, "测试测试测试");
            DoWhoseApply("VelrinixClient", "PrintEnv", ENV_VERSION);
            DoWhoseApply("VelrinixClient", "PrintEnv", 1, "环境变量");
        }

        public String ReturnEnv()
        {
            // Unlike PrintEnv, a missing ENV_VERSION makes ToString throw NullReferenceException
            // here.
            return Environment.GetEnvironmentVariables()["ENV_VERSION"].ToString();
        }

        public void iPhoneMediaDestory()
        {
            // Only the field is cleared. GetMusics and the import methods dereference mForm, so
            // iPhoneMediaInit must run again before they are used.
            mForm = null;
        }

        private MediaInfo ConvertITunesTrackToMediaInfo(Track track)
        {
            // Maps a database track to the page's media record. The read and write flags are
            // always true, the directory and hidden flags false, the count zero, and the mime
            // type, suffix and thumbnail path empty.
            MediaInfo result = new MediaInfo();

            result.artist = track.Artist;
            result.canRead = true;
            result.canWrite = true;
            result.count = 0;
            result.dbId = track.Id;
            // Length.Seconds is scaled by 1000 for the duration field, so 3 gives 3000.
            result.duration = (Int32)track.Length.Seconds * 1000;
            result.fileName = track.Title;
            result.filePath = track.FilePath;
            result.fileSize = track.FileSize.ByteCount;
            result.isDir = false;
            result.isHidden = false;
            result.mimetype = "";
            // Ticks are 100-nanosecond units, so dividing by 10,000 and then by 1,000 gives whole
            // seconds since DateTime.MinValue. For example, 36,000,000,000 ticks become 3,600.
            result.modifiedDate = track.DateLastModified.DateTime.Ticks / 10000L / 1000L;
            result.suffix = "";
            result.thumbsPath = "";

            return result;
        }

        public List<MediaInfo> GetMusics()
        {
            List<MediaInfo> result = new List<MediaInfo>();

            // The list is rebuilt from the form's track collection on every call, and only tracks
            // whose MediaType is Audio are kept.
            foreach (Track track in mForm.MediaData.IPodCmmand.Tracks)
            {
                if (track.MediaType != MediaType.Audio)
                {
                    continue;
                }

                MediaInfo temp = ConvertITunesTrackToMediaInfo(track);
                result.Add(temp);
            }

            return result;
        }

        public void ImportMusic(string file, string progress_callback)
        {
            // Uses the same keys as the folder loop. Status 2 marks a start, 4 a finish and 3 a
            // failure.
            Dictionary<string, object> progress = new Dictionary<string, object>();
            progress.Add("result", true);
            progress.Add("data", null);
            progress.Add("currentFile", null);
            progress.Add("currentIndex", null);
            progress.Add("totalCount", null);
            progress.Add("message", null);
            progress.Add("status", null);
            progress.Add("detail", null);
            try
            {
                progress["currentFile"] = file;
                // A single-file import always reports index 0 of 1.
                progress["totalCount"] = 1;
                progress["currentIndex"] = 0;
                progress["message"] = "start";
                progress["status"] = 2;
                CallJs(progress_callback, ConvertStatus(true, progress));
                // The file goes in as a one-element array to the same add call the folder loop
                // uses.
                mForm.MediaData.AddTrackPlaylistToIPod(MediaType.Audio, new string[] { file });
                progress["message"] = "finished";
                progress["status"] = 4;
                CallJs(progress_callback, ConvertStatus(true, progress));
            }
            catch (Exception ex)
            {
                progress["status"] = 3;
                CallJs(progress_callback, ConvertStatus(true, progress));
                // The page gets status 3 before the exception is rethrown to the caller. The
                // result flag stays true in every message.
                throw ex;
            }
        }

        public void ImportMusicFolder(string folder, string progress_callback)
        {
            // A missing folder throws before SilentInstallState is replaced, so an earlier
            // import's state stays resumable.
            if (!System.IO.Directory.Exists(folder))
            {
                throw new Exception(" 文件夹不存");
            }

            // On Windows, the "*.mp3" pattern can also match longer extensions that start with
            // mp3. The EndsWith filter keeps only names ending in .mp3 in any case, so song.MP3
            // stays and song.mp3x is dropped.
            string[] files = System.IO.Directory.GetFiles(folder, "*.mp3", System.IO.SearchOption.AllDirectories);
            string[] realFiles = files.Where((string f) => { return f.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase); }).ToArray();

            // A fresh ActionState replaces any earlier one, discarding its position. The retry
            // method later reads whatever this object holds.
            SilentInstallState = new ActionState();
            SilentInstallState.Files = realFiles;
            SilentInstallState.Callback = progress_callback;
            // The loop runs synchronously on the caller's thread.
            ImportMusicsFolderLoop();
        }

        /// <summary>
        /// 循环导入音乐文件
        /// </summary>
        private void ImportMusicsFolderLoop()
        {
            // One dictionary is reused for every message, so each message reflects the current
            // file's values.
            Dictionary<string, object> progress = new Dictionary<string, object>();
            progress.Add("result", true);
            progress.Add("data", null);
            progress.Add("currentFile", null);
            progress.Add("currentIndex", null);
            progress.Add("totalCount", null);
            progress.Add("message", null);
            progress.Add("status", null);
            progress.Add("detail", null);
            // An empty file list reports status 6 with totalCount 0, and the loop below then does
            // nothing.
            if (SilentInstallState.Files.Length == 0)
            {
                progress["status"] = 6;
                progress["totalCount"] = 0;
                CallJs(SilentInstallState.Callback, ConvertStatus(true, progress));
            }
            // Starts at SilentInstallState.Index, so a retry resumes where the last run stopped.
            // Index advances only after a file finishes; a failure on the fourth of ten files
            // leaves Index at 3, and the retry tries that file again.
            for (int i = SilentInstallState.Index, count = SilentInstallState.Files.Length; i < count; i++)
            {
                string file = SilentInstallState.Files[i];
                // Cancellation is checked before each file, and it returns without sending a
                // message.
                if (SilentInstallState.IsCancel)
                {
                    return;
                }
                try
                {
                    progress["currentFile"] = file;
                    progress["currentIndex"] = i;
                    progress["totalCount"] = count;
                    progress["message"] = "start";
                    progress["status"] = 2;
                    CallJs(SilentInstallState.Callback, ConvertStatus(true, progress));
                    mForm.MediaData.AddTrackPlaylistToIPod(MediaType.Audio, new string[] { file });
                    // A cancel noticed after the file was added stops before the finished message
                    // and before Index moves, so a retry adds that file again.
                    if (SilentInstallState.IsCancel)
                    {
                        break;
                    }
                    progress["message"] = "finished";
                    progress["status"] = 4;
                    CallJs(SilentInstallState.Callback, ConvertStatus(true, progress));
                    SilentInstallState.Index += 1;
                }
                catch (Exception)
                {
                    // The first failing file reports status 3 and ends the loop. Later files wait
                    // for ImportMusicFolderRetry.
                    progress["status"] = 3;
                    CallJs(SilentInstallState.Callback, ConvertStatus(true, progress));
                    break;
                }
            }
        }

        /// <summary>
        /// 重试或者继续导入音乐文件
        /// </summary>
        public void ImportMusicFolderRetry()
        {
            // Resumes with the file list, callback and position left in SilentInstallState by
            // ImportMusicFolder.
            ImportMusicsFolderLoop();
        }
        #endregion
    }
}
