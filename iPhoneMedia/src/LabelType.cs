/*
 * Label kinds numbered 0 to 25 with no gaps, some written in hex. Brother 0x10 is 16, right after
 * Parent 15, and Child 20 sits between Father 0x13 and Friend 0x15.
 */
namespace iPhoneMedia
{
    public enum LabelType
    {
        Anniversary = 0,
        Birthday = 1,
        Mobile = 2,
        iPhone = 3,
        HomePage = 4,
        Home = 5,
        Work = 6,
        Main = 7,
        HomeFax = 8,
        WorkFax = 9,
        Pager = 10,
        Other = 11,
        Custom = 12,
        Note = 13,
        None = 14,
        Parent = 15,
        Brother = 0x10,
        Sister = 0x11,
        Mother = 0x12,
        Father = 0x13,
        Child = 20,
        Friend = 0x15,
        Spouse = 0x16,
        Partner = 0x17,
        Assistant = 0x18,
        Manager = 0x19
    }
}
