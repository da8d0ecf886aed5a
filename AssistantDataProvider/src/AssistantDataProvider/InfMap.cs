/*
 * Reports the outcome of a driver install lookup by hardware id. As shown, Prepare does nothing
 * and FindAndInstallInf always reports InstallSucceed.
 */
namespace AssistantDataProvider
{
    public class InfMap
    {
        public enum InstallResult
        {
            InstallSucceed = 0x0,
            InstallFailed = 0x1,
            NotFound = 0x2
        }

        internal static void Prepare()
        {
        }

        public static InfMap.InstallResult FindAndInstallInf(string hid)
        {
            return InfMap.InstallResult.InstallSucceed;
        }
    }
}
