/*
 * Reads and writes configuration values by section and key, with one overload per type: bool,
 * DateTime, int, float and string. The default argument chooses the reader: ReadValue(s, k, 5)
 * binds the int overload and 5f binds the float one. A double such as 1.5 matches no overload and
 * fails to compile.
 */
namespace iPhoneMedia
{
    using System;
    using System.Windows.Forms;

    public interface ILibSyncCfgInfo
    {
        void FlushCfgInfo();
        bool ReadKeyIsNull(string SectionName, string key);
        bool ReadValue(string SectionName, string key, bool defaultv);
        DateTime ReadValue(string SectionName, string key, DateTime defaultv);
        int ReadValue(string SectionName, string key, int defaultv);
        float ReadValue(string SectionName, string key, float defaultv);
        string ReadValue(string SectionName, string key, string defaultv);
        void ReloadCfgInfo();
        void WriteValue(string SectionName, string key, bool value);
        void WriteValue(string SectionName, string key, DateTime value);
        void WriteValue(string SectionName, string key, int value);
        void WriteValue(string SectionName, string key, float value);
        void WriteValue(string SectionName, string key, string value);
    }
}
