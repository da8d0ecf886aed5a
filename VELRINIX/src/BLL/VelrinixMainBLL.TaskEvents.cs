/*
 * Handlers for task events that turn a NewTask into a flat string-keyed dictionary, serialize a
 * list of such dictionaries with ObjectToJson, and pass the JSON string as the only argument to
 * CallJs under a function name from GRbPLABJTQ. Each handler first calls
 * nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E with its own number. Most return when that call
 * yields true, but task_Installed and task_Update do their work only when it yields true. Every
 * key, fixed status text and function name comes from GRbPLABJTQ with a distinct number, so each
 * handler writes its own key set. task_DownLoaded, task_Installed and task_ErrorMessageEvent also
 * record a Countly event for normalTask tasks.
 */
using System;
using System.Collections.Generic;
using FileManager;
using Tools;
using SilentUtils;
using System.Xml.XPath;
using System.Net.NetworkInformation;
using Logger;
using System.ServiceProcess;
using NewAndroidConnectionGui;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CountlySDK;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 主页的相关业务处理
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        #region 消息处理方法

        /// <summary>
        /// Batch handler: builds one dictionary per non-silent task in e.Tasks and sends them all
        /// in a single CallJs call. An empty or all-silent list sends nothing.
        /// </summary>
        private void task_TasksHandler(object sender, TasksArgs e)
        {
            // Gate with argument 32: when mAVPnDEB3E(32) returns true, the whole batch is dropped
            // before any task is read.
            if (nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(32))
            {
                return;
            }

            List<NewTask> tasks = e.Tasks;

            // Collects only the tasks that pass the IsSilent filter, so its count decides below
            // whether the script is called at all.
            List<Dictionary<string, string>> downloadTasks = new List<Dictionary<string, string>>();
            foreach (NewTask task in tasks)
            {
                // Silent tasks never reach the script, and they are skipped without affecting the
                // other tasks in the batch.
                if (task.IsSilent)
                {
                    continue;
                }

                string downloadSpeedStr = string.Empty;
                // The threshold is inclusive: a speed of exactly 1024 takes the divided branch and
                // becomes 1. A speed of 1023 stays as 1023 and gets the other suffix.
                if (task.DownloadSpeed >= 1024)
                {
                    // The zero from new double() is overwritten on the next line before it is ever
                    // read.
                    double downloadSpeedDouble = new double();
                    // Divides by 1024 and keeps two decimals, with midpoints rounded away from
                    // zero. For example, 1536 gives 1.5, 1030 gives 1.01 (from 1.005859…), and
                    // 2049 gives 2.0009765625, which rounds to 2. The double is then turned into a
                    // string through the current culture, so the decimal separator can vary.
                    downloadSpeedDouble = Math.Round(task.DownloadSpeed / (double) 1024, 2, MidpointRounding.AwayFromZero);
                    // The divided value takes the suffix from GRbPLABJTQ(3056). The undivided
                    // branch below uses GRbPLABJTQ(3068), so the two ranges stay distinguishable
                    // in the text.
                    downloadSpeedStr = downloadSpeedDouble + nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3056);
                }
                else
                {
                    downloadSpeedStr = task.DownloadSpeed + nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3068);
                }

                // Thirteen entries: the task ID, the download progress with a suffix appended, the
                // formatted speed, a fixed text from GRbPLABJTQ(3160), an empty field, and then
                // template id, name, phone type, resource type, version, size, icon address and
                // file path copied straight from the task.
                var taskDic = new Dictionary<string, string>
                                  {
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3080), task.ID},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3096), task.DownloadProgres + nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3124)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3130), downloadSpeedStr},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3144), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3160)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3186), string.Empty},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3208), task.TemplateId},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3224), task.Name},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3236), task.PhoneType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3258), task.ResourceType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3286), task.Version},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3304), task.Size},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3316), task.IconAddress},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3328), task.FilePath}
                                  };

                downloadTasks.Add(taskDic);
            }

            // Skips the script call entirely when every task was silent or the list was empty, so
            // the page is never handed an empty array.
            if (downloadTasks.Count != 0)
            {
                // The whole batch is serialized together, so the script receives one JSON array
                // with one object per non-silent task, in the order they appeared in e.Tasks.
                string jsonString = ObjectToJson(true, downloadTasks);
                object[] strs = {jsonString};
                CallJs(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3348), strs);
            }
        }


        /// <summary>
        /// Sends a single-task update when an installation begins, carrying the task's download
        /// progress. Silent tasks and a true result from mAVPnDEB3E(36) both stop it early.
        /// </summary>
        private void task_TaskInstalling(object sender, TaskArgs e)
        {
            if (nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(36))
            {
                return;
            }

            NewTask task = e.Task;
            // e.Task is dereferenced here without a null check. Unlike task_Installing and
            // task_ErrorMessageEvent, this handler therefore relies on the event always carrying a
            // task.
            if (task.IsSilent)
            {
                return;
            }
            // Same thirteen-entry layout as the batch handler, except the speed field is empty and
            // the fixed text comes from GRbPLABJTQ(3508).
            var taskDic = new Dictionary<string, string>
                              {
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3428), task.ID},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3444), task.DownloadProgres + nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3472)},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3478), string.Empty},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3492), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3508)},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3530), string.Empty},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3552), task.TemplateId},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3568), task.Name},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3580), task.PhoneType},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3602), task.ResourceType},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3630), task.Version},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3648), task.Size},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3660), task.IconAddress},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3672), task.FilePath}
                              };

            // Even a single task is wrapped in a list, so the script receives the same array shape
            // as from the batch handler.
            var taskList = new List<Dictionary<string, string>> {taskDic};
            string jsonDowBmp = ObjectToJson(true, taskList);

            object[] strDowBmp = {jsonDowBmp};
            CallJs(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3692), strDowBmp);
        }


        /// <summary>
        /// Sends a single-task update that includes task.ErrorInfo. For normalTask tasks it then
        /// records a Countly InstallationFailed event. Silent tasks and a true result from
        /// mAVPnDEB3E(40) skip both steps.
        /// </summary>
        private void task_DownLoaded(object sender, TaskArgs e)
        {
            if (nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(40))
            {
                return;
            }

            var task = e.Task;
            if (task.IsSilent)
            {
                return;
            }
            var taskDic = new Dictionary<string, string>
                              {
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3772), task.ID},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3788), task.DownloadProgres + nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3816)},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3822), string.Empty},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3836), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3852)},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3884), task.ErrorInfo},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3906), task.TemplateId},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3922), task.Name},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3934), task.PhoneType},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3956), task.ResourceType},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(3984), task.Version},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4002), task.Size},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4014), task.IconAddress},
                                  {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4026), task.FilePath}
                              };

            var taskList = new List<Dictionary<string, string>> {taskDic};
            string jsonDowBmp = ObjectToJson(true, taskList);

            object[] strDowBmp = {jsonDowBmp};
            // The script is called before the Countly event is recorded, so the page update does
            // not depend on the analytics call.
            CallJs(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4046), strDowBmp);

            // Only normalTask tasks are reported to Countly; any other DownloadTaskType updates
            // the page and stops here.
            if (task.TaskType == NewTask.DownloadTaskType.normalTask)
            {
                var segmentation = new Segmentation();
                // The user id and client type id come from MonitorInfo.GetInstance(), while the
                // app id and phone type come from the task itself.
                segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4126), MonitorInfo.GetInstance().UserId);
                segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4142), task.AppIdForOrder);
                segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4156), MonitorInfo.GetInstance().ClientTypeId);
                segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4176), task.PhoneType);
                // e.Task is the same object as task, so this segment carries the same ErrorInfo
                // text that was sent to the script above.
                segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4198), e.Task.ErrorInfo);

                // The event name is the enum member's name as a string, taken from
                // CountlyEventEnum.CountlyEvent_InstallationFailed.ToString().
                Countly.RecordEvent(CountlyEventEnum.CountlyEvent_InstallationFailed.ToString(), segmentation, false);
            }
        }


        /// <summary>
        /// Sends a completed-install update and, for normalTask tasks, records a Countly
        /// InstallationSuccess event.
        /// </summary>
        private void task_Installed(object sender, TaskArgs e)
        {
            // The gate here has the opposite sense to most handlers: all of the work happens only
            // when mAVPnDEB3E(44) returns true, and nothing happens when it returns false.
            if (nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(44))
            {
                NewTask task = e.Task;
                if (task.IsSilent)
                {
                    return;
                }
                // Unlike the other single-task handlers, this one sends no progress or speed from
                // the task. The second, fourth and fifth fields are fixed texts from
                // GRbPLABJTQ(4288), (4330) and (4386).
                var taskDic = new Dictionary<string, string>
                                  {
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4244), task.ID},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4260), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4288)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4300), string.Empty},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4314), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4330)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4364), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4386)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4398), string.Empty},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4420), task.TemplateId},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4436), task.Name},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4448), task.PhoneType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4470), task.ResourceType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4498), task.Version},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4516), task.Size},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4528), task.IconAddress},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4540), task.FilePath}
                                  };

                var taskList = new List<Dictionary<string, string>> {taskDic};
                string jsonInstalled = ObjectToJson(true, taskList);

                object[] strInstalled = {jsonInstalled};
                CallJs(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4560), strInstalled);

                // The segment list matches task_DownLoaded minus the error text, since a
                // successful install has no ErrorInfo to report.
                if (task.TaskType == NewTask.DownloadTaskType.normalTask)
                {
                    var segmentation = new Segmentation();
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4640), MonitorInfo.GetInstance().UserId);
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4656), task.AppIdForOrder);
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4670), MonitorInfo.GetInstance().ClientTypeId);
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4690), task.PhoneType);

                    Countly.RecordEvent(CountlyEventEnum.CountlyEvent_InstallationSuccess.ToString(), segmentation, false);
                }
            }
        }


        /// <summary>
        /// Sends a single-task update for e.Task when mAVPnDEB3E(48) returns true. It checks for a
        /// null task, but does not check IsSilent.
        /// </summary>
        private void task_Update(object sender, TaskArgs e)
        {
            if (nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(48))
            {
                var task = e.Task;

                if (task != null)
                {
                    // The first two fields are empty and the next two are fixed texts, and the
                    // task ID only appears at the sixth position. The key order therefore differs
                    // from the handlers above.
                    var taskDic = new Dictionary<string, string>
                                      {
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4712), string.Empty},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4740), string.Empty},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4754), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4770)},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4796), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4818)},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4830), string.Empty},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4852), task.ID},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4868), task.TemplateId},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4884), task.Name},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4896), task.PhoneType},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4918), task.ResourceType},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4946), task.Version},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4964), task.Size},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4976), task.IconAddress},
                                          {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(4988), task.FilePath}
                                      };

                    var taskList = new List<Dictionary<string, string>> {taskDic};
                    string jsonAdd = ObjectToJson(true, taskList);

                    object[] strToAdd = {jsonAdd};
                    CallJs(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5008), strToAdd);
                }
            }
        }


        /// <summary>
        /// Sends installation progress for a single task. It does not check IsSilent, so silent
        /// tasks also reach the script.
        /// </summary>
        private void task_Installing(object sender, TaskArgs e)
        {
            if (nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(52))
            {
                return;
            }

            NewTask task = e.Task;
            if (task != null)
            {
                // InstallProgress, not DownloadProgres, fills the first field here, with the
                // suffix from GRbPLABJTQ(5116) appended.
                var taskDic = new Dictionary<string, string>
                                  {
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5088), task.InstallProgress + nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5116)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5122), string.Empty},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5136), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5152)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5176), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5198)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5210), string.Empty},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5232), task.ID},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5248), task.TemplateId},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5264), task.Name},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5276), task.PhoneType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5298), task.ResourceType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5326), task.Version},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5344), task.Size},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5356), task.IconAddress},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5368), task.FilePath}
                                  };

                var taskList = new List<Dictionary<string, string>> {taskDic};
                string jsonInstalling = ObjectToJson(true, taskList);

                object[] strInstalling = {jsonInstalling};
                CallJs(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5388), strInstalling);
            }
        }


        /// <summary>
        /// Sends an error-state update for any non-null task, including silent ones. It records a
        /// Countly DownloadFailed event only for non-silent normalTask tasks.
        /// </summary>
        private void task_ErrorMessageEvent(object sender, TaskArgs e)
        {
            if (nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.mAVPnDEB3E(56))
            {
                return;
            }

            var task = e.Task;
            if (task != null)
            {
                // Every status field is fixed text or empty. The task's ErrorInfo is not included
                // here, unlike task_DownLoaded.
                var taskDic = new Dictionary<string, string>
                                  {
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5468), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5496)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5508), string.Empty},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5522), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5538)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5570), nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5592)},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5604), string.Empty},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5626), task.ID},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5642), task.TemplateId},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5658), task.Name},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5670), task.PhoneType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5692), task.ResourceType},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5720), task.Version},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5738), task.Size},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5750), task.IconAddress},
                                      {nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5762), task.FilePath}
                                  };

                var taskList = new List<Dictionary<string, string>> {taskDic};
                string jsonError = ObjectToJson(true, taskList);

                object[] strError = {jsonError};
                // The page is updated before the silence test, so silent tasks are still shown in
                // the error state even though they produce no analytics.
                CallJs(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5782), strError);

                // Both conditions must hold. A silent normalTask, or a non-silent task of any
                // other type, updates the page but records no Countly event.
                if (!task.IsSilent && task.TaskType == NewTask.DownloadTaskType.normalTask)
                {
                    var segmentation = new Segmentation();
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5862), MonitorInfo.GetInstance().UserId);
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5878), task.AppIdForOrder);
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5892), MonitorInfo.GetInstance().ClientTypeId);
                    segmentation.Add(nP6nwkhYZRdNVGDXAQ.gMWPt9bCh5KIscE0Hk.GRbPLABJTQ(5912), task.PhoneType);

                    // The segments match task_Installed: user id, app id, client type id and phone
                    // type, with no error text.
                    Countly.RecordEvent(CountlyEventEnum.CountlyEvent_DownloadFailed.ToString(), segmentation, false);
                }
            }
        }
        #endregion
    }
}
