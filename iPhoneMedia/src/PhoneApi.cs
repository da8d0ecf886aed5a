using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using iPhoneDevice;

namespace iPhoneMedia
{
    /// <summary>
    /// Apple's device library (iTunesMobileDevice.dll) as this part calls it: device notifications,
    /// the device, its services and AFC on handles. Here over the device library's stand-in
    /// (stubs/iPhoneDevice): each handle (service socket, AFC connection, info and folder readers)
    /// is a number standing for an object of the stand-in; device and subscription handles are the
    /// addresses of memory blocks, as they are read as structures.
    /// </summary>
    public static class PhoneApi
    {
        /// <summary>
        /// AFC's error numbers.
        /// </summary>
        public enum AFCError
        {
            SUCCESS = 0,
            UNKNOWN_ERROR = 1,
            INVALID_ARGUMENT = 7,
            OBJECT_NOT_FOUND = 8,
            PERMISSION_DENIED = 10,
            NOT_CONNECTED = 19
        }

        /// <summary>
        /// What a device notification tells.
        /// </summary>
        public enum NotificationMessage
        {
            Connected = 1,
            Disconnected = 2,
            Unknown = 3
        }

        /// <summary>
        /// How a device is attached.
        /// </summary>
        public enum InterfaceType
        {
            Unknown = 0,
            DirectConnect = 1,
            WiFi = 2
        }

        /// <summary>
        /// A device notification: the device and what happened to it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct AMDeviceNotificationCallbackInfo
        {
            public IntPtr dev;
            public NotificationMessage msg;
        }

