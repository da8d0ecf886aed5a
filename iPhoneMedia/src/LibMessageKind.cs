/*
 * Message kinds with resource display strings. Information is 0 and so the default, followed by
 * Warning 1 and Error 2.
 */
namespace iPhoneMedia
{
    [LibResource]
    public enum LibMessageKind
    {
        [LibResxValue("错误")]
        Error = 2,
        [LibResxValue("信息")]
        Information = 0,
        [LibResxValue("警告")]
        Warning = 1
    }
}
