using System.Globalization;
using System.Text;

namespace Adb
{
    /// <summary>
    /// Told of each whole message a MessageReader has framed.
    /// </summary>
    public interface MessageReaderListener
    {
        void onMsgCompleted(string msg);
    }

    /// <summary>
    /// Frames what the adb server sends on a host:track-devices connection: the status "OKAY" once,
    /// then messages made of four hex digits (the payload length) and the payload. The text comes in
    /// reads of any size; a message not yet whole is kept until the rest arrives.
    /// </summary>
    public class MessageReader
    {
        private const string STATUS_OKAY = "OKAY";

        private readonly MessageReaderListener mListener;
        private readonly StringBuilder mBuffer = new StringBuilder();
        private bool mIsStatusRead;

        public MessageReader(MessageReaderListener listener)
        {
            mListener = listener;
        }

        /// <summary>
        /// Takes the next piece of the stream and hands on every message it completes, without its
        /// trailing newline. Returns false when the server refused the request (FAIL) or sent something
        /// that is not a length, so the connection is of no more use.
        /// </summary>
        public bool onMsgReceived(string chunk)
        {
            mBuffer.Append(chunk);
            while (true)
            {
                if (!mIsStatusRead)
                {
                    if (mBuffer.Length < 4)
                    {
                        return true;
                    }
                    if (mBuffer.ToString(0, 4) != STATUS_OKAY)
                    {
                        Logger.Logger.GetLogger(this).Info("Adb server refused: " + mBuffer);
                        return false;
                    }
                    mBuffer.Remove(0, 4);
                    mIsStatusRead = true;
                }
                if (mBuffer.Length < 4)
                {
                    return true;
                }
                int length;
                if (!int.TryParse(mBuffer.ToString(0, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out length))
                {
                    Logger.Logger.GetLogger(this).Info("Bad message length from adb server: " + mBuffer);
                    return false;
                }
                if (mBuffer.Length < 4 + length)
                {
                    return true;
                }
                string msg = mBuffer.ToString(4, length);
                mBuffer.Remove(0, 4 + length);
                mListener.onMsgCompleted(msg.TrimEnd('\n'));
            }
        }
    }
}
