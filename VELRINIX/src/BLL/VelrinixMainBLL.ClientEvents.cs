/*
 * Pushes client-side events to an embedded JavaScript page. Download tasks, uninstall tasks and
 * phone connect/disconnect events are each turned into a string dictionary (or a list holding
 * one), serialized with ToJsonStr and passed to CallJs under a named function. Most handlers only
 * run when a gMWPt9bCh5KIscE0Hk.mAVPnDEB3E check returns true. OnTaskCompleted and
 * GetPlatformComponentStatus run only when their check returns false. Device connect and remove
 * events also request a module-support report through GetPlatformComponentStatus on a thread-pool
 * thread, and CheckMobileConnected makes the same report synchronously for a phone that is already
 * connected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using ClientUtils;
using CountlySDK;
using WelraLix;
using Logger;
using MobileUtil2;
using Newtonsoft.Json.Linq;
using nP6nwkhYZRdNVGDXAQ;
using SolidTaskUtils;
using Tools;

namespace VELRINIX.BLL
{
    public abstract partial class VelrinixMainBLL
    {
        /// <summary>
        /// Handles a failed download task by sending the page a one-element list that describes the
        /// task. For a non-silent BACKUP task it also records a Countly event. It does nothing when
        /// the check fails or when the args carry no task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTaskFailed(object a, TaskArgs b)
        {
            if (gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(60))
            {
                NewTask newTask = b.Task;
                if (null != newTask)
                {
                    // Every Add here uses a key from GRbPLABJTQ. Dictionary.Add throws on a
                    // repeated key, so each id must yield a distinct string. Task fields can be
                    // null; a string-valued dictionary accepts null values.
                    Dictionary<string, string> taskData = new Dictionary<string, string>();
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5934), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5962));
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5974), "");
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5988), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6004));
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6034), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6056));
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6068), newTask.ErrorInfo);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6090), newTask.ID);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6106), newTask.TemplateId);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6122), newTask.Name);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6134), newTask.PhoneType);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6156), newTask.ResourceType);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6184), newTask.Version);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6202), newTask.Size);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6214), newTask.IconAddress);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6226), newTask.FilePath);
                    // The page receives an array even for a single task, so the record is wrapped
                    // in a list before serialization.
                    List<Dictionary<string, string>> task = new List<Dictionary<string, string>>();
                    task.Add(taskData);
                    string jsonStr_delTask = ToJsonStr(true, task);
                    CallJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6246), new object[] { jsonStr_delTask });
                    // Silent tasks and non-backup tasks produce no analytics event; only the page
                    // update above is sent for them.
                    if (!newTask.IsSilent && newTask.TaskType == NewTask.DownloadTaskType.BACKUP)
                    {
                        // The segmentation holds the user id and client type from MonitorInfo and
                        // the task's order app id, phone type and error text. The event name is
                        // the BackupApp enum member's name.
                        Segmentation lo = new Segmentation();
                        lo.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6326), MonitorInfo.GetInstance().UserId);
                        lo.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6342), newTask.AppIdForOrder);
                        lo.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6356), MonitorInfo.GetInstance().ClientTypeId);
                        lo.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6376), newTask.PhoneType);
                        lo.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6398), b.Task.ErrorInfo);
                        Countly.RecordEvent(CountlyEventEnum.BackupApp.ToString(), lo, false);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors OnTaskFailed for a finished task, with two differences. The error-text slot is
        /// always an empty string, and no Countly event is recorded. Its body runs only when
        /// mAVPnDEB3E(64) returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTaskCompleted(object a, TaskArgs b)
        {
            if (gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(64))
            {
            }
            else
            {
                NewTask newTask = b.Task;
                if (null != newTask)
                {
                    Dictionary<string, string> taskData = new Dictionary<string, string>();
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6444), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6472));
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6484), "");
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6498), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6514));
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6548), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6570));
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6582), "");
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6604), newTask.ID);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6620), newTask.TemplateId);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6636), newTask.Name);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6648), newTask.PhoneType);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6670), newTask.ResourceType);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6698), newTask.Version);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6716), newTask.Size);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6728), newTask.IconAddress);
                    taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6740), newTask.FilePath);
                    // As in OnTaskFailed, a single task is wrapped in a list so the page receives
                    // an array; the JS function name comes from a different GRbPLABJTQ id.
                    List<Dictionary<string, string>> task = new List<Dictionary<string, string>>();
                    task.Add(taskData);
                    string jsonStr_delTask = ToJsonStr(true, task);
                    CallJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6760), new object[] { jsonStr_delTask });
                }
            }
        }

        /// <summary>
        /// Pulls a value from the page synchronously and stores it on AwoyvJV1gs.CustomPhoneNumber.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCustomPhoneNumberRequested(object a, EventArgs b)
        {
            // The "as string" cast yields null when EvaluateJs returns null or a non-string, and
            // that null is stored as is.
            var result = EvaluateJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6840), null) as string;
            AwoyvJV1gs.CustomPhoneNumber = result;
        }


        /// <summary>
        /// Reports progress of an uninstall to the page as a one-element list. Each record holds
        /// the package name, a fixed pair, and a third value chosen by IsAllCompleted: the 7018
        /// string when all uninstalls are complete, otherwise the 7004 string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUninstallTaskUpdated(object a, UninstallTaskArgs b)
        {
            if (gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(68))
            {
                Dictionary<string, string> taskData = new Dictionary<string, string>();
                taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6894), b.PackageName);
                taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6920), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6936));
                taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(6972), b.IsAllCompleted ? gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7018) : gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7004));
                List<Dictionary<string, string>> task = new List<Dictionary<string, string>>();
                task.Add(taskData);
                string jsonStr_delTask = ToJsonStr(true, task);
                CallJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7030), new object[] { jsonStr_delTask });
            }
        }
        /// <summary>
        /// Same shape as OnUninstallTaskUpdated, but it uses its own key, value and JS-function ids
        /// and its own gate, mAVPnDEB3E(72). The third value again switches on IsAllCompleted: 7224
        /// when complete, 7210 otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUninstallTaskFinished(object a, UninstallTaskArgs b)
        {
            if (gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(72))
            {
                Dictionary<string, string> taskData = new Dictionary<string, string>();
                taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7102), b.PackageName);
                taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7128), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7144));
                taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7178), b.IsAllCompleted ? gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7224) : gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7210));
                List<Dictionary<string, string>> task = new List<Dictionary<string, string>>();
                task.Add(taskData);
                string jsonStr_delTask = ToJsonStr(true, task);
                CallJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7236), new object[] { jsonStr_delTask });
            }
        }
        /// <summary>
        /// Unlike the other uninstall handlers, this one has no gate. It always sends the package
        /// name with two fixed key/value pairs, so the payload does not vary with the task's
        /// status.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUninstallTaskStatusChanged(object a, UninstallTaskArgs b)
        {
            string packageName = b.PackageName;
            var status = b.TaskStatus;
            Dictionary<string, string> taskData = new Dictionary<string, string>();
            taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7308), packageName);
            taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7334), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7350));
            taskData.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7378), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7410));
            List<Dictionary<string, string>> task = new List<Dictionary<string, string>>();
            task.Add(taskData);
            string jsonStr_delTask = ToJsonStr(true, task);
            CallJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7424), new object[] { jsonStr_delTask });
        }

        /// <summary>
        /// Runs when a phone is attached. It logs the model id, pushes the device details to the
        /// page at once, and then queues the module-support report so the calling thread is not
        /// held up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void mVelrinixClient_OnMobileAdd(object sender, MobileArgs e)
        {
            // This line reads e.MobileInfo.ModelId, so e.MobileInfo must be non-null when this
            // handler is invoked.
            Logger.Logger.GetLogger(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7496)).Debug(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7504) + e.MobileInfo.ModelId);
            ShowDeviceInfo(e.MobileInfo);
            // The report is wrapped in try/catch. An unhandled exception on a thread-pool thread
            // ends the process, so any failure here is only logged.
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object ao)
            {
                try
                {
                    GetPlatformComponentStatus(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7528));
                }
                catch (Exception f)
                {
                    Logger.Logger.GetLogger(this).Error(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7544), f);
                }
            }));
        }

        /// <summary>
        /// Builds one flat string dictionary describing the phone and hands it to the page.
        /// iOS-only and Android-only fields are added first, followed by fields common to both. The
        /// method does nothing if the gate fails or mi is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowDeviceInfo(VelrinixMobileInfo mi)
        {
            if (gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(76))
            {
                if (null != mi)
                {
                    string jsonStr_device = string.Empty;
                    Dictionary<string, string> device = new Dictionary<string, string>();
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7554), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7578));
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7590), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7614));
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7628), mi.ModelId);
                    // The OS field is the OsType enum name, a separator string and the version.
                    // For example, IOS with version 16.1 becomes "IOS", then the separator, then
                    // "16.1".
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7646), mi.OsType.ToString() + gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7662) + mi.OsVersion);
                    // Only IOS and ANDROID add platform-specific entries. Any other OsType skips
                    // straight to the common fields below and gets no battery entry at all.
                    if (mi.OsType == VelrinixMobileInfo.OsTypes.IOS)
                    {
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7668), mi.ActivationState);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7702), mi.Color);
                        // Capacities are numbers, converted to text and then passed through
                        // CommonHelper.formatSize, which takes a string.
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7716), CommonHelper.formatSize(mi.SystemTotalCapacity.ToString()));
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7758), CommonHelper.formatSize(mi.SystemAvailableCapacity.ToString()));
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7808), mi.DeviceName);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7832), mi.FirmwareVersion);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7866), mi.ModelType);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7888), mi.UUID);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7900), mi.SerialNumber);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7908), mi.IsJailbreak);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7934), mi.OsVersion);
                        device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7956), mi.Storage);
                        // When battery data is missing, the same key is still sent with an empty
                        // value, so the page always finds a battery key for iOS devices.
                        if (null != mi.IphoneBattery)
                        {
                            device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7974), mi.IphoneBattery.Level.ToString() + gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7988));
                        }
                        else
                        {
                            device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(7994), "");
                        }
                    }
                    else
                    {
                        if (mi.OsType == VelrinixMobileInfo.OsTypes.ANDROID)
                        {
                            if (null != mi.BatteryInfo)
                            {
                                device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8008), mi.BatteryInfo.Level.ToString() + gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8022));
                            }
                            else
                            {
                                device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8028), "");
                            }
                        }
                    }
                    // Each of these two entries joins the available and total sizes with a
                    // separator, available first. The next four lines also send the same four
                    // sizes as separate formatted entries.
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8042), CommonHelper.formatSize(mi.MemoryAvailableSize.ToString()) + gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8058) + CommonHelper.formatSize(mi.MemoryTotalSize.ToString()));
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8064), CommonHelper.formatSize(mi.SdAvailableSize.ToString()) + gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8084) + CommonHelper.formatSize(mi.SdTotalSize.ToString()));
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8090), mi.ModelName);
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8116), CommonHelper.formatSize(mi.MemoryAvailableSize.ToString()));
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8144), CommonHelper.formatSize(mi.MemoryTotalSize.ToString()));
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8170), CommonHelper.formatSize(mi.SdAvailableSize.ToString()));
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8202), CommonHelper.formatSize(mi.SdTotalSize.ToString()));
                    // Several keys are sent with fixed empty values; the page gets the keys even
                    // though nothing fills them here.
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8232), "");
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8272), "");
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8310), "");
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8334), "");
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8360), "");
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8378), mi.Imei);
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8390), mi.Imsi);
                    device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8402), "");
                    jsonStr_device = ToJsonStr(true, device);
                    CallJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8430), new object[] { jsonStr_device });
                }
            }
        }

        /// <summary>
        /// Runs when a phone is detached. It sends the page a small device record whose last two
        /// values are empty, then refreshes the module-support report on a thread-pool thread. Both
        /// steps depend on the gate, so when it fails nothing is sent or queued.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void mVelrinixClient_OnMobileRemove(object sender, MobileArgs e)
        {
            if (gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(80))
            {
                string jsonStr_device = string.Empty;
                Dictionary<string, string> device = new Dictionary<string, string>();
                device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8480), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8504));
                device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8518), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8542));
                device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8560), "");
                device.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8578), "");
                jsonStr_device = ToJsonStr(true, device);
                CallJs(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8608), new object[] { jsonStr_device });
                // Exceptions from the background report are logged rather than rethrown, for the
                // same reason as in the add handler.
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object ao)
                {
                    try
                    {
                        GetPlatformComponentStatus(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8634));
                    }
                    catch (Exception f)
                    {
                        Logger.Logger.GetLogger(this).Error(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8646), f);
                    }
                }));
            }
        }

        /// <summary>
        /// Re-sends the device details and module-support report for the phone already held in
        /// JtSywty72t.CurMobileInfo. It does so only when that phone exists and reports Connected.
        /// Unlike the event handlers, it runs both steps synchronously on the caller's thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckMobileConnected()
        {
            VelrinixMobileInfo mobileInfo = JtSywty72t.CurMobileInfo;
            if ((null != mobileInfo) && mobileInfo.Connectstatu == VelrinixMobileInfo.ConnectStatus.Connected)
            {
                // Both calls share one try, so a failure in ShowDeviceInfo skips the report and is
                // only logged.
                try
                {
                    ShowDeviceInfo(mobileInfo);
                    GetPlatformComponentStatus(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8660));
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8712), e);
                }
            }
        }

        /// <summary>
        /// Sends the page a three-element list with one entry per module type, always in the order
        /// Jida, Cache, Other. Each entry has a fixed pair and a second pair chosen by whether
        /// JtSywty72t.Module lists that type as supported. The result goes to the JS function named
        /// by callbackStr, so each caller picks its own callback. The body runs only when
        /// mAVPnDEB3E(84) returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetPlatformComponentStatus(string callbackStr)
        {
            if (gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(84))
            {
            }
            else
            {
                try
                {
                    string jsonStr_PlatformComponentStatus = string.Empty;
                    // If the support list contains only Cache, the Jida entry takes its
                    // else-branch pair, Cache takes its then-branch pair and Other takes its
                    // else-branch pair. The page still receives all three entries.
                    List<ModuleManager.ModuleType> mDataSource = JtSywty72t.Module.GetMoDuleSupportList();
                    List<Dictionary<string, object>> moduleJson = new List<Dictionary<string, object>>();
                    Dictionary<string, object> jidaJsonMessage = new Dictionary<string, object>();
                    jidaJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8762), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8774));
                    // Contains checks membership only. A type listed more than once is treated the
                    // same as one listed once, and an empty list sends every entry through its
                    // else branch.
                    if (mDataSource.Contains(ModuleManager.ModuleType.Jida))
                    {
                        jidaJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8794), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8812));
                    }
                    else
                    {
                        jidaJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8824), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8842));
                    }
                    moduleJson.Add(jidaJsonMessage);
                    Dictionary<string, object> cacheJsonMessage = new Dictionary<string, object>();
                    cacheJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8856), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8868));
                    if (mDataSource.Contains(ModuleManager.ModuleType.Cache))
                    {
                        cacheJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8878), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8896));
                    }
                    else
                    {
                        cacheJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8908), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8926));
                    }
                    moduleJson.Add(cacheJsonMessage);
                    Dictionary<string, object> toolsJsonMessage = new Dictionary<string, object>();
                    toolsJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8940), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8952));
                    if (mDataSource.Contains(ModuleManager.ModuleType.Other))
                    {
                        toolsJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8970), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(8988));
                    }
                    else
                    {
                        toolsJsonMessage.Add(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(9000), gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(9018));
                    }
                    moduleJson.Add(toolsJsonMessage);
                    jsonStr_PlatformComponentStatus = ToJsonStr(true, moduleJson);
                    // Any exception while building or sending the list, including a null support
                    // list, is caught below and logged. No partial list is sent, because CallJs
                    // comes last.
                    CallJs(callbackStr, new object[] { jsonStr_PlatformComponentStatus });
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error(gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(9032), e);
                }
            }
        }

        /// <summary>
        /// Returns an empty string no matter what state the object is in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRequestPath()
        {
            return string.Empty;
        }

    }
}
