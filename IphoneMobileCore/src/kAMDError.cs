namespace IphoneMobileCore
{
    /// <summary>
    /// Error numbers of Apple's device library (kAMDError), as its functions return them.
    /// </summary>
    public enum kAMDError
    {
        kAMDSuccess = 0,
        kAMDUndefinedError = unchecked((int)0xe8000001),
        kAMDReadError = unchecked((int)0xe8000004),
        kAMDInvalidArgumentError = unchecked((int)0xe8000007),
        kAMDNotFoundError = unchecked((int)0xe8000008),
        kAMDPermissionError = unchecked((int)0xe800000a),
        kAMDNotConnectedError = unchecked((int)0xe800000b),
        kAMDPasswordProtectedError = unchecked((int)0xe800001a),
        kAMDInvalidHostIDError = unchecked((int)0xe800001c),
        kAMDSessionInactiveError = unchecked((int)0xe800001e),
        kAMDInvalidServiceError = unchecked((int)0xe8000022)
    }
}
