/*
 * ProviderBiz is 0 and Model is 1. Each view id is its view-model id plus 10: VMForm 10 to
 * ViewForm 20, and VMWpf 11 to ViewWpf 0x15 (21).
 */
namespace iPhoneMedia
{
    public enum LibFunctionIdCategory
    {
        Model = 1,
        ProviderBiz = 0,
        ViewFlash = 0x16,
        ViewForm = 20,
        ViewWebPage = 0x17,
        ViewWpf = 0x15,
        VMFlash = 12,
        VMForm = 10,
        VMWebPage = 13,
        VMWpf = 11
    }
}
