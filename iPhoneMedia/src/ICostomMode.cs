/*
 * Reports through one read-only flag whether a skin is present.
 */
namespace iPhoneMedia
{
    public interface ICostomMode
    {
        bool HasSkin { get; }
    }
}
