/*
 * Three settable strings that name and describe a service.
 */
namespace iPhoneMedia
{
    public interface ILibServiceDescBase
    {
        string DisplayName { get; set; }

        string Name { get; set; }

        string Remark { get; set; }
    }
}
