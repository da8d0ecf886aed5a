/*
 * Cycles the system input language and keeps the InputLanguageShow window in sync. Constructing
 * any instance creates and shows the shared window once and starts one shared
 * ProcessMessageListener, so another process can request a switch with a message holding the
 * ChangeInputLanguage key. ChangeInputLanguage groups installed layouts by culture, then lets
 * GetKeyboardInputLanguage choose a group. GetNextInputLanguage then picks the layout after the
 * current one within that group, wrapping to the group's first layout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientUtils
{
    public class InputLanguageUtil
    {
        /// <summary>
        /// Static, so only the first constructed instance registers the IPC listener.
        /// </summary>
        private static ProcessMessageListener mProcessMessageListener = null;

        //输入法实例
        private static InputLanguageShow mInputLanguageShow = null;
        /// <summary>
        /// Display hook called after every switch; a caller may replace or clear it.
        /// </summary>
        public static Action<InputLanguage> ShowChangeInputLanguage = null;

        public InputLanguageUtil()
        {
            //输入法实现
            if (mInputLanguageShow == null)
            {
                mInputLanguageShow = new InputLanguageShow();
                mInputLanguageShow.Show();
                ShowChangeInputLanguage = mInputLanguageShow.ShowChangeInputLanguage;
                // Shows the current language at once, before any switch happens.
                ShowChangeInputLanguage(InputLanguage.CurrentInputLanguage);
            }

            if (mProcessMessageListener == null)
            {
                mProcessMessageListener = new ProcessMessageListener(ProcessMessage);
            }
        }

        private void form_InputLanguageChanged(object sender, InputLanguageChangedEventArgs e)
        {
            if (ShowChangeInputLanguage != null)
                ShowChangeInputLanguage(e.InputLanguage);
        }

        /// <summary>
        /// Only the presence of the key matters; its value is ignored.
        /// </summary>
        private static void ProcessMessage(Dictionary<string, object> msg)
        {
            if (msg != null)
            {
                if (msg.ContainsKey("ChangeInputLanguage"))
                {
                    ChangeInputLanguage();
                }
            }
        }

        /// <summary>
        /// 切换输入法
        /// </summary>
        public static void ChangeInputLanguage()
        {
            // 获取系统输入法
            Dictionary<String, List<InputLanguage>> languageKeyboard = GetSystemKeyboardInputLanguage();

            // 获取当前输入法
            List<InputLanguage> inputKeyboard = GetKeyboardInputLanguage(languageKeyboard);


            // Cycling is on, so a current layout that is last in, or absent from, the chosen group
            // wraps to that group's first layout.
            InputLanguage inputLanguage = GetNextInputLanguage(inputKeyboard,true);

            // 设置输入法
            if (inputLanguage != null)
            {
                // 输入法布局
                InputLanguage.CurrentInputLanguage = inputLanguage;

                // 设置输入法显示
                if (ShowChangeInputLanguage != null)
                    ShowChangeInputLanguage(inputLanguage);
            }
        }

        // 获取系统输入法
        public static Dictionary<String, List<InputLanguage>> GetSystemKeyboardInputLanguage()
        {
            // 语言布局集合
            Dictionary<String, List<InputLanguage>> languageKeyboard = new Dictionary<String, List<InputLanguage>>();

            // Layouts are grouped by culture name, so one culture such as zh-CN can hold several
            // layouts.
            InputLanguageCollection inputLanguageCollection = InputLanguage.InstalledInputLanguages;

            foreach (InputLanguage inputLanguage in inputLanguageCollection)
            {
                if (!languageKeyboard.ContainsKey(inputLanguage.Culture.Name))
                {
                    languageKeyboard.Add(inputLanguage.Culture.Name, new List<InputLanguage>());
                }

                languageKeyboard[inputLanguage.Culture.Name].Add(inputLanguage);
            }

            return languageKeyboard;
        }

        // 获取当前输入法
        public static List<InputLanguage> GetKeyboardInputLanguage(Dictionary<String, List<InputLanguage>> languageKeyboard)
        {
            // Returns the first group left after removal. For groups en-US[US] and zh-CN[A,B] with
            // B current, both groups are marked and nothing is removed, so en-US is returned and
            // the switch goes to US. With A current, en-US is removed and zh-CN is returned, so
            // the switch goes to B.
            List<InputLanguage> inputKeyboard = null;

            // 查找第一组 语言布局 
            InputLanguage inputLanguage;
            List<String> removeNameList = new List<String>();

            foreach (KeyValuePair<String, List<InputLanguage>> pair in languageKeyboard)
            {
                // Non-cycling lookup: null means the current layout is absent from this group or
                // is its last layout.
                inputLanguage = GetNextInputLanguage(pair.Value,false);

                // 获取输入法布局
                if (inputLanguage == null)
                {
                    removeNameList.Add(pair.Key);

                    // 如果当前输入语言中只有一个输入法,移除
                    if (InputLanguage.CurrentInputLanguage.Culture.Name == pair.Key)
                    {
                        // The current culture's group has no later layout, so the search stops
                        // here; groups after it are kept and the next one becomes the first
                        // remaining.
                        break;
                    }
                    continue;
                }

                inputKeyboard = pair.Value;
                break;
            }

            // 如果没有输入法，则删除相应的语言布局
            if (languageKeyboard.Count != removeNameList.Count)
            {
                foreach (String name in removeNameList)
                {
                    languageKeyboard.Remove(name);
                }
            }

            // Overrides the assignment made in the first loop with the first remaining group.
            foreach (KeyValuePair<String, List<InputLanguage>> pair in languageKeyboard)
            {
                inputKeyboard = pair.Value;
                break;
            }

            return inputKeyboard;
        }

        /// <summary>
        /// 获取下一个输入法
        /// </summary>
        /// <param name="inputKeyboard"></param>
        /// <param name="isCycle">是否循环搜索</param>
        /// <returns></returns>
        public static InputLanguage GetNextInputLanguage(List<InputLanguage> inputKeyboard,bool isCycle)
        {
            // Compares by LayoutName and returns the first entry after a match that does not
            // itself match. For [A,B,C], current B gives C; current C gives null, or A when
            // isCycle is true.
            if (inputKeyboard == null || inputKeyboard.Count == 0)
            {
                return null;
            }

            InputLanguage inputLanguage = null;
            bool flag = false;

            foreach (InputLanguage inputLanguageTemp in inputKeyboard)
            {
                if (InputLanguage.CurrentInputLanguage.LayoutName == inputLanguageTemp.LayoutName)
                {
                    flag = true;
                }
                else if (flag)
                {
                    inputLanguage = inputLanguageTemp;
                    break;
                }
            }

            // 循环输入语言
            if (inputLanguage == null)
            {
                if (isCycle)
                {
                    inputLanguage = inputKeyboard[0];
                }
            }

            return inputLanguage;
        }
    }
}
