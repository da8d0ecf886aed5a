namespace Adb
{
    /// <summary>
    /// Results of AdbClient's operations.
    /// </summary>
    public enum AdbErrno
    {
        OK,
        /// <summary>
        /// The server or the phone did not answer within AdbClient.Timeout.
        /// </summary>
        TIMEOUT,
        /// <summary>
        /// No adb server answers on the port.
        /// </summary>
        CONNECT_FAILED,
        /// <summary>
        /// The device is not listed, is not online or authorized, or has been removed.
        /// </summary>
        DEVICE_NOT_FOUND,
        /// <summary>
        /// The server or the phone refused the request, or the command did not succeed.
        /// </summary>
        FAILED,
        /// <summary>
        /// The local file to send does not exist.
        /// </summary>
        FILE_NOT_FOUND
    }

    /// <summary>
    /// The failure codes that "pm install" prints as "Failure [CODE]".
    /// </summary>
    public enum InstallErrno
    {
        INSTALL_FAILED_ALREADY_EXISTS,
        INSTALL_FAILED_INVALID_APK,
        INSTALL_FAILED_INVALID_URI,
        INSTALL_FAILED_INSUFFICIENT_STORAGE,
        INSTALL_FAILED_DUPLICATE_PACKAGE,
        INSTALL_FAILED_NO_SHARED_USER,
        INSTALL_FAILED_UPDATE_INCOMPATIBLE,
        INSTALL_FAILED_SHARED_USER_INCOMPATIBLE,
        INSTALL_FAILED_MISSING_SHARED_LIBRARY,
        INSTALL_FAILED_REPLACE_COULDNT_DELETE,
        INSTALL_FAILED_DEXOPT,
        INSTALL_FAILED_OLDER_SDK,
        INSTALL_FAILED_CONFLICTING_PROVIDER,
        INSTALL_FAILED_NEWER_SDK,
        INSTALL_FAILED_TEST_ONLY,
        INSTALL_FAILED_CPU_ABI_INCOMPATIBLE,
        INSTALL_FAILED_MISSING_FEATURE,
        INSTALL_FAILED_CONTAINER_ERROR,
        INSTALL_FAILED_INVALID_INSTALL_LOCATION,
        INSTALL_FAILED_MEDIA_UNAVAILABLE,
        INSTALL_FAILED_VERIFICATION_TIMEOUT,
        INSTALL_FAILED_VERIFICATION_FAILURE,
        INSTALL_FAILED_PACKAGE_CHANGED,
        INSTALL_FAILED_UID_CHANGED,
        INSTALL_FAILED_VERSION_DOWNGRADE,
        INSTALL_FAILED_INTERNAL_ERROR,
        INSTALL_FAILED_USER_RESTRICTED,
        INSTALL_FAILED_DUPLICATE_PERMISSION,
        INSTALL_FAILED_NO_MATCHING_ABIS,
        INSTALL_FAILED_ABORTED,
        INSTALL_PARSE_FAILED_NOT_APK,
        INSTALL_PARSE_FAILED_BAD_MANIFEST,
        INSTALL_PARSE_FAILED_UNEXPECTED_EXCEPTION,
        INSTALL_PARSE_FAILED_NO_CERTIFICATES,
        INSTALL_PARSE_FAILED_INCONSISTENT_CERTIFICATES,
        INSTALL_PARSE_FAILED_CERTIFICATE_ENCODING,
        INSTALL_PARSE_FAILED_BAD_PACKAGE_NAME,
        INSTALL_PARSE_FAILED_BAD_SHARED_USER_ID,
        INSTALL_PARSE_FAILED_MANIFEST_MALFORMED,
        INSTALL_PARSE_FAILED_MANIFEST_EMPTY
    }
}
