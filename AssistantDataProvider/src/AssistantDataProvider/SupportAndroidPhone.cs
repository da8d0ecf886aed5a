/*
 * Loads comma-separated phone records from a resource file into a static dictionary keyed by the
 * fourth field, then serves lookups from it. init must run before get_phone, which throws while
 * the dictionary is still null. init does nothing once the dictionary exists or when the file
 * check fails.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace AssistantDataProvider
{
    public class SupportAndroidPhone
    {
        public string UsbID { get; set; }
        public string HID { get; set; }
        public string DriverID { get; set; }
        public string Name { get; set; }
    }
    
    public class SupportAndroidPhones
    {
        private const string FILE_NAME = "saps.lx";
        private static Dictionary<string, SupportAndroidPhone> dict = null;

        public static void init()
        {
            if (ResourceLookup.ErrorMessages.FileExists(200) && dict == null)
            {
                dict = new Dictionary<string, SupportAndroidPhone>();
                StreamReader srFile = new StreamReader(ResourceLookup.ErrorMessages.Byte2String(107764));
                string line;
                while ((line = srFile.ReadLine()) != null)
                {
                    string[] spName = line.Split(',');
                    // Lines with fewer than four fields are skipped, and any fields after the
                    // fourth are ignored.
                    if (spName.Length < 4)
                    {
                        continue;
                    }
                    SupportAndroidPhone phone = new SupportAndroidPhone();
                    phone.HID = spName[0];
                    phone.Name = spName[1];
                    phone.DriverID = spName[2];
                    phone.UsbID = spName[3];
                    // On a duplicate USB id the first line read wins, and later lines with that id
                    // are dropped.
                    if (!dict.ContainsKey(phone.UsbID))
                    {
                        dict.Add(phone.UsbID, phone);
                    }
                }
                srFile.Close();
                
            }
        }

        public static SupportAndroidPhone get_phone(string usb_id)
        {
            if (dict == null)
            {
                throw new Exception(ResourceLookup.ErrorMessages.Byte2String(107782));
            }
            if (dict.ContainsKey(usb_id))
            {
                return dict[usb_id];
            }
            // An unknown id returns null rather than throwing, so callers must check the result.
            return null;
        }
    }
}
