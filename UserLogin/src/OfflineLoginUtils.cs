using System; 
using System.Collections.Generic;
using System.IO;


namespace UserLogin
{
    public class OfflineLoginUtils
    {
        private static Dictionary<string, OfflineLoginInfo> users;
        private static bool isChanged = false;

        private static string fileName = "UserLoginInfos.dat";
        private static string encrptFileName = "UserLoginInfos.es";



        static string getKey(string comAccount, string account)
        {
            return string.Format("{0}#{1}", comAccount, account);
        }

        public static Dictionary<string, OfflineLoginInfo> getUsers()
        {
            return users;
        }

        public static OfflineLoginInfo OfflineLogin(string companyAccount, string type, string password, string account, string clientversion, out object error)
        {
            if (users == null || isChanged == false)
                Init();

            if (users.Count == 0)
            {
                error = "本地没有记录登陆信息，请联网后重试";
                return null;
            }

            string key = getKey(companyAccount, account);
            if (users.ContainsKey(key))
            {
                OfflineLoginInfo info = users[key];
                if (password.Equals(info.PassWord))
                {
                    error =null;
                    return info;
                }
                else
                {
                    error = "密码错误";
                }
            }
            else
            {
                error = "此用户可能不存在，请联网重试";
            }

            return null;
        }

        public static void saveUserLoginInfo(OfflineLoginInfo info)
        {
            if (users == null || isChanged == false)
                Init();
            string key = getKey(info.UserLoginName, info.StaffLoginName);
            users[key] = info;
            UpdateFile();
           

        }

        private static void UpdateFile()
        {
            string source = SerializeUtils.Serialize<OfflineLoginInfo>(users);
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);
            }
            catch (Exception )
            {
                return;
            }
            
            if (fs != null)
            { 
                StreamWriter sw = new StreamWriter(fs);
                sw.AutoFlush = true;

                sw.Write(source);
            }
            fs.Close();

            if (System.IO.File.Exists(encrptFileName))
                System.IO.File.Delete(encrptFileName);
            if (EnciphermentUtils.EnciphermentUtils.EncryptData(fileName, encrptFileName))
                System.IO.File.Delete(fileName);
        }

        public static void Init()
        {
            isChanged = true;
            if (!EnciphermentUtils.EnciphermentUtils.DecryptData(encrptFileName, fileName))
            {
                users = new Dictionary<string, OfflineLoginInfo>();
                return;
            }

            string filecode;
            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                filecode = sr.ReadToEnd();
                fs.Close();
            }
            catch (Exception)
            {

                users = new Dictionary<string, OfflineLoginInfo>();
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
                return;
            }

            if (string.IsNullOrEmpty(filecode))
            {
                users = new Dictionary<string, OfflineLoginInfo>();
            }
            else
            {

                try
                {

                    users = SerializeUtils.DeserializeDictionary<OfflineLoginInfo>(filecode);
                }
                catch (Exception)
                {
                    users = new Dictionary<string, OfflineLoginInfo>();

                }
            }
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName);
        }
    }

}
