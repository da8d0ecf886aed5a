using ArcMediaLib;

namespace iPhoneMedia
{
    /// <summary>
    /// A category of ringtones, made with its name and media kind.
    /// </summary>
    class RingtoneCategory
    {
        public RingtoneCategory(string name, MediaKind kind)
        {
        }
    }
}
