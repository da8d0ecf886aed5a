/*
 * Keeps phone-business orders in the Order table of the dataset shared through
 * LocalDataProviderService and writes each change to the database through a table adapter. An
 * order enters through Add as PENDING and moves to SUCCESSFUL, or to FAILED with a result code and
 * error text. It then moves to one of the two CLEARED states. GetNotCleardOrders returns the rows
 * not yet in a cleared state, and Row2Order turns a row back into the transfer type. Instance
 * creation and all table operations lock the same object, so they do not interleave.
 */
namespace AssistantDataProvider
{
    using System.Collections.Generic;
    using System.Linq;
    using WebDataType;
    using Tools;
    using Logger;

    /// <summary>
    /// 手机业务订单发件箱
    /// 保存了所有未处理的订单
    /// </summary>
    public class MMOrderOutbox
    {
        /// <summary>
        /// 待写入流量平台
        /// </summary>
        public static string PENDING = "PENDING";

        /// <summary>
        /// 写入流量平台成功
        /// </summary>
        public static string SUCCESSFUL = "SUCCESSFUL";
        /// <summary>
        /// 写入流量平台失败
        /// </summary>
        public static string FAILED = "FAILED";
        /// <summary>
        /// 写入流量平台成功，且已由管理员处理
        /// </summary>
        public static string SUCCESSFUL_CLEARED = "SUCCESSFUL_CLEARED";
        /// <summary>
        /// 写入流量平台失败，且已由管理员处理
        /// </summary>
        public static string FAILED_CLEARED = "FAILED_CLEARED";

        private object syncObj = new object();

        private seltetroDataSet ds;

        private seltetroDataSet.OrderDataTable dt;

        private AssistantDataProvider.seltetroDataSetTableAdapters.OrderTableAdapter ad;
        /// <summary>
        /// Private, so instances come only from GetInstance. dt is bound to the Order table of the
        /// shared dataset, so rows added here are also visible to other code using that dataset.
        /// </summary>
        private MMOrderOutbox()
        {
            this.ds = LocalDataProviderService.GetInstance().mmDs;
            this.dt = ds.Order;
            this.ad = new AssistantDataProvider.seltetroDataSetTableAdapters.OrderTableAdapter();
        }

        private string DataSource = "";

        private static object _mmKey = new object();
        private static MMOrderOutbox mm;
        /// <summary>
        /// Creates the instance on the first call inside the lock, so concurrent first calls still
        /// get one object. The same _mmKey also guards the order operations below.
        /// </summary>
        public static MMOrderOutbox GetInstance()
        {
            lock (_mmKey)
            {
                if (mm == null)
                {
                    mm = new MMOrderOutbox();
                }
                return mm;
            }
        }

        /// <summary>
        /// 存储未处理的手机业务订单数据到本地数据库
        /// </summary>
        /// <param name="order">手机业务订单数据</param>
        public void Add(MMOrderData order)
        {
            lock (_mmKey)
            {
                seltetroDataSet.OrderRow newRow = this.Order2Row(order);

                dt.AddOrderRow(newRow);

                // The row is added to the table first so that it is in the Added state, which
                // makes the adapter insert it into the database.
                this.ad.Update(newRow);
            }
        }


        /// <summary>
        /// 发信成功
        /// </summary>
        /// <param name="id">手机业务订单id</param>
        public void MarkAsSuccessful(string id)
        {
            lock (_mmKey)
            {
                string oper = SUCCESSFUL;
                UpdateState(id, oper);
            }
        }

        /// <summary>
        /// 发信失败
        /// </summary>
        /// <param name="id">手机业务订单id</param>
        /// <param name="resultCode">结果编码</param>
        public void MarkAsFailed(string id, string resultCode, string errorInfo)
        {
            lock (_mmKey)
            {
                string oper = FAILED;
                // resultCode goes into F0 and errorInfo into F1. Passing null for either one
                // leaves that column's previous value in place.
                UpdateState(id, oper, resultCode, errorInfo);
            }
        }

        /// <summary>
        /// 清理
        /// </summary>
        /// <param name="id">手机业务订单id</param>
        /// <param name="isSuccessful">是否发信成功</param>
        public void Clear(string id, bool isSuccessful)
        {
            lock (_mmKey)
            {
                // Example: Clear(id, true) sets SUCCESSFUL_CLEARED and Clear(id, false) sets
                // FAILED_CLEARED. Either way the row drops out of GetNotCleardOrders.
                string oper = isSuccessful ? SUCCESSFUL_CLEARED : FAILED_CLEARED;
                UpdateState(id, oper);
            }
        }


