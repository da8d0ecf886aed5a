using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MobileUtil2;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 备份、恢复联系人用的状态、进度和辅助方法
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        private const string Type_Backup_Contact = "BackupContact";
        private const string Type_Restore_Contact = "RestoreContact";
        private const string Type_Regiter_And_Forget = "RegiterAndForget";
        private const string Type_Import_Account = "ImportAccount";
        private const string Type_Login_Count = "LoginCount";
        private const int Progress_Status_Start = 0;
        private const int Progress_Status_SecondInitial = 1;
        private const int Progress_Status_Finish = 2;

        /// <summary>
        /// 取消排队中的手机操作
        /// </summary>
        private CancellationTokenSource m_CancelFork = new CancellationTokenSource();

        /// <summary>
        /// 备份被中止
        /// </summary>
        private bool BackUpIsFinish;

        /// <summary>
        /// 恢复被中止
        /// </summary>
        private bool RestoreIsFinish;

        /// <summary>
        /// 手机是否已拔出：0 在连接，1 没有手机，2 手机已断开
        /// </summary>
        private int CutPasterType
        {
            get
            {
                VelrinixMobileInfo info = JtSywty72t.CurMobileInfo;
                if (info == null)
                {
                    return 1;
                }
                return info.Connectstatu == VelrinixMobileInfo.ConnectStatus.CONNECTED ? 0 : 2;
            }
        }

        /// <summary>
        /// 占着切换锁执行手机操作；已取消时抛出 UserCancelException，别的操作在进行时抛出 ToggleOperationBusyException
        /// </summary>
        private void fork(voidBlock block, CancellationTokenSource cancel)
        {
            if (cancel.IsCancellationRequested)
            {
                throw new UserCancelException("操作已取消");
            }
            LockObjForToggleOperation.Enter();
            try
            {
                BackUpIsFinish = false;
                RestoreIsFinish = false;
                block();
            }
            finally
            {
                LockObjForToggleOperation.Exit();
            }
        }

        /// <summary>
        /// 中止正在进行的备份、恢复，取消排队的操作
        /// </summary>
        private void StopQueueFork()
        {
            BackUpIsFinish = true;
            RestoreIsFinish = true;
            CancellationTokenSource cancel = m_CancelFork;
            m_CancelFork = new CancellationTokenSource();
            cancel.Cancel();
        }

        /// <summary>
        /// 关掉页面上备份状态的对话框
        /// </summary>
        private void RemoveBackUpStatesBaseDialog()
        {
            ClosePopupwindowRightnow("BackUpStatesBaseDialog");
        }

        /// <summary>
        /// 整理联系人：去掉名字两头的空白，电话号码只留数字和+，去掉空号码
        /// </summary>
        private void GrapContacts(IList<ContactItem> contacts)
        {
            foreach (ContactItem contact in contacts)
            {
                if (contact.DisplayName != null)
                {
                    contact.DisplayName = contact.DisplayName.Trim();
                }
                List<string> phones = contact.PhoneItems.Select(p => new string((p ?? "").Where(c => char.IsDigit(c) || c == '+').ToArray())).Where(p => p.Length > 0).ToList();
                contact.PhoneItems.Clear();
                contact.PhoneItems.AddRange(phones);
            }
        }

        /// <summary>
        /// 两个联系人是否相同：名字相同且电话号码相同
        /// </summary>
        private bool IsExist(ContactItem contact, ContactItem other)
        {
            return (contact.DisplayName ?? "") == (other.DisplayName ?? "")
                && contact.PhoneItems.OrderBy(p => p).SequenceEqual(other.PhoneItems.OrderBy(p => p));
        }

        private void BackupContactsProgress(string callback, ContactsProgress progress)
        {
            CallJs(callback, ConvertStatus(true, progress));
        }

        private void RestoreContactsProgress(string callback, ContactsProgress progress)
        {
            CallJs(callback, ConvertStatus(true, progress));
        }

        private void EventReport_StartRetoreInvitationCode()
        {
            Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "StartRetoreInvitationCode");
        }

        private void EventReport_FinishRetoreInvitationCode()
        {
            Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "FinishRetoreInvitationCode");
        }

        private void EventReport_CrashRestoreContact()
        {
            Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "CrashRestoreContact");
        }

        private void EventReport_CrashBackUpContact()
        {
            Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "CrashBackUpContact");
        }

        private void EventReport_StartFindWay(string reason = null)
        {
            Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "StartFindWay", reason);
        }
    }
}
