using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Adb;
using MobileUtil2;
using Newtonsoft.Json;

namespace WelraLix
{
    /// <summary>
    /// 联系人：安卓手机用adb的 content 命令读写通讯录（com.android.contacts），iPhone用通讯录库。
    /// 读到的通讯录按手机缓存，写入时一起更新，RefreshDatabase 从手机重读
    /// </summary>
    public partial class VelrinixClient
    {
        private const string CONTACTS_DATA_URI = "content://com.android.contacts/data";
        private const string CONTACTS_RAW_URI = "content://com.android.contacts/raw_contacts";
        private const string MIME_NAME = "vnd.android.cursor.item/name";
        private const string MIME_PHONE = "vnd.android.cursor.item/phone_v2";
        private const string MIME_EMAIL = "vnd.android.cursor.item/email_v2";
        private const string MIME_ORGANIZATION = "vnd.android.cursor.item/organization";
        private const string MIME_NICKNAME = "vnd.android.cursor.item/nickname";
        private const string MIME_NOTE = "vnd.android.cursor.item/note";

        /// <summary>
        /// 当前手机的通讯录缓存，null为未读
        /// </summary>
        private List<ContactItem> mContacts;

        /// <summary>
        /// mContacts 所属的手机
        /// </summary>
        private Mobile mContactsMobile;

        /// <summary>
        /// 读当前手机的联系人（返回副本）
        /// </summary>
        public List<ContactItem> GetContact()
        {
            lock (this)
            {
                if (mContacts == null || mContactsMobile != curMobile)
                {
                    mContacts = ReadContacts();
                    mContactsMobile = curMobile;
                }
                return new List<ContactItem>(mContacts);
            }
        }

        /// <summary>
        /// 把一个联系人加到手机通讯录
        /// </summary>
        public void AddSimpleContactToPhone(ContactItem contact)
        {
            lock (this)
            {
                List<ContactItem> contacts = GetContact();
                if (curMobile is IphoneMobile)
                {
                    contacts.Add(contact);
                    IphoneAddressList.IphoneAddressListHelper.Restore(JsonConvert.SerializeObject(contacts));
                }
                else
                {
                    InsertAndroidContact(GetContactsMobile(), contact);
                    contacts.Add(contact);
                }
                mContacts = contacts;
            }
        }

        /// <summary>
        /// 用给的联系人替换手机通讯录（空表为清空通讯录）
        /// </summary>
        public void RestoreContact(List<ContactItem> contacts)
        {
            lock (this)
            {
                if (curMobile is IphoneMobile)
                {
                    IphoneAddressList.IphoneAddressListHelper.Restore(JsonConvert.SerializeObject(contacts));
                }
                else
                {
                    AndroidMobile mobile = GetContactsMobile();
                    AndroidShell(mobile, "content delete --uri " + CONTACTS_RAW_URI + "?caller_is_syncadapter=true");
                    foreach (ContactItem contact in contacts)
                    {
                        InsertAndroidContact(mobile, contact);
                    }
                }
                mContacts = new List<ContactItem>(contacts);
                mContactsMobile = curMobile;
            }
        }

        /// <summary>
        /// 从手机重读通讯录
        /// </summary>
        public void RefreshDatabase()
        {
            lock (this)
            {
                mContacts = null;
                try
                {
                    GetContact();
                    Logger.Logger.GetLogger(this).Info("通讯录已重读，联系人数: " + mContacts.Count);
                }
                catch (Exception ex)
                {
                    Logger.Logger.GetLogger(this).Error("重读通讯录失败", ex);
                }
            }
        }

