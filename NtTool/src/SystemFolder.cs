/*
 * Resolves Windows shell special folders in two independent ways. One method asks shell32 for a
 * folder's path through a P/Invoke call. The other drives the Shell.Application COM object by late
 * binding to read a shortcut stored in such a folder. It walks from the folder id to the shell
 * namespace, then to the parsed item and its link object, and copies the link's target, icon
 * location, description and arguments into a LinkInfo. The methods share no state and can be
 * called in any order.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Nt.Tool
{
    public class SystemFolder
    {
        // Methods
        [DllImport("shell32.dll", EntryPoint="SHGetSpecialFolderPath")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder path, int folder, bool create);
        /// <summary>
        /// Returns null when the item is not found, is not a link, or when any late-bound call
        /// throws, because the catch swallows every exception and leaves info unset or partly
        /// filled.
        /// </summary>
        public static LinkInfo GetShortcutLink(CSIDL_Folder folderID, string relativePath)
        {
            object[] arguments;
            bool[] copyBack;
            LinkInfo info = null;
            object link = null;
            object folderItem = null;
            try
            {
                arguments = new object[] { relativePath };
                // copyBack starts true, so the next line only reassigns relativePath to its own
                // value; the same arrays are then passed to ParseName so a by-ref change could
                // flow back.
                copyBack = new bool[] { true };
                if (copyBack[0])
                {
                    relativePath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(string));
                }
                // Chains Shell.Application.Namespace(folder id as int) and then
                // ParseName(relativePath); ParseName yields null when no such item exists in that
                // folder.
                folderItem = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(Interaction.CreateObject("shell.application", "")), null, "Namespace", new object[] { (int)folderID }, null, null, null)), null, "ParseName", arguments, null, null, copyBack));
                if (folderItem != null)
                {
                    link = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(folderItem, null, "GetLink", new object[0], null, null, null));
                    if (link != null)
                    {
                        info = new LinkInfo {
                            TargetPath = Conversions.ToString(NewLateBinding.LateGet(link, null, "Path", new object[0], null, null, null))
                        };
                        // GetIconLocation writes the icon path into its by-ref argument, so the
                        // current IconLocation is passed in and the changed value is copied back
                        // from arguments[0] below.
                        arguments = new object[] { info.IconLocation };
                        copyBack = new bool[] { true };
                        NewLateBinding.LateCall(link, null, "GetIconLocation", arguments, null, null, copyBack, true);
                        if (copyBack[0])
                        {
                            info.IconLocation = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(string));
                        }
                        info.Description = Conversions.ToString(NewLateBinding.LateGet(link, null, "Description", new object[0], null, null, null));
                        info.Arguments = Conversions.ToString(NewLateBinding.LateGet(link, null, "Arguments", new object[0], null, null, null));
                    }
                }
            }
            catch (Exception)
            {
            }
            link = null;
            folderItem = null;
            return info;
        }

        public static string GetSpecialFolderPath(CSIDL_Folder folderID)
        {
            // 260 characters is the buffer size the native call writes into; create is false, so a
            // missing folder is not made, and the bool result is not checked before the text is
            // returned.
            StringBuilder buffer = new StringBuilder(260);
            SHGetSpecialFolderPath(IntPtr.Zero, buffer, (int) folderID, false);
            return buffer.ToString();
        }
    }
}
