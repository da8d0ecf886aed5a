/*
 * Declares the Win32 constants, marshaled structs and P/Invoke signatures for kernel32 process,
 * pipe and library calls and for WinINet HTTP calls. It also declares delegate types for functions
 * in a native DLL that is loaded at run time. A library handle from LoadLibrary goes to
 * GetAddress, which resolves one export through GetProcAddress and wraps it as a typed delegate
 * such as Encode, Decode or Split; FreeLibrary releases the module afterwards. The WinINet calls
 * chain their handles in the usual order: InternetOpen, InternetConnect, HttpOpenRequest,
 * HttpSendRequest, then InternetReadFile, with each handle released by InternetCloseHandle.
 */
using System;
using System.Runtime.InteropServices;


namespace iPhoneMedia
{
    /// <summary>
    /// Win32 API methods for p/invoke
    /// </summary>
    public class API
    {
        // process priorities
        public const Int32 NORMAL_PRIORITY_CLASS = 0x00000020;

        // process startupinfo flags
        public const Int32 STARTF_FORCEOFFFEEDBACK = 0x00000080;
        public const Int32 STARTF_FORCEONFEEDBACK = 0x00000040;
        public const Int32 STARTF_RUNFULLSCREEN = 0x00000020;
        public const Int32 STARTF_USECOUNTCHARS = 0x00000008;
        public const Int32 STARTF_USEFILLATTRIBUTE = 0x00000010;
        public const Int32 STARTF_USEPOSITION = 0x00000004;
        /// <summary>
        /// These bits are OR-ed into STARTUPINFO.dwFlags, and each one tells CreateProcess to
        /// honour a group of fields; for example STARTF_USESHOWWINDOW | STARTF_USESTDHANDLES =
        /// 0x101 makes it read both wShowWindow and the three hStd handles.
        /// </summary>
        public const Int32 STARTF_USESHOWWINDOW = 0x00000001;
        public const Int32 STARTF_USESIZE = 0x00000002;
        public const Int32 STARTF_USESTDHANDLES = 0x00000100;

        // ShowWindow flags
        #region SW_Flags
        public const Int32 SW_FORCEMINIMIZE = 11;
        /// <summary>
        /// These values go into STARTUPINFO.wShowWindow, an Int16, and count only when
        /// STARTF_USESHOWWINDOW is set; several names share a value (SW_NORMAL and SW_SHOWNORMAL
        /// are 1, SW_MAXIMIZE and SW_SHOWMAXIMIZED are 3, SW_MAX and SW_FORCEMINIMIZE are 11).
        /// </summary>
        public const Int32 SW_HIDE = 0;
        public const Int32 SW_MAX = 11;
        public const Int32 SW_MAXIMIZE = 3;
        public const Int32 SW_MINIMIZE = 6;
        public const Int32 SW_NORMAL = 1;
        public const Int32 SW_RESTORE = 9;
        public const Int32 SW_SHOW = 5;
        public const Int32 SW_SHOWDEFAULT = 10;
        public const Int32 SW_SHOWMAXIMIZED = 3;
        public const Int32 SW_SHOWMINIMIZED = 2;
        public const Int32 SW_SHOWMINNOACTIVE = 7;
        public const Int32 SW_SHOWNA = 8;
        public const Int32 SW_SHOWNOACTIVATE = 4;
        public const Int32 SW_SHOWNORMAL = 1;
        #endregion
        /// <summary>
        /// 进程安全配置
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SECURITY_ATTRIBUTES
        {
            /// <summary>
            /// Because SECURITY_ATTRIBUTES is a class, the marshaler passes it to native code as a
            /// pointer, and a null argument becomes a NULL pointer; when an instance is passed,
            /// nLength is expected to hold Marshal.SizeOf of the type.
            /// </summary>
            public Int32 nLength;
            public String lpSecurityDescriptor;
            /// <summary>
            /// When true, the handles created with these attributes can be inherited by a child
            /// process started through CreateProcess with bInheritHandles set to true, which is how
            /// pipe ends reach the child.
            /// </summary>
            public Boolean bInheritHandle;
        }
        /// <summary>
        /// 进程信息配置
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            /// <summary>
            /// After a successful CreateProcess, hProcess and hThread are open handles that the
            /// caller releases with CloseHandle.
            /// </summary>
            public IntPtr hProcess;
            public IntPtr hThread;
            public Int32 dwProcessId;
            public Int32 dwThreadId;

