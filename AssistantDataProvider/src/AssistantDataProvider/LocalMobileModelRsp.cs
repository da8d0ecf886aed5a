using WebDataType;

namespace AssistantDataProvider
{
    /// <summary>
    /// A model lookup answered from the local database instead of the server.
    /// </summary>
    public class LocalMobileModelRsp : GetMobileModelRsp
    {
    }
}
