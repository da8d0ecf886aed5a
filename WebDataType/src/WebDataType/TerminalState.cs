namespace WebDataType
{
    /// <summary>
    /// Codes the server puts in ERROR_ID, and the fixed values the client sends.
    /// </summary>
    public static class TerminalState
    {
        /// <summary>
        /// The request succeeded. LocalDataProvider compares the dataset reply with this literal.
        /// </summary>
        public const string ERROR_ID_SUCCEED = "200";

        /// <summary>
        /// A work order with this id has already been created.
        /// </summary>
        public const string ERROR_ID_WORKORDER_EXIST = "409";

        /// <summary>
        /// The phone model is not known to the server.
        /// </summary>
        public const string ERROR_ID_NOTSUPPORT_MOBILE = "404";

        /// <summary>
        /// The server could not handle the request.
        /// </summary>
        public const string ERROR_ID_EXCEPTION = "500";

        /// <summary>
        /// Model name sent when the phone has no usable USB id.
        /// </summary>
        public const string UNAVAILABLE_USB_ID = "UNAVAILABLE";

        /// <summary>
        /// Open type of a work order applied for by the download client.
        /// </summary>
        public const string ORDER_APPLY_DOWNLOAD_SAMP = "SAMP";
    }
}
