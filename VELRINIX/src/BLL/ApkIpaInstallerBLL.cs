using System;
using Tools.AppInfoUtils;

namespace VELRINIX.BLL
{
    /// <summary>
    /// Thin facade over a single AppInfoTool: each method only forwards its arguments, so path
    /// checks, threading and when the callback fires are all decided by AppInfoTool, not here.
    /// </summary>
    public class ApkIpaInstallerBLL
    {

        private AppInfoTool  _appInfoTool;

        public ApkIpaInstallerBLL()
        {
            // One AppInfoTool per instance, created eagerly; every APK and IPA call on this object
            // shares it.
            _appInfoTool = new AppInfoTool();
        }


        /// <summary>
        ///     获取APK文件信息
        /// </summary>
        /// <param name="apkPath">本地APK路径</param>
        /// <param name="callBack">返回APK文件信息</param>
        public void GetApkInfo(String apkPath, Action<ApkOrIpaInfo> callBack)
        {
            // Results come only through callBack; nothing is returned, so callers must not expect
            // the info to be ready when this returns.
            _appInfoTool.Apk.GetApkInfo(apkPath, callBack);
        }

        /// <summary>
        ///     获取Apk的icon
        /// </summary>
        /// <param name="apkPath">apk文件路径</param>
        /// <param name="icoPath">icon保存路径</param>
        /// <param name="callBack">回调</param>
        public void GetApkIcon(string apkPath, string icoPath, Action<string> callBack)
        {
            _appInfoTool.Apk.GetApkIcon(apkPath, icoPath, callBack);
        }

        /// <summary>
        ///     获取IPA文件信息
        /// </summary>
        /// <param name="ipaPath">本地IPA路径</param>
        /// <param name="callBack">返回IPA文件信息</param>
        public void GetIpaInfo(String ipaPath, Action<ApkOrIpaInfo> callBack)
        {
            _appInfoTool.Ipa.GetIpaInfo(ipaPath, callBack);
        }

        /// <summary>
        ///     获取Ipa的icon
        /// </summary>
        /// <param name="ipaPath">Ipa文件路径</param>
        /// <param name="icoPath">icon保存路径</param>
        /// <param name="callBack">回调</param>
        public void GetIpaIcon(string ipaPath, string icoPath, Action<string> callBack)
        {
            _appInfoTool.Ipa.GetIpaIcon(ipaPath, icoPath, callBack);
        }
    }
}