        private List<ContactItem> ReadContacts()
        {
            if (curMobile is IphoneMobile)
            {
                string json = JsonConvert.SerializeObject(IphoneAddressList.IphoneAddressListHelper.GetContacts());
                return JsonConvert.DeserializeObject<List<ContactItem>>(json, new ContactItemConverter());
            }
            string output = AndroidShell(GetContactsMobile(), "content query --uri " + CONTACTS_DATA_URI + " --projection raw_contact_id:mimetype:data1");
            Dictionary<string, ContactItem> byId = new Dictionary<string, ContactItem>();
            List<ContactItem> contacts = new List<ContactItem>();
            foreach (Match row in Regex.Matches(output, @"raw_contact_id=(\d+), mimetype=([^,]*), data1=(.*?)\r?$", RegexOptions.Multiline))
            {
                ContactItem contact;
                if (!byId.TryGetValue(row.Groups[1].Value, out contact))
                {
                    contact = new ContactItem();
                    byId.Add(row.Groups[1].Value, contact);
                    contacts.Add(contact);
                }
                string value = row.Groups[3].Value == "NULL" ? null : row.Groups[3].Value;
                switch (row.Groups[2].Value)
                {
                    case MIME_NAME:
                        contact.DisplayName = value;
                        break;
                    case MIME_PHONE:
                        contact.PhoneItems.Add(value);
                        break;
                    case MIME_EMAIL:
                        contact.EmailItems.Add(value);
                        break;
                    case MIME_ORGANIZATION:
                        contact.Enterprise = value;
                        break;
                    case MIME_NICKNAME:
                        contact.Nickname = value;
                        break;
                    case MIME_NOTE:
                        contact.Note = value;
                        break;
                }
            }
            return contacts;
        }

        /// <summary>
        /// 新建一个原始联系人，再把姓名、电话、邮箱等逐行写进它的数据表
        /// </summary>
        private void InsertAndroidContact(AndroidMobile mobile, ContactItem contact)
        {
            AndroidShell(mobile, "content insert --uri " + CONTACTS_RAW_URI + " --bind aggregation_mode:i:0");
            string output = AndroidShell(mobile, "content query --uri " + CONTACTS_RAW_URI + " --projection _id --sort \"_id DESC\"");
            Match id = Regex.Match(output, @"_id=(\d+)");
            if (!id.Success)
            {
                throw new InvalidOperationException("新建联系人失败: " + output);
            }
            InsertAndroidData(mobile, id.Groups[1].Value, MIME_NAME, contact.DisplayName);
            foreach (string phone in contact.PhoneItems)
            {
                InsertAndroidData(mobile, id.Groups[1].Value, MIME_PHONE, phone);
            }
            foreach (string email in contact.EmailItems)
            {
                InsertAndroidData(mobile, id.Groups[1].Value, MIME_EMAIL, email);
            }
            InsertAndroidData(mobile, id.Groups[1].Value, MIME_ORGANIZATION, contact.Enterprise);
            InsertAndroidData(mobile, id.Groups[1].Value, MIME_NICKNAME, contact.Nickname);
            InsertAndroidData(mobile, id.Groups[1].Value, MIME_NOTE, contact.Note);
        }

        private void InsertAndroidData(AndroidMobile mobile, string rawContactId, string mimeType, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            AndroidShell(mobile, "content insert --uri " + CONTACTS_DATA_URI + " --bind raw_contact_id:i:" + rawContactId
                + " --bind mimetype:s:" + mimeType + " --bind data1:s:'" + value.Replace("'", "'\\''") + "'");
        }

        private AndroidMobile GetContactsMobile()
        {
            string errMsg;
            AndroidMobile mobile = GetMobOrErrMsg(out errMsg);
            if (mobile == null || mobile.getFunction() == null)
            {
                throw new InvalidOperationException(errMsg ?? "请插入手机");
            }
            return mobile;
        }

        private static string AndroidShell(AndroidMobile mobile, string command)
        {
            string output;
            AdbErrno errno = mobile.getFunction().AdbClient.ExecuteShell(command, out output);
            if (errno != AdbErrno.OK)
            {
                throw new InvalidOperationException(command + ": " + errno);
            }
            return output ?? string.Empty;
        }
    }
}
