/*
 * Serializable language list with resource display strings, numbered from 1. As a result,
 * default(LibLangEnum) is 0 and matches no member.
 */
namespace iPhoneMedia
{
    using System;

    [Serializable]
    [LibResource]
    public enum LibLangEnum
    {
        [LibResxValue("简体中文")]
        CHS = 1,
        [LibResxValue("繁体中文")]
        CHT = 2,
        [LibResxValue("英文")]
        EN = 3,
        [LibResxValue("日文")]
        JP = 4
    }
}
