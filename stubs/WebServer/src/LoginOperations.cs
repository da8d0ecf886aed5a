// Stand-in for the product's staff token service (UserLogin.LoginManager.BeginStaffLogin):
// GET /token?account=<account>&product=cp answers the flat JSON of strings the client reads
// ("code" "1" is success, "message"), from the staff accounts in <data>/users.json.
// The login and logout URLs come from the hidden login configuration, so no request reaches a
// login route here and none is served.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace WebServer
{
    public partial class Server
    {
        /// <summary>
        /// One staff account of users.json.
        /// </summary>
        [DataContract]
        private class StaffAccount
        {
            [DataMember(Name = "account")]
            public string Account;

            [DataMember(Name = "token")]
            public string Token;
        }

        partial void RegisterLogin()
        {
            mRoutes["/token"] = AnswerToken;
        }

        /// <summary>
        /// A known account gets code "1" with its token; any other gets code "0".
        /// </summary>
        private void AnswerToken(HttpListenerContext context)
        {
            string account = context.Request.QueryString["account"];
            Dictionary<string, string> reply = new Dictionary<string, string>();
            reply["code"] = "0";
            reply["message"] = "account not found";
            foreach (StaffAccount staff in ReadStaffAccounts())
            {
                if (staff.Account == account)
                {
                    reply["code"] = "1";
                    reply["message"] = "success";
                    reply["token"] = staff.Token;
                }
            }
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            settings.UseSimpleDictionaryFormat = true;
            MemoryStream json = new MemoryStream();
            new DataContractJsonSerializer(typeof(Dictionary<string, string>), settings).WriteObject(json, reply);
            Reply(context, 200, "application/json", Encoding.UTF8.GetString(json.ToArray()));
        }

        private StaffAccount[] ReadStaffAccounts()
        {
            using (FileStream stream = File.OpenRead(DataFile("users.json")))
            {
                return (StaffAccount[])new DataContractJsonSerializer(typeof(StaffAccount[])).ReadObject(stream);
            }
        }
    }
}
