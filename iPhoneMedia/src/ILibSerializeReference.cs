/*
 * Carries a settable long reference id, plus ResetRefId to reset it.
 */
namespace iPhoneMedia
{
    public interface ILibSerializeReference
    {
        void ResetRefId();

        long RefId { get; set; }
    }
}
