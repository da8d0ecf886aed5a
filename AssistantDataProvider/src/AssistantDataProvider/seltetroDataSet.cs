using System;
using System.Data;

namespace AssistantDataProvider
{
    /// <summary>
    /// Typed DataSet of the MM order outbox: the table "Order", all columns text.
    /// </summary>
    public class seltetroDataSet : DataSet
    {
        private OrderDataTable mOrder;

        public seltetroDataSet()
        {
            this.DataSetName = "seltetroDataSet";
            this.mOrder = new OrderDataTable();
            this.Tables.Add(this.mOrder);
        }

        public OrderDataTable Order
        {
            get { return this.mOrder; }
        }

        public class OrderDataTable : DataTable
        {
            /// <summary>
            /// The columns in table order.
            /// </summary>
            internal static readonly string[] COLUMNS = new string[]
            {
                "ID",
                "USER_ID",
                "ACTIVATE_STATUS",
                "CLIENT_OS_BITS",
                "CLIENT_OS_NAME",
                "CLIENT_OS_VERSION",
                "TIMESTAMP",
                "CREATE_USER_ID",
                "FLAG",
                "IMEI",
                "IMSI",
                "INSTALL_STATE",
                "MAC",
                "MM_VERSION",
                "MOBILE_BRAND",
                "MOBILE_TYPE",
                "PACKAGE_ID",
                "PACKAGE_VERSION",
                "PHONE",
                "REINSTALL",
                "RESOURCE_ID",
                "RESOURCE_NAME",
                "RESOURCE_PACKAGE_NAME",
                "RESOURCE_VERSION",
                "MARK_STATE",
                "F0",
                "F1",
                "F2",
                "F3",
                "F4"
            };

            public OrderDataTable()
                : base("Order")
            {
                foreach (string name in COLUMNS)
                {
                    this.Columns.Add(name, typeof(string));
                }
            }

            public OrderRow NewOrderRow()
            {
                return (OrderRow)this.NewRow();
            }

            public void AddOrderRow(OrderRow row)
            {
                this.Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OrderRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(OrderRow);
            }
        }

        public class OrderRow : DataRow
        {
            internal OrderRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string ID
            {
                get { return this.Get("ID"); }
                set { this.Set("ID", value); }
            }

            public string USER_ID
            {
                get { return this.Get("USER_ID"); }
                set { this.Set("USER_ID", value); }
            }

            public string ACTIVATE_STATUS
            {
                get { return this.Get("ACTIVATE_STATUS"); }
                set { this.Set("ACTIVATE_STATUS", value); }
            }

            public string CLIENT_OS_BITS
            {
                get { return this.Get("CLIENT_OS_BITS"); }
                set { this.Set("CLIENT_OS_BITS", value); }
            }

            public string CLIENT_OS_NAME
            {
                get { return this.Get("CLIENT_OS_NAME"); }
                set { this.Set("CLIENT_OS_NAME", value); }
            }

            public string CLIENT_OS_VERSION
            {
                get { return this.Get("CLIENT_OS_VERSION"); }
                set { this.Set("CLIENT_OS_VERSION", value); }
            }

            public string TIMESTAMP
            {
                get { return this.Get("TIMESTAMP"); }
                set { this.Set("TIMESTAMP", value); }
            }

            public string CREATE_USER_ID
            {
                get { return this.Get("CREATE_USER_ID"); }
                set { this.Set("CREATE_USER_ID", value); }
            }

            public string FLAG
            {
                get { return this.Get("FLAG"); }
                set { this.Set("FLAG", value); }
            }

            public string IMEI
            {
                get { return this.Get("IMEI"); }
                set { this.Set("IMEI", value); }
            }

            public string IMSI
            {
                get { return this.Get("IMSI"); }
                set { this.Set("IMSI", value); }
            }

            public string INSTALL_STATE
            {
                get { return this.Get("INSTALL_STATE"); }
                set { this.Set("INSTALL_STATE", value); }
            }

            public string MAC
            {
                get { return this.Get("MAC"); }
                set { this.Set("MAC", value); }
            }

            public string MM_VERSION
            {
                get { return this.Get("MM_VERSION"); }
                set { this.Set("MM_VERSION", value); }
            }

            public string MOBILE_BRAND
            {
                get { return this.Get("MOBILE_BRAND"); }
                set { this.Set("MOBILE_BRAND", value); }
            }

            public string MOBILE_TYPE
            {
                get { return this.Get("MOBILE_TYPE"); }
                set { this.Set("MOBILE_TYPE", value); }
            }

            public string PACKAGE_ID
            {
                get { return this.Get("PACKAGE_ID"); }
                set { this.Set("PACKAGE_ID", value); }
            }

            public string PACKAGE_VERSION
            {
                get { return this.Get("PACKAGE_VERSION"); }
                set { this.Set("PACKAGE_VERSION", value); }
            }

            public string PHONE
            {
                get { return this.Get("PHONE"); }
                set { this.Set("PHONE", value); }
            }

            public string REINSTALL
            {
                get { return this.Get("REINSTALL"); }
                set { this.Set("REINSTALL", value); }
            }

            public string RESOURCE_ID
            {
                get { return this.Get("RESOURCE_ID"); }
                set { this.Set("RESOURCE_ID", value); }
            }

            public string RESOURCE_NAME
            {
                get { return this.Get("RESOURCE_NAME"); }
                set { this.Set("RESOURCE_NAME", value); }
            }

            public string RESOURCE_PACKAGE_NAME
            {
                get { return this.Get("RESOURCE_PACKAGE_NAME"); }
                set { this.Set("RESOURCE_PACKAGE_NAME", value); }
            }

            public string RESOURCE_VERSION
            {
                get { return this.Get("RESOURCE_VERSION"); }
                set { this.Set("RESOURCE_VERSION", value); }
            }

            public string MARK_STATE
            {
                get { return this.Get("MARK_STATE"); }
                set { this.Set("MARK_STATE", value); }
            }

            public string F0
            {
                get { return this.Get("F0"); }
                set { this.Set("F0", value); }
            }

            public string F1
            {
                get { return this.Get("F1"); }
                set { this.Set("F1", value); }
            }

            public string F2
            {
                get { return this.Get("F2"); }
                set { this.Set("F2", value); }
            }

            public string F3
            {
                get { return this.Get("F3"); }
                set { this.Set("F3", value); }
            }

            public string F4
            {
                get { return this.Get("F4"); }
                set { this.Set("F4", value); }
            }

            /// <summary>
            /// A null column reads as null.
            /// </summary>
            private string Get(string column)
            {
                return this.IsNull(column) ? null : (string)this[column];
            }

            private void Set(string column, string value)
            {
                this[column] = (object)value ?? DBNull.Value;
            }
        }
    }
}
