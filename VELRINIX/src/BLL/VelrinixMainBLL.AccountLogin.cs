using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using MobileUtil2;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 页面的异步调用（__AsyncInvoke）用的：按名调用本对象的方法、手机帐号登录、弹窗和失败通知
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        private const string binary_Start = "binary_Start";
        private const string defult_Function = "defult_Function";
        private const string datas_Key = "datas";
        private const string datas_Key_String = "datas_String";
        private const string mc_errorCode_Key = "mc_errorCode";

        /// <summary>
        /// 手机帐号登录
        /// </summary>
        private readonly MobileAccountLogin asyncMthod = new MobileAccountLogin();

        /// <summary>
        /// 手机空间不足的提示
        /// </summary>
        private MobileSpaceMessage msm
        {
            get { return new MobileSpaceMessage(key => popUpWindow(key)); }
        }

        /// <summary>
        /// 手机断开时关闭的状态窗口
        /// </summary>
        private readonly StateCloseWindow stateCloseWindow = new StateCloseWindow();

        /// <summary>
        /// 当前手机的型号
        /// </summary>
        private string model
        {
            get { return JtSywty72t.CurMobileInfo == null ? null : JtSywty72t.CurMobileInfo.ModelName; }
        }

        /// <summary>
        /// 当前手机的系统版本
        /// </summary>
        private string os
        {
            get { return JtSywty72t.CurMobileInfo == null ? null : JtSywty72t.CurMobileInfo.OsVersion; }
        }

        /// <summary>
        /// 电脑是否联网
        /// </summary>
        private bool NetWorkSet
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// 按名调用本对象的方法（公共的和私有的，参数个数相同的第一个）。方法返回字典时原样返回，
        /// 否则为 {"result": 是否成功, "data": 返回值}；找不到方法或出错时 result 为false
        /// </summary>
        private Dictionary<string, Object> CallThisFunction(string method, object[] args)
        {
            Dictionary<string, Object> result = new Dictionary<string, Object>();
            MethodInfo info = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Concat(typeof(VelrinixMainBLL).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            if (info == null)
            {
                Logger.Logger.GetLogger(this).Info("没有方法: " + method + "(" + args.Length + ")");
                result.Add("result", false);
                return result;
            }
            try
            {
                object value = info.Invoke(this, args);
                Dictionary<string, Object> dictionary = value as Dictionary<string, Object>;
                if (dictionary != null && dictionary.ContainsKey("result"))
                {
                    return dictionary;
                }
                result.Add("result", !(value is bool) || (bool)value);
                result.Add("data", value);
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Logger.Logger.GetLogger(this).Error("调用 " + method + " 失败", inner);
                result["result"] = false;
                result["error"] = inner.Message;
            }
            return result;
        }

        /// <summary>
        /// 手机端的打开手机（登录）：当前手机上有帐号时成功
        /// </summary>
        private Dictionary<string, Object> VELRINIX_Mobile_Open()
        {
            return MobileAccountFound();
        }

        /// <summary>
        /// 手机端的加帐号：当前手机上有帐号时成功
        /// </summary>
        private Dictionary<string, Object> VELRINIX_Mobile_Add_Account()
        {
            return MobileAccountFound();
        }

        /// <summary>
        /// 手机端的新注册帐号：当前手机上有帐号时成功
        /// </summary>
        private Dictionary<string, Object> VELRINIX_Mobile_Open_NewAddAccount()
        {
            return MobileAccountFound();
        }

        private Dictionary<string, Object> MobileAccountFound()
        {
            Dictionary<string, Object> result = new Dictionary<string, Object>();
            result.Add("result", JtSywty72t.CurMobileInfo.PhoneHelper.GetAccountInfo().Name != null);
            return result;
        }

        /// <summary>
        /// 通知页面手机操作失败
        /// </summary>
        private void OnFaild(ForwardToPageCode code, string message)
        {
            Logger.Logger.GetLogger(this).Info("手机操作失败 " + code + ": " + message);
            DoApply(code.ToString(), new object[] { false, message });
        }

        /// <summary>
        /// 页面弹出提示窗口
        /// </summary>
        private void popUpWindow(string key)
        {
            DoWhoseApply("popUpWindow", "popUpWindow", new object[] { key });
        }

        private void popUpWindow(string key, LoginResult code)
        {
            DoWhoseApply("popUpWindow", "popUpWindow", new object[] { key, (int)code });
        }

        /// <summary>
        /// 页面弹出恶意软件提示
        /// </summary>
        private void popUpWindowForMalWare(string key)
        {
            DoWhoseApply("popUpWindowForMalWare", "popUpWindowForMalWare", new object[] { key });
        }

        /// <summary>
        /// 立即关掉页面的提示窗口
        /// </summary>
        private void ClosePopupwindowRightnow(string key)
        {
            DoWhoseApply("ClosePopupwindowRightnow", "ClosePopupwindowRightnow", new object[] { key });
        }

        private void StateCloseWindow_FormClose(object sender, EventArgs e)
        {
            Logger.Logger.GetLogger(this).Info("状态窗口已关闭");
        }

        /// <summary>
        /// 调用成功后记下给手机的推送
        /// </summary>
        private void EventHandlerFormPushMessageToPhone(VelrinixMobileInfo mobileInfo)
        {
            Tools.ReportObject reportObject = new Tools.ReportObject(GetType().Namespace, "PushMessageToPhone", mobileInfo);
            reportObject.ResultTime = DateTime.Now;
            Tools.ReportTool.getInstance().WriteReportObject(reportObject);
        }

        /// <summary>
        /// 文件的签名证书（指纹）；没有文件或没有签名时为null
        /// </summary>
        private string GetCommonNetUrlCertificate(string path)
        {
            try
            {
                return X509Certificate.CreateFromSignedFile(path).GetCertHashString();
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Info("读不到签名证书 " + path + ": " + ex.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// 状态窗口，关闭时发出 FormClose
    /// </summary>
    public class StateCloseWindow
    {
        public event EventHandler FormClose;

        public void Close()
        {
            EventHandler handler = FormClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// 手机空间不足时弹出一级警告
    /// </summary>
    public class MobileSpaceMessage
    {
        private readonly Action<string> mPopUp;

        public MobileSpaceMessage(Action<string> popUp)
        {
            mPopUp = popUp;
        }

        public void SpaceInfoAssert()
        {
            mPopUp("mobile_space_not_enough");
        }
    }
}
