/*
 * Keeps offline login records in a static dictionary keyed by company account and account. The
 * dictionary is loaded once from an encrypted file and written back whole after each save.
 * OfflineLogin and saveUserLoginInfo call Init first if it has not run yet. saveUserLoginInfo
 * changes memory, then UpdateFile serializes every record to XML, encrypts it and overwrites the
 * file.
 */
using System; 
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace UserLogin
{
    public class OfflineLoginUtils
    {
        private static Dictionary<string, OfflineLoginInfo> users;
        /// <summary>
        /// Init sets this, so a true value means the file was already read and later calls reuse
        /// the dictionary in memory instead of reloading it.
        /// </summary>
        private static bool isChanged = false;

        /// <summary>
        /// Relative names, so both files are resolved against the process's current directory.
        /// </summary>
        private static string fileName = "UserLoginInfos.dat";
        private static string encrptFileName = "UserLoginInfos.es";



        /// <summary>
        /// Joins the two parts with '#': "c1" and "u1" give "c1#u1", so save and lookup must pass
        /// the same pair for a record to be found.
        /// </summary>
        static string getKey(string comAccount, string account)
        {
            return string.Format("{0}#{1}", comAccount, account);
        }

        public static Dictionary<string, OfflineLoginInfo> getUsers()
        {
            return users;
        }

        /// <summary>
        /// Returns the record only when the key exists and password equals the stored one exactly
        /// (ordinal, case-sensitive). Otherwise it returns null with error set to a message that
        /// tells an empty store, a wrong password and an unknown user apart; password must not be
        /// null.
        /// </summary>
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
            // Built from UserLoginName and StaffLoginName, so OfflineLogin finds this record when
            // its companyAccount and account equal those values; a record under the same key is
            // replaced.
            string key = getKey(info.UserLoginName, info.StaffLoginName);
            users[key] = info;
            UpdateFile();
           

        }

        private static void UpdateFile()
        {
            string source = SerializeUtils.Serialize<OfflineLoginInfo>(users);
            // Encrypted in memory, so the passwords never stand in a plain file.
            try
            {
                File.WriteAllBytes(encrptFileName, EnciphermentUtils.EnciphermentUtils.Encrypt(Encoding.UTF8.GetBytes(source)));
            }
            catch (Exception )
            {
                // The caller is not told of a failed write, and the new entry stays only in memory
                // until a later save succeeds.
                return;
            }
        }

        public static void Init()
        {
            isChanged = true;
            // A plain copy that an earlier save left behind is removed.
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName);

            string filecode;
            try
            {
                filecode = Encoding.UTF8.GetString(EnciphermentUtils.EnciphermentUtils.Decrypt(File.ReadAllBytes(encrptFileName)));
            }
            catch (Exception)
            {

                users = new Dictionary<string, OfflineLoginInfo>();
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

                    // A parse or conversion error, including a duplicate key, falls back to an
                    // empty store.
                    users = SerializeUtils.DeserializeDictionary<OfflineLoginInfo>(filecode);
                }
                catch (Exception)
                {
                    users = new Dictionary<string, OfflineLoginInfo>();

                }
            }
        }
    }

}
