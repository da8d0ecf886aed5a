using System;
using System.Collections.Generic;
using Tools;

namespace TaskManagerUtils
{
    /// <summary>
    /// 下载任务（NewTask）队列
    /// </summary>
    public interface IDownloadFilesManager
    {
        /// <summary>
        /// 任务已加入队列
        /// </summary>
        event EventHandler<TaskArgs> DownloadAddedTask;

        /// <summary>
        /// 任务进入等待下载
        /// </summary>
        event EventHandler<TaskArgs> DownloadWaiting;

        /// <summary>
        /// 任务开始下载，及下载中的进度（每次给出正在下载的任务）
        /// </summary>
        event EventHandler<TasksArgs> Downloading;

        event EventHandler<TaskArgs> DownloadSucceeded;

        event EventHandler<TaskArgs> DownloadFailed;

        event EventHandler<TaskArgs> DownloadPaused;

        /// <summary>
        /// 等待、暂停或正在下载的任务被移除
        /// </summary>
        event EventHandler<TaskArgs> DownloadCancel;

        void Start();

        void Stop();

        void AddTask(NewTask task, bool isCheckFileMd5 = true);

        void AddTask(List<NewTask> tasks, bool isCheckFileMd5 = true);

        void AddPauseTask(NewTask task);

        bool PauseTask(string id);

        void ResumeTask(string id);

        NewTask RemoveTask(string id, bool isDeleteFile);

        void ClearAllTaskList();
    }
}
