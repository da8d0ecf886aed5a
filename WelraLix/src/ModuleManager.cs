using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraLix
{
    /// <summary>
    /// 模块管理器：SDK支持的平台组件
    /// </summary>
    public class ModuleManager
    {
        /// <summary>
        /// 平台组件
        /// </summary>
        public enum ModuleType
        {
            Jida,
            Cache,
            Other
        }

        /// <summary>
        /// 支持的组件：本SDK带有全部组件
        /// </summary>
        public List<ModuleType> GetMoDuleSupportList()
        {
            return Enum.GetValues(typeof(ModuleType)).Cast<ModuleType>().ToList();
        }
    }
}
