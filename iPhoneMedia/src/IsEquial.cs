/*
 * Delegate that compares two objects of any type and returns whether they count as equal.
 */
namespace iPhoneMedia
{
    public delegate bool IsEquial(object ob1, object ob2);
}
