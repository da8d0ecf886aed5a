/*
 * Response to the app download time update; it adds no members to BaseRsp.
 */
namespace WebDataType
{
    using System.Runtime.CompilerServices;

    public class UpdateAppDlTimeRsp : BaseRsp
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpdateAppDlTimeRsp()
        {
        }
    }
}
