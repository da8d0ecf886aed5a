// Stand-in for the receipt printer library: a receipt is not printed, its lines are written to the
// log, as the printer would print them.
using System.Text;

namespace ReceiptPrinter
{
    /// <summary>
    /// What a receipt shows.
    /// </summary>
    public class BusinessInfo
    {
        public string mCPhoneNum;
        public string mCost;
        public string mCostStyle;
        public string mId;
        public string mManagerName;
        public string mPayStyle;
        public string mPhoneBrand;
        public string mPhoneIMEI;
        public string mPhoneModel;
        public string mPhoneSystem;
    }

    /// <summary>
    /// Prints one receipt.
    /// </summary>
    public class BusinessPrint
    {
        private readonly BusinessInfo mInfo;

        public BusinessPrint(BusinessInfo info)
        {
            mInfo = info;
        }

        public void Print()
        {
            StringBuilder receipt = new StringBuilder();
            foreach (var field in typeof(BusinessInfo).GetFields())
            {
                receipt.Append(field.Name).Append(": ").Append(field.GetValue(mInfo)).AppendLine();
            }
            Logger.Logger.GetLogger(this).Info("小票：" + receipt);
        }
    }
}
