/*
 * Eight language codes numbered 0 to 7 in declaration order, so zh_CN is the default value.
 */
namespace iPhoneMedia
{
    public enum LanguageType
    {
        zh_CN,
        en_US,
        ja_JP,
        zh_TW,
        es_ES,
        de_DE,
        vi_VN,
        th_TH
    }
}
