/*
 * Eleven item kinds numbered 0 to 10 in declaration order, so Main is the default and None comes
 * last.
 */
namespace iPhoneMedia
{
    public enum ItemType
    {
        Main,
        Address,
        IM,
        Email,
        PhoneNumber,
        URL,
        Birthday,
        Date,
        Note,
        Related,
        None
    }
}
