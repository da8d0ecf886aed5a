/*
 * Work-order request that builds two comma-separated id lists, downloaded apps and app RPS,
 * appending one id per add call.
 */
namespace WebDataType
{
    using System.Runtime.CompilerServices;

    public class UpdateAppDlTimeReq : BaseReq
    {
        public string WORK_ORDER_ID;
        public string DOWNLOAD_APPS;
        public string DOWNLOAD_APP_RPS;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addAppId(string id)
        {
            // Null means the list is empty: the first id is copied alone and later ids get a comma
            // first, so adding "a" then "b" gives "a,b"; a null first id throws.
            if (this.DOWNLOAD_APPS == null)
            {
                this.DOWNLOAD_APPS = new string(id.ToCharArray());
            }
            else
            {
                this.DOWNLOAD_APPS = this.DOWNLOAD_APPS + ",";
                this.DOWNLOAD_APPS = this.DOWNLOAD_APPS + id;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addAppRpsId(string id)
        {
            // Same accumulation as addAppId, applied to DOWNLOAD_APP_RPS.
            if (this.DOWNLOAD_APP_RPS == null)
            {
                this.DOWNLOAD_APP_RPS = new string(id.ToCharArray());
            }
            else
            {
                this.DOWNLOAD_APP_RPS = this.DOWNLOAD_APP_RPS + ",";
                this.DOWNLOAD_APP_RPS = this.DOWNLOAD_APP_RPS + id;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpdateAppDlTimeReq()
        {
        }
    }
}
