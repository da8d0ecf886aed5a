/*
 * Plain data holder whose public string fields carry one transaction record, all null until
 * assigned.
 */
using System;

namespace AssistantDataProvider
{
    public class TransactionInfo
    {
        public String id;
        public String modelid;
        public String imei;
        public String phoneNumber;
        public String startDate;
        public String type;
        public String step;
        public String username;
    }
}
