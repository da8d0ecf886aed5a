/*
 * Holds the descriptive fields of one installable item as plain public strings, including
 * number-like values such as size, downloads and price, with no parsing or checks.
 */
namespace AssistantDataProvider
{
    public class InstallationInfo
    {
        public string classid;

        public string displayname;

        public string icon;

        public string fileSize;

        public string updateTime;

        public string applicability;

        public string language;

        public string downloads;

        public string recommend;

        public string price;

        public string path;

    }

}
