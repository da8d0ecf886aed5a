using System;

namespace USB
{
    /// <summary>
    /// iPhone 驱动的安装范围
    /// </summary>
    public enum INSTALL_PLUGS
    {
        /// <summary>
        /// 全部安装包
        /// </summary>
        BOTH,
        /// <summary>
        /// 只装驱动 msi 以外的依赖（Apple Application Support）
        /// </summary>
        APPLICATIONSUPPORT,
        /// <summary>
        /// 只装驱动 msi
        /// </summary>
        MSI
    }
}
