/*
 * Five framework version values, numbered 0 to 4 in declaration order, so Fx10 is the default
 * value.
 */
namespace iPhoneMedia
{
    public enum FrameworkVersion
    {
        Fx10,
        Fx11,
        Fx20,
        Fx30,
        Fx35
    }
}
