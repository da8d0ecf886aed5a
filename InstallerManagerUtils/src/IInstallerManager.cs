using System;
using MobileUtil2;
using Tools;

namespace InstallerManagerUtils
{
    /// <summary>
    /// 安装任务队列：把下载好的任务（NewTask）装到当前手机上
    /// </summary>
    public interface IInstallerManager
    {
        /// <summary>
        /// 要求提交订单的静默任务装好后，其订单已存入发件箱
        /// </summary>
        event EventHandler<UpdatedOrderResultEventArgs> SilentOrderResult;

        /// <summary>
        /// 静默任务（NewTask.Silent 不为空）安装成功，在 InstallSucceeded 之后触发
        /// </summary>
        event EventHandler<TaskArgs> SilentInstallSucceeded;

        event EventHandler<TaskArgs> InstallWaiting;

        /// <summary>
        /// 开始安装，及安装中的估计进度（NewTask.InstallProgress）
        /// </summary>
        event EventHandler<TaskArgs> Installing;

        event EventHandler<TaskArgs> InstallSucceeded;

        /// <summary>
        /// 安装失败，原因在 NewTask.ErrorInfo
        /// </summary>
        event EventHandler<TaskArgs> InstallFailed;

        event EventHandler<TaskArgs> InstallPaused;

        /// <summary>
        /// 等待或暂停的任务被移出队列
        /// </summary>
        event EventHandler<TaskArgs> InstallCancel;

        /// <summary>
        /// 普通任务的安装文件与其 md5 不符，已移出队列，须重新下载
        /// </summary>
        event EventHandler<TaskArgs> GeneralIllegalTask;

        /// <summary>
        /// 停止之前（仍在工作时）
        /// </summary>
        event EventHandler BeforeStop;

        /// <summary>
        /// 用户填写的手机号，写入本次连接的订单；Stop 后清空
        /// </summary>
        string CustomPhoneNumber { get; set; }

        void Init(ClientTypeMode clientTypeMode);

        void SetMobile(Mobile mobile);

        void Start();

        void Stop();

        /// <summary>
        /// 手机上已安装应用的 JSON（含 "PakcageName":"包名"），安装超时及重复安装的判断用
        /// </summary>
        void SetInstalledString(string installedString);

        void AddTask(NewTask task);

        /// <summary>
        /// 外部应用发起的安装：队列中已有同 md5 的任务时不再加入，resultTask 为队列中的那个
        /// </summary>
        void AddTaskByExternalApp(NewTask task, out NewTask resultTask);

        /// <summary>
        /// 本次下载的应用包编号，写入订单
        /// </summary>
        void AddPackageId(string packageId);

        /// <summary>
        /// 移出全部等待或暂停的普通任务
        /// </summary>
        void ClearAllGeneralTask();

        void RemoveTask(string taskId);

        void PauseTask(string taskId);

        /// <summary>
        /// 暂停的任务重新等待安装；不在队列中的任务（装完或失败的）重新加入
        /// </summary>
        void ResumeTask(NewTask task);
    }
}
