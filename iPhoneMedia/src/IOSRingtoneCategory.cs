/*
 * Subclasses RingtoneCategory, passing name and media kind unchanged to its constructor.
 */
namespace iPhoneMedia
{
    class IOSRingtoneCategory : RingtoneCategory
    {
        public IOSRingtoneCategory(string name, ArcMediaLib.MediaKind ringtoneType) : base (name, ringtoneType) { }
    }
}
