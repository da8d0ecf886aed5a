using System;
using System.Collections.Generic;
using System.IO;

namespace UiResource
{
    /// <summary>
    /// Themes of the UI folder. A theme is a folder themes/&lt;themeName&gt; of the UI folder (unpacked by
    /// <see cref="ThemeResourcePackage"/>); the current theme of each client build is kept in the settings file
    /// theme.ini of the UI folder, one "&lt;Guid&gt;=&lt;themeName&gt;" line per build. A theme's icon is icon.ico in its folder.
    /// </summary>
    public class UiResourceManager
    {
        /// <summary>
        /// UI 目录，默认程序目录下的 UI
        /// </summary>
        public static string UiFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI");

        private const string SETTINGS_FILE = "theme.ini";
        private const string THEMES_FOLDER = "themes";
        private const string THEME_ICON = "icon.ico";

        private static readonly UiResourceManager mInstance = new UiResourceManager();
        private readonly object mLock = new object();

        private UiResourceManager()
        {
        }

        public static UiResourceManager GetInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// 主题已切换：主题名称（程序名称）和主题图标
        /// </summary>
        public event EventHandler<ThemeArgs> ThemeChanged;

        /// <summary>
        /// 客户端版本的标识，设置文件中当前主题的键
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// 程序名称
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        /// 当前主题名称，未设置时为空串
        /// </summary>
        public string GetCurrentTheme()
        {
            lock (mLock)
            {
                string theme;
                return ReadSettings().TryGetValue(SettingsKey(), out theme) ? theme : "";
            }
        }

        /// <summary>
        /// 主题目录；主题未安装时为空串
        /// </summary>
        public string GetThemeOf(string clientName, string themeName)
        {
            string path = GetThemePath(themeName);
            return Directory.Exists(path) ? path : "";
        }

        /// <summary>
        /// 切换到已安装的主题；save 为 true 时记入设置文件。主题未安装时返回 false
        /// </summary>
        public bool SetTheme(string themeName, bool save)
        {
            if (string.IsNullOrEmpty(GetThemeOf(ProgramName, themeName)))
            {
                Logger.Logger.GetLogger(this).Info("主题未安装：" + themeName);
                return false;
            }
            if (save)
            {
                lock (mLock)
                {
                    Dictionary<string, string> settings = ReadSettings();
                    settings[SettingsKey()] = themeName;
                    WriteSettings(settings);
                }
            }
            Logger.Logger.GetLogger(this).Info("主题已切换：" + themeName);
            if (ThemeChanged != null)
            {
                ThemeArgs args = new ThemeArgs();
                args.DisplayName = ProgramName;
                args.ThemeIconPath = Path.Combine(GetThemePath(themeName), THEME_ICON);
                ThemeChanged(this, args);
            }
            return true;
        }

        /// <summary>
        /// 载入用户的主题并记入设置文件：成功返回 1，主题未安装返回 0
        /// </summary>
        public int SetTheme(string clientName, string themeName, string deviceType)
        {
            return SetTheme(themeName, true) ? 1 : 0;
        }

        /// <summary>
        /// 主题的解压目录
        /// </summary>
        internal string GetThemePath(string themeName)
        {
            return Path.Combine(Path.Combine(UiFolder, THEMES_FOLDER), themeName ?? "");
        }

        private string SettingsKey()
        {
            return string.IsNullOrEmpty(Guid) ? "default" : Guid;
        }

        private Dictionary<string, string> ReadSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            string file = Path.Combine(UiFolder, SETTINGS_FILE);
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int index = line.IndexOf('=');
                    if (index > 0)
                    {
                        settings[line.Substring(0, index)] = line.Substring(index + 1);
                    }
                }
            }
            return settings;
        }

        private void WriteSettings(Dictionary<string, string> settings)
        {
            Directory.CreateDirectory(UiFolder);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> item in settings)
            {
                lines.Add(item.Key + "=" + item.Value);
            }
            File.WriteAllLines(Path.Combine(UiFolder, SETTINGS_FILE), lines);
        }
    }
}
