using AssistantDataProvider.seltetroDataSetTableAdapters;

namespace AssistantDataProvider
{
    /// <summary>
    /// Holds the local DataSets shared by the outboxes; the MM orders are loaded from their
    /// database when the service is first used.
    /// </summary>
    public class LocalDataProviderService
    {
        private static readonly object mKey = new object();

        private static LocalDataProviderService mInstance;

        public seltetroDataSet mmDs;

        private LocalDataProviderService()
        {
            this.mmDs = new seltetroDataSet();
            new OrderTableAdapter().Fill(this.mmDs.Order);
        }

        public static LocalDataProviderService GetInstance()
        {
            lock (mKey)
            {
                if (mInstance == null)
                {
                    mInstance = new LocalDataProviderService();
                }
                return mInstance;
            }
        }
    }
}
