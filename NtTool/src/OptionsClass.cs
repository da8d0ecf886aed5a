/*
 * Supplies four fixed integer-to-label lookup tables for store status, store type, store service
 * and quota level. Each static property builds its dictionary on its first read and caches it in a
 * private static field. Later reads return that same instance, so each table is filled only once.
 */
using System.Collections.Generic;

namespace Nt.Tool
{
    public class OptionsClass
    {
        /// <summary>
        /// These are the backing caches; null means the table has not been built yet, which the
        /// matching property checks before filling it.
        /// </summary>
        static Dictionary<int, string> StoresStatus = null;
        static Dictionary<int, string> StoresType = null;
        static Dictionary<int, string> StoresService = null;
        static Dictionary<int, string> QuotaLevel = null;
        /// <summary>
        /// 店面状态
        /// </summary>
        public static Dictionary<int, string> GetStoresStatus
        {
            get
            {
                // The table is built only on the first read; later reads go straight to the cached
                // dictionary.
                if (StoresStatus == null)
                {
                    // Keys run from 1 to 4; any other key makes the indexer throw
                    // KeyNotFoundException, while TryGetValue returns false.
                    StoresStatus = new Dictionary<int, string>();
                    StoresStatus.Add(1, "营业中");
                    StoresStatus.Add(2, "停业装修");
                    StoresStatus.Add(3, "暑期停业");
                    StoresStatus.Add(4, "停业");
                }
                // Every caller gets this same instance, so an Add or Remove by one caller changes
                // what all later callers see.
                return StoresStatus;
            }
        }
        /// <summary>
        /// 店面类型
        /// </summary>
        public static Dictionary<int, string> GetStoresType
        {
            get
            {
                if (StoresType == null)
                {
                    StoresType = new Dictionary<int, string>();
                    // Keys run from 1 to 5.
                    StoresType.Add(1, "直营店A店");
                    StoresType.Add(2, "直营店B店");
                    StoresType.Add(3, "加盟店");
                    StoresType.Add(4, "授权店");
                    StoresType.Add(5, "分公司");
                }
                return StoresType;
            }
        }
        /// <summary>
        /// 店铺服务
        /// </summary>
        public static Dictionary<int, string> GetStoresService
        {
            get
            {
                if (StoresService == null)
                {
                    StoresService = new Dictionary<int, string>();
                    StoresService.Add(1, "全球通VIP会所");
                    StoresService.Add(2, "动感联盟商家");
                    StoresService.Add(3, "商城币线下兑换");
                    StoresService.Add(4, "软件服务");
                    StoresService.Add(5, "配件销售");
                }
                return StoresService;
            }
        }

        /// <summary>
        /// 指标级别
        /// </summary>
        public static Dictionary<int, string> GetQuotaLevel
        {
            get
            {
                if (QuotaLevel == null)
                {
                    QuotaLevel = new Dictionary<int, string>();
                    QuotaLevel.Add(1, "日指标");
                    QuotaLevel.Add(2, "月指标");
                }
                return QuotaLevel;
            }
        }

    }
}