        /// <summary>
        /// The head of a device (AMDeviceRef).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AMDevice
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] unknown0;
            public uint device_id;
            public uint product_id;
        }

        /// <summary>
        /// A device notification subscription (AMDeviceNotificationRef).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AMDeviceNotification
        {
            public uint unknown0;
            public uint unknown1;
            public uint unknown2;
            public IntPtr callback;
            public uint cookie;
        }

        public delegate void DeviceNotificationCallback(ref AMDeviceNotificationCallbackInfo callback_info);

        public delegate void DeviceRestoreNotificationCallback(IntPtr device);

        /// <summary>
        /// The size of the memory block behind each device and subscription handle.
        /// </summary>
        private const int BLOCK_SIZE = 64;

        private static readonly object sLock = new object();

        private static readonly Dictionary<long, object> sHandles = new Dictionary<long, object>();

        private static int sNextHandle = 0x100;

        /// <summary>
        /// An open AFC connection: the stand-in's connection and the service under it.
        /// </summary>
        private class AfcHandle
        {
            public AfcConnection Connection;
            public AMService Service;
        }

        /// <summary>
        /// A key/value or folder reader: its texts, handed out one by one as unmanaged strings.
        /// </summary>
        private class TextReader
        {
            public List<string> Texts = new List<string>();
            public int Next;
            public List<IntPtr> Given = new List<IntPtr>();
        }

        /// <summary>
        /// A new handle for an object of the device library.
        /// </summary>
        internal static int AddHandle(object target)
        {
            lock (sLock)
            {
                int handle = sNextHandle++;
                sHandles[handle] = target;
                return handle;
            }
        }

        /// <summary>
        /// A new handle for an object that is read as a structure too (a device, a subscription):
        /// the address of a zeroed memory block.
        /// </summary>
        internal static IntPtr AddBlockHandle(object target)
        {
            IntPtr block = Marshal.AllocHGlobal(BLOCK_SIZE);
            Marshal.Copy(new byte[BLOCK_SIZE], 0, block, BLOCK_SIZE);
            lock (sLock)
            {
                sHandles[block.ToInt64()] = target;
            }
            return block;
        }

        /// <summary>
        /// The object of a handle, null when it is not one or not of that kind.
        /// </summary>
        internal static T GetHandle<T>(IntPtr handle) where T : class
        {
            lock (sLock)
            {
                object target;
                return sHandles.TryGetValue(handle.ToInt64(), out target) ? target as T : null;
            }
        }

        private static void RemoveHandle(IntPtr handle)
        {
            lock (sLock)
            {
                sHandles.Remove(handle.ToInt64());
            }
        }

        /// <summary>
        /// Tells the callback of each iPhone attached now (as Connected) and gives the subscription.
        /// </summary>
        public static int AMDeviceNotificationSubscribe(DeviceNotificationCallback callback, uint unused1, uint unused2, uint unused3, ref IntPtr am_device_notification_ptr)
        {
            am_device_notification_ptr = AddBlockHandle(callback);
            foreach (iPhoneDevice.AMDevice device in MobileDevice.AMDCopyArrayOfDevices())
            {
                AMDeviceNotificationCallbackInfo info = new AMDeviceNotificationCallbackInfo();
                info.dev = AddBlockHandle(device);
                info.msg = NotificationMessage.Connected;
                callback(ref info);
            }
            return 0;
        }

        /// <summary>
        /// Devices in recovery or DFU mode: the stand-in has none, so the callbacks are not called.
        /// </summary>
        public static int AMRestoreRegisterForDeviceNotifications(DeviceRestoreNotificationCallback dfu_connect, DeviceRestoreNotificationCallback recovery_connect, DeviceRestoreNotificationCallback dfu_disconnect, DeviceRestoreNotificationCallback recovery_disconnect, uint unknown0, IntPtr user_info)
        {
            return 0;
        }

        /// <summary>
        /// The stand-in's iPhone is attached over USB.
        /// </summary>
        public static int AMDeviceGetInterfaceType(IntPtr device)
        {
            return GetHandle<iPhoneDevice.AMDevice>(device) == null ? (int)InterfaceType.Unknown : (int)InterfaceType.DirectConnect;
        }

        /// <summary>
        /// The device's UDID as a CFString: its ANSI text 9 bytes into the block.
        /// </summary>
        public static IntPtr AMDeviceCopyDeviceIdentifier(IntPtr device)
        {
            iPhoneDevice.AMDevice target = GetHandle<iPhoneDevice.AMDevice>(device);
            if (target == null)
            {
                return IntPtr.Zero;
            }
            byte[] text = Encoding.ASCII.GetBytes(target.Identifier);
            IntPtr cfString = AddBlockHandle(target.Identifier);
            Marshal.Copy(text, 0, new IntPtr(cfString.ToInt64() + 9), Math.Min(text.Length, BLOCK_SIZE - 10));
            return cfString;
        }

        public static int AFCConnectionOpen(IntPtr socket, uint ioTimeout, out IntPtr conn)
        {
            conn = IntPtr.Zero;
            AMService service = GetHandle<AMService>(socket);
            if (service == null)
            {
                return (int)AFCError.INVALID_ARGUMENT;
            }
            try
            {
                conn = new IntPtr(AddHandle(new AfcHandle { Connection = new AfcConnection(service), Service = service }));
                return (int)AFCError.SUCCESS;
            }
            catch (ArgumentException)
            {
                return (int)AFCError.INVALID_ARGUMENT;
            }
        }

        public static bool AFCConnectionIsValid(IntPtr conn)
        {
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            List<string> names;
            return afc != null && afc.Connection.AFCDirectoryRead("/", out names) == AMDError.kAMDSuccess;
        }

        public static int closesocket(int socket)
        {
            RemoveHandle(new IntPtr(socket));
            return 0;
        }

        public static int AFCFileInfoOpen(IntPtr conn, IntPtr path, ref IntPtr dict)
        {
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            if (afc == null)
            {
                return (int)AFCError.INVALID_ARGUMENT;
            }
            Dictionary<string, string> info;
            int error = ToAfcError(AfcPaths.AFCFileInfoOpen(afc.Service, StringFromUTF8IntPtr(path), out info));
            if (error == (int)AFCError.SUCCESS)
            {
                TextReader reader = new TextReader();
                foreach (KeyValuePair<string, string> pair in info)
                {
                    reader.Texts.Add(pair.Key);
                    reader.Texts.Add(pair.Value);
                }
                dict = new IntPtr(AddHandle(reader));
            }
            return error;
        }

        /// <summary>
        /// The info call of old iTunes versions: the same reader, released with CFRelease.
        /// </summary>
        public static int AFCGetFileInfo(IntPtr conn, IntPtr path, out IntPtr buffer, out uint length)
        {
            buffer = IntPtr.Zero;
            length = 0;
            int error = AFCFileInfoOpen(conn, path, ref buffer);
            if (error == (int)AFCError.SUCCESS)
            {
                length = (uint)GetHandle<TextReader>(buffer).Texts.Count;
            }
            return error;
        }

        /// <summary>
        /// The next key and value of an info reader (ANSI strings), both zero after the last.
        /// </summary>
        public static int AFCKeyValueRead(IntPtr dict, out IntPtr key, out IntPtr value)
        {
            key = IntPtr.Zero;
            value = IntPtr.Zero;
            TextReader reader = GetHandle<TextReader>(dict);
            if (reader == null)
            {
                return (int)AFCError.INVALID_ARGUMENT;
            }
            if (reader.Next + 1 < reader.Texts.Count)
            {
                key = Give(reader, Marshal.StringToHGlobalAnsi(reader.Texts[reader.Next++]));
                value = Give(reader, Marshal.StringToHGlobalAnsi(reader.Texts[reader.Next++]));
            }
            return (int)AFCError.SUCCESS;
        }

        public static int AFCKeyValueClose(IntPtr dict)
        {
            return Close(dict);
        }

        public static void CFRelease(IntPtr cf)
        {
            Close(cf);
        }

        public static int AFCDirectoryOpen(IntPtr conn, byte[] path, out IntPtr dir)
        {
            dir = IntPtr.Zero;
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            if (afc == null)
            {
                return (int)AFCError.INVALID_ARGUMENT;
            }
            List<string> names;
            int error = ToAfcError(afc.Connection.AFCDirectoryRead(FromUTF8Bytes(path), out names));
            if (error == (int)AFCError.SUCCESS)
            {
                TextReader reader = new TextReader();
                reader.Texts.Add(".");
                reader.Texts.Add("..");
                reader.Texts.AddRange(names);
                dir = new IntPtr(AddHandle(reader));
            }
            return error;
        }

        public static int AFCDirectoryOpen(IntPtr conn, IntPtr path, out IntPtr dir)
        {
            return AFCDirectoryOpen(conn, StringToUTF8Bytes(StringFromUTF8IntPtr(path)), out dir);
        }

        /// <summary>
        /// The next name of a folder reader (a UTF-8 string), zero after the last.
        /// </summary>
        public static int AFCDirectoryRead(IntPtr conn, IntPtr dir, out IntPtr dirent)
        {
            dirent = IntPtr.Zero;
            TextReader reader = GetHandle<TextReader>(dir);
            if (reader == null)
            {
                return (int)AFCError.INVALID_ARGUMENT;
            }
            if (reader.Next < reader.Texts.Count)
            {
                byte[] bytes = StringToUTF8Bytes(reader.Texts[reader.Next++]);
                dirent = Give(reader, Marshal.AllocHGlobal(bytes.Length));
                Marshal.Copy(bytes, 0, dirent, bytes.Length);
            }
            return (int)AFCError.SUCCESS;
        }

        public static int AFCDirectoryClose(IntPtr conn, IntPtr dir)
        {
            return Close(dir);
        }

        public static int AFCDirectoryCreate(IntPtr conn, string path)
        {
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            return afc == null ? (int)AFCError.INVALID_ARGUMENT : ToAfcError(afc.Connection.AFCDirectoryCreate(path));
        }

        public static int AFCRemovePath(IntPtr conn, string path)
        {
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            return afc == null ? (int)AFCError.INVALID_ARGUMENT : ToAfcError(afc.Connection.AFCRemovePath(path));
        }

        public static int AFCRenamePath(IntPtr conn, byte[] oldPath, byte[] newPath)
        {
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            return afc == null ? (int)AFCError.INVALID_ARGUMENT
                : ToAfcError(AfcPaths.AFCRenamePath(afc.Service, FromUTF8Bytes(oldPath), FromUTF8Bytes(newPath)));
        }

        /// <summary>
        /// Reads a whole file of the phone (AFCFileRefOpen, AFCFileRefRead, AFCFileRefClose).
        /// </summary>
        internal static int AFCFileRead(IntPtr conn, string path, out byte[] data)
        {
            data = null;
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            return afc == null ? (int)AFCError.INVALID_ARGUMENT : ToAfcError(afc.Connection.AFCFileRead(path, out data));
        }

        /// <summary>
        /// Writes a whole file of the phone (AFCFileRefOpen, AFCFileRefWrite, AFCFileRefClose).
        /// </summary>
        internal static int AFCFileWrite(IntPtr conn, string path, byte[] data)
        {
            AfcHandle afc = GetHandle<AfcHandle>(conn);
            return afc == null ? (int)AFCError.INVALID_ARGUMENT : ToAfcError(afc.Connection.AFCFileWrite(path, data));
        }

        /// <summary>
        /// A string as UTF-8 bytes ending in a zero.
        /// </summary>
        public static byte[] StringToUTF8Bytes(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            byte[] result = new byte[bytes.Length + 1];
            Array.Copy(bytes, result, bytes.Length);
            return result;
        }

        /// <summary>
        /// The zero-ended UTF-8 string at a pointer.
        /// </summary>
        public static string StringFromUTF8IntPtr(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            int length = 0;
            while (Marshal.ReadByte(ptr, length) != 0)
            {
                length++;
            }
            byte[] bytes = new byte[length];
            Marshal.Copy(ptr, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        private static string FromUTF8Bytes(byte[] bytes)
        {
            int length = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, length < 0 ? bytes.Length : length);
        }

        private static IntPtr Give(TextReader reader, IntPtr text)
        {
            reader.Given.Add(text);
            return text;
        }

        private static int Close(IntPtr handle)
        {
            TextReader reader = GetHandle<TextReader>(handle);
            if (reader == null)
            {
                return (int)AFCError.INVALID_ARGUMENT;
            }
            RemoveHandle(handle);
            foreach (IntPtr text in reader.Given)
            {
                Marshal.FreeHGlobal(text);
            }
            return (int)AFCError.SUCCESS;
        }

        /// <summary>
        /// The AFC error number of the device library's answer.
        /// </summary>
        private static int ToAfcError(int error)
        {
            switch (error)
            {
                case AMDError.kAMDSuccess:
                    return (int)AFCError.SUCCESS;
                case AMDError.kAMDNotFoundError:
                    return (int)AFCError.OBJECT_NOT_FOUND;
                case AMDError.kAMDPermissionError:
                    return (int)AFCError.PERMISSION_DENIED;
                case AMDError.kAMDInvalidArgumentError:
                    return (int)AFCError.INVALID_ARGUMENT;
                case AMDError.kAMDNotConnectedError:
                case AMDError.kAMDSessionInactiveError:
                    return (int)AFCError.NOT_CONNECTED;
                default:
                    return (int)AFCError.UNKNOWN_ERROR;
            }
        }
    }
}