        /// <summary>
        /// Returns the rows whose MARK_STATE is PENDING, SUCCESSFUL or FAILED, that is, neither
        /// cleared state. When nothing matches it returns null rather than an empty list, so
        /// callers must check for null. The items are the live table rows.
        /// </summary>
        public IEnumerable<seltetroDataSet.OrderRow> GetNotCleardOrders()
        {
            lock (_mmKey)
            {
                List<seltetroDataSet.OrderRow> result = null;
                var list = dt.Select(string.Format("MARK_STATE <> '{0}' and MARK_STATE <> '{1}'", SUCCESSFUL_CLEARED, FAILED_CLEARED));
                if (list != null && list.Length > 0)
                {
                    result = new List<seltetroDataSet.OrderRow>();
                    foreach (var item in list)
                    {
                        result.Add(item as seltetroDataSet.OrderRow);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Copies the order columns into a new MMOrderData. MARK_STATE, F0 and F1 are not carried
        /// over, so the result holds no outbox status.
        /// </summary>
        public WebDataType.MMOrderData Row2Order(seltetroDataSet.OrderRow orderRow)
        {
            WebDataType.MMOrderData tmp = new WebDataType.MMOrderData();
            tmp.ID = orderRow.ID; tmp.USER_ID = orderRow.USER_ID;
            tmp.ACTIVATE_STATUS = orderRow.ACTIVATE_STATUS;
            tmp.CLIENT_OS_BITS = orderRow.CLIENT_OS_BITS;
            tmp.CLIENT_OS_NAME = orderRow.CLIENT_OS_NAME;
            tmp.CLIENT_OS_VERSION = orderRow.CLIENT_OS_VERSION;
            tmp.TIMESTAMP = orderRow.TIMESTAMP;
            tmp.CREATE_USER_ID = orderRow.CREATE_USER_ID;
            tmp.FLAG = orderRow.FLAG;
            tmp.IMEI = orderRow.IMEI;
            tmp.IMSI = orderRow.IMSI;
            tmp.INSTALL_STATE = orderRow.INSTALL_STATE;
            tmp.MAC = orderRow.MAC;
            tmp.MM_VERSION = orderRow.MM_VERSION;
            tmp.MOBILE_BRAND = orderRow.MOBILE_BRAND;
            tmp.MOBILE_TYPE = orderRow.MOBILE_TYPE;
            tmp.PACKAGE_ID = orderRow.PACKAGE_ID;
            tmp.PACKAGE_VERSION = orderRow.PACKAGE_VERSION;
            tmp.PHONE = orderRow.PHONE; tmp.REINSTALL = orderRow.REINSTALL;
            tmp.RESOURCE_ID = orderRow.RESOURCE_ID;
            tmp.RESOURCE_NAME = orderRow.RESOURCE_NAME;
            tmp.RESOURCE_PACKAGE_NAME = orderRow.RESOURCE_PACKAGE_NAME;
            tmp.RESOURCE_VERSION = orderRow.RESOURCE_VERSION;
            return tmp;
        }

        /// <summary>
        /// Builds a row with dt's schema but does not add it to the table; Add does that. Every new
        /// row starts as PENDING.
        /// </summary>
        private seltetroDataSet.OrderRow Order2Row(MMOrderData e)
        {
            seltetroDataSet.OrderRow row = dt.NewOrderRow();
            row.ID = e.ID; row.USER_ID = e.USER_ID; row.ACTIVATE_STATUS = e.ACTIVATE_STATUS;
            row.CLIENT_OS_BITS = e.CLIENT_OS_BITS; row.CLIENT_OS_NAME = e.CLIENT_OS_NAME;
            row.CLIENT_OS_VERSION = e.CLIENT_OS_VERSION; row.TIMESTAMP = e.TIMESTAMP;
            row.CREATE_USER_ID = e.CREATE_USER_ID; row.FLAG = e.FLAG; row.IMEI = e.IMEI; row.IMSI = e.IMSI;
            row.INSTALL_STATE = e.INSTALL_STATE; row.MAC = e.MAC; row.MM_VERSION = e.MM_VERSION;
            row.MOBILE_BRAND = e.MOBILE_BRAND; row.MOBILE_TYPE = e.MOBILE_TYPE; row.PACKAGE_ID = e.PACKAGE_ID;
            row.PACKAGE_VERSION = e.PACKAGE_VERSION; row.PHONE = e.PHONE; row.REINSTALL = e.REINSTALL;
            row.RESOURCE_ID = e.RESOURCE_ID; row.RESOURCE_NAME = e.RESOURCE_NAME;
            row.RESOURCE_PACKAGE_NAME = e.RESOURCE_PACKAGE_NAME; row.RESOURCE_VERSION = e.RESOURCE_VERSION;
            row.MARK_STATE = PENDING;
            return row;
        }

        private void UpdateState(string id, string newState, string F0 = null, string F1 = null)
        {
            // Finds the row through a DataTable filter expression with the id quoted as text. If
            // no row matches, nothing is changed or written.
            var list = dt.Select(string.Format("ID = '{0}'", id));
            if (list != null && list.Length > 0)
            {
                seltetroDataSet.OrderRow row = list[0] as seltetroDataSet.OrderRow;
                row.MARK_STATE = newState;
                // F0 and F1 are overwritten only when a value is given, so MarkAsSuccessful and
                // Clear keep any result code and error text stored by an earlier MarkAsFailed.
                if (F0 != null)
                {
                    row.F0 = F0;
                }
                if (F1 != null)
                {
                    row.F1 = F1;
                }
                // Writes this modified row back to the database through the adapter.
                this.ad.Update(row);
            }
        }
    }
}