            /// <summary>
            /// True only when all four fields are zero, as in default(PROCESS_INFORMATION), so it
            /// distinguishes an untouched struct from one that CreateProcess has filled in.
            /// </summary>
            public Boolean IsEmpty
            {
                get { return ((hProcess == IntPtr.Zero) && (hThread == IntPtr.Zero) && (dwProcessId == 0) && (dwThreadId == 0)); }
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        public static extern Boolean CloseHandle(IntPtr hObject);

        /// <summary>
        /// The two ref handles receive the read end and the write end of the pipe; an nSize of 0
        /// asks for the system's default buffer size.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreatePipe")]
        public static extern Boolean CreatePipe(ref IntPtr hReadPipe,
                                                ref IntPtr hWritePipe,
                                                SECURITY_ATTRIBUTES lpPipeAttributes,
                                                Int32 nSize);

        /// <summary>
        /// lpStartupInfo.cb must hold Marshal.SizeOf(typeof(STARTUPINFO)); the process and thread
        /// handles come back in lpProcessInformation.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateProcess")]
        public static extern Boolean CreateProcess(String lpApplicationName,
                                                   String lpCommandLine,
                                                   SECURITY_ATTRIBUTES lpProcessAttributes,
                                                   SECURITY_ATTRIBUTES lpThreadAttributes,
                                                   Boolean bInheritHandles,
                                                   Int32 dwCreationFlags,
                                                   String lpEnvironment,
                                                   String lpCurrentDirectory,
                                                   ref STARTUPINFO lpStartupInfo,
                                                   ref PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// Releases a module handle obtained from LoadLibrary; delegates created from that module's
        /// exports must not be called after this.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        public static extern Boolean FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibraryAndExitThread")]
        public static extern void FreeLibraryAndExitThread(IntPtr hLibModule,
                                                           UInt32 dwExitCode);

        /// <summary>
        /// Returns IntPtr.Zero when the module has no export with this exact name, and GetAddress
        /// turns that into a null delegate.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        public static extern IntPtr GetProcAddress(IntPtr hModule,
                                                   String lpProcName);

        /// <summary>
        /// Returns IntPtr.Zero if the DLL cannot be found or loaded.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(String lpFileName);

        /// <summary>
        /// Passing IntPtr.Zero as lpOverlapped makes the read synchronous; at most
        /// nNumberOfBytesToRead bytes are written into lpBuffer, which must be at least that long,
        /// and the actual count comes back in lpNumberOfBytesRead.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "ReadFile")]
        public static extern Boolean ReadFile(IntPtr hFile,
                                              Byte[] lpBuffer,
                                              Int32 nNumberOfBytesToRead,
                                              ref Int32 lpNumberOfBytesRead,
                                              IntPtr lpOverlapped);





/// <summary>
/// These delegate types must match the native exports' parameters and return types; they have no
/// UnmanagedFunctionPointer attribute, so the marshaler uses the platform's default calling
/// convention.
/// </summary>
public delegate Boolean Encode(String sourceFileWav,
                               String destFileMp3);

public delegate Int32 GetDecodePercent();

public delegate Double GetLValue(Double secondTime);

public delegate Int32 GetPercent();

public delegate Boolean Open(String fileWavName);

[StructLayout(LayoutKind.Sequential)]
public struct STARTUPINFO
{
  /// <summary>
  /// cb must be set to Marshal.SizeOf(typeof(STARTUPINFO)) before the struct is passed to
  /// CreateProcess, and the hStd handles are used only when STARTF_USESTDHANDLES is in dwFlags.
  /// </summary>
  public Int32 cb;
  public String lpReserved;
  public String lpDesktop;
  public Int32 lpTitle;
  public Int32 dwX;
  public Int32 dwY;
  public Int32 dwXSize;
  public Int32 dwYSize;
  public Int32 dwXCountChars;
  public Int32 dwYCountChars;
  public Int32 dwFillAttribute;
  public Int32 dwFlags;
  public Int16 wShowWindow;
  public Int16 cbReserved2;
  public IntPtr lpReserved2;
  public IntPtr hStdInput;
  public IntPtr hStdOutput;
  public IntPtr hStdError;
}

        //WAV文件分割方法委托(WAV输出文件,抽出部分起始时间秒,抽出部分结束时间秒,淡入长度秒,淡出长度秒)
public delegate Boolean Split(String fileWavOut,
                              Double begin,
                              Double end,
                              Double in_time,
                              Double out_time);


// 从DLL中取得函数委托(DLL模块句柄,函数名称,委托类型)
public static Delegate GetAddress(IntPtr dllModule,
                                  String functionName,
                                  Type t)
{
// The lookup is by exact export name, and null is returned instead of throwing, so callers check
// the result before casting it; for example GetAddress(module, name, typeof(Open)) is then cast to
// Open.
IntPtr address = GetProcAddress(dllModule, functionName);

if (address == IntPtr.Zero)
{
        return null;
}

// t must be a non-generic delegate type, otherwise GetDelegateForFunctionPointer throws an
// ArgumentException.
return
  Marshal.GetDelegateForFunctionPointer(address, t);
}

public delegate Boolean Close();

public delegate Boolean Decode(String sourceFileMp3,String destFileWav);



[StructLayout(LayoutKind.Sequential)]
public struct URL_COMPONENTS
{
  /// <summary>
  /// dwStructSize must be set to Marshal.SizeOf(typeof(URL_COMPONENTS)) before InternetCrackUrl is
  /// called.
  /// </summary>
  public uint dwStructSize;
  public string lpszScheme;
  public uint dwSchemeLength;
  public int nScheme;
  public string lpszHostName;
  public uint dwHostNameLength;
  public uint nPort;
  public string lpszUserName;
  public uint dwUserNameLength;
  public string lpszPassword;
  public uint dwPasswordLength;
  public string lpszUrlPath;
  public uint dwUrlPathLength;
  public string lpszExtraInfo;
  public uint dwExtraInfoLength;
}


[DllImport("Kernel32.dll", CallingConvention = CallingConvention.Cdecl)]
public extern static int GetLastError();


/// <summary>
/// A urlLength of 0 tells WinINet that the URL string is null-terminated.
/// </summary>
[DllImport("Wininet.dll", SetLastError = true)]
public extern static bool InternetCrackUrl(string url, int urlLength, uint flags, ref URL_COMPONENTS urlComponents);
        /// <summary>
        /// Returns the root WinINet handle, or IntPtr.Zero on failure; because SetLastError is
        /// true, the error code can be read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("Wininet.dll", SetLastError = true)]
        public extern static IntPtr InternetOpen(string agent, uint accessType, string proxyName, string proxyBypass, uint flags);

        [DllImport("Wininet.dll", SetLastError = true)]
        public extern static IntPtr InternetConnect(IntPtr hInternet, string serverName, uint serverPort, string userName, string password, uint service, uint flags, IntPtr context);
        /// <summary>
        /// Passing IntPtr.Zero as acceptTypes sends no Accept types with the request.
        /// </summary>
        [DllImport("Wininet.dll", SetLastError = true)]
        public extern static IntPtr HttpOpenRequest(IntPtr hConnect, string verb, string objectName, string version, string referrer, IntPtr acceptTypes, uint flags, IntPtr context);
        /// <summary>
        /// Child handles such as a request or a connection are closed before the InternetOpen
        /// handle they came from.
        /// </summary>
        [DllImport("Wininet.dll", SetLastError = true)]
        public extern static bool InternetCloseHandle(IntPtr hInternet);

        [DllImport("Wininet.dll", SetLastError = true)]
        public extern static bool HttpAddRequestHeaders(IntPtr hRequest, string headers, int headersLength, uint modifiers);


        /// <summary>
        /// The optional array carries the request body and optionalLength gives its byte count;
        /// headers may be null with a length of 0.
        /// </summary>
        [DllImport("Wininet.dll", SetLastError = true)]
        public extern static bool HttpSendRequest(IntPtr hRequest, string headers, int headersLength, byte[] optional, int optionalLength);


        /// <summary>
        /// Callers read in a loop until the call returns true with numberOfBytesRead equal to 0,
        /// which marks the end of the response.
        /// </summary>
        [DllImport("Wininet.dll", SetLastError = true)]
        public extern static bool InternetReadFile(IntPtr hFile, byte[] buffer, uint numberOfBytesToRead, ref uint numberOfBytesRead);


public const int INTERNET_OPTION_CONNECT_TIMEOUT = 2; // 连接超时，注意不是传输超时。影响是否可以连接服务器
public const int INTERNET_OPTION_CONNECT_RETRIES = 3; // 重试次数
public const int INTERNET_OPTION_SEND_TIMEOUT = 5;  // 发送数据到服务器截至时间
public const int INTERNET_OPTION_RECEIVE_TIMEOUT = 6; // 从服务器接收数据截至时间
/// <summary>
/// lpBuffer is a ref int, so one Int32 option value is passed and dwBufferLength should be 4; for
/// example INTERNET_OPTION_CONNECT_TIMEOUT with 5000 sets a 5000 ms timeout.
/// </summary>
[DllImport("wininet.dll", EntryPoint = "InternetSetOptionA", SetLastError = true, CharSet = CharSet.Ansi)]
public static extern bool InternetSetOption(IntPtr hInternet,
                                            int dwOption,
                                            ref int lpBuffer,
                                            int dwBufferLength);

    }
}
